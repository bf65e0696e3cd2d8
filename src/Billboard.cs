using UnityEngine;

/// <summary>
/// ビルボードの機能を提供するコンポーネント.
/// </summary>
public class Billboard : MonoBehaviour
{
	/// <summary>
	/// ビルボードの対象.
	/// </summary>
	public Transform	m_target;
	
	/// <summary>
	/// 毎フレーム通知.
	/// </summary>
	void Update()
	{
		// With no target the object keeps its last rotation.
		if (m_target == null)
		{
			return;
		}
		this.transform.LookAt(m_target.transform.position);
	}
}
