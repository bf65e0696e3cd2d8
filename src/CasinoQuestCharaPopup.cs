/*
 * Shows a popup describing one character's casino quest: its goal text, progress bar, remaining
 * time, online game icon and reward. Show reads the quest records from ServerDataManager and fills
 * every widget. It then scales the popup in from zero. While the popup is active, Update refreshes
 * the countdown each frame. HandleTouchEvent must be fed input by the caller and needs SetCamera
 * first, because the button raycast uses m_cam. The Yes button posts a start request, whose
 * response is parsed back into ServerDataManager; the Yes and Close buttons both lead to Hide,
 * which scales the popup out and deactivates it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CasinoQuestCharaPopup : MonoBehaviour
{
	/// <summary>
	/// Frame height used while the quest is not started and the Yes button is visible; once the
	/// character has a user quest id, the shorter FRAME_HEIGHT_CHARENGE is used instead.
	/// </summary>
	private const int FRAME_HEIGHT_DEFAULT = 624;
	private const int FRAME_HEIGHT_CHARENGE = 548;
	
	private UserCasinoQuestChara     m_userCasinoQuestChara;
	private bool                     m_isShow;
	private Camera                   m_cam;

	[SerializeField]
	private Transform	m_transGameIcon;
	/// <summary>
	/// Icon instance created from a Resources prefab under m_transGameIcon; the next Show destroys
	/// it before loading a new one.
	/// </summary>
	private Transform	m_objGameIcon;

	[SerializeField]
	private UILabel		m_questText;
	[SerializeField]
	private UILabel		m_progressText;
	[SerializeField]
	private BarView		m_barView;
	[SerializeField]
	private Transform	m_transIconPlaying;
	[SerializeField]
	private Transform	m_btnYes;

	[SerializeField]
	private Transform	m_transReward;
	[SerializeField]
	private UI2DSprite	m_rewardImage;
	[SerializeField]
	private UILabel		m_rewardName;
	[SerializeField]
	private UILabel		m_rewardCount;

	[SerializeField]
	private Transform	m_transRewardAvatar;
	[SerializeField]
	private UI2DSprite	m_rewardAvatarImage;
	[SerializeField]
	private UILabel		m_rewardAvatarText;

	/// <summary>
	/// Limit and start time are kept in the same units as Util.UnixTimestamp, so UpdateLimitTime
	/// can subtract them directly; m_startedAt is 0 while the quest has not started.
	/// </summary>
	private int			m_limitTime;
	private int			m_startedAt;

	[SerializeField]
	private UILabel		m_limitTimeText;
    [SerializeField]
    private Sprite      m_imageMoney;
    [SerializeField]
    private Sprite      m_imageChip;
    [SerializeField]
    private UISprite    m_frame;
	
	public bool isShow
	{
		get { return m_isShow; }
	}
	
	public void SetCamera(Camera cam)
	{
		m_cam = cam;
	}
	
	public void Show(UserCasinoQuestChara userCasinoQuestChara)
	{
		m_userCasinoQuestChara = userCasinoQuestChara;
		m_isShow = true;

        CasinoQuest casinoQuest = ServerDataManager.I.GetCasinoQuest(m_userCasinoQuestChara.casinoQuestId);
		m_limitTime = casinoQuest.limitTime;

		// プレイ中表示
		int progressValue = 0;
		// A positive userCasinoQuestId means the quest is already running, so progress and start
		// time come from the user quest record, and the Yes button is hidden.
		if(m_userCasinoQuestChara.userCasinoQuestId > 0)
		{
			UserCasinoQuest userCasinoQuest = ServerDataManager.I.GetUserCasinoQuest(m_userCasinoQuestChara.userCasinoQuestId);
			if(string.IsNullOrEmpty(userCasinoQuest.progress) == false)
			{
				// An empty progress string counts as 0, and a non-numeric one makes int.Parse
				// throw.
				progressValue = int.Parse(userCasinoQuest.progress);
			}
			m_startedAt = userCasinoQuest.startedAt;
            m_transIconPlaying.gameObject.SetActive(true);
			m_btnYes.gameObject.SetActive(false);
            m_frame.height = FRAME_HEIGHT_CHARENGE;
        }
		else
		{
			// With no start time, UpdateLimitTime shows the full limit and does not count down.
			m_startedAt = 0;
            m_transIconPlaying.gameObject.SetActive(false);
			m_btnYes.gameObject.SetActive(true);
            m_frame.height = FRAME_HEIGHT_DEFAULT;
        }
		
		// クエストのタイトルはオンラインゲーム名を含んでいるので先に取得しておく
        string prefabPath = "Prefabs/View/Casino/OnlineGameIcon/" + (int)casinoQuest.onlineGameType;
		// The game name is looked up before the switch because both quest texts use it as the
		// first format argument.
		string onlineGameTypeString = Util.GetString("ONLINE_GAME_TYPE_" + (int)casinoQuest.onlineGameType);
			
		// クエスト
		float value = 0;
		switch(casinoQuest.type)
		{
			case CasinoQuest.Type.WinCount:
				// For WinCount the target comes from the quest master's parameters[0]; with target
				// 10 and progress 3 this shows "3/10" and a bar rate of 0.3.
				m_questText.text = string.Format(Util.GetString("CASINO_QUEST_TEXT_" + (int)casinoQuest.type), onlineGameTypeString, casinoQuest.parameters[0]);
				m_progressText.text = progressValue + "/" + casinoQuest.parameters[0];
				value = progressValue / float.Parse(casinoQuest.parameters[0]);
				m_barView.SetRate(value);
				break;
			case CasinoQuest.Type.WinChip:
				// For WinChip the target comes from this character's own parameters rather than
				// the quest's, so each character can have its own chip goal. Quest types other
				// than these two leave the texts and bar as they were.
				int targetChip = int.Parse(userCasinoQuestChara.parameters[0]);
				m_questText.text = string.Format(Util.GetString("CASINO_QUEST_TEXT_" + (int)casinoQuest.type), onlineGameTypeString, targetChip);
				m_progressText.text = progressValue + "/" + targetChip;
				value = progressValue / (float)targetChip;
				m_barView.SetRate(value);
				break;
		}

        // Called once here so the time is correct on the first frame, before Update takes over.
        UpdateLimitTime();

		// オンラインゲームアイコン差し替え
		if(m_objGameIcon != null)
		{
            // Destroying the previous icon keeps repeated Show calls from stacking icons under
            // m_transGameIcon.
            Destroy(m_objGameIcon.gameObject);
			m_objGameIcon = null;
		}
		GameObject prefab = (GameObject)Resources.Load(prefabPath);
		// If no prefab exists for this game type, the popup simply has no icon.
		if(prefab != null)
		{
			m_objGameIcon = ((GameObject)Instantiate(prefab)).GetComponent<Transform>();
			m_objGameIcon.parent = m_transGameIcon;
			m_objGameIcon.localPosition = Vector3.zero;
			m_objGameIcon.localScale = Vector3.one;
		}

		float imageSize = 1f;
		// Both reward panels are hidden first, and then the matching case turns one of them back
		// on, so an unknown reward type shows neither.
		m_transReward.gameObject.SetActive(false);
		m_transRewardAvatar.gameObject.SetActive(false);
		// 報酬
		switch(userCasinoQuestChara.reward.type)
		{
			case Reward.Type.Item:
				UserItem userItem = CasinoApp.I.GetUserItem(userCasinoQuestChara.reward.itemId);
				// Items take their sprite from Resources by item id and show a name and an "xN"
				// count aligned right, while money and chips show only a centred count.
				m_rewardImage.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + userCasinoQuestChara.reward.itemId);
				Util.AdjustUI2DSpriteSize(m_rewardImage, 1f);
				imageSize = 0.6f;  
				m_rewardName.text = userItem.name;
				m_rewardName.gameObject.SetActive(true);
				m_rewardCount.text = "x" + userCasinoQuestChara.reward.count;
				m_rewardCount.pivot = UIWidget.Pivot.Right;
				m_transReward.gameObject.SetActive(true);
				break;
            case Reward.Type.Money:
                m_rewardImage.sprite2D = m_imageMoney;
                Util.AdjustUI2DSpriteSize(m_rewardImage, 1f);
                imageSize = 0.6f;
                m_rewardName.gameObject.SetActive(false);
                m_rewardCount.text = userCasinoQuestChara.reward.count.ToString();
                m_rewardCount.pivot = UIWidget.Pivot.Center;
                m_transReward.gameObject.SetActive(true);
                break;
            case Reward.Type.Chip:
                m_rewardImage.sprite2D = m_imageChip;
                Util.AdjustUI2DSpriteSize(m_rewardImage, 1f);
                imageSize = 0.6f;
                m_rewardName.gameObject.SetActive(false);
                m_rewardCount.text = userCasinoQuestChara.reward.count.ToString();
                m_rewardCount.pivot = UIWidget.Pivot.Center;
				m_transReward.gameObject.SetActive(true);
				break;
			case Reward.Type.Avatar:
				// For avatar rewards, the count field carries the avatar number, which is turned
				// into a model id to pick the thumbnail.
				int avatarNo = userCasinoQuestChara.reward.count;
				int avatarModelId = ServerDataManager.I.GetAvatarModelId(avatarNo);
				// The thumbnail loads asynchronously, so it is resized in the callback once the
				// sprite is actually assigned.
				ResourceImage.SetAsyncImage(
					PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(),
					avatarModelId.ToString(),
					m_rewardAvatarImage,
                    () =>
                    {
                        Util.AdjustUI2DSpriteSize(m_rewardAvatarImage, 1f);
                    },
					null);
				m_transRewardAvatar.gameObject.SetActive(true);
				m_rewardAvatarText.text = string.Format(Util.GetString("AVATAR_NO"), avatarNo);
				break;
		}

        // 表示アニメーション
        gameObject.transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        // The popup grows from scale 0 to 1 over 333 ms with easeOutBack; Hide uses the same
        // duration.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 333f / 1000f, "easetype", iTween.EaseType.easeOutBack, "islocal", true));
    }
	
	private void UpdateLimitTime()
	{
		// 制限時間表示更新
		int limitTime = m_limitTime;
		if(m_startedAt > 0)
		{
            // Remaining time is limit minus elapsed time; with a limit of 3600 and a start 600
            // earlier, the label shows 3000, and after the limit passes it is clamped to 0.
            limitTime -= ((int)Util.UnixTimestamp - m_startedAt);
		}

        if (limitTime < 0)
        {
            limitTime = 0;
        }
		m_limitTimeText.text = Util.FormatTime(limitTime);
	}
	
	public void Hide()
	{
		m_isShow = false;
        // isShow turns false at once, while the object stays active until the shrink animation
        // ends. StartCoroutine needs this object to be active.
        StartCoroutine(HideCoroutine());
	}

    private IEnumerator HideCoroutine()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 333f / 1000f, "easetype", iTween.EaseType.easeInBack, "islocal", true));
        // The wait matches the tween time, so the object is deactivated only after it has shrunk
        // to zero.
        yield return new WaitForSeconds(333f / 1000f);
        gameObject.SetActive(false);
    }
	
	void Update()
	{
		UpdateLimitTime();
	}
	
	public bool HandleTouchEvent()
	{
		// Multi-touch input is ignored for buttons but still reported as handled.
		if(Input.touchCount > 1)
		{
			// ピンチ操作
			return true;
		}
		
		// タッチした瞬間
		if(Input.GetMouseButtonDown(0))
		{
			// The press only records which button was hit; the action runs on release, using
			// ButtonManager's stored hitButton.
			ButtonManager.I.Raycast(Input.mousePosition, m_cam);
		}
		
		// タッチして離した瞬間
		if(Input.GetMouseButtonUp(0))
		{
			Button btn = ButtonManager.I.hitButton;
			if(btn != null)
			{
				switch(btn.btnName)
				{
					case "BtnYes":
			            // The request is sent with the character record's id before the popup
			            // starts closing.
			            SendStartCasinoQuestChara(m_userCasinoQuestChara.id);
						Hide();
						break;
					case "BtnClose":
						Hide();
						// Only the close button returns false; every other path, including Yes,
						// returns true.
						return false;
				}
			}
		}
	
		return true;
	}

    private void SendStartCasinoQuestChara(int userCasinoQuestCharaId)
    {
        NetworkManager.I.Post(
            "/ajax/casinoquestchara/start",
            new string[] {"ucqcId", userCasinoQuestCharaId.ToString()},
            null,
            (Dictionary<string, object> dic) =>
            {
                // The start response updates both the user quest and the character record, so a
                // later Show of this character takes the started branch.
                ServerDataManager.I.ParseUserCasinoQuest(dic);
                ServerDataManager.I.ParseUserCasinoQuestChara(dic);
            },
            null,
            NetworkManager.RequestOptions.NONE,
            1f);
    }
}
