using UnityEngine;

/// <summary>
/// A chain of cubic Bézier curves: points holds 3n+1 control points local to this transform,
/// each curve sharing its end point with the next.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    public Vector3[] points;

    private const int STEPS = 20; // arc-length samples per curve

    private float[] lengths; // lengths[k] = curve length up to parameter k / STEPS
    private Vector3[] measured;

    private int CurveCount { get { return (points.Length - 1) / 3; } }

    /// <summary>
    /// World point at fraction t (0..1) of the curve's length.
    /// </summary>
    public Vector3 GetPointByDistance(float t)
    {
        if (lengths == null || measured != points)
            Measure();

        float target = Mathf.Clamp01(t) * lengths[lengths.Length - 1];
        int k = 1;
        while (k < lengths.Length - 1 && lengths[k] < target)
            k++;

        float span = lengths[k] - lengths[k - 1];
        float f = span > 0f ? (target - lengths[k - 1]) / span : 0f;
        return transform.position + GetLocalPoint((k - 1 + f) / STEPS);
    }

    private void Measure()
    {
        measured = points;
        lengths = new float[CurveCount * STEPS + 1];
        Vector3 last = GetLocalPoint(0f);
        for (int k = 1; k < lengths.Length; k++)
        {
            Vector3 p = GetLocalPoint((float)k / STEPS);
            lengths[k] = lengths[k - 1] + Vector3.Distance(last, p);
            last = p;
        }
    }

    // u runs from 0 to CurveCount; its integer part picks the curve.
    private Vector3 GetLocalPoint(float u)
    {
        int c = Mathf.Min((int)u, CurveCount - 1);
        float s = u - c;
        float r = 1f - s;
        int i = c * 3;
        return points[i] * (r * r * r) + points[i + 1] * (3f * r * r * s) + points[i + 2] * (3f * r * s * s) + points[i + 3] * (s * s * s);
    }
}
