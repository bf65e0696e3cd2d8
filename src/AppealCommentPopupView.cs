/*
 * Shows and hides a comment-entry popup with an animation and normalizes the entered comment. The
 * comment is read from the label with line breaks removed and surrounding whitespace trimmed, and
 * on submit it is cut to 40 characters. A hint object is shown only while that text is empty.
 * Buttons and the input collider stay disabled while the open animation plays.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppealCommentPopupView : MonoBehaviour
{
	[SerializeField]
	private BoxCollider m_uiInputColliderAppealComment;

	[SerializeField]
	private UIInput m_uiInput;

	[SerializeField]
	private UILabel m_appealComment;

	[SerializeField]
	private Transform m_transTouchText;

	[SerializeField]
	private List<BoxCollider> m_buttonColliders;

	public string appealComment
	{
		// CR and LF are removed before trimming, so a comment made only of line breaks counts as
		// empty.
		get
		{
			return m_appealComment.text.Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();
		}
	}

	private bool m_isOpen;
	public bool isOpen
	{
		get
		{
			return m_isOpen;
		}
	}

	public void Open()
	{
		// The m_isOpen guard ignores repeated Open calls, and Close has the matching guard.
		if (m_isOpen)
		{
			return;
		}
		m_isOpen = true;

		gameObject.SetActive(true);

		EnabledButtonColliders(false);
		Util.PlayAnimation(animation, () =>
		{
			EnabledButtonColliders(true);
		});
	}
	public void Close()
	{
		if (!m_isOpen)
		{
			return;
		}
		m_isOpen = false;

		// Colliders are not disabled during the closing animation; the object is deactivated only
		// when it finishes.
		Util.PlayBackAnimation(animation, () =>
		{
			gameObject.SetActive(false);
		});
	}

	private void EnabledButtonColliders(bool enabled)
	{
		foreach (var item in m_buttonColliders)
		{
			item.enabled = enabled;
		}
		m_uiInputColliderAppealComment.enabled = enabled;
	}

	/// <summary>
	/// Sets the label and both input values so the field starts with the given comment.
	/// </summary>
	public void SetAppealComment(string comment)
	{
		m_appealComment.text = comment;
		m_uiInput.defaultText = comment;
		m_uiInput.value = comment;
	}

	#region テキストの入力
	public void OnChange()
	{
		CheckNameLength();
	}

	public void OnSubmit()
	{
		TrimingText();
		CheckNameLength();
	}

	private void CheckNameLength()
	{
		var inputLength = appealComment.Length;
		if (inputLength > 0)
		{
			m_transTouchText.gameObject.SetActive(false);
		}
		else
		{
			m_transTouchText.gameObject.SetActive(true);
		}
	}

	public void TrimingText()
	{
		var inputLength = appealComment.Length;
		//最大文字数を超えていたら強制的に最大文字数まで切る。（特殊文字などの場合の対処のための処理。）
		if (inputLength > 40)
		{
			var resultString = appealComment.Substring(0, 40);
			m_uiInput.defaultText = resultString;
			m_uiInput.value = resultString;
		}
	}
	#endregion


}
