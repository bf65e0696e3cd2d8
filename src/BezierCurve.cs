/*
 * Computes a point on a Bézier curve of any degree. It sums each control point weighted by its
 * Bernstein polynomial, so the degree is one less than the number of points. A null array returns
 * Vector3.zero, and so does an empty one, because the loop never runs.
 */
using UnityEngine;

public struct BezierCurve : ICurve {

    public Vector3[] controlPoints;

    public BezierCurve(params Vector3[] controlPoints)
    {
        this.controlPoints = controlPoints;
    }

    public Vector3 Evaluate(float t)
    {
        return BezierCurveFunction(controlPoints, t);
    }

    static Vector3 BezierCurveFunction(Vector3[] controlPoints, float t)
    {
        if (controlPoints == null) 
        {
            return Vector3.zero;
        }

        int n = controlPoints.Length;

        Vector3 point = Vector3.zero;
        for (int i = 0; i < n; ++i)
        {
            // The degree passed is n - 1. For 4 points the weight of point 1 is 3·t·(1-t)², and at
            // t = 0 Mathf.Pow(0,0) = 1 makes the result exactly the first point.
            point += controlPoints[i] * Bernstein(i, n - 1, t);
        }

        return point;
    }

    static float Bernstein(int i, int n, float t)
    {
        return Binaminal(i, n) * Mathf.Pow(t, i) * Mathf.Pow(1 - t, n - i);
    }

    static float Binaminal(int i, int n)
    {
        // Binomial coefficient from float factorials, e.g. i=1, n=3 gives 6 / (1·2) = 3.
        return Factorial(n) / (Factorial(i) * Factorial(n - i));
    }

    static float Factorial(int n)
    {
        float factoril = 1;

        for (int i = 2; i <= n; ++i)
        {
            factoril *= i;
        }

        return factoril;
    }
}
