// Stand-in for the Input.Touches plug-in's Gesture events: the Player raises the pinches it injects.
using System;

public class PinchInfo
{
	public float magnitude;

	public PinchInfo(float magnitude)
	{
		this.magnitude = magnitude;
	}
}

public static class Gesture
{
	public static event Action<PinchInfo> onPinchE;

	public static void Pinch(PinchInfo pinchInfo)
	{
		if (onPinchE != null) onPinchE(pinchInfo);
	}
}
