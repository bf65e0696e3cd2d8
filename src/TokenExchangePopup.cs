/*
 * Runs the popup for exchanging casino chips for one reward. It opens by posting getinfo for the
 * reward, and it is not set up until the response arrives and _EndPost runs. _EndPost fills the
 * title and prize image, then works out how many copies the user can buy. That count is capped at
 * 50, by the remaining exchange limit, and by the running chip total. A slider and plus/minus
 * buttons choose a count between 1 and that maximum, and each choice shows its cumulative cost.
 * HandleTouchEvent must be fed input each frame and needs SetCamera to be called first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// トークン交換ポップアップ.
/// </summary>
public class TokenExchangePopup : MonoBehaviour
{
	/// <summary>ドラッグ状態</summary>
	private enum eDragState
	{
		/// <summary>
		/// Knob can be picked up.
		/// </summary>
		None,
		/// <summary>
		/// Knob follows the pointer until the button is released.
		/// </summary>
		Dragging,
		/// <summary>
		/// Only one count is possible, so dragging is never started.
		/// </summary>
		Cannot
	}

	/// <summary>交換数の最大値.</summary>
	private const int kMaxExchange = 50;

	/// <summary>レバーのポジションオフセット.</summary>
	private const float kPosOffset = 0.0765625f;

	/// <summary>建造物景品の画像の位置.</summary>
	private const float IMAGE_POSITION_BUILDING = -20f;

	/// <summary>アイテム景品の画像の位置.</summary>
	private const float IMAGE_POSITION_ITEM = 9.5f;

	/// <summary>遷移先の画像アスペクト比調整用.</summary>
	private const float IMAGE_ASPECT = 1f;

	[SerializeField]
	private RewardInfo m_rewardInfo;

	[SerializeField]
	private CasinoReward m_casinoReward;

	/// <summary>
	/// Set by Open and cleared by Close. Open and Close each ignore a repeated call while the flag
	/// already shows that state.
	/// </summary>
	private bool m_isOpen;

	/// <summary>
	/// True while the getinfo request is pending. Close is refused during that time.
	/// </summary>
	private bool m_isSending;

	private bool m_isGet;

	[SerializeField]
	private UI2DSprite m_TitleIcon;

	[SerializeField]
	private UILabel m_TitleLabel;

	[SerializeField]
	private Sprite[] m_RewardIcon;

	[SerializeField]
	private Sprite[] m_BuildingIcon;

	[SerializeField]
	private UI2DSprite m_PrizeImage;

	[SerializeField]
	private UILabel m_CountExchangeLabel;

	[SerializeField]
	private UILabel m_CountHaveLabel;

	[SerializeField]
	private Transform m_SliderMinusTrans;

	[SerializeField]
	private Transform m_SliderPlusTrans;

	[SerializeField]
	private Transform m_SliderKnobTrans;

	[SerializeField]
	private UILabel m_ChipLabel;

	[SerializeField]
	private UILabel m_CostLabel;

	[SerializeField]
	private GameObject m_PopupObject;

	/// <summary>
	/// Scale applied to non-building prize images once they have loaded.
	/// </summary>
	private Vector3 m_spriteScale;

	/// <summary>
	/// m_sumChips[k] is the total chip cost of buying k+1 more copies, starting after the user's
	/// past exchanges.
	/// </summary>
	private List<int> m_sumChips;

	private int m_MaxCount;

	private int m_NowCount;

	private int m_NowCost;

	private Camera m_cam;

	/// <summary>
	/// World x position of the knob for each count. Index 0 is a count of 1.
	/// </summary>
	private List<float> m_DragScales;

	private TokenExchangePopup.eDragState m_DragState;

	/// <summary>
	/// Set while an exchange request is in flight so touches are ignored. SetGet clears it.
	/// </summary>
	private bool m_buttonDisable;

	/// <summary>初期化.</summary>
	public TokenExchangePopup()
	{
		this.m_rewardInfo = new RewardInfo();
		this.m_spriteScale = new Vector3(0.93f, 0.93f, 1f);
		this.m_sumChips = new List<int>();
		this.m_MaxCount = 1;
		this.m_NowCount = 1;
		this.m_DragScales = new List<float>();
	}

	/// <summary>開いているか.</summary>
	public bool isOpen
	{
		get
		{
			return this.m_isOpen;
		}
	}

	/// <summary>送信中か.</summary>
	public bool isSending
	{
		get
		{
			return this.m_isSending;
		}
	}

	/// <summary>交換したか.</summary>
	public bool isGet
	{
		get
		{
			return this.m_isGet;
		}
	}

	/// <summary>
	/// 交換したか.のフラグをクリア.
	/// </summary>
	public void ClearGet()
	{
		this.m_isGet = false;
	}

	/// <summary>
	/// 交換したフラグをたてる.
	/// </summary>
	public void SetGet()
	{
		this.m_isGet = true;
		// Re-enables input that BtnOK disabled.
		this.m_buttonDisable = false;
	}

	public int buyCount
	{
		get
		{
			return this.m_NowCount;
		}
	}

	public int buyCost
	{
		get
		{
			return this.m_NowCost;
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// Drops references to sprites, labels and lists so they are not held after the popup is
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		this.m_casinoReward = null;
		this.m_rewardInfo = null;
		if (this.m_TitleIcon != null)
		{
			this.m_TitleIcon.sprite2D = null;
		}
		this.m_TitleLabel = null;
		this.m_RewardIcon = null;
		this.m_BuildingIcon = null;
		if (this.m_PrizeImage != null)
		{
			this.m_PrizeImage.sprite2D = null;
		}
		this.m_CountExchangeLabel = null;
		this.m_CountHaveLabel = null;
		this.m_ChipLabel = null;
		this.m_CostLabel = null;
		this.m_sumChips.Clear();
		this.m_sumChips = null;
		this.m_DragScales.Clear();
		this.m_DragScales = null;
	}

	/// <summary>
	/// 開く.
	/// </summary>
	public void Open(CasinoReward casinoReward)
	{
		// A second Open while already open is ignored, so only one getinfo request is made per
		// opening.
		if (this.m_isOpen)
		{
			return;
		}
		this.m_isOpen = true;
		this.m_casinoReward = casinoReward;
		this.m_buttonDisable = false;
		// This stays true until the getinfo response arrives, and Close is refused until then.
		this.m_isSending = true;
		Singleton<NetworkManager>.I.Post("/ajax/casinoreward/getinfo", new string[]
		{
			"casinoRewardId",
			casinoReward.id.ToString()
		}, null, delegate(Dictionary<string, object> res)
		{
			this.m_isSending = false;
			// If the response has no info entry, m_rewardInfo keeps its earlier or default values,
			// and the limits are computed from those.
			if (res.ContainsKey("info"))
			{
				this.m_rewardInfo.Parse(res["info"] as Dictionary<string, object>);
			}
			this._EndPost();
		}, null, NetworkManager.RequestOptions.NONE, 1f);
	}

	private void _EndPost()
	{
		// Clears the previous prize sprite so an old image does not show while the new one loads.
		if (this.m_PrizeImage != null && this.m_PrizeImage.sprite2D != null)
		{
			this.m_PrizeImage.sprite2D = null;
		}
		this.m_ChipLabel.text = Util.FormatNumber(Singleton<ServerDataManager>.I.user.chip);
		// The title icon is chosen by reward type, cast to an array index. Buildings then replace
		// it with an icon for their category.
		this.m_TitleIcon.sprite2D = this.m_RewardIcon[(int)this.m_casinoReward.type];
		switch (this.m_casinoReward.type)
		{
		case Reward.Type.Building:
		{
			Building building = Singleton<ServerDataManager>.I.GetBuilding(this.m_casinoReward.itemId);
			this.m_TitleLabel.text = building.name;
			this.m_TitleIcon.sprite2D = this.m_BuildingIcon[(int)building.category];
			ResourceImage.SetAsyncMiddleImage(building.id, this.m_PrizeImage, delegate
			{
				Sprite sprite2D = this.m_PrizeImage.sprite2D;
				// Buildings are fitted into a 300 by 190 box. The other types take their size from
				// the sprite's bounds and are then rescaled with m_spriteScale.
				Vector2 adjustDimensions = ResourceImage.GetAdjustDimensions(sprite2D, 300f, 190f);
				this.m_PrizeImage.transform.localPosition = Vector3.up * -20f;
				this.m_PrizeImage.SetDimensions((int)adjustDimensions.x, (int)adjustDimensions.y);
			}, null);
			break;
		}
		case Reward.Type.Decoration:
		{
			Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(this.m_casinoReward.itemId);
			this.m_TitleLabel.text = decoration.name;
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Deco__.ToString(), decoration.id.ToString(), this.m_PrizeImage, delegate
			{
				Sprite sprite2D = this.m_PrizeImage.sprite2D;
				this.m_PrizeImage.SetDimensions((int)sprite2D.bounds.size.x, (int)sprite2D.bounds.size.y);
				this.m_PrizeImage.transform.localPosition = Vector3.up * -20f;
				ResourceImage.SetMiddleImageScaleReset(this.m_PrizeImage.transform, this.m_spriteScale);
			}, null);
			break;
		}
		case Reward.Type.Bus:
		{
			Bus bus = Singleton<CasinoApp>.I.GetBus(this.m_casinoReward.itemId);
			this.m_TitleLabel.text = bus.name;
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), bus.modelId.ToString(), this.m_PrizeImage, delegate
			{
				Sprite sprite2D = this.m_PrizeImage.sprite2D;
				this.m_PrizeImage.SetDimensions((int)sprite2D.bounds.size.x, (int)sprite2D.bounds.size.y);
				this.m_PrizeImage.transform.localPosition = Vector3.up * 9.5f;
				ResourceImage.SetMiddleImageScaleReset(this.m_PrizeImage.transform, this.m_spriteScale);
			}, null);
			break;
		}
		case Reward.Type.Item:
		{
			UserItem userItem = Singleton<CasinoApp>.I.GetUserItem(this.m_casinoReward.itemId);
			this.m_TitleLabel.text = userItem.name;
			// Items load at once from Resources instead of through a bundle callback, so their
			// size is set right after.
			this.m_PrizeImage.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + userItem.itemId);
			Sprite sprite2D = this.m_PrizeImage.sprite2D;
			this.m_PrizeImage.SetDimensions((int)sprite2D.bounds.size.x, (int)sprite2D.bounds.size.y);
			this.m_PrizeImage.transform.localPosition = Vector3.up * 9.5f;
			ResourceImage.SetMiddleImageScaleReset(this.m_PrizeImage.transform, this.m_spriteScale);
			break;
		}
		case Reward.Type.Avatar:
		{
			int itemId = this.m_casinoReward.itemId;
			int avatarModelId = Singleton<ServerDataManager>.I.GetAvatarModelId(itemId);
			this.m_TitleLabel.text = string.Format(Util.GetString("AVATAR_NO"), itemId);
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarSnapshot__.ToString(), avatarModelId.ToString(), this.m_PrizeImage, delegate
			{
				Sprite sprite2D = this.m_PrizeImage.sprite2D;
				this.m_PrizeImage.SetDimensions((int)sprite2D.bounds.size.x, (int)sprite2D.bounds.size.y);
				this.m_PrizeImage.transform.localPosition = Vector3.up * -20f;
				ResourceImage.SetMiddleImageScaleReset(this.m_PrizeImage.transform, this.m_spriteScale);
			}, null);
			break;
		}
		case Reward.Type.PlaneFerry:
		{
			PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(this.m_casinoReward.itemId);
			this.m_TitleLabel.text = planeFerry.name;
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), planeFerry.modelId.ToString(), this.m_PrizeImage, delegate
			{
				Sprite sprite2D = this.m_PrizeImage.sprite2D;
				this.m_PrizeImage.SetDimensions((int)sprite2D.bounds.size.x, (int)sprite2D.bounds.size.y);
				this.m_PrizeImage.transform.localPosition = Vector3.up * 9.5f;
				ResourceImage.SetMiddleImageScaleReset(this.m_PrizeImage.transform, this.m_spriteScale);
			}, null);
			break;
		}
		}
		this.m_CountHaveLabel.text = this.m_rewardInfo.userHavingCount.ToString();
		// Example: with a limit, maxIndex 10 and 7 past exchanges, the maximum drops from 50 to 3.
		this.m_MaxCount = 50;
		if (this.m_rewardInfo.hasLimit && this.m_rewardInfo.maxIndex - this.m_rewardInfo.userExchangeCount < 50)
		{
			this.m_MaxCount = this.m_rewardInfo.maxIndex - this.m_rewardInfo.userExchangeCount;
		}
		int num = 0;
		for (int i = 0; i < this.m_MaxCount; i++)
		{
			// Exchange indexes continue after the user's past exchanges, counting from 1. A cost
			// of -1 is skipped and adds no entry.
			int requiredChip = this.m_rewardInfo.GetRequiredChip(i + this.m_rewardInfo.userExchangeCount + 1);
			if (requiredChip != -1)
			{
				num += requiredChip;
				this.m_sumChips.Add(num);
				// Example: chips 100, costs 40 each. The totals are 40, 80 and 120. At i=2 the
				// total of 120 is over 100, so the maximum becomes 2. If even the first copy is
				// too expensive, the maximum stays 1 and its cost is shown in red.
				if (num > Singleton<ServerDataManager>.I.user.chip)
				{
					this.m_MaxCount = ((i == 0) ? (i + 1) : i);
					break;
				}
			}
		}
		this._SetupSlider();
		this._SetNeedChip();
		// The popup starts at zero scale and becomes visible only after its contents are set, so
		// the open animation grows it from nothing.
		this.m_PopupObject.transform.localScale = Vector3.zero;
		this.m_PopupObject.SetActive(true);
		Util.PlayAnimation(base.animation, null);
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		// Closing is refused while not open or while getinfo is pending. Otherwise the close
		// animation plays and then destroys the object.
		if (!this.m_isOpen || this.m_isSending)
		{
			return;
		}
		this.m_isOpen = false;
		Util.PlayBackAnimation(base.animation, new Action(this._FinishClose));
	}

	private void _FinishClose()
	{
		base.gameObject.SetActive(false);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void SetCamera(Camera camera)
	{
		this.m_cam = camera;
	}

	public void HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
	{
		// While an exchange request is in flight, no touch is handled.
		if (this.m_buttonDisable)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, this.m_cam);
			// A drag starts only on a press that hits BtnMove while the state is None. The Cannot
			// state blocks it, and the press does nothing else.
			if (this.m_DragState == TokenExchangePopup.eDragState.None && Singleton<ButtonManager>.I.hitButton != null && Singleton<ButtonManager>.I.hitButton.btnName.Equals("BtnMove"))
			{
				this.m_DragState = TokenExchangePopup.eDragState.Dragging;
				return;
			}
		}
		if (this.m_DragState == TokenExchangePopup.eDragState.Dragging)
		{
			this._CalcDragPos();
		}
		// Button actions run only on release. A release that ends a drag is used up by the drag.
		if (!Input.GetMouseButtonUp(0))
		{
			return;
		}
		if (this.m_DragState == TokenExchangePopup.eDragState.Dragging)
		{
			this.m_DragState = TokenExchangePopup.eDragState.None;
			return;
		}
		// This is the button found by the Raycast on the last press, so the action belongs to
		// where the touch began.
		Button hitButton = Singleton<ButtonManager>.I.hitButton;
		if (hitButton == null)
		{
			return;
		}
		string[] array = hitButton.btnName.Split(new char[]
		{
			'_'
		});
		// Only the part of the name before the first underscore picks the action.
		switch (array[0])
		{
		case "BtnClose":
			this.Close();
			this.m_isGet = false;
			// While the end tutorial is not recorded, an arrow is pointed at the exchange item,
			// using the 2D casino camera if that object exists.
			if (!Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
			{
				GameObject go = GameObject.Find("TokenExchangeItem(Clone)");
				GameObject gameObject = GameObject.Find("OnlineCasinoCamera2D");
				Camera camera = (!(gameObject != null)) ? null : gameObject.camera;
				Singleton<TutorialManager>.I.SetArrow(true, go, camera, 30f, 60f, 0f);
			}
			break;
		case "BtnOK":
			// Only the base requiredChip is checked here, not the cost of the count chosen on the
			// slider.
			if (Singleton<ServerDataManager>.I.user.chip < this.m_casinoReward.requiredChip)
			{
				Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_CHIP"), new Action(delegate
				{
					this.Close();
				}));
				return;
			}
			// Input stays blocked until SetGet runs. The controller gets this popup and closes it
			// through the callback.
			this.m_buttonDisable = true;
			ctrl.SendCreateUserCasinoReward(this.m_casinoReward, this, delegate
			{
				this.Close();
			});
			break;
		case "BtnMinus":
			this._AddCount(-1, false);
			break;
		case "BtnPlus":
			this._AddCount(1, false);
			break;
		}
	}

	///<summary>景品の個数を増減させる</summary>
	private void _AddCount(int addCount, bool hasSound = false)
	{
		if (addCount == 0)
		{
			return;
		}
		int num = this.m_NowCount;
		this.m_NowCount += addCount;
		// The new count is clamped to the range 1 to m_MaxCount. The knob and cost are refreshed,
		// and the sound played, only when the clamped count actually changes.
		if (this.m_NowCount < 1)
		{
			this.m_NowCount = 1;
		}
		if (this.m_NowCount > this.m_MaxCount)
		{
			this.m_NowCount = this.m_MaxCount;
		}
		if (this.m_NowCount != num)
		{
			if (hasSound)
			{
				Singleton<SoundManager>.I.PlaySound(SoundId.system_button, false, false, 1f);
			}
			this._SetKnobPos();
			this._SetNeedChip();
		}
	}

	private void _SetNeedChip()
	{
		this.m_CountExchangeLabel.text = this.m_NowCount.ToString();
		// The count turns red at the maximum of 50.
		this.m_CountExchangeLabel.color = ((this.m_NowCount != 50) ? Color.white : Color.red);
		// Reads the running total for the current count. Example: a count of 2 with totals 40 and
		// 80 gives a cost of 80.
		this.m_NowCost = this.m_sumChips[this.m_NowCount - 1];
		this.m_CostLabel.text = Util.FormatNumber(this.m_NowCost);
		this.m_CostLabel.color = Color.white;
		if (Singleton<ServerDataManager>.I.user.chip < this.m_NowCost)
		{
			this.m_CostLabel.color = Color.red;
		}
	}

	private float _GetLeftPos()
	{
		// The slider ends sit a fixed offset inside the minus and plus buttons.
		return this.m_SliderMinusTrans.position.x + 0.0765625f;
	}

	private float _GetRightPos()
	{
		return this.m_SliderPlusTrans.position.x - 0.0765625f;
	}

	private void _SetupSlider()
	{
		// With one choice the knob rests at the right end and dragging is disabled.
		if (this.m_MaxCount == 1)
		{
			this.m_DragState = TokenExchangePopup.eDragState.Cannot;
			this.m_DragScales.Add(this._GetRightPos());
		}
		else
		{
			this.m_DragState = TokenExchangePopup.eDragState.None;
			// Slots are spaced evenly. Example: with a maximum of 5, the gap is a quarter of the
			// track and the slots are at left, left plus one gap, and so on up to right. This list
			// is only added to, so it depends on the popup being set up once per instance.
			float num = (this._GetRightPos() - this._GetLeftPos()) / (float)(this.m_MaxCount - 1);
			for (int i = 0; i < this.m_MaxCount; i++)
			{
				this.m_DragScales.Add(this._GetLeftPos() + num * (float)i);
			}
		}
		this._SetKnobPos();
	}

	private void _CalcDragPos()
	{
		Vector3 vector = this.m_cam.ScreenToWorldPoint(Input.mousePosition);
		// A pointer beyond either end snaps the count to 1 or to the maximum.
		if (vector.x <= this._GetLeftPos())
		{
			this._AddCount(1 - this.m_NowCount, false);
		}
		else if (vector.x >= this._GetRightPos())
		{
			this._AddCount(this.m_MaxCount - this.m_NowCount, false);
		}
		else
		{
			int num = 0;
			for (int i = 0; i < this.m_DragScales.Count; i++)
			{
				// If no change of sign is found before the last slot, the last slot is chosen.
				if (i + 1 == this.m_DragScales.Count)
				{
					num = i;
					break;
				}
				float num2 = this.m_DragScales[i] - vector.x;
				float num3 = this.m_DragScales[i + 1] - vector.x;
				// Example: slots at 0 and 1 with the pointer at 0.7 give -0.7 and 0.3. Since 0.7
				// >= 0.3, slot i+1 wins, and a tie also goes to i+1.
				if (Mathf.Sign(num2) != Mathf.Sign(num3))
				{
					// The pointer is between slots i and i+1, and it goes to the nearer one.
					num = ((-num2 >= num3) ? (i + 1) : i);
					break;
				}
			}
			this._AddCount(num + 1 - this.m_NowCount, false);
		}
	}

	private void _SetKnobPos()
	{
		// Only x moves. The knob keeps its y and z.
		this.m_SliderKnobTrans.position = new Vector3(this.m_DragScales[this.m_NowCount - 1], this.m_SliderKnobTrans.position.y, this.m_SliderKnobTrans.position.z);
	}
}
