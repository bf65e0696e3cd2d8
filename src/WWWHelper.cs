using System;
using UnityEngine;

public static class WWWHelper
{
    /// <summary>
    /// A request still running when its caller gave up waiting, or one that failed with a timeout error, counts as timed out.
    /// </summary>
    public static bool IsTimeout(WWW www)
    {
        if (!www.isDone)
        {
            return true;
        }
        return !string.IsNullOrEmpty(www.error) && www.error.IndexOf("timed out", StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
