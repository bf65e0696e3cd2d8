/*
 * Shows a speech-bubble group of action buttons beside a building, a GameObject or a fixed world
 * point, and keeps it pinned there every frame. Each Active overload records its target and
 * positions the group once. It then calls ActiveInternal, which hides every button, shows only the
 * requested ones and places them on preset root slots chosen by how many are shown. Update then
 * follows whichever target was recorded, and for a building view it also refreshes the coin button
 * tint. SetCamera must run before a non-casino Active, because screen-space placement reads both
 * cameras.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザー建物アクションボタン群ビュー
/// </summary>
public class UserBuildingButtonsView : MonoBehaviour
{
	/// <summary>
	/// OK有効フラグ
	/// </summary>
	private bool m_activeBtnOK = true;
	/// <summary>
	/// 表示のターゲットとなっているビュー
	/// </summary>
	private BuildingViewAbstract m_targetBuildingView = null;
	/// <summary>
	/// 表示のターゲットとなっているワールド座標
	/// </summary>
	private Vector3 m_targetPos;
	/// <summary>
	/// 表示のターゲットとなっているオブジェクト
	/// </summary>
	private GameObject m_targetObject;
	/// <summary>
	/// 3Dカメラ
	/// </summary>
	private Camera m_cam;
	/// <summary>
	/// 2Dカメラ
	/// </summary>
	private Camera m_cam2d;

	/// <summary>
	/// OKボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnOk = null;
	/// <summary>
	/// OKボタンスプライト
	/// </summary>
	private SpriteRenderer m_objBtnOkSprite;
	/// <summary>
	/// 破棄ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCancel = null;
	/// <summary>
	/// 情報ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnInfo = null;
	/// <summary>
	/// 情報ボタンスプライト
	/// </summary>
	[SerializeField]
	private Transform m_objBtnInfoSprite = null;
	/// <summary>
	/// 短縮ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnSpeedup = null;
	/// <summary>
	/// アップグレードボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnUpgrade = null;
	/// <summary>
	/// アップグレードボタンスプライト
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_objBtnUpgradeSprite = null;
	/// <summary>
	/// アップグレードボタンコライダー
	/// </summary>
	[SerializeField]
	private BoxCollider m_objBtnUpgradeCollider = null;
	/// <summary>
	/// アップグレードボタンアニメーター
	/// </summary>
	[SerializeField]
	private Animator m_objBtnUpgradeAnimator = null;
	/// <summary>
	/// 収穫ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCoin = null;
	/// <summary>
	/// 収穫ボタンスプライト
	/// </summary>
	private SpriteRenderer m_objBtnCoinSprite;
	/// <summary>
	/// 収穫ボタンコライダー
	/// </summary>
	private BoxCollider m_objBtnCoinCollider;
	/// <summary>
	/// 広範囲ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnWide = null;
	/// <summary>
	/// 賭け先変更ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnChange = null;
	/// <summary>
	/// 売却ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnSell = null;
	/// <summary>
	/// 戻すボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnPut = null;
	/// <summary>
	/// 回転ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnRotate = null;
	/// <summary>
	/// バス停ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnBusstop = null;
	/// <summary>
	/// 収容人数ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnBuilding = null;
	/// <summary>
	/// 紙飛行機ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnAirplane = null;
	/// <summary>
	/// 紙飛行機スピードアップボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCaneUp = null;
	/// <summary>
	/// コミュニケーション-クソボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCommuCrap = null;
	/// <summary>
	/// コミュニケーション-クソボタンスプライト
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCommuCrapSprite = null;
	/// <summary>
	/// コミュニケーション-チップボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCommuChip = null;
	/// <summary>
	/// コミュニケーション-チップボタンスプライト
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCommuChipSprite = null;
	/// <summary>
	/// コミュニケーション-プレゼントボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCommuPresent = null;
	/// <summary>
	/// コミュニケーション-プレゼントボタンスプライト
	/// </summary>
	[SerializeField]
	private Transform m_objBtnCommuPresentSprite = null;
	/// <summary>
	/// 移動ボタン
	/// </summary>
	[SerializeField]
	private Transform m_objBtnMove = null;
	/// <summary>
	/// ボタンの生活音
	/// </summary>
	[SerializeField]
	private Transform m_objBtnNoisy = null;
	/// <summary>
	/// スプライト-ボタンの生活音
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_spriteBtnNoisy;
	/// <summary>
	/// 1個の時のRoot
	/// </summary>
	[SerializeField]
	private Transform[] m_btn1Roots;
	/// <summary>
	/// 2個の時のRoot
	/// </summary>
	[SerializeField]
	private Transform[] m_btn2Roots;
	/// <summary>
	/// 3個の時のRoot
	/// </summary>
	[SerializeField]
	private Transform[] m_btn3Roots;
	/// <summary>
	/// 4個の時のRoot
	/// </summary>
	[SerializeField]
	private Transform[] m_btn4Roots;
	/// <summary>
	/// ふきだし背景
	/// </summary>
	[SerializeField]
	private Transform m_bg1;
	/// <summary>
	/// ふきだし背景
	/// </summary>
	[SerializeField]
	private Transform m_bg3;

	/// <summary>
	/// 背景3
	/// </summary>
	public Transform Bg3 { get { return m_bg3; } }

	/// <summary>
	/// カジノコインフォント
	/// </summary>
	[SerializeField]
	private exSpriteFont m_textGold;

	/// <summary>
	/// カジノかどうか
	/// </summary>
	private bool m_casino;

	/// <summary>
	/// チェンジボタンの表示フラグ
	/// </summary>
	private bool m_activeBtnChange;

	/// <summary>
	/// カメラ指定
	/// </summary>
	/// <param name="cam">Camera.</param>
	public void SetCamera(Camera cam, Camera cam2d)
	{
		// Both cameras are read by UpdatePosition in its non-casino branch, so this has to be
		// called before the group is shown outside the casino.
		m_cam = cam;
		m_cam2d = cam2d;
		// The gold amount on the speed-up button is rendered through the 3D camera.
		m_textGold.renderCamera = cam;
	}

	/// <summary>
	/// 指定座標を基準に表示します
	/// </summary>
	/// <param name="pos">表示基準となる世界座標</param>
	/// <param name="gold">金額</param>
	public void Active(Vector3 pos, UserBuildingButton[] buttons, int gold = 0, bool casino = false)
	{
		// With the building and object targets cleared, Update falls through to m_targetPos, so
		// the group stays on this fixed point.
		m_targetBuildingView = null;
		m_targetObject = null;
		m_targetPos = pos;
		// m_casino is set before UpdatePosition because that method chooses its placement branch
		// from it.
		m_casino = casino;

		UpdatePosition(pos);
		ActiveInternal(buttons, gold);
	}

	/// <summary>
	/// 指定オブジェクトを基準に表示します
	/// </summary>
	/// <param name="target">target.</param>
	/// <param name="gold">金額</param>
	public void Active(BuildingViewAbstract target, UserBuildingButton[] buttons, int gold = 0, bool casino = false)
	{
		// A building target takes priority in Update, and the coin and upgrade tint checks inside
		// ActiveInternal read it, so it must be set before ActiveInternal runs.
		m_targetBuildingView = target;
		m_targetObject = null;
		m_casino = casino;

		// The building view supplies its own anchor point for the buttons instead of its transform
		// position.
		UpdatePosition(m_targetBuildingView.GetBuildingButtonTargetPos());
		ActiveInternal(buttons, gold);
	}

	/// <summary>
	/// 指定オブジェクトを基準に表示します
	/// </summary>
	/// <param name="obj">target.</param>
	/// <param name="gold">金額</param>
	public void Active(GameObject obj, UserBuildingButton[] buttons, int gold = 0, bool casino = false)
	{
		m_targetBuildingView = null;
		// With a GameObject target the coin and upgrade tints are not recalculated, because those
		// checks return early when there is no building view.
		m_targetObject = obj;
		m_casino = casino;

		UpdatePosition(obj.transform.position);
		ActiveInternal(buttons, gold);
	}

	/// <summary>
	/// アップグレードボタンの表示
	/// </summary>
	/// <param name="activeButtons"></param>
	/// <param name="anime"></param>
	private void ActiveUpgradeButton(List<Transform> activeButtons, bool anime)
	{
		// Upgrade and UpgradeWithAnime share this one button; the only difference is whether its
		// Animator runs.
		this.m_objBtnUpgrade.gameObject.SetActive(true);
		this.m_objBtnUpgradeAnimator.enabled = anime;
		// Greys the icon when the target building has no next level; with no building target the
		// tint is left as it was.
		CheckActiveUpgradeIcon();
		activeButtons.Add(this.m_objBtnUpgrade);
	}

	/// <summary>
	/// バッファなしで表示する
	/// </summary>
	private void ActiveInternal(UserBuildingButton[] buttons, int gold = 0)
	{
		// Every button is hidden first so nothing from a previous call stays visible; Change and
		// bus stop are only hidden here, and Change appears later through ActiveBtnChange.
		m_objBtnOk.gameObject.SetActive(false);
		m_objBtnCancel.gameObject.SetActive(false);
		m_objBtnInfo.gameObject.SetActive(false);
		m_objBtnSpeedup.gameObject.SetActive(false);
		m_objBtnUpgrade.gameObject.SetActive(false);
		m_objBtnCoin.gameObject.SetActive(false);
		m_objBtnWide.gameObject.SetActive(false);
		m_objBtnChange.gameObject.SetActive(false);
		// Kept in step with the hidden Change button, so activeBtnChange reads false after each
		// new display.
		m_activeBtnChange = false;
		m_objBtnSell.gameObject.SetActive(false);
		m_objBtnPut.gameObject.SetActive(false);
		m_objBtnRotate.gameObject.SetActive(false);
		m_objBtnBusstop.gameObject.SetActive(false);
		m_objBtnBuilding.gameObject.SetActive(false);
		m_objBtnAirplane.gameObject.SetActive(false);
		m_objBtnCaneUp.gameObject.SetActive(false);
		m_objBtnCommuCrap.gameObject.SetActive(false);
		m_objBtnCommuChip.gameObject.SetActive(false);
		m_objBtnCommuPresent.gameObject.SetActive(false);
		m_objBtnMove.gameObject.SetActive(false);
		m_objBtnNoisy.gameObject.SetActive(false);

		// Collects the shown buttons in the order given in buttons, and that order decides which
		// layout slot each one takes; a value listed twice is added twice and counts twice toward
		// the layout.
		List<Transform> activeButtons = new List<Transform>();
		foreach (UserBuildingButton button in buttons)
		{
			switch (button)
			{
				case UserBuildingButton.OK:
					this.m_objBtnOk.gameObject.SetActive(true);
					// The sprite is fetched on display so ActiveBtnOk and DeactiveBtnOk can tint
					// it; before that they only change the flag.
					m_objBtnOkSprite = m_objBtnOk.GetComponent<SpriteRenderer>();
					// Each display starts with OK enabled, which undoes any earlier DeactiveBtnOk.
					ActiveBtnOk();
					activeButtons.Add(m_objBtnOk);
					break;
				case UserBuildingButton.Cancel:
					this.m_objBtnCancel.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnCancel);
					break;
				case UserBuildingButton.Info:
					this.m_objBtnInfo.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnInfo);
					break;
				case UserBuildingButton.Speedup:
					// The gold text is written only when the speed-up button is requested.
					m_textGold.text = gold.ToString();
					this.m_objBtnSpeedup.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnSpeedup);
					break;
				case UserBuildingButton.Upgrade:
					this.ActiveUpgradeButton(activeButtons, false);
					break;

				case UserBuildingButton.UpgradeWithAnime:
					this.ActiveUpgradeButton(activeButtons, true);
					break;

				case UserBuildingButton.Coin:
					m_objBtnCoin.gameObject.SetActive(true);
					// Sprite and collider are looked up here because CheckActiveCoinIcon needs
					// them, both now and later from Update.
					m_objBtnCoinSprite = m_objBtnCoin.GetComponent<SpriteRenderer>();
					m_objBtnCoinCollider = m_objBtnCoin.GetComponent<BoxCollider>();
					CheckActiveCoinIcon();
					activeButtons.Add(m_objBtnCoin);
					break;
				case UserBuildingButton.Wide:
					this.m_objBtnWide.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnWide);
					break;
				case UserBuildingButton.Sell:
					this.m_objBtnSell.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnSell);
					break;
				case UserBuildingButton.Put:
					this.m_objBtnPut.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnPut);
					break;
				case UserBuildingButton.Rotate:
					this.m_objBtnRotate.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnRotate);
					break;
				case UserBuildingButton.Building:
					this.m_objBtnBuilding.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnBuilding);
					break;
				case UserBuildingButton.Airplane:
					m_objBtnAirplane.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnAirplane);
					break;
				case UserBuildingButton.CaneUp:
					m_objBtnCaneUp.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnCaneUp);
					break;
				case UserBuildingButton.CommuCrap:
					m_objBtnCommuCrap.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnCommuCrap);
					break;
				case UserBuildingButton.CommuChip:
					m_objBtnCommuChip.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnCommuChip);
					break;
				case UserBuildingButton.CommuPresent:
					m_objBtnCommuPresent.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnCommuPresent);
					break;
				case UserBuildingButton.Move:
					this.m_objBtnMove.gameObject.SetActive(true);
					activeButtons.Add(m_objBtnMove);
					break;
				case UserBuildingButton.Noisy:
					this.m_objBtnNoisy.gameObject.SetActive(true);
					// The sprite is loaded asynchronously by name from an asset bundle label while
					// the button is laid out immediately, so the button may show its previous
					// sprite until loading finishes.
					string collaboPath = PartialAssetBundleLabel.Sprites__Collabo__Kaiji__OnlineCasino__UI.ToString();
					Singleton<ResourceManager>.I.LoadAsync<Sprite>(collaboPath, "Commu_icon_zawa",
						(assetObject) =>
						{
							m_spriteBtnNoisy.sprite = assetObject;
							// The bundle is released once the sprite has been assigned.
							Singleton<AssetBundleManager>.I.Release(collaboPath);
						}, (errorCode) => { });
					activeButtons.Add(m_objBtnNoisy);
					break;
				default:
					break;
			}
		}

		// Picks the root set and background from the number of shown buttons: 2, 3 and 4 get their
		// own roots and m_bg3, and any other count, including zero or one, uses the single-button
		// roots and m_bg1. For example, three buttons take m_btn3Roots[0] to [2] and show m_bg3.
		int index = 0;
		Transform[] btnRoots = null;
		m_bg1.gameObject.SetActive(false);
		m_bg3.gameObject.SetActive(false);
		if (activeButtons.Count == 2)
		{
			btnRoots = m_btn2Roots;
			m_bg3.gameObject.SetActive(true);
		}
		else if (activeButtons.Count == 3)
		{
			btnRoots = m_btn3Roots;
			m_bg3.gameObject.SetActive(true);
		}
		else if (activeButtons.Count == 4)
		{
			btnRoots = m_btn4Roots;
			m_bg3.gameObject.SetActive(true);
		}
		else
		{
			btnRoots = m_btn1Roots;
			m_bg1.gameObject.SetActive(true);
		}

		foreach (Transform button in activeButtons)
		{
			// Each button takes the local position of the slot at the same index in the chosen
			// root set.
			button.localPosition = btnRoots[index].localPosition;
			// Scale is reset after placement, which clears any mirroring SetTurn put on these
			// transforms, so SetTurn has to be called after Active to keep them flipped.
			InitScaleButton(button);
			index++;
		}

		// The group itself is shown only after all buttons are placed.
		base.gameObject.SetActive(true);
	}


	/// <summary>
	/// Sets the given transform and each of its direct children back to unit scale; deeper
	/// descendants keep their scale.
	/// </summary>
	private void InitScaleButton(Transform root)
	{
		root.localScale = Vector3.one;
		foreach (Transform child in root)
		{
			child.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// ボタン群を非表示にします。
	/// </summary>
	public void Deactive()
	{
		// Clearing the building target stops the tint checks from reading it until the next
		// Active.
		m_targetBuildingView = null;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Outside the casino the target is projected to screen pixels and converted into the parent's
	/// local space; in the casino the world x and y are used directly.
	/// </summary>
	private void UpdatePosition(Vector3 pos)
	{
		if (!m_casino)
		{
			var screenPos = m_cam.WorldToScreenPoint(pos);
			// Shifting y by half the off-screen height recentres screen coordinates, which start
			// at the bottom edge.
			var y = screenPos.y - SceneTexture.GetOffScreenSizeY() * 0.5f;
			// When the 3D camera is pulled back to z -155 or further, y is clamped to a floor that
			// moves with the 2D camera size: with an orthographic size of 400 the floor is -170 -
			// 80 = -250.
			if (m_cam.transform.position.z <= -155f)
			{
				y = Mathf.Max(y, -170f - (m_cam2d.orthographicSize - 320f));
			}
			// x is scaled by SceneTexture.GetScaleX before being centred, while y is not scaled.
			transform.localPosition = new Vector3(
				screenPos.x * SceneTexture.GetScaleX() - SceneTexture.GetOffScreenSizeX() * 0.5f,
				y,
				0f);
		}
		else
		{
			transform.position = new Vector3(
				pos.x,
				pos.y,
				0f);
			// Setting a world z of 0 can still leave a non-zero local z under a parent, so local z
			// is zeroed afterwards.
			Vector3 localAfter = transform.localPosition;
			localAfter.z = 0f;
			transform.localPosition = localAfter;
		}
	}

	/// <summary>
	/// 収穫物アイコンの表示切り替えを行います。
	/// </summary>
	private void CheckActiveCoinIcon()
	{
		// Only building views that have a user building can report collectables; other targets
		// leave the tint unchanged.
		if (m_targetBuildingView == null || m_targetBuildingView.userBuildingView == null)
		{
			return;
		}

		// Collect info is computed against the current resort stats, so the result can change from
		// frame to frame.
		UserBuilding.CollectInfo collectInfo = m_targetBuildingView.userBuildingView.userBuilding.GetCollectInfo(Singleton<CasinoApp>.I.resortStats);
		if (collectInfo != null)
		{
			// Full white when the current amount is above zero and 0.7 grey otherwise; a null info
			// leaves the previous tint in place.
			if (collectInfo.current > 0)
			{
				m_objBtnCoinSprite.color = new Color(1.0f, 1.0f, 1.0f);
				m_objBtnCoinCollider.enabled = true;
			}
			else
			{
				m_objBtnCoinSprite.color = new Color(0.7f, 0.7f, 0.7f);
				m_objBtnCoinCollider.enabled = true;
			}
		}
	}

	/// <summary>
	/// アップグレードアイコンの表示切り替えを行います。
	/// </summary>
	private void CheckActiveUpgradeIcon()
	{
		if (m_targetBuildingView == null || m_targetBuildingView.userBuildingView == null)
		{
			return;
		}

		// A building counts as upgradeable when it has next-level parameters.
		ActivateUpgradeIcon(m_targetBuildingView.userBuildingView.userBuilding.nextParameters != null);
	}

	/// <summary>
	/// Public so callers can set the upgrade tint directly: white when active, 0.7 grey otherwise.
	/// </summary>
	public void ActivateUpgradeIcon(bool active)
	{
		if (active)
		{
			m_objBtnUpgradeSprite.color = new Color(1.0f, 1.0f, 1.0f);
			m_objBtnUpgradeCollider.enabled = true;
		}
		else
		{
			m_objBtnUpgradeSprite.color = new Color(0.7f, 0.7f, 0.7f);
			m_objBtnUpgradeCollider.enabled = true;
		}
	}

	/// <summary>
	/// OK有効フラグ
	/// </summary>
	public bool activeBtnOK { get { return m_activeBtnOK; } }
	/// <summary>
	/// OKボタンを有効化します
	/// </summary>
	public void ActiveBtnOk()
	{
		// The flag is set even when the sprite does not exist yet, so activeBtnOK stays correct
		// for callers.
		m_activeBtnOK = true;
		if (m_objBtnOkSprite != null)
		{
			m_objBtnOkSprite.color = new Color(1.0f, 1.0f, 1.0f);
		}
	}
	/// <summary>
	/// OKボタンを無効化します
	/// </summary>
	public void DeactiveBtnOk()
	{
		m_activeBtnOK = false;
		if (m_objBtnOkSprite != null)
		{
			m_objBtnOkSprite.color = new Color(0.7f, 0.7f, 0.7f);
		}
	}

	/// <summary>
	/// チェンジボタンの表示フラグ
	/// </summary>
	public bool activeBtnChange { get { return m_activeBtnChange; } }

	/// <summary>
	/// チェンジボタンを表示します。
	/// </summary>
	public void ActiveBtnChange()
	{
		// Change replaces OK in place: OK is hidden and Change is moved onto OK's world position.
		m_objBtnOk.gameObject.SetActive(false);
		m_objBtnChange.gameObject.SetActive(true);
		m_activeBtnChange = true;
		m_objBtnChange.position = m_objBtnOk.position;
	}
	/// <summary>
	/// チェンジボタンを非表示にします。
	/// </summary>
	public void DeactiveBtnChange()
	{
		// Shows OK again whether or not it was shown before ActiveBtnChange.
		m_objBtnChange.gameObject.SetActive(false);
		m_activeBtnChange = false;
		m_objBtnOk.gameObject.SetActive(true);
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// Target priority is building view, then GameObject, then fixed point, which matches the
		// Active overload that ran last.
		if (m_targetBuildingView != null)
		{
			UpdatePosition(m_targetBuildingView.GetBuildingButtonTargetPos());
			if (m_objBtnCoin.gameObject.activeSelf)
			{
				// Only the coin tint is refreshed every frame; the upgrade tint is set once, on
				// display.
				CheckActiveCoinIcon();
			}
		}
		else if (m_targetObject != null)
		{
			UpdatePosition(m_targetObject.transform.position);
		}
		else
		{
			UpdatePosition(m_targetPos);
		}
	}

	/// <summary>
	/// UIの反転（キャラクター方向右向き用
	/// </summary>
	/// <param name="turn"></param>
	public void SetTurn(bool turn)
	{
		// A negative x scale mirrors a button; for the info, communication and noisy buttons the
		// separate sprite transforms are flipped instead of the button roots.
		m_objBtnOk.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnCancel.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnInfoSprite.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnSpeedup.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnUpgrade.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnCoin.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnWide.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnChange.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnSell.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnPut.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnRotate.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnBusstop.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnBuilding.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnAirplane.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnCaneUp.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnCommuCrapSprite.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnCommuChipSprite.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_objBtnCommuPresentSprite.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
		m_spriteBtnNoisy.transform.localScale = new Vector3(turn ? -1f : 1f, 1f, 1f);
	}

	public void EnabledUpgradeButtonAnimation(bool enabled)
	{
		// Scale is reset first so that switching the animation off does not leave the button at a
		// mid-animation size.
		m_objBtnUpgrade.gameObject.transform.localScale = UnityEngine.Vector3.one;

		// アニメーションを有効/無効に切り替え
		m_objBtnUpgrade.gameObject.animation.enabled = enabled;
	}
}
