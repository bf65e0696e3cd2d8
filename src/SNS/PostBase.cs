using UnityEngine;

namespace SNS
{
	/// <summary>
	/// SNS投稿用のボタンの基本クラス
	/// </summary>
	public abstract class PostBase : MonoBehaviour
	{
		[SerializeField]
		UI2DSprite	m_sprite;

		protected abstract string GetTrackPagePath();

		/// <summary>
		/// アプリのパッケージ名を取得
		/// </summary>
		/// <returns>アプリのパッケージ名</returns>
		protected abstract string GetPackageName();

		/// <summary>
		/// 投稿が成立しなかった時の文字列を取得
		/// </summary>
		/// <returns></returns>
		protected abstract string GetFailureText();

		/// <summary>
		/// 投稿処理の実装
		/// </summary>
		/// <param name="message">投稿メッセージ</param>
		/// <param name="onPosted">投稿完了時のコールバック</param>
		/// <param name="onFailed">投稿失敗時のコールバック</param>
		protected abstract void PostImpl(string message, System.Action onPosted, System.Action<string> onFailed);

		/// <summary>
		/// SNSのアプリが起動されてるかチェック
		/// </summary>
		/// <returns></returns>
		public abstract bool IsEnabled();

		/// <summary>
		/// ボタンの有効無効を反映
		/// </summary>
		public void Start()
		{
			// Without a sprite the whole button is hidden when unavailable; with one it stays
			// visible but grayed and untappable.
			if (m_sprite == null)
			{
				gameObject.SetActive(IsEnabled());
			}
			else
			{
				collider.enabled = IsEnabled();
				m_sprite.color = IsEnabled() ? Color.white : Color.gray;
			}
		}

		/// <summary>
		/// 投稿を行う
		/// </summary>
		/// <param name="message">投稿メッセージ</param>
		/// <param name="onPosted">投稿完了時のコールバック</param>
		/// <param name="onFailed">投稿失敗時のコールバック</param>
		public void Post(string message, System.Action onPosted = null, System.Action<string> onFailed = null)
		{
			// When unavailable, report the failure text, skip tracking and never call PostImpl.
			if (!IsEnabled())
			{
				if (onFailed != null)
				{
					onFailed(GetFailureText());
				}
				return;
			}

			// The page view is recorded before posting, whether or not the post completes.
			Native.TrackPageView(GetTrackPagePath());
			PostImpl(message, onPosted, onFailed);
		}

		public virtual string GetHashTag()
		{
			return Util.GetString("SNS_INVITE_HASHTAG");
		}

		/// <summary>
		/// インストール状態の取得
		/// </summary>
		/// <returns>指定したSNSがインストールされているかどうか</returns>
		public bool IsInstallPackage()
		{
			// An empty package name counts as installed, so such buttons always pass this check.
			if (string.IsNullOrEmpty(GetPackageName()))
			{
				return true;
			}

			return Native.CheckInstallPackage(GetPackageName());
		}
	}
}
