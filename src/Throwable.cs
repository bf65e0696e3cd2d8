using System.Collections;
using UnityEngine;

/// <summary>
/// Something thrown at a target; the subclass gives the flight.
/// </summary>
public abstract class Throwable : MonoBehaviour
{
	private Vector3 m_currentTarget;

	public Vector3 CurrentTarget { get { return m_currentTarget; } }

	/// <summary>
	/// Throws at target; the coroutine ends when the flight does.
	/// </summary>
	public Coroutine ThrowAt(Vector3 target)
	{
		m_currentTarget = target;
		return StartCoroutine(ThrowAtImpl());
	}

	protected abstract IEnumerator ThrowAtImpl();
}
