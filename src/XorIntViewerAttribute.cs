using System;

/// <summary>
/// Marks an XorInt field whose plain value an inspector may show.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class XorIntViewerAttribute : Attribute
{
}
