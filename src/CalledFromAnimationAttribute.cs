/*
 * Marker for methods only; it carries no data and adds no behaviour.
 */
using System;

/// <summary>
/// アニメーションから呼ばれる関数につける属性
/// </summary>
[AttributeUsage (AttributeTargets.Method)]
public class CalledFromAnimationAttribute : Attribute
{
    public CalledFromAnimationAttribute()
    {
    }
}
