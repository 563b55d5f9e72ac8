/*
 * Darkens a color by lowering its HSV value; for example V 0.8 with amount 0.2 becomes 0.6.
 */
using UnityEngine;

public static class ColorUtils
{
    public static Color Darkened(this Color color, float amount)
    {
        float H, S, V;
        Color.RGBToHSV(color, out H, out S, out V);
        V -= amount;
        return Color.HSVToRGB(H, S, V);
    }
}
