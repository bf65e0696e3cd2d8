/*
 * Memory-debug switches and a GUI hook with empty bodies; calls to them are kept only in builds
 * that define DEBUG_BUILD.
 */
using UnityEngine;

public class DebugInfo : MonoBehaviour
{
    [System.Diagnostics.Conditional("DEBUG_BUILD")]
    public static void SetMemoryDebugEnabled(bool enabled)
    {
    }

    [System.Diagnostics.Conditional("DEBUG_BUILD")]
    public static void SwitchMemoryDebugEnabled()
    {
    }

    [System.Diagnostics.Conditional("DEBUG_BUILD")]
    public void OnGUI()
    {
    }
}
