/*
 * Moves a point from Point1 to Point2 in BounceCount parabolic hops. Each hop gets an equal share
 * of t. Its horizontal share and its height shrink by a factor of Bounciness per hop, and the
 * first hop is given Height.
 */
using UnityEngine;
using System.Linq;

public struct BounceCurve : ICurve {

    public Vector3 Point1;
    public Vector3 Point2;
    public float Height;
    public int BounceCount;
    public float Bounciness;

    public BounceCurve (Vector3 point1, Vector3 point2, float height, int bounceCount, float bounciness)
    {
        Point1 = point1;
        Point2 = point2;
        Height = height;
        BounceCount = bounceCount;
        Bounciness = bounciness;
    }

    public Vector3 Evaluate(float t)
    {
        return Bounce(Point1, Point2, Height, BounceCount, Bounciness, t);
    }

    static Vector3 Bounce(Vector3 point1, Vector3 point2, float height, int bounceCount, float bounciness, float t)
    {
        // Sum of the geometric series 1 + b + … + b^(count-1), used to normalise hop lengths. With
        // count 3 and b 0.5, a = 1.75, so the hops cover 0.571, 0.286 and 0.143 of the distance.
        float a = (Mathf.Pow(bounciness, bounceCount) - 1) / (bounciness - 1);

        float prev = 0, last = 0;
        float r1 = 0, r2 = 0;

        foreach (var n in Enumerable.Range(0, bounceCount))
        {
            var r2N = Mathf.Pow(bounciness, n);

            prev = last;
            last = last + 1f / bounceCount;

            r1 = r2;
            r2 = r2 + r2N / a;

            if (t <= last)
            {
                var start = Vector3.Lerp(point1, point2, r1);
                var end = Vector3.Lerp(point1, point2, r2);
                // The first hop starts at Point1's height and lands at Point2.y. Later hops start
                // and end at Point2.y.
                if (n <= 0) {
                    end.y = point2.y;
                }
                else {
                    start.y = point2.y;
                    end.y = point2.y;
                }

                // Remaps t into the current hop. With 3 hops, t = 0.5 falls in hop 1 (prev 1/3),
                // giving localT = (0.5 - 1/3)·3 = 0.5.
                var localT = (t - prev) / (1f / bounceCount);

                var localCurve = new ParabolicCurve(start, end, height * r2N);
                return localCurve.Evaluate(localT);
            }
        }

        return default(Vector3);
    }
}
