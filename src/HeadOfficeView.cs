/*
 * Shows the head office model for a level band, along with the casino and resort item models
 * placed on it. SetLevel turns a user level into a band, drops the old model and loads the band's
 * model asynchronously, either at once or after a camera pan. After a pan it also plays a level-up
 * effect and may open a tutorial. The SetCasinoItem and SetResortItem methods only record a wanted
 * item id; Update compares that id with a cached one and loads the item model once the head office
 * model exists. SetLevel clears the cached ids, so items are loaded again onto each new model.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeadOfficeView : MonoBehaviour
{

	private GameObject m_headOfficeObj;
	[SerializeField]
	private Transform m_resortItemRoot;

	[SerializeField]
	private Transform m_root;

	/// <summary>
	/// Current level band. -1 means none, so the first SetLevel call always loads; a failed load
	/// resets it to -1 so the same band can be requested again.
	/// </summary>
	private int m_level = -1;

	private GameObject m_effect;
	/// <summary>
	/// True while the level-up effect spawned by loadHeadOffice still exists, which is at least two
	/// seconds after the model arrives.
	/// </summary>
	public bool IsEffect ()
	{
		return m_effect != null;
	}

	public void SetLevel (int userLevel, bool load = true, ResortControllerAbstruct resort = null)
	{
		// レベルバンドルを取得
		int level = userLevel / 5 + 1;
		// Each band covers five user levels and bands stop at 20. For example, user level 12 gives
		// 12/5+1 = 3, and user level 100 gives 21, which is capped to 20.
		level = Mathf.Min (level, 20);

		// レベルが一緒なら更新しない
		if (m_level == level) {
			return;
		}
		m_level = level;

		// 施設情報を再取得する
		float offset = 0f;
		// The camera offset is read from the NextCameraOffset child only while an old model
		// exists; otherwise the focus point gets no z offset.
		if (m_headOfficeObj != null) {
			Transform nextCameraOffset = Util.GetChildWithName (this.transform, "NextCameraOffset");
			if (nextCameraOffset != null) {
				offset = nextCameraOffset.localPosition.z;
			}
			Destroy (m_headOfficeObj);
			m_headOfficeObj = null;
		}
		// キャッシュ削除
		m_cachedCasinoItemId = HeadOfficeCasinoItemId.None;
		m_cachedResortItemId = HeadOfficeResortItemId.None;

		// With load false, resort is dereferenced, so it must be supplied. The camera pans to the
		// head office over 0.5 seconds and the model is loaded once that time has passed.
		if (!load) {

			resort.fieldCamera.FocusResortPosition (new Vector3 (this.transform.position.x, this.transform.position.y, this.transform.position.z + offset), 0.5f, 0.5f, null, ResortFieldCamera.FocusPoint.High);

			Util.SetTimeOut (this, 0.5f, () => {
				this.loadHeadOffice (level, load, resort);
			});
		} else {  

			this.loadHeadOffice (level, load, resort);
		}
	}

	private void loadHeadOffice (int level, bool load = true, ResortControllerAbstruct resort = null)
	{
		// Band 3 becomes "03", giving the bundle label HeadOfficeModels__03 and the asset name
		// HeadOffice03.
		string levelStr = level.ToString ("D2");

		// 本館モデルを設定
		Singleton<AssetBundleManager>.I.InstantiateGameObjectAsync (
			PartialAssetBundleLabel.HeadOfficeModels__.ToString () + levelStr,
			"HeadOffice" + levelStr,
			(GameObject instantiatedObject) => {
				// A model of a band that a later SetLevel has replaced is dropped.
				if (m_level != level) {
					Destroy (instantiatedObject);
					return;
				}
				m_headOfficeObj = instantiatedObject;

				// HeadOffice自体にコライダを張る
				Button button = m_headOfficeObj.AddComponent<Button> ();
				button.SetBtnName ("BtnHeadOffice");

				// シェーダ描画修正
				foreach (Renderer rend in m_headOfficeObj.GetComponentsInChildren<Renderer>(true))
				{	
					// Looks each shader up again by its own name and sets queue 1001 on the shared
					// material, so the change reaches every renderer that uses that material.
					rend.sharedMaterial.shader = Shader.Find (rend.sharedMaterial.shader.name);
					rend.sharedMaterial.renderQueue = 1001;
				}

				// The serialized roots are replaced by a child search under this transform after
				// each load, and Update needs both of them to place items.
				m_resortItemRoot = Util.GetChildWithName (this.transform, "ResortItemRoot");
				m_root = Util.GetChildWithName (this.transform, "Root");

				// 本館冠を設定
				if (m_resortItemRoot != null &&
					Singleton<AssetBundleManager>.I.IsLoaded<GameObject> (AssetBundleLabel.ResortModels__Etc.ToString (), "CrownView")) {
					GameObject obj = Singleton<AssetBundleManager>.I.Get<GameObject> (
						                AssetBundleLabel.ResortModels__Etc, "CrownView");
					if (obj != null) {
						GameObject m_crownView = (GameObject)Instantiate (obj);
						m_crownView.transform.parent = m_resortItemRoot.transform;
						m_crownView.transform.localPosition = Vector3.zero;
						m_crownView.transform.localEulerAngles = Vector3.zero;
						m_crownView.transform.localScale = Vector3.one;
					}
				}

				// Only the level-up path (load false) plays sound 69 and spawns the effect. Two
				// seconds later the tutorial manager is asked about the current band. The effect
				// is removed then, or, if a tutorial triggers, after its wait time when the
				// tutorial opens.
				if (!load) {
					Singleton<SoundManager>.I.PlaySound (69);
					Util.GetResourceGameObject (ref m_effect, "Prefabs/Effect/Resort/HeadOfficeEffect", this.transform);

					Util.SetTimeOut (2f, () => {
						float waitTime = 0f;

						// チュートリアル判定
						TutorialId tutorialId = Singleton<TutorialManager>.I.IsTriggerHeadOfficeUpdate (m_level, out waitTime);
						if (tutorialId != TutorialId.None) {
							Util.SetTimeOut (waitTime, () => {
								Singleton<TutorialManager>.I.Open (tutorialId);
							
								Destroy (m_effect);
								m_effect = null;
							});
						} else {

							Destroy (m_effect);
							m_effect = null;
						}
					});
				}
			},
        	(NetworkErrorCode errorCode) => {

				// The band is reset only if no later SetLevel has moved on to another band.
				if (m_level == level) {
					m_level = -1;
				}
			},
			this.transform, Vector3.zero, true, PosType.TAIL
		);
	}

	public void SetCasinoItem (UserCasinoStatus userCasinoStatus)
	{
		// HeadOffice 表示するオブジェクトを取得
		// プレイ回数が最も多いゲームで判定する
		HeadOfficeCasinoItemId itemId = HeadOfficeCasinoItemId.None;

		// Counts how many times each game type appears in the play history.
		Dictionary<OnlineGame.Type, int> gameTypeCount = new Dictionary<OnlineGame.Type, int> ();
		foreach (OnlineGame.Type type in Singleton<LocalDataManager>.I.casinoPlayHistories) {
			if (!gameTypeCount.ContainsKey (type)) {
				gameTypeCount.Add (type, 0);
			}
			++gameTypeCount [type];
		}

		int maxTypeCount = 0;
		// Walks the history in order and keeps the first mapped type whose count beats the best so
		// far, so ties go to the type met first. For example, the history Slot, Roulette, Slot,
		// Roulette gives both types a count of 2; Slot wins because Roulette's 2 is not greater.
		// Types missing from the map are skipped without raising the maximum, and an empty history
		// leaves None.
		foreach (OnlineGame.Type type in Singleton<LocalDataManager>.I.casinoPlayHistories) {
			if (!(gameTypeCount [type] > maxTypeCount)) {
				continue;
			}
			if (!m_headOfficeCasinoItemIdMap.ContainsKey (type)) {
				continue;
			}
			itemId = m_headOfficeCasinoItemIdMap [type];

			maxTypeCount = gameTypeCount [type];
		}

		SetCasinoItem (itemId);
	}

    public void SetCasinoItem(HeadOfficeCasinoItemId itemId)
    {
        // None and the current id are ignored, so repeating a call does not reload the item.
        if (itemId == HeadOfficeCasinoItemId.None || itemId == m_casinoItemId)
        {
            return;
        }

        // HeadOfficeCasinoItem 生成情報を初期化
        if (m_casinoitemObj != null)
        {
            Destroy(m_casinoitemObj.gameObject);
            m_casinoitemObj = null;
        }

        // Update loads the model for this id on a later frame.
        m_casinoItemId = itemId;
    }

    public void SetResortItem(List<UserBuilding> userBuildings)
    {
    }

    public void SetResortItem(HeadOfficeResortItemId itemId)
    {
        // Same rules as the casino overload: None or the current id does nothing, and Update does
        // the loading.
        if (itemId == HeadOfficeResortItemId.None || itemId == m_resortItemId)
        {
            return;
        }

        // HeadOfficeResortItem 生成情報を初期化
        if (m_resortitemObj != null)
        {
            Destroy(m_resortitemObj.gameObject);
            m_resortitemObj = null;
        }

        m_resortItemId = itemId;
    }

	private class ResortItemSortData
	{
		public int buildingCount;
		public int lastCompletingAt;

		public ResortItemSortData(int buildingCount, int lastCompletingAt)
		{
			this.buildingCount = buildingCount;
			this.lastCompletingAt = lastCompletingAt;
		}
	}

    // カジノ施設アイテム情報
    private Dictionary<OnlineGame.Type, HeadOfficeCasinoItemId> m_headOfficeCasinoItemIdMap
		= new Dictionary<OnlineGame.Type, HeadOfficeCasinoItemId>() {
        { OnlineGame.Type.Roulette, HeadOfficeCasinoItemId.Roulette },
        { OnlineGame.Type.Baccarat, HeadOfficeCasinoItemId.Baccarat },
        { OnlineGame.Type.DrawPoker, HeadOfficeCasinoItemId.Poker },
		{ OnlineGame.Type.Slot, HeadOfficeCasinoItemId.Slot },
        { OnlineGame.Type.PutterGolf, HeadOfficeCasinoItemId.Golf },
        { OnlineGame.Type.Reversi, HeadOfficeCasinoItemId.Reversi },
        { OnlineGame.Type.Blackjack, HeadOfficeCasinoItemId.Blackjack },
        { OnlineGame.Type.TexasHoldEm, HeadOfficeCasinoItemId.TexasHoldEm },
        { OnlineGame.Type.FiveReels, HeadOfficeCasinoItemId.FiveReels },
		{ OnlineGame.Type.Daifugo, HeadOfficeCasinoItemId.Daifugo },
        { OnlineGame.Type.SicBo, HeadOfficeCasinoItemId.SicBo}
    };

    private GameObject m_casinoitemObj = null;
    private HeadOfficeCasinoItemId m_casinoItemId = HeadOfficeCasinoItemId.None;
    private HeadOfficeCasinoItemId m_cachedCasinoItemId = HeadOfficeCasinoItemId.None;

    // リゾート施設アイテム情報
    private GameObject m_resortitemObj = null;
    private HeadOfficeResortItemId m_resortItemId = HeadOfficeResortItemId.None;
    private HeadOfficeResortItemId m_cachedResortItemId = HeadOfficeResortItemId.None;

    private Dictionary<Building.Category, HeadOfficeResortItemId> m_headOfficeResortItemIdMap
        = new Dictionary<Building.Category, HeadOfficeResortItemId>() {
            { Building.Category.Hotel, HeadOfficeResortItemId.Hotel },
            { Building.Category.Casino, HeadOfficeResortItemId.Casino },
            { Building.Category.Shop, HeadOfficeResortItemId.Shop },
            { Building.Category.Food, HeadOfficeResortItemId.Food },
            { Building.Category.Leisure, HeadOfficeResortItemId.Leisure }
        };

    void Update()
    {
        // HeadOfficeCasinoItem 生成
        if (m_casinoItemId != m_cachedCasinoItemId &&
            m_headOfficeObj != null)
        {
            // The cached id is set before the request, so one change issues one load even though
            // the model arrives later.
            m_cachedCasinoItemId = m_casinoItemId;

            // Item id 5 gives "005", which is used both as the bundle suffix and as the asset
            // name.
            string typeString = ((int)m_casinoItemId).ToString("D3");

            Singleton<AssetBundleManager>.I.InstantiateGameObjectAsync(
                PartialAssetBundleLabel.HeadOfficeItemModels__.ToString() + typeString,
                typeString,
                (GameObject instantiatedObject) => {
                    m_casinoitemObj = instantiatedObject;

                    Util.RefreshShader(m_casinoitemObj);

                    foreach (Renderer rend in m_casinoitemObj.GetComponentsInChildren<Renderer>(true))
                    {
                        rend.sharedMaterial.shader = Shader.Find(rend.sharedMaterial.shader.name);
                        rend.sharedMaterial.renderQueue = 1001;
                    }

                    instantiatedObject.transform.localScale = Vector3.one;
                },
                (NetworkErrorCode errorCode) => {

                },
                this.m_root.transform, Vector3.zero, true, PosType.TAIL);
        }

        // HeadOfficeResortItem 生成
        if (m_resortItemId != m_cachedResortItemId &&
            m_headOfficeObj != null &&
            m_resortItemRoot != null)
        {
            m_cachedResortItemId = m_resortItemId;
            // Resort ids get a leading "1"; for example, id 3 gives "103".
            string typeString = "1" + ((int)m_resortItemId).ToString("D2");

            Singleton<AssetBundleManager>.I.InstantiateGameObjectAsync(
                PartialAssetBundleLabel.HeadOfficeItemModels__.ToString() + typeString,
                typeString,
                (GameObject instantiatedObject) => {
                    m_resortitemObj = instantiatedObject;

                    Util.RefreshShader(m_resortitemObj);

                    foreach (Renderer rend in m_resortitemObj.GetComponentsInChildren<Renderer>(true))
                    {
                        rend.sharedMaterial.shader = Shader.Find(rend.sharedMaterial.shader.name);
                        // Resort item materials get queue 3000, instead of the 1001 used for the
                        // model and the casino items.
                        rend.sharedMaterial.renderQueue = 3000;
                    }
                },
                (NetworkErrorCode errorCode) => {

                },
                m_resortItemRoot.transform, Vector3.zero, true, PosType.TAIL);
        }
    }
}
