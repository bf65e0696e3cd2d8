using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Line numbers beside the reels; those up to the number of lines bet are lit.
/// </summary>
public class SideNumbersController : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> m_activeNumbers = new List<GameObject>();

	[SerializeField]
	private List<GameObject> m_inactiveNumbers = new List<GameObject>();

	public void ActiveNumbers(int lastIndex)
	{
		for (int i = 0; i < m_activeNumbers.Count; i++)
		{
			m_activeNumbers[i].SetActive(i <= lastIndex);
		}
		for (int i = 0; i < m_inactiveNumbers.Count; i++)
		{
			m_inactiveNumbers[i].SetActive(lastIndex < i);
		}
	}
}
