/*
 * Pairs a touch index with a float approx value.
 */
using UnityEngine;

public class TouchApprox
{
    public int touchIndex;
    public float approx;
    public TouchApprox(int touchIndex, float approx){
        this.touchIndex = touchIndex;
        this.approx = approx;
    }
}
