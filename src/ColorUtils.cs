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
        Color darkened = Color.HSVToRGB(H, S, V);
        darkened.a = color.a;
        return darkened;
    }
}
