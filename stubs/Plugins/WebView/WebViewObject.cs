// Stand-in for the native web view plug-in (WebViewObject): there is no browser here, so it prints what it would show.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	// The page's messages would come back through the callback; no page runs here to send any.
	public void Init(Action<string> callback)
	{
	}

	public void LoadURL(string url)
	{
		Debug.Log("[WebView] load " + url);
	}

	public void EvaluateJS(string js)
	{
		Debug.Log("[WebView] evaluate " + js);
	}

	public void SetVisibility(bool visible)
	{
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}
}
