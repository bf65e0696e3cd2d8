/*
 * Shows a modal popup that converts the user's money into chips with a draggable slider. Open
 * computes the most chips allowed and places the slider. That limit is money divided by the
 * exchange rate, capped by the exchange allowance minus the chips passed in. Open then scales the
 * popup in. While active, Update recomputes the limit and the labels every frame from the slider's
 * position. Touch input goes through the public HandleTouchEvent, which drags the slider or
 * handles the OK, close and step buttons; OK posts the amount to the server and closes. m_isOpen
 * stops a second open or close while the animations run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleExchangePoupView : MonoBehaviour
{
	[SerializeField]
	private Transform m_transExchangeSlider;

	private float m_minExchangeSliderX;

	private float m_maxExchangeSliderX;

	private int m_exchangeChip;

	/// <summary>
	/// Open replaces this default with the current casino rate. The value is then used for the
	/// money labels and sent with the exchange request.
	/// </summary>
	private int firstViewExchangeRate = 100;

	/// <summary>
	/// Holds the last chip count that played the slider sound, so the sound plays once per change
	/// in value rather than on every move.
	/// </summary>
	private int m_beforeExchangeChip;

	private bool m_isOpen;

	[SerializeField]
	private Camera m_cam;

	[SerializeField]
	private Transform m_transPopup;

	[SerializeField]
	private MaskView m_mask;

	[SerializeField]
	private UILabel m_textButtonOK;

	[SerializeField]
	private BoxCollider m_colliderGoToExchangeOK;

	[SerializeField]
	private BoxCollider m_colliderGoToExchangeClose;

	[SerializeField]
	private UISprite m_barBg;

	[SerializeField]
	private UILabel m_textMoney;

	[SerializeField]
	private UILabel m_textChip;

	[SerializeField]
	private UILabel m_limitChipLabel;

	[SerializeField]
	private UILabel m_maskLabel;

	[SerializeField]
	private GameObject m_bar;

	[SerializeField]
	private GameObject m_barMask;

	[SerializeField]
	private Transform m_transExchangeBreakthroughTime;

	[SerializeField]
	private UILabel m_exchangeChipLimitTimeCount;

	[SerializeField]
	private UI2DSprite m_spriteBreakThroughIcon;

	private long m_maxChip;

	/// <summary>
	/// Current slider x in the track's local space. MoveSlider clamps it to the track's min and
	/// max.
	/// </summary>
	private float m_posX;

	/// <summary>
	/// Slider distance for one chip, used by the up and down buttons. For example, a track from
	/// -142 to 142 with a limit of 71 chips gives 4 units per step.
	/// </summary>
	private float m_sliderUnit;

	private Action<long> m_onExchange;

	private Action m_onExchangePopupClosed;

	private Vector3 m_camPos;

	private float m_camScale;

	/// <summary>
	/// Chips passed to Open. They are subtracted from the exchange allowance when the limit is
	/// computed.
	/// </summary>
	private long m_currentChip;

	private bool m_isExchangeSliding;

	public int exchangeChip
	{
		get
		{
			return this.m_exchangeChip;
		}
	}

	public bool isOpen
	{
		get
		{
			return this.m_isOpen;
		}
	}

	public Action<long> OnExchange
	{
		set
		{
			this.m_onExchange = value;
		}
	}

	public Action OnExchangePopupClosed
	{
		set
		{
			this.m_onExchangePopupClosed = value;
		}
	}

	public int chipExtensionBreakThroughTimer
	{
		get
		{
			return Singleton<ServerDataManager>.I.casinoChipExtensionInfo.limitTime;
		}
	}

	public void ShowTimerExchangeBreakThrough()
	{
		// While time remains, only the countdown text changes. At 0 the countdown row is hidden
		// and the limit label is refreshed. Update checks that row's activeSelf, so it stops
		// calling this method.
		if (this.chipExtensionBreakThroughTimer > 0)
		{
			this.m_exchangeChipLimitTimeCount.text = Util.FormatTime(this.chipExtensionBreakThroughTimer);
			return;
		}
		this.m_transExchangeBreakthroughTime.gameObject.SetActive(false);
		this.m_limitChipLabel.text = Util.FormatNumber(Singleton<ServerDataManager>.I.user.exchangeChip);
	}

	private void Awake()
	{
		this.m_cam.depth = CustomCameraDepth.SimpleExchangePopupDepth;
		this.m_camPos = this.m_cam.transform.position;
		this.m_camScale = this.m_cam.transform.lossyScale.x;
		// The track ends sit half the bar width in from the centre, moved inward by 58, with
		// integer division. For example, a width of 401 gives 200 - 58, so the track runs from
		// -142 to 142.
		this.m_minExchangeSliderX = -(float)((int)this.m_barBg.width / 2 - 58);
		this.m_maxExchangeSliderX = (float)((int)this.m_barBg.width / 2 - 58);
	}

	public void Open(long chip = 0L, bool visibleCloseButton = true)
	{
		User user = Singleton<ServerDataManager>.I.user;
		// If the chips passed in reach or exceed the allowance, the limit popup is shown and this
		// view is hidden instead of opened.
		if (chip >= user.exchangeChip)
		{
			Singleton<CommonUIManager>.I.ShowPopup(string.Format(Util.GetString("EXCHANGE_CHIP_LIMIT"), user.exchangeChip), null);
			base.gameObject.SetActive(false);
			return;
		}
		if (this.m_isOpen)
		{
			return;
		}
		this.m_isOpen = true;
		this.firstViewExchangeRate = Util.GetCasinoExchangeRate();
		base.gameObject.SetActive(true);
		this.m_colliderGoToExchangeClose.gameObject.SetActive(visibleCloseButton);
		this.m_currentChip = chip;
		this.m_limitChipLabel.text = Util.FormatNumber(user.exchangeChip);
		// Integer division rounds down. For example, money 12,345 at rate 100 gives 123 chips.
		// With allowance 100 and chip 30 only 70 remain, so the limit becomes 70.
		this.m_maxChip = user.money / (long)this.firstViewExchangeRate;
		if (this.m_maxChip > user.exchangeChip - this.m_currentChip)
		{
			this.m_maxChip = user.exchangeChip - this.m_currentChip;
		}
		this.m_sliderUnit = (this.m_maxExchangeSliderX - this.m_minExchangeSliderX) / (float)this.m_maxChip;
		// With nothing to exchange, the caution mask appears and the slider sits at the left end.
		// Otherwise the slider starts at the right end, which selects the full limit.
		if (this.m_maxChip == 0L)
		{
			this.m_maskLabel.text = Util.GetStringFormat("SHORT_CHIP_CAUTION", new object[]
			{
				this.firstViewExchangeRate
			});
			this.m_maskLabel.transform.parent.gameObject.SetActive(true);
			this.MoveSlider(this.m_minExchangeSliderX);
		}
		else
		{
			this.m_maskLabel.transform.parent.gameObject.SetActive(false);
			this.MoveSlider(this.m_maxExchangeSliderX);
		}
		if (this.chipExtensionBreakThroughTimer > 0)
		{
			this.m_transExchangeBreakthroughTime.gameObject.SetActive(true);
		}
		else
		{
			this.m_transExchangeBreakthroughTime.gameObject.SetActive(false);
		}
		// The icon loads asynchronously and the callback assigns it when ready. The error callback
		// is empty, so a failed load leaves the sprite unchanged.
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(PartialAssetBundleLabel.Sprites__BreakThrough.ToString(), "btn_min", delegate(Sprite assetObject)
		{
			this.m_spriteBreakThroughIcon.sprite2D = assetObject;
		}, delegate(NetworkErrorCode errorCode)
		{
		}, null, true, PosType.TAIL, true);
		base.StartCoroutine(this.CroutineOpen());
	}

	/// <summary>
	/// Runs every frame, so a change to money or allowance while the popup is open resets the
	/// limit. The chip count follows the slider's fraction along the track, so the slider stays
	/// still while the number changes.
	/// </summary>
	public void updateExchangeChipLabel()
	{
		User user = Singleton<ServerDataManager>.I.user;
		this.m_maxChip = user.money / (long)this.firstViewExchangeRate;
		if (this.m_maxChip > user.exchangeChip - this.m_currentChip)
		{
			this.m_maxChip = user.exchangeChip - this.m_currentChip;
		}
		this.m_sliderUnit = (this.m_maxExchangeSliderX - this.m_minExchangeSliderX) / (float)this.m_maxChip;
		// A negative limit can occur if the allowance drops below m_currentChip. It is set to 0
		// and the caution mask is shown.
		if (this.m_maxChip <= 0L)
		{
			this.m_maxChip = 0L;
			this.m_maskLabel.text = Util.GetStringFormat("SHORT_CHIP_CAUTION", new object[]
			{
				this.firstViewExchangeRate
			});
			this.m_maskLabel.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			this.m_maskLabel.transform.parent.gameObject.SetActive(false);
		}
		float num = (this.m_transExchangeSlider.transform.localPosition.x - this.m_minExchangeSliderX) / (this.m_maxExchangeSliderX - this.m_minExchangeSliderX);
		if (num < 0f)
		{
			num = 0f;
		}
		// For example, a slider three quarters along with a limit of 70 gives floor(52.5) = 52
		// chips.
		this.m_exchangeChip = Mathf.FloorToInt((float)this.m_maxChip * num);
		if (this.m_exchangeChip < 0)
		{
			this.m_exchangeChip = Mathf.FloorToInt((float)this.m_maxChip);
		}
		this.m_limitChipLabel.text = Util.FormatNumber(user.exchangeChip);
		// Shows the money spent (chips times rate) over the user's total money. For example, 52
		// chips at rate 100 shows 5,200 / 12,345.
		this.m_textMoney.text = Util.FormatNumber((long)(this.m_exchangeChip * this.firstViewExchangeRate)) + " / " + Util.FormatNumber(Singleton<ServerDataManager>.I.user.money);
		this.m_textChip.text = Util.FormatNumber((long)this.m_exchangeChip);
	}

	private void Update()
	{
		if (this.m_transExchangeBreakthroughTime.gameObject.activeSelf)
		{
			this.ShowTimerExchangeBreakThrough();
		}
		this.updateExchangeChipLabel();
	}

	private IEnumerator CroutineOpen()
	{
		// The popup grows from zero to full size over 0.5 s with an overshoot ease. The buttons
		// stay disabled until the matching 0.5 s wait ends, so taps cannot land mid-animation.
		this.m_transPopup.localScale = Vector3.zero;
		this.ButtonEnable(false);
		iTween.ScaleTo(this.m_transPopup.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.one,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeOutBack
		}));
		this.m_mask.FadeIn();
		yield return new WaitForSeconds(0.5f);
		this.ButtonEnable(true);
		yield break;
	}

	public void Close()
	{
		if (!this.m_isOpen)
		{
			return;
		}
		this.m_isOpen = false;
		base.StartCoroutine(this.CroutineClose());
	}

	private IEnumerator CroutineClose()
	{
		this.ButtonEnable(false);
		this.m_transPopup.localScale = Vector3.one;
		iTween.ScaleTo(this.m_transPopup.gameObject, iTween.Hash(new object[]
		{
			"scale",
			Vector3.zero,
			"time",
			0.5f,
			"easetype",
			iTween.EaseType.easeInBack
		}));
		this.m_mask.FadeOut();
		yield return new WaitForSeconds(0.5f);
		// The object is deactivated only after the scale-out and fade finish, and only if it was
		// not opened again meanwhile.
		if (!this.m_isOpen)
		{
			base.gameObject.SetActive(false);
		}
		yield break;
	}

	private void ButtonEnable(bool enable)
	{
		this.m_colliderGoToExchangeOK.enabled = enable;
		this.m_colliderGoToExchangeClose.enabled = enable;
	}

	private void MoveSlider(float x)
	{
		this.m_posX = x;
		if (this.m_posX < this.m_minExchangeSliderX)
		{
			this.m_posX = this.m_minExchangeSliderX;
		}
		if (this.m_posX > this.m_maxExchangeSliderX)
		{
			this.m_posX = this.m_maxExchangeSliderX;
		}
		Vector3 localPosition = this.m_transExchangeSlider.transform.localPosition;
		localPosition.x = this.m_posX;
		this.m_transExchangeSlider.transform.localPosition = localPosition;
		this.DrawExchangeBetText();
		// The bar's x scale is half the slider's distance from the left end. For example, a slider
		// at 0 on a -142 to 142 track gives 71.
		float num = (this.m_posX - this.m_minExchangeSliderX) / 2f;
		this.m_bar.transform.localScale = new Vector3(num, 1f, 1f);
		// DrawExchangeBetText has already recomputed m_exchangeChip from the new position, so this
		// compares the new count with the last one that played a sound.
		if (this.m_beforeExchangeChip != this.m_exchangeChip)
		{
			this.m_beforeExchangeChip = this.m_exchangeChip;
			Singleton<SoundManager>.I.PlaySound(19, false, false, 1f);
		}
	}

	private void DrawExchangeBetText()
	{
		float num = (this.m_transExchangeSlider.transform.localPosition.x - this.m_minExchangeSliderX) / (this.m_maxExchangeSliderX - this.m_minExchangeSliderX);
		if (num < 0f)
		{
			num = 0f;
		}
		this.m_exchangeChip = Mathf.FloorToInt((float)this.m_maxChip * num);
		if (this.m_exchangeChip < 0)
		{
			this.m_exchangeChip = Mathf.FloorToInt((float)this.m_maxChip);
		}
		this.m_textMoney.text = Util.FormatNumber((long)(this.m_exchangeChip * this.firstViewExchangeRate)) + " / " + Util.FormatNumber(Singleton<ServerDataManager>.I.user.money);
		this.m_textChip.text = Util.FormatNumber((long)this.m_exchangeChip);
	}

	public void SendAddChip(int addChip, int exchangeRate)
	{
		this.ButtonEnable(false);
		// The buttons stay disabled until the response arrives. If the returned user parses, a
		// syncChip message is sent when the socket is open, and OnExchange receives the amount.
		// The confirmation popup is shown whether or not the user parsed.
		Singleton<NetworkManager>.I.Post("/ajax/user/addchip", new string[]
		{
			"addChip",
			addChip.ToString(),
			"rate",
			exchangeRate.ToString()
		}, null, delegate(Dictionary<string, object> dic)
		{
			this.ButtonEnable(true);
			User user = Singleton<ServerDataManager>.I.ParseUser(dic);
			if (user != null)
			{
				if (Singleton<WebSocketManager>.I.IsOpened())
				{
					Singleton<WebSocketManager>.I.Send(new object[]
					{
						"send",
						"syncChip"
					});
				}
				if (this.m_onExchange != null)
				{
					this.m_onExchange((long)addChip);
				}
			}
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("EXCHANGE_CHIP"), this.m_onExchangePopupClosed);
		}, null, NetworkManager.RequestOptions.NONE, 1f);
	}

	public void HandleTouchEvent()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// A press that hits the slider handle starts a drag and ends input handling for this
			// frame.
			Button collider = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, this.m_cam);
			if (collider != null)
			{
				Button hitButton = Singleton<ButtonManager>.I.hitButton;
				if (hitButton != null && hitButton.btnName == "BtnExchangeSlider")
				{
					this.m_isExchangeSliding = true;
					return;
				}
			}
		}
		if (Input.GetMouseButton(0) && this.m_isExchangeSliding)
		{
			Vector3 b = this.m_cam.ScreenToWorldPoint(Input.mousePosition);
			// The world point is taken relative to the camera position saved in Awake and divided
			// by the camera's scale, giving an x in the slider's units.
			Vector3 vector = (b - this.m_camPos) / this.m_camScale;
			this.MoveSlider(vector.x);
			return;
		}
		// On release the drag ends, and the button hit last decides what happens. Up and Down move
		// one chip's worth of track, and MoveSlider clamps the result.
		if (Input.GetMouseButtonUp(0))
		{
			this.m_isExchangeSliding = false;
			Button hitButton2 = Singleton<ButtonManager>.I.hitButton;
			if (hitButton2 != null)
			{
				string btnName = hitButton2.btnName;
				if (btnName != null)
				{
					if (!(btnName == "ExchangeOK"))
					{
						if (!(btnName == "GoToExchangeClose"))
						{
							if (!(btnName == "ExchangeUp"))
							{
								if (btnName == "ExchangeDown")
								{
									this.MoveSlider(this.m_posX - this.m_sliderUnit);
								}
							}
							else
							{
								this.MoveSlider(this.m_posX + this.m_sliderUnit);
							}
						}
						else
						{
							// The closed callback runs right away, while the close animation is
							// still playing.
							this.Close();
							if (this.m_onExchangePopupClosed != null)
							{
								this.m_onExchangePopupClosed();
							}
						}
					}
					else if (this.exchangeChip > 0)
					{
						this.SendAddChip(this.exchangeChip, this.firstViewExchangeRate);
						this.Close();
					}
				}
			}
		}
	}
}
