/*
 * Screen facts for layout: the aspect ratio is the screen's width over its height, 1.333 on a 4:3
 * screen held in landscape.
 */
using UnityEngine;

public static class DeviceUtils
{
    public static float aspectRatio
    {
        get
        {
            return (float)Screen.width / Screen.height;
        }
    }
}
