/*
 * Shows a popup for an earned reward. Open marks it open, activates it, plays a sound and runs a
 * coroutine that hides the popup body and builds a reward effect holding the league emblem and the
 * reward image. After a two-second wait it shows the body and plays its animation. The effect, the
 * item sprite renderer and any avatar view are kept in fields, so a later open can replace the
 * effect and OnDestroy can clean them up. Close plays the body animation backwards and only then
 * deactivates the object and clears isOpen, while m_close blocks touches and repeated closes until
 * the next Open.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 報酬獲得のpopup
/// </summary>
public class LeagueRankingRewardPopup : MonoBehaviour
{
	/// <summary>
	/// 2DのNGUIのカメラ
	/// </summary>
	[SerializeField]
	private Camera m_camra2dNGUI;
	/// <summary>
	/// エフェクトのカメラ
	/// </summary>
	[SerializeField]
	private Camera m_cameraEffect;

	/// <summary>
	/// popupのroot
	/// </summary>
	[SerializeField]
	private GameObject m_popupRoot;

	/// <summary>
	/// エフェクトのparent
	/// </summary>
	[SerializeField]
	private Transform m_effectParent;

	/// <summary>
	/// エフェクトのprefab
	/// </summary>
	[SerializeField]
	private GameObject m_effectPrefab;

	/// <summary>
	/// 生成したエフェクトのゲームオブジェクト
	/// </summary>
	private GameObject m_effectGo;

	/// <summary>
	/// アイテムのスプライト
	/// </summary>
	private SpriteRenderer m_itemImage;

	/// <summary>
	/// アバター
	/// </summary>
	private UICharaView m_avatar;

	/// <summary>
	/// アイテム画像のscale
	/// </summary>
	private Vector3 m_spriteScale = Vector3.one;

	/// <summary>
	/// openするかどうか
	/// </summary>
	private bool m_isOpen;
	/// <summary>
	/// Set true by Open and false only once the close animation has finished, so it stays true
	/// while the popup is closing.
	/// </summary>
	public bool isOpen { get { return m_isOpen; } }

	/// <summary>
	/// 閉じるかどうか
	/// </summary>
	private bool m_close;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{

	}

	/// <summary>
	/// 報酬獲得のpopupの生成
	/// </summary>
	/// <param name="parent">生成するparent</param>
	/// <returns>報酬獲得popup</returns>
	public static LeagueRankingRewardPopup CreateRankRewardPopup( Transform parent )
	{
		LeagueRankingRewardPopup popup = null;
		// GetResourceObject fills popup through the ref argument with the component from the popup
		// prefab created under parent.
		Util.GetResourceObject<LeagueRankingRewardPopup>(ref popup, "Prefabs/View/Casino/LeagueRankingRewardPopup", parent);
		popup.transform.Initialize(null);
		return popup;
	}

	/// <summary>
	/// 深度の設定
	/// </summary>
	/// <param name="depth">深度</param>
	public void SetDepth(float depth)
	{
		// The NGUI camera gets one more than the effect camera so it renders after the effect; for
		// a depth of 10 the effect camera gets 10 and the NGUI camera 11.
		m_cameraEffect.depth = depth;
		m_camra2dNGUI.depth = depth + 1;
	}

	/// <summary>
	/// popupを開く
	/// </summary>
	/// <param name="rank">アイテムの順位</param>
	/// <param name="type">アイテムの種類タイプ</param>
	/// <param name="id">アイテムid</param>
	public void Open(string rank, Reward.Type type, int id)
	{
		m_isOpen = true;
		gameObject.SetActive(true);
		// StartCoroutine runs _Open up to its first yield before returning, so the popup body is
		// already hidden when the sound plays.
		StartCoroutine(_Open(rank, type, id));

		SoundManager.I.PlaySound(SoundId.RankingBonus);

		// Clearing m_close lets HandleTouchEvent and Close act again after an earlier close.
		m_close = false;
	}

	/// <summary>
	/// popupを開く
	/// </summary>
	/// <param name="rank">アイテムの順位</param>
	/// <param name="type">アイテムの種類タイプ</param>
	/// <param name="id">アイテムid</param>
	private IEnumerator _Open(string rank, Reward.Type type, int id)
	{
		// The body stays hidden while the nested coroutine runs; it is awaited, so the body
		// appears only after its two-second wait or after it exits early because no effect exists.
		m_popupRoot.gameObject.SetActive(false);

		// 報酬獲得のエフェクト表示
		yield return StartCoroutine(ShowRewardEffect(rank, type, id));

		m_popupRoot.gameObject.SetActive(true);

		Util.PlayAnimation(m_popupRoot.animation);
	}

	/// <summary>
	/// 報酬獲得のエフェクト
	/// </summary>
	/// <param name="rank">アイテムの順位</param>
	/// <param name="type">アイテムの種類タイプ</param>
	/// <param name="id">アイテムid</param>
	private IEnumerator ShowRewardEffect(string rank, Reward.Type type, int id)
	{
		// Looks up the effect prefab in an already loaded asset bundle; a null result skips
		// creating a new effect, and on later opens the earlier effect is then reused.
		GameObject refObj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__Rank, "housyuu_get");
		if (refObj != null)
		{
			// エフェクトの生成
			// instanteateObjectだとshaderが変わってしまうので直接生成
			if (m_effectGo != null)
			{
				// An effect left from an earlier Open is destroyed first, so the new effect
				// replaces it rather than stacking.
				Destroy(m_effectGo);
			}
			m_effectGo = Instantiate(refObj) as GameObject;
			m_effectGo.transform.parent = m_effectParent;
			Util.RefreshShader(m_effectGo);
		}

		// If the effect asset is missing, m_effectGo is still null here on a first open, so the
		// effect is skipped and the popup body is shown without it.
		if (m_effectGo == null)
		{
			yield break;
		}
		m_effectGo.transform.Initialize(null);

		// エンブレム表示
		SpriteRenderer embSprite = m_effectGo.transform.Find("k_get/k_get_moji/group3/rem_emblem/obj").GetComponent<SpriteRenderer>();

		// Scales the emblem from the pixelsPerUnit of the sprite currently assigned in the prefab;
		// at 100 pixels per unit each axis gets 0.8 / 100 = 0.008.
		embSprite.transform.localScale =  Vector3.one / embSprite.sprite.pixelsPerUnit * 0.8f;
		// The league icon for rank loads asynchronously and replaces the emblem sprite when it
		// arrives; on error the emblem keeps the sprite it already has.
		Singleton<ResourceManager>.I.LoadAsync<Sprite>((PartialAssetBundleLabel.Sprites__OnlineCasino__LeagueIconLarge__.ToString()) + rank, rank,
			(assetObject) =>
			{
				embSprite.sprite = assetObject;
			},
			(errorCode) =>
			{
			});

		// itemの(gameObject, transform, sprite)生成
		GameObject itemGo = new GameObject("item");
		Transform itemTrans = itemGo.transform;
		itemTrans.Initialize(m_effectGo.transform);

		// The item z is the effect camera's far clip plane plus its local z, minus 300; for a far
		// clip plane of 1000 and a camera z of -500 the item z is 200. Its y is fixed at -55 in
		// the effect's local space.
		float zOrder = m_cameraEffect.farClipPlane + m_cameraEffect.transform.localPosition.z - 300f;
		itemTrans.localPosition = new Vector3(itemTrans.localPosition.x, -55, zOrder);

		m_itemImage = itemGo.AddComponent<SpriteRenderer>();

		// The sprite may arrive before or after the two-second wait below, which does not depend
		// on it.
		LoadRewardSprite(type, id);

		yield return new WaitForSeconds(2.0f);
	}

	/// <summary>
	/// アイテムイメージをロードする
	/// </summary>
	/// <param name="type">アイテムの種類</param>
	/// <param name="id">アイテムid</param>
	private void LoadRewardSprite(Reward.Type type, int id)
	{
		// Chooses how to load the reward image by type; a type not listed leaves the sprite
		// renderer empty.
		Transform itemTrans = m_itemImage.transform;

		switch (type)
		{
			case Reward.Type.Building:
				Building building = Singleton<ServerDataManager>.I.GetBuilding(id);

				ResourceImage.SetAsyncMiddleImage(building.id, m_itemImage, () =>
				{
					Sprite sprite = m_itemImage.sprite;

					// Once the sprite has loaded, the item is lowered by half its bounds height;
					// with the item at y -55 and bounds 40 high it moves to -75.
					itemTrans.localPosition = new Vector3(itemTrans.localPosition.x, itemTrans.localPosition.y - sprite.bounds.size.y / 2, itemTrans.localPosition.z);
					ResourceImage.SetMiddleImageScale(m_itemImage.transform, sprite, m_spriteScale);
				});
				break;
			case Reward.Type.Decoration:
				Decoration decoration = CasinoApp.I.GetDecoration(id);

				// Decorations load by id from the decoration bundle, while buses and plane-ferries
				// below load by modelId from the traffic bundle.
				ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Deco__.ToString(), decoration.id.ToString(), m_itemImage, () =>
				{
					Sprite sprite = m_itemImage.sprite;

					itemTrans.localPosition = new Vector3(itemTrans.localPosition.x, itemTrans.localPosition.y - sprite.bounds.size.y / 2, itemTrans.localPosition.z);
					ResourceImage.SetMiddleImageScaleReset(m_itemImage.transform, m_spriteScale);
				});
				break;
			case Reward.Type.Bus:
				Bus bus = CasinoApp.I.GetBus(id);

				ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), bus.modelId.ToString(), m_itemImage, () =>
				{
					ResourceImage.SetMiddleImageScaleReset(m_itemImage.transform, m_spriteScale);
				});
				break;
			case Reward.Type.PlaneFerry:
				PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(id);

				ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), planeFerry.modelId.ToString(), m_itemImage, () =>
				{
					ResourceImage.SetMiddleImageScaleReset(m_itemImage.transform, m_spriteScale);
				});
				break;
			case Reward.Type.Item:
				// アイテムのsprite
				m_itemImage.sprite = Resources.Load<Sprite>(string.Format("Sprites/Items/{0}", id));
				ResourceImage.SetMiddleImageScaleReset(m_itemImage.transform, m_spriteScale);
				break;
			case Reward.Type.Avatar:
				// avatarの場合は別途読み込み
				int avatarId = Singleton<ServerDataManager>.I.GetAvatarModelId(id);

				// The avatar is created under the item renderer's transform, and the field is kept
				// so OnDestroy can destroy it.
				m_avatar = UICharaView.Create(m_itemImage.transform, Vector3.zero);
				m_avatar.InitAsync(avatarId,
					(instantiatedView) =>
					{
						// アニメーションのセット
						SelectCharaAnimator.SetMotionId(Util.GetSelectAnimNo(avatarId));
						instantiatedView.SetAnimator<SelectCharaAnimator>();

						// Enlarges the avatar 1.4 times, moves it 130 units down and turns it 180
						// degrees about the vertical axis, all relative to the item.
						instantiatedView.transform.localScale = Vector3.one * 1.4f;
						instantiatedView.transform.localPosition = Vector3.down * 130;
						instantiatedView.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
					});

				break;

		}
	}

	/// <summary>
	/// popupを閉じる
	/// </summary>
	public void Close()
	{
		// m_close makes repeated Close calls, such as several taps during the back animation,
		// start the reverse animation only once.
		if (!m_close)
		{
			m_close = true;

			Util.PlayBackAnimation(m_popupRoot.animation,
				() =>
				{
					// Deactivation and clearing isOpen wait for the reverse animation to finish.
					gameObject.SetActive(false);
					m_isOpen = false;
				});

		}
	}

	public void HandleTouchEvent()
	{
		// Touches are ignored from the moment closing starts until the next Open.
		if (m_close)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			// A press records the button under the pointer, and the release reads the button
			// stored by that raycast, so both a press and a release are needed.
			ButtonManager.I.Raycast(Input.mousePosition, m_camra2dNGUI);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Button button = ButtonManager.I.hitButton;
			if (button != null)
			{
				switch (button.btnName)
				{
					case "BtnOK":	// OKボタン
						Close();
						break;
				}
			}
		}
	}

	protected virtual void OnDestroy()
	{
		// Drops the sprite reference and destroys the avatar and the effect created by
		// LoadRewardSprite and ShowRewardEffect.
		if (m_itemImage != null)
		{
			m_itemImage.sprite = null;
		}

		if (m_avatar != null)
		{
			GameObject.Destroy(m_avatar.gameObject);
		}

		if (m_effectGo != null)
		{
			Destroy(m_effectGo);
		}
	}
}
