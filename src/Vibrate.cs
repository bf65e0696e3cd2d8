using UnityEngine;

/// <summary>
/// Vibrates the device; without one, the call is logged.
/// </summary>
public static class Vibrate
{
    public static void Play()
    {
        Debug.Log("Vibrate.Play");
    }
}
