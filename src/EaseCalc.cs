/*
 * Smoothstep easing t²(3−2t): for t = 0.5 it returns 0.5.
 */
using UnityEngine;
using DentedPixel;

public class EaseCalc
{
    public static float EaseInOut(float time)
    {
        return time * time * (3f - 2f * time);
    }
}
