// Color helpers: the "#RRGGBB" form used in rich text.
using System;
using UnityEngine;

public static class ColorExtensions
{
    public static string ToHexString(this Color color)
    {
        // Alpha is dropped.
        return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(color.r), ToByte(color.g), ToByte(color.b));
    }

    static int ToByte(float value)
    {
        // Clamped, then rounded to nearest even: 0.5 gives 127.5, which becomes 128.
        return (int)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
    }
}
