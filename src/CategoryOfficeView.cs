/*
 * Shows one category's office as a 3D model chosen by category and level, places a resort
 * extension item inside it, and plays screw-collection effects. Init stores the office data and
 * callbacks, then calls SetLevel. SetLevel bumps a request counter so that late asynchronous loads
 * are discarded, destroys the old model and loads the new one. SetItem only records the resort
 * item ID. Update loads that item once the office model and its ResortItemRoot child exist, and it
 * uses a cached ID so each item is requested once. Screw collection throws DropItemEffect objects
 * one per frame, and each effect's end callback runs SetLevel again with the effect flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 部署別オフィスビュー
/// </summary>
public class CategoryOfficeView : MonoBehaviour
{
	/// <summary>
	/// 中央カメラにフォーカスを合わせるアクションのデリゲート
	/// </summary>
	public delegate void FocusCategoryOfficeActionDelegate(Vector3 target, Action completeAction);

	/// <summary>
	/// 部署別オフィスのデータ
	/// </summary>
	[SerializeField]
	private UserCategoryOffice m_categoryOffice;

	/// <summary>
	/// Category of the model currently requested; SetLevel compares it with the incoming category
	/// to decide whether to reload.
	/// </summary>
	[SerializeField]
	private Building.Category m_buildingCategory;

	/// <summary>
	/// 部署のオフィスの表示オブジェクト
	/// </summary>
	private GameObject m_categoryOfficeObj;

	/// <summary>
	/// 設置したアイテムの表示親オブジェクト
	/// </summary>
	private Transform m_itemRoot;

	/// <summary>
	/// 演出用エフェクトのオブジェクト
	/// </summary>
	private GameObject m_effect;

	/// <summary>
	/// レベはl更新前の値を保持する
	/// </summary>
	private int m_level = -1;

	/// <summary>
	/// オフィスモデル読み込み要求の通し番号
	/// </summary>
	private int m_loadRequestId = 0;

	/// <summary>
	/// ビス出現エフェクトのプレハブ
	/// </summary>
	[SerializeField]
	private DropItemEffect m_dropScrewEffect;

	/// <summary>
	/// Parent transform for each instantiated screw effect.
	/// </summary>
	[SerializeField]
	private Transform m_effectParent;

	/// <summary>
	/// Goal position the screw effects fly to.
	/// </summary>
	[SerializeField]
	private Transform m_screwPos;

	/// <summary>
	/// Animation handed to each screw effect.
	/// </summary>
	[SerializeField]
	private Animation m_screwAnimation;

	/// <summary>
	/// カメラをフォーカスさせるアクション
	/// </summary>
	private FocusCategoryOfficeActionDelegate m_focusCameraAction;

	/// <summary>
	/// リソートオフィス拡張アイテムのオブジェクト
	/// </summary>
	private GameObject m_resortitemObj;

	/// <summary>
	/// リゾートオフィスアイテムのID
	/// </summary>
	private HeadOfficeResortItemId m_resortItemId;

	/// <summary>
	/// リゾートオフィスアイテムのIDのキャッシュ
	/// </summary>
	private HeadOfficeResortItemId m_cachedResortItemId;

	/// <summary>
	/// Optional callback run after each office model load and after each resort item model load.
	/// </summary>
	private System.Action m_loadedModelAction;


	public UserCategoryOffice categoryOffice
	{
		get { return m_categoryOffice; }
	}

	public Building.Category buildingCategory
	{
		get { return m_buildingCategory; }
	}

	/// <summary>
	/// 初期化を行う
	/// </summary>
	public void Init(UserCategoryOffice categoryOffice, FocusCategoryOfficeActionDelegate focusCameraAction, System.Action loadedModelAction = null)
	{
		// These are stored before SetLevel because the load it starts reads the loaded-model
		// callback and the focus callback when it finishes.
		m_loadedModelAction = loadedModelAction;
		m_categoryOffice = categoryOffice;
		m_focusCameraAction = focusCameraAction;
		SetLevel(m_categoryOffice.category, m_categoryOffice.level);
	}
	
	/// <summary>
	/// 表示を更新する
	/// </summary>
	public void SetLevel(Building.Category category, int level, bool showEffect = false)
	{
		// Levels above 10 are loaded as 10, e.g. 12 becomes 10; negative values pass through and
		// skip loading below.
		level = Mathf.Min(level, 10);

		// Nothing is reloaded when both the clamped level and the category are unchanged.
		if (m_level == level && m_buildingCategory == category)
		{
			return;
		}
		
		m_buildingCategory = category;
		m_level = level;
		// Each change gets a new request number; a load callback holding an older number destroys
		// its object instead of showing it.
		m_loadRequestId++;
		
		if (m_categoryOfficeObj != null)
		{
			Destroy(m_categoryOfficeObj);
			m_categoryOfficeObj = null;
		}
		
		// Clearing the cached item ID makes Update load the resort item again for the new model
		// once it and its ResortItemRoot are present.
		m_cachedResortItemId = HeadOfficeResortItemId.None;

		// m_level starts at -1, so a negative level leaves the view with no model.
		if (0 <= m_level)
		{
			loadCategoryOffice(category, level, showEffect);
			// The item for the category comes from m_resortItemIdMap, which lists the five resort
			// categories.
			SetItem(m_resortItemIdMap[category]);
		}
	}

	/// <summary>
	/// The name is built from the category's integer value, e.g. 3 gives "BtnCategoryOffice_3"; the
	/// office model and its resort item both get this name.
	/// </summary>
	private void SetButtonName(Button button, Building.Category category)
	{
		button.SetBtnName("BtnCategoryOffice_" + (int)category);
	}
	

	/// <summary>
	/// 部署別オフィスの３Ｄモデルを読み込む
	/// </summary>
	private void loadCategoryOffice(Building.Category category, int level, bool showEffect = false)
	{
		// The level is padded to three digits after the category number, e.g. category value 2 at
		// level 5 gives "2005".
		string fileName = ((int)category).ToString() + level.ToString("D3");
		string filePath = PartialAssetBundleLabel.CategoryOfficeModels__.ToString() + fileName;
		// Captured so the callback can tell whether SetLevel has started a newer load in the
		// meantime.
		int requestId = m_loadRequestId;
		
		Singleton<ResourceManager>.I.InstantiateGameObjectAsync(filePath, "CategoryOffice" + fileName,
		                                           (instantiatedObject) =>
		                                           {
			// A newer request exists, so this model is stale and is dropped.
			if (requestId != m_loadRequestId)
			{
				Destroy(instantiatedObject);
				return;
			}
			m_categoryOfficeObj = instantiatedObject;
			m_categoryOfficeObj.transform.localScale = Vector3.one;
			
			Button button = m_categoryOfficeObj.AddComponent<Button>();
			SetButtonName(button, category);
			
			foreach (Renderer renderer in m_categoryOfficeObj.GetComponentsInChildren<Renderer>(true))
			{
				// Each material's shader is replaced with the one Shader.Find returns for the same
				// name, and its render queue is set; because this is sharedMaterial, every
				// renderer using that material changes too.
				renderer.sharedMaterial.shader = Shader.Find(renderer.sharedMaterial.shader.name);
				renderer.sharedMaterial.renderQueue = 1001;
			}

			if (m_loadedModelAction != null)
			{
				m_loadedModelAction();
			}
			
			//設置したアイテムの表示位置を取得する
			m_itemRoot = Util.GetChildWithName(m_categoryOfficeObj.transform, "ResortItemRoot");
			
			// The arrival effect runs only when a focus action was given. The camera is focused on
			// this view's position first; after the timeout a sound plays and the effect prefab is
			// created under this transform.
			if (showEffect)
			{
				//部署のフォーカスを合わせた直後にオフィスを表示すると、
				//グラフィックが乱れることがあるため１フレーム待つ必要がある
				float waitSecond = 0.0f;
				if (m_focusCameraAction != null)
				{
					waitSecond = 0.0f;
					m_focusCameraAction(transform.position, () =>
					{
						Util.SetTimeOut(this, waitSecond, () =>
		 	               {
							Singleton<SoundManager>.I.PlaySound(69);

							// The effect is held in a field so that the timeout below destroys
							// this same instance.
							Util.GetResourceGameObject(ref m_effect, "Prefabs/Effect/Resort/HeadOfficeEffect", this.transform, null);
							
							//２秒後に演出用エフェクトを破棄する
							Util.SetTimeOut(this, 2.0f, () =>
		                    {
								//演出用エフェクトを破棄する
								Destroy(m_effect);
								m_effect = null;
							});
						});
					});
				}
			}
		},
		(errorCode) =>
		{
		},
		this.transform,
		Vector3.zero,
		true,
		PosType.TAIL,
		true);
	}
	
	/// <summary>
	/// オフィスのビスを収集した際に呼ぶ
	/// </summary>
	public void CollectScrew(Building.Category buildingCategory, int addScrewCount, Vector3 collectPos, Camera camera, int effectCount, bool useSoundHelper = false)
	{
		// With no screws added, a single effect is still shown.
		if(addScrewCount <= 0)
		{
			effectCount = 1;
		}

		Singleton<SoundManager>.I.PlaySound(7);

		// Coroutines cannot start on an inactive GameObject, so the drop effect is skipped while
		// hidden; the sound above still plays.
		if(gameObject.activeSelf) {
			StartCoroutine(DropScrewEffect(buildingCategory, effectCount, collectPos, camera, addScrewCount));
		}
	}

	private IEnumerator DropScrewEffect(Building.Category buildingCategory, int effectCount, Vector3 collectPos, Camera camera, int addScrewCount)
	{
		for(int i = 0; i < effectCount; i++) {
			// Each iteration makes one effect that starts at the collect position and flies to
			// m_screwPos.
			var coinEffect = (DropItemEffect)GameObject.Instantiate(m_dropScrewEffect);
			
			coinEffect.transform.position = collectPos;
			coinEffect.transform.parent = m_effectParent;
			
			coinEffect.SetWorldCamera(camera);
			coinEffect.SetGuiCamera(null);
			
			coinEffect.SetGoalPos(m_screwPos);
			coinEffect.SetAnimation(m_screwAnimation);
			
			var screwView = coinEffect.gameObject.GetComponent<ScrewView>();
			screwView.SetBuildingCategory(buildingCategory);

			// Only the first effect plays the sound and carries the screw count; the rest pass 0.
			if(i == 0) {
				coinEffect.soundName = "8";
			}
			
			coinEffect.SetEndCallback(val => {
				// Each effect's end runs SetLevel again with the effect flag. It reloads only if
				// the office data now has a different level or category, so the callbacks that
				// come after that reload do nothing.
				SetLevel(m_categoryOffice.category, m_categoryOffice.level, true);
			},
			i == 0 ? addScrewCount : 0);
			
			// Waiting for the end of the frame spaces the throws one frame apart.
			yield return new WaitForEndOfFrame();
			coinEffect.ThrowTo();
		}
	}

	/// <summary>
	/// アイテムを設置する
	/// </summary>
	public void SetItem(HeadOfficeResortItemId itemId)
	{
		// None and the current ID are ignored, so calling this again with the same item keeps its
		// object.
		if (itemId == HeadOfficeResortItemId.None || itemId == m_resortItemId)
		{
			return;
		}
		
		if (m_resortitemObj != null)
		{
			Destroy(m_resortitemObj.gameObject);
			m_resortitemObj = null;
		}
		
		// Only the ID is stored here; Update performs the load.
		m_resortItemId = itemId;
	}
	
	/// <summary>
	/// 毎フレーム実行
	/// </summary>
	private void Update()
	{
		// Waits until the office model and its item root exist. The cache is set before the
		// request so that the load starts once per ID.
		if ((m_resortItemId != m_cachedResortItemId) && (m_categoryOfficeObj != null) && (m_itemRoot != null))
		{
			m_cachedResortItemId = m_resortItemId;

			// The item ID is padded to two digits after a leading 1, e.g. an ID whose value is 3
			// gives "103".
			string fileName = "1" + ((int)m_resortItemId).ToString("D2");
			string filePath = PartialAssetBundleLabel.HeadOfficeItemModels__.ToString() + fileName;
			
			Singleton<ResourceManager>.I.InstantiateGameObjectAsync(filePath, fileName,
			                                           (instantiatedObject) =>
			                                           {
				m_resortitemObj = instantiatedObject;
				m_resortitemObj.transform.localScale = Vector3.one;
				Util.RefreshShader(m_resortitemObj);
				foreach (Renderer renderer in m_resortitemObj.GetComponentsInChildren<Renderer>(true))
				{
					renderer.sharedMaterial.shader = Shader.Find(renderer.sharedMaterial.shader.name);
					// This is the same shader rebinding as for the office model, but with a
					// different render queue value.
					renderer.sharedMaterial.renderQueue = 3000;
				}

				// addcomponentを行う上に記述するとモデルではなく、マテリアルの参照が破損しダークパープルになる
				Button button = m_resortitemObj.AddComponent<Button>();
				// Uses the office's category, so the item's button gets the same name as the
				// office model's button.
				SetButtonName(button, m_categoryOffice.category);
				
				if (m_loadedModelAction != null)
				{
					m_loadedModelAction();
				}
			},
			(errorCode) =>
			{
			},
			m_itemRoot.transform,
			Vector3.zero,
			true,
			PosType.TAIL,
			true);
		}
	}
	
	/// <summary>
	/// Category型 → 拡張アイテムID デフォルト値:HeadOfficeResortItemId.None
	/// </summary>
	private Dictionary<Building.Category, HeadOfficeResortItemId> m_resortItemIdMap = new Dictionary<Building.Category, HeadOfficeResortItemId> 
		{
			{Building.Category.Hotel, 	HeadOfficeResortItemId.Hotel},
			{Building.Category.Casino, 	HeadOfficeResortItemId.Casino},
			{Building.Category.Shop, 	HeadOfficeResortItemId.Shop},
			{Building.Category.Food, 	HeadOfficeResortItemId.Food},
			{Building.Category.Leisure, HeadOfficeResortItemId.Leisure},
		};
}
