/*
 * Passes error messages to Unity's console through Debug.LogError.
 */
using UnityEngine;

public static class DebugUtil
{
    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
