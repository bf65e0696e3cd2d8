using System;
using UnityEngine;

/// <summary>
/// The popup that shows a page of the game's site with a title; the page itself is WebViewManager's.
/// </summary>
public class WebViewPopup : Singleton<WebViewPopup>
{
	private static bool s_isOpen;

	private Action m_closeCallback;

	public static bool isOpen { get { return s_isOpen; } }

	public void Open(string url, string title, Action closeCallback = null, Action<string> callback = null)
	{
		s_isOpen = true;
		m_closeCallback = closeCallback;
		Singleton<WebViewManager>.I.Open(url, callback, true, OnClosed);
		Singleton<WebViewManager>.I.SetTitle(title);
	}

	public void Close()
	{
		if (!s_isOpen)
		{
			return;
		}
		Singleton<WebViewManager>.I.Close();
	}

	public void HandleTouchEvent()
	{
		Singleton<WebViewManager>.I.HandleTouchEvent();
	}

	private void OnClosed()
	{
		s_isOpen = false;
		var callback = m_closeCallback;
		m_closeCallback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
