using UnityEngine;

/// <summary>
/// Pairs a touch number with a closeness score.
/// </summary>
public class TouchApprox
{
    public int touch;
    public float approx;
    public TouchApprox(int touch, float approx){
        this.touch = touch;
        this.approx = approx;
    }
}
