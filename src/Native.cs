using System;
using UnityEngine;

/// <summary>
/// Calls into the device's native layer. There is no device here: the calls are logged, and queries answer as a device without the feature would.
/// </summary>
public static class Native
{
    public const long HARDWARE_PHYSICAL_MEMORY_ERROR = -1L;

    public static long getHardwarePhysicalMemory()
    {
        return HARDWARE_PHYSICAL_MEMORY_ERROR;
    }

    public static void applicationForceQuit()
    {
        Debug.Log("Native.applicationForceQuit");
        Application.Quit();
    }

    public static void PublishInstallToFacebook()
    {
    }

    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public static void PostLine(string message, Action onPosted)
    {
        Debug.Log("Native.PostLine " + message);
    }

    public static void LaunchMailerInvitation(string title, string description, string message)
    {
        Debug.Log("Native.LaunchMailerInvitation " + title);
    }

    public static void TrackPageView(string path)
    {
    }

    public static bool CheckInstallPackage(string packageName)
    {
        return false;
    }

    public static void MakeLocalNotification(int id, long seconds, string subject, string message, string url)
    {
        Debug.Log("Native.MakeLocalNotification " + id + " in " + seconds + "s: " + subject);
    }

    public static void CancelLocalNotification(int id)
    {
    }
}
