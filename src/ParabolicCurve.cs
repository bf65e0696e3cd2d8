/*
 * Gives points on an arc: the straight blend of two endpoints, raised in y by a parabolic bump.
 */
using UnityEngine;

/**
 * カーブ
 */
public struct ParabolicCurve : ICurve
{
	public Vector3	Point1;
	public Vector3	Point2;
	public float	Height;

	public ParabolicCurve(Vector3 point1, Vector3 point2, float height)
	{
		this.Point1	= point1;
		this.Point2	= point2;
		this.Height	= height;
	}

	//カーブ上の座標
	public Vector3 Evaluate (float t)
	{
		return Parabola(Point1, Point2, Height, t);
	}

	//放物線計算
	private static Vector3 Parabola(Vector3 point1, Vector3 point2, float height, float t)
	{
		Vector3 result = Vector3.Lerp(point1, point2, t);
		var offsetT = t * 2f - 1f;

		// Example: t=0.25 gives offsetT=-0.5 and lift 0.75×height; t=0.5 peaks at the full height.
		result.y += (1f - offsetT * offsetT) * height;

		return result;
	}
}
