/*
 * Mail invite button. GetPackageName is empty, so IsInstallPackage returns true and the button
 * stays enabled. It opens the native mailer with the localized title and description plus the
 * message. onPosted is then invoked right after the launch call returns.
 */
using System;
using UnityEngine;

namespace SNS
{
	/// <summary>
	/// メール投稿ボタンクラス
	/// </summary>
	public class PostMail : PostBase
	{
		protected override string GetTrackPagePath() { return "/sns/mail"; }
		/// <summary>
		/// The empty name makes IsInstallPackage skip the native install check.
		/// </summary>
		protected override string GetPackageName() { return string.Empty; }
		protected override string GetFailureText() { return string.Empty; }

		protected override void PostImpl(string message, Action onPosted, Action<string> onFailed)
		{
			var title = string.Empty;
			var description = string.Empty;

			title = Util.GetString("SNS_INVITE_MAIL_TITLE");
			description = Util.GetString("SNS_INVITE_MAIL_DESCRIPTION");
 
			Native.LaunchMailerInvitation(title, description, message);
			if (onPosted != null)
			{
				onPosted();
			}
		}

		public override bool IsEnabled() { return IsInstallPackage(); }
		public override string GetHashTag() { return string.Empty; }
	}
}
