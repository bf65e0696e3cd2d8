/*
 * A name entry panel. Open activates it and animates it in; the buttons and the input collider
 * stay disabled until the animation ends. Close animates it out and deactivates it when done. The
 * input's OnChange and OnSubmit hooks keep the hint text and the button mask in step with the
 * name's length, and OnSubmit first cuts the name to eight characters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChangeNamePopupView : MonoBehaviour 
{
	
	// 名前入力表示のテキスト	
	[SerializeField] private	BoxCollider	m_uiInputColliderChangeGame;
	[SerializeField] private	UIInput	m_uiInput;
	[SerializeField] private	UILabel	m_uiTextName;
	[SerializeField] private	Transform	m_transTouchText;
	[SerializeField] private	Transform	m_transBtnMask;
	[SerializeField] private	List<BoxCollider>	m_buttonColliders;
	private	bool	m_isOpen;
	
	public string uiTextName
	{
		get
		{
			// The name is read from the label with CR and LF removed and then trimmed, so a name
			// of only spaces counts as length 0.
			return m_uiTextName.text
				.Replace("\r", string.Empty)
				.Replace("\n", string.Empty).Trim();
		}
	}
	
	public bool	isOpen
	{
		get
		{
			return m_isOpen;
		}
	}
	
	public void Open()
	{
		if (m_isOpen) 
		{
			return;	
		}
		m_isOpen = true;
		gameObject.SetActive(true);
		// Colliders stay off during the opening animation and are turned back on in its callback.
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
		
		// m_isOpen clears at once, but the object is deactivated only when the reverse animation
		// finishes.
		m_isOpen = false;
		Util.PlayBackAnimation(animation, () => 
		{
			gameObject.SetActive(false);	
		});
	}
	
	private void EnabledButtonColliders(bool enabled)
	{
		foreach (BoxCollider boxCollider in m_buttonColliders) 
		{
			boxCollider.enabled = enabled;	
		}
		m_uiInputColliderChangeGame.enabled = enabled;
	}
	
	public void SetName(string name)
	{
		m_uiTextName.text = name;
		m_uiInput.defaultText = name;
		m_uiInput.value = name;
	}
	
	// Inputのテキストが変更があったとき
	public void OnChange()
	{
		CheckNameLength();
	}
	
	// 名前の入力が完了したとき('\r', '\n'を抜いた文字数例外を除く)
	public void OnSubmit()
	{
		TrimingText();
		CheckNameLength();
	}
	
	private void CheckNameLength()
	{
		var	nameLength = uiTextName.Length;
		// The touch hint shows only while the name is empty.
		if (nameLength > 0)
		{
			m_transTouchText.gameObject.SetActive(false);
		}
		else
		{
			m_transTouchText.gameObject.SetActive(true);
		}
		// The mask covers the button below two characters: "A" is masked, "AB" is not.
		if (nameLength < 2) {
			m_transBtnMask.gameObject.SetActive(true);
		} else {
			m_transBtnMask.gameObject.SetActive(false);
		}
	}
	
	// 決定ボタンを押す前に名前をトリムする
	public void TrimingText()
	{
		var	nameLength = uiTextName.Length;
		// Names longer than eight characters are cut to their first eight, counted after CR and LF
		// are removed and the name is trimmed. For example, a ten-character name keeps eight.
		if (nameLength > 8) {
			var	text = uiTextName.Substring(0, 8);
			m_uiInput.defaultText = text;
			m_uiInput.value = text;
		}

	}
}
