/*
 * Checks the curve types by evaluating them at fixed parameters and comparing against hand-worked
 * points, plus a straight line's length.
 */
using UnityEngine;
using Xunit;

public class CurveTests
{
	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);
	}

	[Fact]
	public void BezierCurvePassesItsEndsAndBendsTowardItsControlPoint()
	{
		var curve = new BezierCurve(new Vector3(0f, 0f, 0f), new Vector3(1f, 2f, 0f), new Vector3(2f, 0f, 0f));

		Near(new Vector3(0f, 0f, 0f), curve.Evaluate(0f));
		// At t = 0.5 a quadratic Bezier weighs its points 0.25, 0.5 and 0.25, giving (0 + 0.5 +
		// 0.5, 0 + 1 + 0) = (1, 1, 0).
		Near(new Vector3(1f, 1f, 0f), curve.Evaluate(0.5f));
		Near(new Vector3(2f, 0f, 0f), curve.Evaluate(1f));
	}

	[Fact]
	public void BounceCurveBouncesShorterAndLowerEachTimeAndEndsAtItsTarget()
	{
		// Two bounces with bounciness 0.5 share the distance 2 : 1 and the heights 1 : 0.5.
		var curve = new BounceCurve(new Vector3(0f, 3f, 0f), new Vector3(3f, 0f, 0f), 1f, 2, 0.5f);

		Near(new Vector3(0f, 3f, 0f), curve.Evaluate(0f));
		Near(new Vector3(2f, 0f, 0f), curve.Evaluate(0.5f));
		// A quarter into the second bounce: x = 2 + 0.25 * 1 = 2.25, and a parabola of height 0.5
		// gives 4 * 0.5 * 0.25 * 0.75 = 0.375.
		Near(new Vector3(2.25f, 0.375f, 0f), curve.Evaluate(0.625f));
		Near(new Vector3(3f, 0f, 0f), curve.Evaluate(1f));
	}

	[Fact]
	public void DistanceOfAStraightCurveIsItsLength()
	{
		var line = new BezierCurve(Vector3.zero, new Vector3(3f, 4f, 0f));

		Assert.Equal(5f, line.GetDistance(0.1f), 3);
	}
}
