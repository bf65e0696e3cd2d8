/*
 * Small Vector3 helpers: add to y or z, and project a vector onto a plane given by its normal.
 */
using UnityEngine;

public static class Vector3Utils
{
    public static Vector3 AddY(this Vector3 v, float y)
    {
        return new Vector3(v.x, v.y + y, v.z);
    }

    /// <summary>
    /// Moves v along z by the z of add.
    /// </summary>
    public static Vector3 AddZ(this Vector3 v, Vector3 add)
    {
        return new Vector3(v.x, v.y, v.z + add.z);
    }

    public static Vector3 ProjectOnPlane(Vector3 v, Vector3 planeNormal)
    {
        float sqrMag = Vector3.Dot(planeNormal, planeNormal);
        // A near-zero normal would mean dividing by almost nothing, so v comes back unchanged.
        if (sqrMag < Mathf.Epsilon)
        {
            return v;
        }
        // The normal need not be unit length: v=(1,2,3), n=(0,2,0) gives sqrMag 4 and dot 4, so
        // v-(0,2,0)=(1,0,3).
        return v - planeNormal * (Vector3.Dot(v, planeNormal) / sqrMag);
    }
}
