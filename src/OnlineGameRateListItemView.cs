/*
 * Shows one game entry in a room list, filling one of seven inspector-configured layouts from the
 * game's parameter dictionary. Awake hides every layout and the lock, event and room-level
 * overlays. Init stores the game, then Activate picks a layout by type and friend-room flag, sets
 * its texts and sprites, names the button and chooses normal or event machine sprites. For
 * non-friend rooms Init also applies a level lock and may load an event emblem asynchronously.
 * SetCamera passes one camera to the lock texts and to the texts of every layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class OnlineGameRateListItemView : MonoBehaviour
{
	/// <summary>
	/// Per-type background colour, looked up in Activate for games that are neither slots nor event
	/// rooms.
	/// </summary>
	[Serializable]
	private class ResourceInfo
	{
		public OnlineGame.Type type;
		public Color  color  = Color.white;
	}

	[SerializeField]
	private List<ResourceInfo> m_resources = new List<ResourceInfo>();

	/// <summary>
	/// Layout with upper and lower title/value pairs and a play button label.
	/// </summary>
	[Serializable]
	private class Pattern1
	{
		public GameObject root;
		public exSpriteFont overTitle;
		public exSpriteFont overText;
		public exSpriteFont underTitle;
		public exSpriteFont underText;
		public exSpriteFont buttonText;

		public void SetCamera(Camera camera)
		{
			overTitle.renderCamera   = camera;
			overText.renderCamera    = camera;
			underTitle.renderCamera  = camera;
			underText.renderCamera   = camera;
			buttonText.renderCamera  = camera;
		}

		/// <summary>
		/// The upper pair takes the first key present of maxChip, bet and cost; the lower pair
		/// takes the first of minBet, reward and rewards. A dictionary holding bet 100 and cost 50
		/// shows the bet title with FormatNumber(100), and a group with no key present shows
		/// dashes. param must not be null, since ContainsKey is called on it.
		/// </summary>
		public virtual void SetParameter(OnlineGame onlineGame, Dictionary<string, object> param)
		{
			Color defaultColor = new Color(0x64/255.0f, 0x32/255.0f, 0x1E/255.0f);
			// Event rooms swap fill and outline, giving default-coloured text with a white outline
			// instead of white text with a default-coloured outline.
			overTitle.outlineColor = onlineGame.HasEventRoom() == false ? defaultColor : Color.white;
			overTitle.topColor = overTitle.botColor = (onlineGame.HasEventRoom() == false ? Color.white : defaultColor);
			underTitle.outlineColor = onlineGame.HasEventRoom() == false ? defaultColor : Color.white;
			underTitle.topColor = underTitle.botColor = (onlineGame.HasEventRoom() == false ? Color.white : defaultColor);
			if( param.ContainsKey("maxChip"))
			{
				overTitle.text = Util.GetString("GAME_MENU_TEXT_MAXCHIP");
				overText.text  = Util.FormatNumber(Util.ParseLong(param, "maxChip"));
			}
			else if( param.ContainsKey("bet"))
			{
				overTitle.text = Util.GetString("GAME_MENU_TEXT_BET");
				overText.text  = Util.FormatNumber(Util.ParseLong(param, "bet"));
			}
			else if( param.ContainsKey("cost"))
			{
				overTitle.text = Util.GetString("GAME_MENU_TEXT_COST");
				overText.text  = Util.FormatNumber(Util.ParseLong(param, "cost"));
			}
			else
			{
				overTitle.text = "-";
				overText.text  = "-";
			}

			if( param.ContainsKey("minBet"))
			{
				underTitle.text = Util.GetString("GAME_MENU_TEXT_MINBET");
				underText.text  = Util.FormatNumber(Util.ParseLong(param, "minBet"));
			}
			else if( param.ContainsKey("reward"))
			{
				underTitle.text = Util.GetString("GAME_MENU_TEXT_REWARD");
				underText.text  = Util.FormatNumber(Util.ParseLong(param, "reward"));
			}
			else if (param.ContainsKey("rewards"))
			{
				underTitle.text = Util.GetString("GAME_MENU_TEXT_REWARDs");
				underText.text  = Util.FormatNumber(Util.ParseLong(param, "rewards"));
			}
			else
			{
				underTitle.text = "-";
				underText.text  = "-";
			}

			buttonText.text = Util.GetString("ONLINE_CASINO_PLAY_BTN_LABEL");
		}

		/// <summary>
		/// Empty here; Pattern3 overrides it to release its title sprite.
		/// </summary>
		public virtual void Clear()
		{
		}
	}

	[Serializable]
	private class Pattern2
	{
		public GameObject root;
		public exSpriteFont mainText;
		public exSpriteFont buttonText;

		public void SetCamera(Camera camera)
		{
			mainText.renderCamera  = camera;
			buttonText.renderCamera  = camera;
		}

		/// <summary>
		/// Uses the same key priorities as Pattern1 but has no titles: the minBet group goes to the
		/// main text and the maxChip group to the button text.
		/// </summary>
		public void SetParameter(OnlineGame onlineGame, Dictionary<string, object> param)
		{
			if( param.ContainsKey("minBet"))
			{
				mainText.text  = Util.FormatNumber(Util.ParseLong(param, "minBet"));
			}
			else if (param.ContainsKey("reward"))
			{
				mainText.text  = Util.FormatNumber(Util.ParseLong(param, "reward"));
			}
			else if (param.ContainsKey("rewards"))
			{
				mainText.text  = Util.FormatNumber(Util.ParseLong(param, "rewards"));
			}
			else
			{
				mainText.text = "-";
			}

			if( param.ContainsKey("maxChip"))
			{
				buttonText.text  = Util.FormatNumber(Util.ParseLong(param, "maxChip"));
			}
			else if( param.ContainsKey("bet"))
			{
				buttonText.text  = Util.FormatNumber(Util.ParseLong(param, "bet"));
			}
			else if( param.ContainsKey("cost"))
			{
				buttonText.text  = Util.FormatNumber(Util.ParseLong(param, "cost"));
			}
			else
			{
				buttonText.text = "-";
			}
		}

		public void Clear()
		{
		}
	} 

	/// <summary>
	/// Friend-room variant of Pattern1 that adds the game title image.
	/// </summary>
	[Serializable]
	private class Pattern3 : Pattern1
	{
		public SpriteRenderer gameTextImage;
		public override void SetParameter(OnlineGame onlineGame, Dictionary<string, object> param)
		{
			base.SetParameter(onlineGame, param);
			gameTextImage.sprite = OnlineGame.GetGameTextImage(onlineGame.type, onlineGame.HasEventRoom());
			// Overwrites the play label that the base method has just set.
			buttonText.text = Util.GetString("ONLINE_CASINO_PLAY_FRIEND_BTN_LABEL");
		}

		public override void Clear()
		{
			base.Clear();
			if (gameTextImage != null)
			{
				gameTextImage.sprite = null;
			}
		}
	}

	/// <summary>
	/// Layout for the friend-room join entry; SetParameter ignores param and isEvent, showing only
	/// the game image and the join label.
	/// </summary>
	[Serializable]
	private class Pattern4
	{
		public GameObject root;
		public SpriteRenderer gameImage;
		public exSpriteFont buttonText;

		public void SetCamera(Camera camera)
		{
			buttonText.renderCamera  = camera;
		}

		public virtual void SetParameter(OnlineGame.Type type, Dictionary<string, object> param, bool isEvent)
		{
			gameImage.sprite = OnlineGame.GetGameImage(type);
			buttonText.text = Util.GetString("ONLINE_CASINO_PLAY_FRIEND_JOIN_BTN_LABEL");
		}

		public virtual void Clear()
		{
			if (gameImage != null)
			{
				gameImage.sprite = null;
			}
		}
	}

	[Serializable]
	private class Pattern5 : Pattern4
	{
		public SpriteRenderer gameTextImage;

		/// <summary>
		/// Does not call the base method. It sets the game image itself, adds the title image
		/// chosen by the event flag and uses the friend-room play label.
		/// </summary>
		public override void SetParameter(OnlineGame.Type type, Dictionary<string, object> param, bool isEvent)
		{
			gameImage.sprite = OnlineGame.GetGameImage(type);
			gameTextImage.sprite = OnlineGame.GetGameTextImage(type, isEvent);
			buttonText.text = Util.GetString("ONLINE_CASINO_PLAY_FRIEND_BTN_LABEL");
		}

		public override void Clear()
		{
			base.Clear();
			if (gameTextImage != null)
			{
				gameTextImage.sprite = null;
			}
		}
	}

	/// <summary>
	/// Slot layout that has only a play label.
	/// </summary>
	[Serializable]
	private class Pattern6
	{
		public GameObject root;
		public exSpriteFont buttonText;

		public void SetCamera(Camera camera)
		{
			buttonText.renderCamera  = camera;
		}

		public virtual void SetParameter()
		{
			buttonText.text = Util.GetString("ONLINE_CASINO_SLOT_PLAY_BTN_LABEL");
		}
	}

	//daifugo用
	[Serializable]
	private class Pattern7
	{
		public GameObject root;
		public exSpriteFont mainText;


		public void SetCamera(Camera camera)
		{
			mainText.renderCamera  = camera;
		}
		/// <summary>
		/// Reads only the bet key, converted with ConvertLong rather than ParseLong; a missing bet
		/// shows a dash.
		/// </summary>
		public void SetParameter(OnlineGame onlineGame, Dictionary<string, object> param)
		{
			object bet;
			if( param.TryGetValue("bet", out bet))
			{
				mainText.text  = Util.FormatNumber(Util.ConvertLong(bet));
			}
			else
			{
				mainText.text = "-";
			}
		}
	}

	[SerializeField]
	private Button m_button;

	[SerializeField]
	private SpriteRenderer m_bg;

	[SerializeField]
	private SpriteRenderer m_eventImage;
	
	[SerializeField]
	public SpriteRenderer m_roomLevelImage;

	/// <summary>
	/// The collider's object is shown when the player's level is below the game's unlock level.
	/// </summary>
	[SerializeField]
	private BoxCollider m_lockCollider;

	[SerializeField]
	private exSpriteFont m_lockLevelText;

	[SerializeField]
	private exSpriteFont m_lockText;

	[SerializeField]
	private Pattern1 m_pattern1;

	[SerializeField]
	private Pattern2 m_pattern2;

	[SerializeField]
	private Pattern3 m_pattern3;

	[SerializeField]
	private Pattern4 m_pattern4;

	[SerializeField]
	private Pattern5 m_pattern5;

	[SerializeField]
	private Pattern6 m_pattern6;
	
	[SerializeField]
	private Pattern7 m_pattern7;

	[SerializeField]
	private SpriteRenderer m_frameRenderer;

	[SerializeField]
	private GameObject m_bgPatternRenderer;

	private OnlineGame m_onlineGame;

	public OnlineGame OnlineGame
	{
		get
		{
			return m_onlineGame;
		}
	}

	private OnlineGame.Type m_type;

	public OnlineGame.Type type
	{
		get
		{
			return m_type;
		}
	}

	private bool m_isFriendRoom = false;

	public bool isFriendRoom
	{
		get
		{
			return m_isFriendRoom;
		}
	}

	/// <summary>
	/// Starts with every overlay and layout hidden, so only the layout that Activate enables is
	/// visible.
	/// </summary>
	private void Awake()
	{
		ActiveLock(false);
		ActiveEvent(false);
		ActiveRoomLevel(false);
		m_pattern1.root.SetActive(false);
		m_pattern2.root.SetActive(false);
		m_pattern3.root.SetActive(false);
		m_pattern4.root.SetActive(false);
		m_pattern5.root.SetActive(false);
		m_pattern6.root.SetActive(false);
		m_pattern7.root.SetActive(false);
	}

	private void ActiveLock(bool isActive)
	{
		if (m_lockCollider != null)
		{
			m_lockCollider.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Event and room-level visibility toggles the renderer's parent object, not the renderer
	/// itself.
	/// </summary>
	private void ActiveEvent(bool isActive)
	{
		if (m_eventImage != null)
		{
			m_eventImage.transform.parent.gameObject.SetActive(isActive);
		}
	}

	private void ActiveRoomLevel(bool isActive)
	{
		if (m_roomLevelImage != null)
		{
			m_roomLevelImage.transform.parent.gameObject.SetActive(isActive);
		}
	}

	public void SetCamera(Camera camera)
	{
		m_lockText.renderCamera  = camera;
		m_lockLevelText.renderCamera = camera;
		m_pattern1.SetCamera(camera);
		m_pattern2.SetCamera(camera);
		m_pattern3.SetCamera(camera);
		m_pattern4.SetCamera(camera);
		m_pattern5.SetCamera(camera);
		m_pattern6.SetCamera(camera);
		m_pattern7.SetCamera(camera);
	}

	/// <summary>
	/// Type-only entry: no game record is stored and Activate gets a null dictionary, so the
	/// non-event machine sprites are chosen.
	/// </summary>
	public void Init(OnlineGame.Type type, int index)
	{
		m_type = type;
		Activate(index);
	}

	public void Init(OnlineGame onlineGame, int index, bool isFriendRoom = false)
	{
		m_onlineGame = onlineGame;
		m_type = onlineGame.type;
		m_isFriendRoom = isFriendRoom;

		// Activate runs after the fields above are set because it reads type, isFriendRoom and
		// OnlineGame.
		Activate(index, onlineGame.parameters);

		if (m_isFriendRoom == false)
		{
			m_lockLevelText.text = onlineGame.unlockLevel.ToString();
			// The lock shows while the user's level is below unlockLevel: level 5 against
			// unlockLevel 10 locks, level 10 does not.
			ActiveLock(Singleton<ServerDataManager>.I.user.level < onlineGame.unlockLevel);
			// The emblem loads only after the tutorial, for an open effect flagged to use an icon;
			// the callback skips a view destroyed in the meantime.
			if (Singleton<TutorialManager>.I.IsEndTutorial() && onlineGame.gameStartEffect != null && onlineGame.gameStartEffect.IsOpen() && onlineGame.gameStartEffect.isUseIcon)
			{ // spriteアイコンを取得
				string AssetName = PartialAssetBundleLabel.Sprites__OnlineCasino__Emblem__.ToString()
					+ onlineGame.gameStartEffect.name;
				Singleton<ResourceManager>.I.LoadAsync<Sprite>(AssetName, onlineGame.gameStartEffect.name, (sprite) =>
				{
					if (this != null && m_eventImage != null)
					{
						ActiveEvent(true);
						m_eventImage.sprite = sprite;
					}
				});
			}
		}
	}

	/// <summary>
	/// The resource path is built from the enum's integer value, so value 2 gives roomlevel2.
	/// </summary>
	private Sprite LoadRoomLevel(OnlineGame.RoomLevel roomLevel)
	{
		return Singleton<ResourceManager>.I.Load<Sprite>(string.Format("Sprites/OnlineCasino/RoomLevel/roomlevel{0}", (int)roomLevel));
	}

	private void Activate(int index, Dictionary<string, object> parameter = null)
	{
		// FriendRoomJoin is checked before the friend-room flag, so it uses Pattern4 in either
		// case.
		if (type == OnlineGame.Type.FriendRoomJoin)
		{
			m_pattern4.root.SetActive(true);
			m_pattern4.SetParameter(m_type, parameter, false);
		}
		else if (isFriendRoom == false)
		{
			switch (type)
			{
			case OnlineGame.Type.Reversi:
			case OnlineGame.Type.PutterGolf:
				ActiveRoomLevel(true);
				m_roomLevelImage.sprite = LoadRoomLevel(OnlineGame.roomLevel);
				m_pattern2.root.SetActive(true);
				m_pattern2.SetParameter(OnlineGame, parameter);
				break;

			case OnlineGame.Type.Slot:
				ActiveRoomLevel(false);
				m_pattern6.root.SetActive(true);
				m_pattern6.SetParameter();
				break;

			case OnlineGame.Type.Daifugo:
				ActiveRoomLevel(true);
				m_roomLevelImage.sprite = LoadRoomLevel(OnlineGame.roomLevel);
				m_pattern7.root.SetActive(true);
				m_pattern7.SetParameter(OnlineGame, parameter);
				break;
			default:
				ActiveRoomLevel(true);
				m_roomLevelImage.sprite = LoadRoomLevel(OnlineGame.roomLevel);
				m_pattern1.root.SetActive(true);
				m_pattern1.SetParameter(OnlineGame, parameter);
				break;
			}
		}
		else
		{
			// In friend rooms DrawPoker, Reversi, PutterGolf and TexasHoldEm use Pattern3; every
			// other type uses Pattern5 with the event flag from the stored game.
			switch (type)
			{
			case OnlineGame.Type.DrawPoker:
			case OnlineGame.Type.Reversi:
			case OnlineGame.Type.PutterGolf:
			case OnlineGame.Type.TexasHoldEm:
				m_pattern3.root.SetActive(true);
				m_pattern3.SetParameter(OnlineGame, parameter);
				break;

			default:
				m_pattern5.root.SetActive(true);
				m_pattern5.SetParameter(m_type, parameter,m_onlineGame.HasEventRoom());
				break;
			}			
		}

		// Button name is BtnPlayGame_ followed by the index, for example BtnPlayGame_3.
		m_button.SetBtnName(string.Format("BtnPlayGame_{0}", index));
		// A missing game record counts as non-event.
		if (m_onlineGame == null || !m_onlineGame.HasEventRoom())
		{
			string machineBgSpriteName = "machine_back2";
			// Slots keep their background colour and, when a game record exists, use a per-id
			// sprite name: id 12 gives machine_back2_12. Other types take the colour registered
			// for their type, if one exists.
			bool isSlots = type == OnlineGame.Type.Slot;
			if (!isSlots) {
				ResourceInfo resource = m_resources.Find(x => x.type == type);
				if (resource != null) {
					m_bg.color = resource.color;
				}
			} else if (OnlineGame != null) {
				machineBgSpriteName = string.Format("machine_back2_{0}", OnlineGame.id);
			}
			m_frameRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back1");
			m_bg.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, machineBgSpriteName);
			m_bgPatternRenderer.gameObject.SetActive(true);
		}
		else
		{
			// Event rooms reset the colour to white, use the event machine sprites and hide the
			// background pattern.
			m_bg.color = Color.white;
			m_frameRenderer.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back_event1");
			m_bg.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back_event3");
			m_bgPatternRenderer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Releases sprite references. Pattern3 and Pattern5 clear their title image and their base
	/// images. Pattern6 and Pattern7 have no Clear and hold only texts.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (m_bg != null)
		{
			m_bg.sprite = null;
		}
		if (m_frameRenderer != null)
		{
			m_frameRenderer.sprite = null;
		}
		if (m_eventImage != null)
		{
			m_eventImage.sprite = null;
		}
		if (m_roomLevelImage != null)
		{
			m_roomLevelImage.sprite = null;
		}

		m_pattern1.Clear();
		m_pattern2.Clear();
		m_pattern3.Clear();
		m_pattern4.Clear();
		m_pattern5.Clear();
	}
}
