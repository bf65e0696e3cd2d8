/*
 * A banner loaded from a prefab under the given parent. It starts hidden; Show and Hide switch its
 * object, and its text and background color can be set at any time.
 */
using UnityEngine;

/// <summary>
/// Banner shown while another player takes their turn.
/// </summary>
public class OtherTurn : MonoBehaviour
{
	[SerializeField]
	private UILabel m_text;

	[SerializeField]
	private UISprite m_background;

	public static OtherTurn CreateOtherTurn(Transform parent)
	{
		OtherTurn otherTurn = null;
		Util.GetResourceObject(ref otherTurn, "Prefabs/Casino/OtherTurn", parent);
		otherTurn.transform.Initialize(parent);
		otherTurn.Hide();
		return otherTurn;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void SetText(string text)
	{
		m_text.text = text;
	}

	public void SetBackgroundColor(Color color)
	{
		m_background.color = color;
	}
}
