using UnityEngine;

/// <summary>
/// Speech balloon effect holding one child object per action; only the chosen one is shown.
/// </summary>
public class FukidashiEffect : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_objects;

	public void ActiveObject(int index)
	{
		for (int i = 0; i < m_objects.Length; i++)
		{
			m_objects[i].SetActive(i == index);
		}
	}
}
