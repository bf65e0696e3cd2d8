/*
 * Looks up a fixed set of custom shaders by name, caches them, and exposes them together with two
 * inspector-assigned cubemaps through read-only properties. It also holds shared character
 * materials in two name-keyed dictionaries. LoadSharedCharacterMaterials is the entry point: the
 * first call runs InitShader and sets the load counters, and later calls only reset the counters.
 * Both paths invoke the callback synchronously. SetCharaMaterialToon reassigns cached shaders, so
 * InitShader must have run first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// マテリアルマネージャー
/// </summary>
public class MaterialManager : Singleton<MaterialManager>
{
	/// <summary>
	/// キャラのマテリアル情報
	/// </summary>
	public class CharaMaterialInfo
	{
		// マテリアル名
		public string materialName;
		// キャラID
		public int charaId;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CharaMaterialInfo(string materialName, int charaId)
		{
			// Both values are stored exactly as given, with no validation.
			this.materialName = materialName;
			this.charaId = charaId;
		}
	}

	// 自分で定義したシェーダーのキャッシュ
	private Shader m_albedoShader;
	/// <summary>
	/// These fields are filled only by InitShader and stay null until it runs.
	/// </summary>
	private Shader m_transparentAlbedoShader;
	private Shader m_toonShader;
	private Shader m_transparentToonShader;
	private Shader m_rimShader;
	private Shader m_transparentRimShader;
	private Shader m_metallicShader;
	private Shader m_transparentMetallicShader;
	private Shader m_transparentAlbedoZWriteShader;
	private Shader m_buildingDecoModelShader;

	// キャラ情報群
	private List<CharaMaterialInfo> m_characterMaterialInfos = new List<CharaMaterialInfo>();

	// 共通キャラクターマテリアル
	private Dictionary<string, Material> m_characterMaterialMap = new Dictionary<string, Material>();
	/// <summary>
	/// GetSharedCharacterMaterialToon reads this map, while SetCharaMaterialToon walks only the
	/// other one.
	/// </summary>
	private Dictionary<string, Material> m_characterMaterialToonMap = new Dictionary<string, Material>();

	// ロード中のカウント数
	private int m_loadCount;
	// ロード済みのカウント数
	private int m_loadedCount;
	// ロード済みか
	private bool m_isLoaded;

	/// <summary>
	/// The cubemaps come from the serialized scene or prefab data, not from code, and are read
	/// through reflectTex and refractTex.
	/// </summary>
	[SerializeField]
	private Cubemap m_reflectTex;
	[SerializeField]
	private Cubemap m_refractTex;

	/// <summary>
	/// シェーダーの初期化
	/// </summary>
	public void InitShader()
	{
		// Shader.Find returns null when no shader with that exact name is available in the build,
		// so a mismatched name leaves the field null without any error.
		m_albedoShader				= Shader.Find("Custom/Albedo");
		m_transparentAlbedoShader	= Shader.Find("Custom/Transparent/Albedo");
		m_toonShader				= Shader.Find("Custom/Toon");
		m_transparentToonShader		= Shader.Find("Custom/Transparent/Toon");
		m_rimShader					= Shader.Find("Custom/Rim");
		m_transparentRimShader		= Shader.Find("Custom/Transparent/Rim");
		m_metallicShader			= Shader.Find("Custom/MetallicChara");
		m_transparentMetallicShader	= Shader.Find("Custom/Transparent/MetallicChara");
		m_transparentAlbedoZWriteShader = Shader.Find("Custom/Transparent/Albedo (ZWrite)");
		m_buildingDecoModelShader	= Shader.Find("Custom/Resort/BuildingDecoModel");
	}

	/// <summary>
	/// ロード中のカウント数
	/// </summary>
	public int loadCount
	{
		get { return m_loadCount; }
	}

	/// <summary>
	/// ロード済みのカウント数
	/// </summary>
	public int loadedCount
	{
		get { return m_loadedCount; }
	}

	/// <summary>
	/// 共通キャラマテリアルの読み込み
	/// </summary>
	public void LoadSharedCharacterMaterials(System.Action successAction)
	{
		// Later calls set both counters to 0, so loadCount equals loadedCount and the callback
		// runs at once without re-finding shaders.
		if (m_isLoaded == true)
		{
			m_loadCount = 0;
			m_loadedCount = 0;

			successAction();
			return;
		}

		// Shaders are looked up only on the first call.
		InitShader();

		// ロード任務をセット
		m_loadCount = m_characterMaterialInfos.Count;
		m_loadedCount = 0;

		// m_isLoaded becomes true only after the callback returns, so a nested call made from
		// inside the callback takes this first-call path again.
		successAction();

		m_isLoaded = true;
	}

	/// <summary>
	/// 共有キャラクタのマテリアルを取得
	/// </summary>
	public Material GetSharedCharacterMaterial(string materialName)
	{
		Material mat = null;
		// An unknown name returns null rather than throwing, so callers must check the result.
		if (m_characterMaterialMap.TryGetValue(materialName, out mat))
		{
			return mat;
		}
		return null;
	}

	/// <summary>
	/// Works like GetSharedCharacterMaterial, but reads the toon map.
	/// </summary>
	public Material GetSharedCharacterMaterialToon(string materialName)
	{
		Material mat = null;
		if (m_characterMaterialToonMap.TryGetValue(materialName, out mat))
		{
			return mat;
		}
		return null;
	}

	public void SetCharaMaterialToon(bool toon)
	{
		foreach(Material mat in m_characterMaterialMap.Values)
		{
			// Passing true gives every material in the main map m_toonShader, and passing false
			// gives each one m_albedoShader.
			mat.shader = (toon) ? m_toonShader : m_albedoShader;
		}
	}

	/// <summary>
	/// アルベドシェーダー
	/// </summary>
	public Shader albedoShader
	{
		get { return m_albedoShader; }
	}
	/// <summary>
	/// 半透過アルベドシェーダー
	/// </summary>
	public Shader transparentAlbedoShader
	{
		get { return m_transparentAlbedoShader; }
	}

	/// <summary>
	/// トゥーンシェーダー
	/// </summary>
	public Shader toonShader
	{
		get { return m_toonShader; }
	}
	/// <summary>
	/// 半透過トゥーンシェーダー
	/// </summary>
	public Shader transparentToonShader
	{
		get { return m_transparentToonShader; }
	}

	/// <summary>
	/// リムシェーダー
	/// </summary>
	public Shader rimShader
	{
		get { return m_rimShader; }
	}
	/// <summary>
	/// 半透過リムシェーダー
	/// </summary>
	public Shader transparentRimShader
	{
		get { return m_transparentRimShader; }
	}

	/// <summary>
	/// キャラクタ用メタリックシェーダ
	/// </summary>
	public Shader metallicShader
	{
		get { return m_metallicShader; }
	}

	/// <summary>
	/// キャラクタ用半透過メタリックシェーダ
	/// </summary>
	public Shader transparentMetallicShader
	{
		get { return m_transparentMetallicShader; }
	}

	/// <summary>
	/// 半透過アルベドzwriteシェーダー
	/// </summary>
	public Shader transparentAlbedoZWriteShader
	{
		get { return m_transparentAlbedoZWriteShader; }
	}

	/// <summary>
	/// 建物、装飾詳細画面シェーダ
	/// </summary>
	public Shader buildingDecoModelShader
	{
		get { return m_buildingDecoModelShader; }
	}

	/// <summary>
	/// 反射キューブマップ
	/// </summary>
	public Cubemap reflectTex
	{
		get { return m_reflectTex; }
	}

	/// <summary>
	/// 屈折キューブマップ
	/// </summary>
	public Cubemap refractTex
	{
		get { return m_refractTex; }
	}
}
