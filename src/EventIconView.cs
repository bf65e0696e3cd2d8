/*
 * Base view for resort event icons: it exposes the icon transform, passes a button name to its
 * Button, and gives empty or null virtual hooks for subclasses to override.
 */
using UnityEngine;

public class EventIconView : ResortObjectView
{
	[SerializeField]
	protected Transform m_objIcon;
	[SerializeField]
	private Button m_button;

	public Transform objIcon
	{
		get { return m_objIcon; }
	}

	public virtual void SetBtnName (string name)
	{
		m_button.SetBtnName (name);
	}

	protected virtual void Awake ()
	{
	}

	public virtual CoinView GetCoinView ()
	{
		return null;
	}

	public virtual SurpriseView GetSurpriseView ()
	{
		return null;
	}

	public virtual void ShowEffect ()
	{
	}

	public virtual void HideEffect ()
	{
	}
}
