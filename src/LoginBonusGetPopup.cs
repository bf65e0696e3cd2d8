/*
 * Reuses the one popup held by the login helper: Create fills it with the presents, the callback
 * and the count, shows it, and marks it open. HandleTouchEvent is meant to be polled while it is
 * shown, and a released OK button closes the popup. Close runs the completion callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the login bonus presents of the day; a tap on OK closes it and lets the login go on.
/// </summary>
public class LoginBonusGetPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel m_loginCountLabel;

	private List<UserPresent> m_presents;
	private Action m_onComplete;
	private bool m_isOpen;
	private bool m_isRare;
	private Camera m_camera;

	public bool isOpen { get { return m_isOpen; } }

	public List<UserPresent> presents { get { return m_presents; } }

	public bool isRare { get { return m_isRare; } }

	public static LoginBonusGetPopup Create(LoginAndNewsHelper helper, List<UserPresent> presents, Action onComplete, int loginCount, bool isRare, List<long> showIds, List<Dictionary<string, object>> bundleIds, List<Dictionary<string, object>> texts)
	{
		var popup = helper.loginBonusGetPopup;
		popup.m_presents = presents;
		popup.m_onComplete = onComplete;
		popup.m_isRare = isRare;
		if (popup.m_loginCountLabel != null)
		{
			popup.m_loginCountLabel.text = loginCount.ToString();
		}
		// The camera comes from the popup's parents; HandleTouchEvent falls back to the main
		// camera when none is found.
		popup.m_camera = popup.GetComponentInParent<Camera>();
		popup.gameObject.SetActive(true);
		popup.m_isOpen = true;
		return popup;
	}

	public void HandleTouchEvent(ResortControllerAbstruct resort)
	{
		if (!m_isOpen)
		{
			return;
		}
		var camera = m_camera != null ? m_camera : Camera.main;
		var button = camera != null ? Singleton<ButtonManager>.I.GetReleasedButton(camera) : null;
		if (button != null && button.btnName == "BtnOK")
		{
			Close();
		}
	}

	public void Close()
	{
		m_isOpen = false;
		gameObject.SetActive(false);
		// The callback is cleared before it is called, so a second Close, even one made from
		// inside the callback, never runs it again.
		var onComplete = m_onComplete;
		m_onComplete = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
