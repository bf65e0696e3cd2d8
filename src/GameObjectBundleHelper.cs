using UnityEngine;

/// <summary>
/// Instantiates the named prefabs of an asset bundle as children of this object, once.
/// </summary>
public class GameObjectBundleHelper : MonoBehaviour
{
	[SerializeField]
	private string m_label;

	[SerializeField]
	private string[] m_names;

	private bool m_isSet;

	public void SetBundle()
	{
		if (m_isSet)
		{
			return;
		}
		m_isSet = true;

		foreach (var name in m_names)
		{
			GameObject obj = null;
			var prefab = Singleton<AssetBundleManager>.I.Get<GameObject>(m_label, name);
			Util.InstantiateGameObject(ref obj, prefab, transform);
			obj.name = name;
		}
	}
}
