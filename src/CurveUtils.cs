/*
 * Approximates an ICurve's length by sampling it at parameter steps from 0 to 1 and summing the
 * straight-line distances between consecutive samples.
 */
using UnityEngine;

public static class CurveUtils {
	/// <summary>
	/// カーブの距離を計算する
	/// </summary>
    public static float GetDistance(this ICurve curve, float deltaPosition) {
        float dist = 0f;
        var prev = curve.Evaluate(0f);
        float p = 0f;
        // The step is clamped so the last sample lands exactly on 1; deltaPosition must be
        // positive or the loop never ends.
        while (p < 1f) {
            p = Mathf.Min(p + deltaPosition, 1f);
            var next = curve.Evaluate(p);
            dist += (next - prev).magnitude;
            prev = next;
        }
        dist += (curve.Evaluate(1f) - prev).magnitude;
        return dist;
    }
}
