/*
 * Turns a polar vector into Cartesian x,y after a degree-to-radian step; (90, 2) gives about (0,
 * 2).
 */
using UnityEngine;

public static class MathUtils
{
    /// <summary>polar: (angle in degrees, radius).</summary>
    public static Vector2 PolarToCartesian(Vector2 polar)
    {
        float angle = polar.x * Mathf.Deg2Rad;
        return new Vector2(polar.y * Mathf.Cos(angle), polar.y * Mathf.Sin(angle));
    }
}
