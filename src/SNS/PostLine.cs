/*
 * Share button that sends an invite through the native LINE post call. It is enabled only when the
 * package check passes. The message comes from the localized body template, filled with the
 * caller's text and a four-line block of store links.
 */
using System;
using UnityEngine;

namespace SNS
{
	/// <summary>
	/// Line投稿ボタンクラス
	/// </summary>
	public class PostLine : PostBase
	{
		protected override string GetTrackPagePath() { return "/sns/line"; }
		protected override string GetPackageName() { return "jp.naver.line.android"; }
		protected override string GetFailureText() { return Util.GetString("SNS_INVITE_RECOMMEND_INSTALL_LINE"); }

		protected override void PostImpl(string message, Action onPosted, Action<string> onFailed)
		{
			string postBody = Util.GetString("SNS_INVITE_BODY");
			
			string progressBarUrl = string.Empty;
			progressBarUrl = String.Format("{0}\n{1}\n{2}\n{3}", Util.GetString("PUB_STORE_URL_ANDROID_HEAD"), Util.GetString("PUB_STORE_URL_ANDROID"),
				Util.GetString("PUB_STORE_URL_IOS_HEAD"), Util.GetString("PUB_STORE_URL_IOS"));

			// In the body template, {0} receives the caller's message and {1} receives the
			// store-link block.
			string post_message = String.Format(postBody, message, progressBarUrl);
			
			// The native call receives onPosted and decides when to invoke it.
			Native.PostLine(post_message, onPosted);
		}

		public override bool IsEnabled() { return IsInstallPackage(); }
		public override string GetHashTag() { return string.Empty; }
	}
}
