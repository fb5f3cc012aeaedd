/*
 * Keeps a chain of cubic Bezier curves in one points array, where neighbouring curves share an end
 * point: the curve at index i uses points i to i + 3, and the next one starts at i + 3. Lengths
 * are approximated by summing 50 straight chords per curve in world space.
 * GetPointProportionalLength walks those same chords to find the point at a given fraction of the
 * total length.
 */
using UnityEngine;

public class BezierSpline : MonoBehaviour
{
    private const int STEPS_PER_CURVE = 50;

    [SerializeField]
    private Vector3[] points;

    public Vector3 GetControlPoint(int index)
    {
        return points[index];
    }

    public float CalculateSplineLength()
    {
        float length = 0f;
        // Stops when fewer than four points remain: 43 points give starts 0, 3, ..., 39, so 14
        // curves.
        for (int i = 0; i + 3 < points.Length; i += 3)
        {
            length += CalculateCurveLength(i);
        }
        return length;
    }

    /// <summary>The length of the curve that starts at the control point of that index.</summary>
    public float CalculateCurveLength(int curveIndex)
    {
        float length = 0f;
        Vector3 previous = GetCurvePoint(curveIndex, 0f);
        for (int step = 1; step <= STEPS_PER_CURVE; step++)
        {
            Vector3 current = GetCurvePoint(curveIndex, step / (float)STEPS_PER_CURVE);
            length += Vector3.Distance(previous, current);
            previous = current;
        }
        return length;
    }

    /// <summary>The point at that fraction (0 to 1) of the spline's length, in world space.</summary>
    public Vector3 GetPointProportionalLength(float t)
    {
        // A t outside 0 to 1 is pinned to the ends, and the total length is recomputed on each
        // call.
        float wanted = Mathf.Clamp01(t) * CalculateSplineLength();
        for (int i = 0; i + 3 < points.Length; i += 3)
        {
            Vector3 previous = GetCurvePoint(i, 0f);
            for (int step = 1; step <= STEPS_PER_CURVE; step++)
            {
                Vector3 current = GetCurvePoint(i, step / (float)STEPS_PER_CURVE);
                float segment = Vector3.Distance(previous, current);
                if (wanted <= segment)
                {
                    // The segment > 0 check keeps a zero-length chord, from coincident points,
                    // from dividing by zero.
                    return Vector3.Lerp(previous, current, segment > 0f ? wanted / segment : 0f);
                }
                wanted -= segment;
                previous = current;
            }
        }
        // Reached when rounding leaves a remainder past the last chord at t = 1, or when there are
        // fewer than four points; it gives the last point exactly.
        return transform.TransformPoint(points[points.Length - 1]);
    }

    private Vector3 GetCurvePoint(int curveIndex, float t)
    {
        float u = 1f - t;
        // Bernstein weights: t = 0 gives points[i] and t = 1 gives points[i + 3]; the two middle
        // points shape the curve without lying on it.
        Vector3 point = points[curveIndex] * (u * u * u) + points[curveIndex + 1] * (3f * u * u * t)
                      + points[curveIndex + 2] * (3f * u * t * t) + points[curveIndex + 3] * (t * t * t);
        return transform.TransformPoint(point);
    }
}
