using UnityEngine;

/// <summary>
/// A chip lying on a 3D bet table; a frozen chip no longer moves on its own.
/// </summary>
public class Chip3D : MonoBehaviour
{
	public bool freezed { get; private set; }

	public void Freeze()
	{
		freezed = true;
		var body = GetComponent<Rigidbody>();
		if (body != null)
		{
			body.isKinematic = true;
		}
	}
}
