using System.Collections.Generic;

/// <summary>
/// A model keyed by an int primary key: the one-argument form of ModelInterface&lt;T, P&gt;.
/// </summary>
public interface ModelInterface<T> : ModelInterface<T, int>
{
}
