/*
 * Switches between two alternative button visuals on the same object and passes a name to the
 * attached Button component. ButtonInit sets the first visual on; ChangeButton swaps them.
 */
using UnityEngine;


public class OnlinePokerButtonView : MonoBehaviour
{
	[SerializeField]
	private GameObject m_change;
	[SerializeField]
	private GameObject m_leaves;

	public void ButtonInit()
	{
		m_change.SetActive(true);
		m_leaves.SetActive(false);
	}

	public void ChangeButton()
	{
		if (m_change.activeSelf)
		{
			m_change.SetActive(false);
			m_leaves.SetActive(true);
		}
		else
		{
			m_leaves.SetActive(false);
			m_change.SetActive(true);
		}
	}

	public void SetButtonName(string name)
	{
		transform.GetComponent<Button>().SetBtnName(name);
	}
}
