/*
 * Small numeric helpers: a random world x inside the main camera's view, and the mean of an array.
 */
using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// A world x picked evenly between the left and right edges of the main camera's view.
    /// </summary>
    public static float RandomXOnScreen()
    {
        Camera camera = Camera.main;
        float left = camera.ScreenToWorldPoint(Vector3.zero).x;
        float right = camera.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)).x;
        return Random.Range(left, right);
    }

    /// <summary>
    /// The mean of the values; an empty array gives NaN.
    /// </summary>
    public static float GetAverage(float[] values)
    {
        float sum = 0f;
        foreach (float value in values)
        {
            sum += value;
        }
        return sum / values.Length;
    }
}
