/*
 * Twitter share button that is always enabled. It builds the same invite text as the LINE button,
 * appends the hashtag and URL-escapes the result. It opens the app scheme URL if the install check
 * passes, and the web intent URL otherwise. onPosted is invoked right after the URL is opened.
 */
using System;
using UnityEngine;

namespace SNS
{
	/// <summary>
	/// Twitter投稿ボタンクラス
	/// </summary>
	public class PostTwitter : PostBase
	{
		private const string format_url = "https://twitter.com/intent/tweet?text={0}";
		private const string format_app = "twitter://post?message={0}";

		protected override string GetTrackPagePath() { return "/sns/twitter"; }
		/// <summary>
		/// The app scheme format with an empty message serves as the identifier passed to the
		/// install check.
		/// </summary>
		protected override string GetPackageName() { return string.Format(format_app, string.Empty); }
		protected override string GetFailureText() { return "Not available"; }

		protected override void PostImpl(string message, Action onPosted, Action<string> onFailed)
		{
			string postBody = Util.GetString("SNS_INVITE_BODY"); 
			string progressBarUrl = string.Empty;
			progressBarUrl = String.Format("{0}\n{1}\n{2}\n{3}", Util.GetString("PUB_STORE_URL_ANDROID_HEAD"), Util.GetString("PUB_STORE_URL_ANDROID"),
				Util.GetString("PUB_STORE_URL_IOS_HEAD"), Util.GetString("PUB_STORE_URL_IOS"));

			string post_message = String.Format(postBody, message, progressBarUrl);
			// Appends the localized hashtag from the base class after a space.
			post_message = post_message + " " + GetHashTag();

			// The same escaped text is used by both formats; only the target URL differs.
			string url = IsInstallPackage() ?
				string.Format(format_app , WWW.EscapeURL(post_message)) :
				string.Format(format_url, WWW.EscapeURL(post_message));

			Native.OpenURL(url);
			if (onPosted != null)
			{
				onPosted();
			}
		}

		public override bool IsEnabled() { return true; }
		public override string GetHashTag() { return base.GetHashTag(); }
	}
}
