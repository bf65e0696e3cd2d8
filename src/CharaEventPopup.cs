/*
 * Shows a popup with a character, a speech bubble and a money reward message. Open fills the texts
 * and creates the secretary character view asynchronously; once the view exists it activates this
 * object, and Open then fires the open animation trigger. Close fires the close animation trigger.
 * m_isOpen keeps Open and Close from running twice in a row.
 */
using UnityEngine;

public class CharaEventPopup : MonoBehaviour
{
	/// <summary>
	/// UIカメラ
	/// </summary>
	private Camera m_camera = null;

	//表示中かどうか
	private bool m_isOpen = false;

	/// <summary>
	/// 吹き出し用テキスト
	/// </summary>
	[SerializeField]
	private UILabel m_textFukidashi = null;

	[SerializeField]
	private GameObject m_charaRoot = null;
	private SecretaryCharaView m_secretaryCharaView = null;

	[SerializeField]
	private Animator m_animator = null;

	[SerializeField]
	private Animation m_animationRewardPopup = null;
	[SerializeField]
	private UILabel m_textReward = null;
	
	//表示中かどうか
	public bool isOpen
	{
		get { return m_isOpen;}
	}

	public void Open(int money)
	{
		if(m_isOpen)
		{
			return;
		}

		// The reward part stays hidden until OpenRewardPopup shows it.
		m_animationRewardPopup.gameObject.SetActive(false);

		m_isOpen = true;
		
		//吹き出しのテキストを非表示状態で設定する
		m_textFukidashi.text = string.Format(Util.GetString("CHARA_EVENT_ACHIEVEMENT_MESSAGE"));
		
		//キャラクターのビューを作る
		m_secretaryCharaView = SecretaryCharaView.Create(m_charaRoot.transform);
		// This object is activated and given its animator only after the character view finishes
		// loading.
		m_secretaryCharaView.InitAsync((instantiatedView) => {
			gameObject.SetActive(true);
			instantiatedView.SetAnimator<SecretaryCharaAnimator>();
		});

		// For example, money 500 shows "500" followed by the localized unit string.
		m_textReward.text = money.ToString() + Util.GetString("UNIT_MONEY");
		
		//ポップの中身を表示するアニメーション再生
		m_animator.SetTrigger("OpenPersonAchievement");
		
		//音を鳴らす
		Singleton<SoundManager>.I.PlaySound(504);
	}
	public void Close()
	{
		if(false == m_isOpen)
		{
			return;
		}

		m_isOpen = false;

		///Animatorからフレームイベントが上げられていないときも一度だけ実行する
		Animator animator = GetComponent<Animator>();
		// The animator is enabled again here because CloseFrame disables it, which lets the close
		// trigger run.
		animator.enabled = true;

		m_animator.SetTrigger("ClosePersonAchievement");
	}

	public void CloseFrame()
	{
		///何度もイベントが呼ばれているので、Animatorを無効化する
		Animator animator = GetComponent<Animator>();
		animator.enabled = false;

		// Besides stopping the animator, this hides the Fukidashi child under Popup when Popup
		// exists.
		Transform popup = transform.FindChild("Popup");
		if(null != popup)
		{
			GameObject obj = popup.FindChild("Fukidashi").gameObject;
			if(null != obj)
			{
				obj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// アニメーション内から呼び出す
	/// 音を鳴らす
	/// </summary>
	/// <param name="sound">Sound.</param>
	private void PlaySound(int sound)
	{
		Singleton<SoundManager>.I.PlaySound(sound);
	}

	/// <summary>
	/// 演出用のアニメーション再生後に
	/// ポップを通常サイズに戻す
	/// </summary>
	private void ScaleOne()
	{
		transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// ポップを消去する
	/// </summary>
	private void Destroy()
	{
		// Destroys the whole popup GameObject, not just this component.
		GameObject.Destroy(transform.gameObject);
	}

	public void OpenRewardPopup()
	{
		// Activates the reward animation object before playing it, since Open hid it.
		m_animationRewardPopup.gameObject.SetActive(true);
		Util.PlayAnimation(m_animationRewardPopup);
	}
}
