/*
 * Slides a panel between a hidden spot 300 units to the left and its shown spot, and shows or
 * hides its button. Init must come first: it stores the parent view, runs the Clear and Reset
 * hooks, and snaps the panel to the hidden spot without a tween.
 */
using UnityEngine;

/// <summary>
/// Ranking panel that slides in from the left of a game screen; its button stays visible while the
/// panel is closed.
/// </summary>
public class GamePanelViewBase : MonoBehaviour
{
	private readonly Vector3 showPosition = new Vector3(0f, 0f, 0f);
	private readonly Vector3 hidePosition = new Vector3(-300f, 0f, 0f);

	[SerializeField]
	protected GameObject m_button = null;

	protected GameRankingView m_parentView = null;
	private bool m_isOpen = false;

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public virtual void Init(GameRankingView parent)
	{
		m_parentView = parent;
		Clear();
		Reset();
		transform.localPosition = hidePosition;
	}

	public virtual void Clear()
	{
	}

	public virtual void Reset()
	{
		m_isOpen = false;
	}

	public virtual void Show()
	{
		// isOpen turns true at once, before the 0.3 second local-space tween has finished.
		m_isOpen = true;
		iTween.MoveTo(gameObject, iTween.Hash("position", showPosition, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
	}

	public virtual void Hide()
	{
		m_isOpen = false;
		iTween.MoveTo(gameObject, iTween.Hash("position", hidePosition, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
	}

	public void ShowButton()
	{
		if (m_button != null)
		{
			m_button.SetActive(true);
		}
	}

	public void HideButton()
	{
		if (m_button != null)
		{
			m_button.SetActive(false);
		}
	}

	protected virtual void LateUpdate()
	{
	}

	/// <summary>
	/// Drops the parent reference so a destroyed panel holds no link to it.
	/// </summary>
	protected virtual void OnDestroy()
	{
		m_parentView = null;
	}
}
