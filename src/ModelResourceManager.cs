/*
 * Loads prefabs by resource path and caches them in a dictionary, so each path is fetched through
 * Util.GetResource once. Instantiate then clones the cached prefab under a parent. LoadAll
 * preloads the shovel and crane prefabs and the upgrade crane texture, and SetUpgradeCrane later
 * applies that texture, so LoadAll should run first. LoadModelAsync only zeroes its counters and
 * calls back synchronously.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// モデル系の一括ロード等を一極化するクラス
/// </summary>
class ModelResourceManager : Singleton<ModelResourceManager>
{
	/// <summary>
	/// These paths are relative to a Resources folder: the texture path goes straight to
	/// Resources.Load, and the prefab paths go through Load.
	/// </summary>
	public const string SHOVEL_PATH = "Prefabs/Resort/Shovel/ShovelView";
	public const string CRANE_PATH = "Prefabs/Resort/Crane/CranePrefab";
	public const string UPGRADE_CRANE_TEXTURE_PATH = "Prefabs/Resort/Crane/Textures/upgrade_crane";
	public const string CRANE_SHIP_VIEW_PREFAB = "CraneShipView";
	public const string CRANE_SHIP_BUILDING_VIEW_PREFAB = "CraneShipBuildingView";
	public const string CRANE_SHIP_PREFAB = "CraneShip";
	public const string CRANE_SHIP_BUILDING_TEXTURE = "crane_ship_build";
	public const string CRANE_SHIP_BUILDING_UPGRADE_TEXTURE = "crane_ship_upgrade";

	private Dictionary<string,GameObject> m_loadedObjectMap = new Dictionary<string,GameObject>();
	private int m_charaLoadCount;
	private int m_charaLoadedCount;
	private Texture m_upgradeCraneTexture;

	/// <summary>
	/// ロード中のカウント数
	/// </summary>
	public int charaLoadCount
	{
		get { return m_charaLoadCount; }
	}

	/// <summary>
	/// ロード済みのカウント数
	/// </summary>
	public int charaLoadedCount
	{
		get { return m_charaLoadedCount; }
	}
	
	/// <summary>
	/// モデルの一括ロード
	/// </summary>
	public void LoadModelAsync(System.Action successAction)
	{
		m_charaLoadedCount = 0;
		m_charaLoadCount = 0;

		successAction();
	}
	
	/// <summary>
	/// 必要なアセットのロードを行います
	/// </summary>
	public void LoadAll()
	{
		Load(SHOVEL_PATH);
		Load(CRANE_PATH);
		// The texture is loaded once, and later LoadAll calls skip the load while it is set.
		if( m_upgradeCraneTexture == null ){
			m_upgradeCraneTexture = Resources.Load<Texture>(UPGRADE_CRANE_TEXTURE_PATH);
		}
	}

	/// <summary>
	/// モデルをロードして返却、ロード済みならキャッシュしたオブジェクトを返却
	/// </summary>
	public GameObject Load(string loadPath)
	{
		GameObject result;

		// キャッシュ済みならそれを返却
		if( m_loadedObjectMap.TryGetValue(loadPath, out result) ){
			return result;
		}

		// ロードする
		Util.GetResource<GameObject>(ref result, loadPath);
		// キャッシュする
		m_loadedObjectMap.Add(loadPath, result);

		// This point is reached only on a cache miss, so Add never meets an existing key.
		return result;
	}

	/// <summary>
	/// 指定されたオブジェクトを複製して返却
	/// </summary>
	public GameObject Instantiate( string loadPath, Transform parent, Vector3? localPosition )
	{
		GameObject dest = null;
		// Load runs first, so the source prefab is cached before it is cloned.
		return Util.InstantiateGameObject(ref dest, Load(loadPath), parent, localPosition, false);
	}

	/// <summary>
	/// アップグレード用テクスチャをクレーンに設定
	/// </summary>
	/// <param name="crane">Crane.</param>
	public void SetUpgradeCrane(GameObject crane)
	{
		//GameObject: crane
		//	GameObject
		//		crane
		//			m_crane <SkinnedMeshRenderer>
		Transform gameObject = crane.transform.FindChild ("GameObject");
		// Transform.FindChild searches direct children only, so each step depends on the exact
		// names in the hierarchy shown above.
		Transform crane2 = gameObject.FindChild ("crane");
		Transform craneMesh = crane2.FindChild ("m_crane");
		SkinnedMeshRenderer renderer = craneMesh.GetComponent ("SkinnedMeshRenderer") as SkinnedMeshRenderer;
		// Reading renderer.material gives this renderer its own material instance, so the texture
		// change does not affect other cranes that share the original material.
		renderer.material.mainTexture = m_upgradeCraneTexture;
	}
}
