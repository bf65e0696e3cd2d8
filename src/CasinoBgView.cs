/*
 * Builds the casino background scene and keeps its decorative meshes animated. Init loads the
 * prefabs and textures from the CasinoModels__Bg asset bundle, instantiates one background, and
 * passes it to CreateBg before adding the light prefab under it. CreateBg looks up named children
 * to store effect, table and floor objects, attaches machine colliders by name pattern, registers
 * culling entries, and wraps slot, light and reversi meshes in small texture-cycling animators. It
 * then starts one coroutine per animator group. Later, TexasEnable, DaifugoEnable, SicBoEnable and
 * ResetVipDisp switch between the stored alternate objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class CasinoBgView : CasinoBgViewAbstract
{
	/// <summary>
	/// Culling distance used by Init for each direct child of the light prefab; the culling entries
	/// added in CreateBg and the Enable methods use 30 instead.
	/// </summary>
	private const float CULLING_OBJECT_LIGHT_DISTANCE = 100.0f;

	/// <summary>
	/// Filled only through Unity serialization; nothing in this class adds to it, and it is exposed
	/// read-only through securityPolicePoses.
	/// </summary>
	[SerializeField]
	private List<Transform> m_securityPolicePoses = new List<Transform>();

	[SerializeField]
	private List<Transform> m_securityPolicePosesVipOpen = new List<Transform>();
	/// <summary>
	/// Filled by CreateBg in the order 1st, 2nd, 3rd, skipping any "N/Chara" path that is absent,
	/// so it holds zero to three transforms.
	/// </summary>
	private List<Transform> m_topRankCharaPoses = new List<Transform>();

	/// <summary>
	/// Handed to setRenderQueue in CreateBg; each key is paired with a MaterialInfo built from the
	/// number beside it.
	/// </summary>
	private Dictionary<string, ResortBgView.MaterialInfo> m_materialInfoMap = new Dictionary<string, ResortBgView.MaterialInfo>()
	{
		{"yukaA", new ResortBgView.MaterialInfo(1003)},
		{"yukaB", new ResortBgView.MaterialInfo(1003)},
		{"red_carpet", new ResortBgView.MaterialInfo(1004)},
		{"carpet", new ResortBgView.MaterialInfo(1004)},
		{"carpet2", new ResortBgView.MaterialInfo(1004)},
	};

	/// <summary>
	/// Each of these lists is filled once in CreateBg and driven by its own coroutine; a list that
	/// is still empty when its coroutine starts is never animated.
	/// </summary>
	private List<SlotAnim> m_slotAnims = new List<SlotAnim>();
	private List<SlotLightAnim> m_slotLightAnimsLeftUpper = new List<SlotLightAnim>();
	private List<SlotLightAnim> m_slotLightAnimsRightUpper = new List<SlotLightAnim>();
	private List<SlotLightAnim> m_slotLightAnimsLeftLower = new List<SlotLightAnim>();
	private List<SlotLightAnim> m_slotLightAnimsRightLower = new List<SlotLightAnim>();
	private List<ReversiAnim> m_reversiAnims = new List<ReversiAnim>();

	/// <summary>
	/// Set only when vipdoorV2 exists and has an Animation; ResetVipDisp skips the door when this
	/// stays null.
	/// </summary>
	private Animation m_bgAnim;

	public Transform m_bgEffect;
	public Transform m_bgEffect2;
	public Transform m_bgEffect3;
	public Transform m_bgEffect4;
	public Transform m_bgEffect5;
	public Transform m_bgEffect6;
	public Transform m_bgEffect7;
	public Transform m_limitedObject;
	public Transform m_limitedObjectParent;
	public GameObject m_pokerTableObject;
	public GameObject m_texasTableObject;
	public GameObject m_pokerYukaObject;
	public GameObject m_texasYukaObject;
	public GameObject m_baccaratTableObject;
	public GameObject m_daifugoTableObject;
	public GameObject m_baccaratYukaObject;
	public GameObject m_daifugoYukaObject;
	public GameObject m_jk1TableObject;
	public GameObject m_sicBoTableObject;

	private GameObject m_resCasinoBg;
	private GameObject m_resCasinoLight;

	/// <summary>
	/// Holds five frames loaded in Init; SlotAnim reads it with a 1-based index from 1 to 5.
	/// </summary>
	private List<Texture> m_slotTextures = new List<Texture>();
	/// <summary>
	/// Holds six frames loaded in Init; ReversiAnim reads it with a 1-based index from 1 to 6.
	/// </summary>
	private List<Texture> m_reversiTextures = new List<Texture>();
	/// <summary>
	/// Init sets these four textures before it calls CreateBg, so they are already loaded when
	/// CreateBg copies them into the per-group light texture lists.
	/// </summary>
	private Texture m_lightTexY;
	private Texture m_lightTexR;
	private Texture m_lightTexG;
	private Texture m_lightTexP;

	public List<Transform> securityPolicePoses
	{
		get { return m_securityPolicePoses; }
	}

	public List<Transform> securityPolicePosesVipOpen
	{
		get { return m_securityPolicePosesVipOpen; }
	}

	public List<Transform> topRankCharaPoses
	{
		get { return m_topRankCharaPoses; }
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// GetComponent runs before AddComponent, so awakeBc is the prefab's existing collider and not
	/// the new trigger. The trigger is that box scaled by 2 in x and y and by 1.8 in z; for
	/// example, a 1×2×3 box gives a 2×4×5.4 trigger.
	/// </summary>
	protected override void AddCachColliderComponent(GameObject targetGameObject)
	{
		base.AddCachColliderComponent(targetGameObject);

		var awakeBc = targetGameObject.GetComponent<BoxCollider>();
		var boxCollider = targetGameObject.AddComponent<BoxCollider>();
		boxCollider.isTrigger = true;
		var scale = 2.0f;
		boxCollider.size = new Vector3(awakeBc.size.x * scale, awakeBc.size.y * scale, awakeBc.size.z * 1.8f);
	}

	/// <summary>
	/// Puts the object on layer 12 and turns any existing box collider into a trigger. It then
	/// attaches a CasinoGp Casino3DObjectView that tracks the first child (null when there are no
	/// children) and registers that view in m_casino3dObjectViews.
	/// </summary>
	public void AddCasinoBgColliderComponent(GameObject targetGameObject)
	{
		targetGameObject.layer = 12;
		var box = targetGameObject.GetComponent<BoxCollider>();
		if (box != null)
		{
			box.isTrigger = true;
		}
		var casino3dObject = targetGameObject.AddComponent<Casino3DObjectView>();
		var go = targetGameObject.transform.childCount > 0 ? targetGameObject.transform.GetChild(0) : null;
		casino3dObject.Init(m_camera2d, m_rayCamera, Casino3DObjectView.Kind.CasinoGp, targetGameObject.transform, go);
		m_casino3dObjectViews.Add(casino3dObject);
	}

	protected override void CreateBg(GameObject casinoBg)
	{
		Util.RefreshShader(casinoBg);
		setRenderQueue(casinoBg, m_materialInfoMap);

		// Each effect child that is found is stored and hidden. When a child is missing, the
		// public field keeps whatever value it already had.
		Transform bgEfc = casinoBg.transform.FindChild("CasinoBgEffectPrefab");
		if (bgEfc != null)
		{
			m_bgEffect = bgEfc;
			m_bgEffect.gameObject.SetActive(false);
		}

		Transform bgEfc2 = casinoBg.transform.FindChild("CasinoBgEffectPrefab2");
		if (bgEfc2 != null)
		{
			m_bgEffect2 = bgEfc2;
			m_bgEffect2.gameObject.SetActive(false);
		}

		Transform bgEfc3 = casinoBg.transform.FindChild("CasinoBgEffectPrefab3");
		if (bgEfc3 != null)
		{
			m_bgEffect3 = bgEfc3;
			m_bgEffect3.gameObject.SetActive(false);
		}

		Transform bgEfc4 = casinoBg.transform.FindChild("CasinoBgEffectPrefab4");
		if (bgEfc4 != null)
		{
			m_bgEffect4 = bgEfc4;
			m_bgEffect4.gameObject.SetActive(false);
		}

		Transform bgEfc5 = casinoBg.transform.FindChild("CasinoBgEffectPrefab5");
		if (bgEfc5 != null)
		{
			m_bgEffect5 = bgEfc5;
			// Effect 5 is shown only while the VIP room tutorial reports open; ResetVipDisp
			// applies the same rule again later.
			m_bgEffect5.gameObject.SetActive(Singleton<TutorialManager>.I.IsTutorialVipRoomOpen());
		}

		Transform bgEfc6 = casinoBg.transform.FindChild("CasinoBgEffectPrefab6");
		if (bgEfc6 != null)
		{
			m_bgEffect6 = bgEfc6;
			m_bgEffect6.gameObject.SetActive(false);
		}

		Transform bgEfc7 = casinoBg.transform.FindChild("CasinoBgEffectPrefab7");
		if (bgEfc7 != null)
		{
			m_bgEffect7 = bgEfc7;
			m_bgEffect7.gameObject.SetActive(false);
		}

		Transform dropChip = casinoBg.transform.FindChild("DropChips");
		if (dropChip != null)
		{
			m_dropChipRoot = dropChip;
		}

		Transform vipdoor = casinoBg.transform.FindChild("vipdoor");
		if (vipdoor != null)
		{
			vipdoor.gameObject.SetActive(false);
		}

		// When the VIP room is open, the clip is placed at 4×60/18 ≈ 13.33 s with speed 0, so Play
		// holds that single pose. When it is closed, the animation is stopped.
		Transform vipdoorV2 = casinoBg.transform.FindChild("vipdoorV2");
		if (vipdoorV2 != null)
		{
			vipdoorV2.gameObject.SetActive(true);
			Animation anim = vipdoorV2.gameObject.animation;
			if (anim != null)
			{
				m_bgAnim = anim;
				if (Singleton<TutorialManager>.I.IsTutorialVipRoomOpen())
				{
					m_bgAnim[m_bgAnim.clip.name].time = 4.0f * 60.0f / 18.0f;
					m_bgAnim[m_bgAnim.clip.name].speed = 0.0f;
					m_bgAnim.Play();
				}
				else
				{
					m_bgAnim.Stop();
				}
			}
		}

		Transform BG_v00 = casinoBg.transform.FindChild("BG_v00");
		Transform hansha = BG_v00.FindChild("hansha");
		// Every material under hansha gets render queue 1002 or 1001, chosen by whether a shader
		// name contains "Custom/Transparent".
		Renderer[] renderers = hansha.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in renderers)
		{
			foreach (Material material in renderer.materials)
			{
				if(renderer.material.shader.name.Contains("Custom/Transparent"))
				{
					material.renderQueue = 1002;
				}
				else
				{
					material.renderQueue = 1001;
				}
			}
		}

		// Scans every descendant of BG_v00, inactive ones included, by exact name; if a name
		// appears twice, the later one wins. The flags record which alternate objects exist.
		var children = BG_v00.transform.GetComponentsInChildren<Transform>(true);
		var texasTableFlag = false;
		var texasYukaFlag = false;
		var daifugoTableFlag = false;
		var daifugoYukaFlag = false;
		var sicBoFlag = false;
		foreach (var go in children)
		{
			if (go.name == "te_GP1")
			{
				m_texasTableObject = go.gameObject;
				texasTableFlag = true;
			}
			else if (go.name == "yuka_te")
			{
				m_texasYukaObject = go.gameObject;
				texasYukaFlag = true;
			}
			else if (go.name == "fugo_GP01")
			{
				m_daifugoTableObject = go.gameObject;
				daifugoTableFlag = true;
			}
			else if (go.name == "yuka_fu")
			{
				m_daifugoYukaObject = go.gameObject;
				daifugoYukaFlag = true;
			}
			else if (go.name == "SicBo")
			{
				m_sicBoTableObject = go.gameObject;
				sicBoFlag = true;
			}
		}
		
		// Each counterpart is looked up by name under BG_v00 only when its alternate was found:
		// te_GP1 pairs with po_GP1, yuka_te with yuka_po, fugo_GP01 with ba_GP2, yuka_fu with
		// yuka_ba, and SicBo with jk_GP1.
		if (texasTableFlag)
		{
			var pokerTable = BG_v00.transform.FindChild("po_GP1");
			if (pokerTable != null)
			{
				m_pokerTableObject = pokerTable.gameObject;
			}
		}
		if (texasYukaFlag)
		{
			var pokerYuka = BG_v00.transform.FindChild("yuka_po");
			if (pokerYuka != null)
			{
				m_pokerYukaObject = pokerYuka.gameObject;
			}
		}
		if (daifugoTableFlag)
		{
			var baccaratTable = BG_v00.transform.FindChild("ba_GP2");
			if (baccaratTable != null)
			{
				m_baccaratTableObject = baccaratTable.gameObject;
			}
		}
		if (daifugoYukaFlag)
		{
			var baccaratYuka = BG_v00.transform.FindChild("yuka_ba");
			if (baccaratYuka != null)
			{
				m_baccaratYukaObject = baccaratYuka.gameObject;
			}
		}
		if (sicBoFlag)
		{
			var jk1Table = BG_v00.transform.FindChild("jk_GP1");
			if (jk1Table != null)
			{
				m_jk1TableObject = jk1Table.gameObject;
			}
		}

		// In win-ranking mode, meshes whose shared texture is red_carpet or red_carpet02 receive
		// the purple variant, but only if that texture is already loaded. Assigning through
		// mr.material gives each renderer its own material instance, so the shared material stays
		// unchanged.
		if (Singleton<ServerDataManager>.I.isWinRanking)
		{
			MeshRenderer[] meshRenderers = BG_v00.transform.GetComponentsInChildren<MeshRenderer>(true);
			foreach(MeshRenderer mr in meshRenderers)
			{
				if(mr.sharedMaterial.mainTexture.name == "red_carpet" && Singleton<AssetBundleManager>.I.IsLoaded<Texture>(AssetBundleLabel.CasinoModels__Bg.ToString(), "purple_carpet"))
				{
					var tex = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Bg, "purple_carpet");
					mr.material.mainTexture = tex;
				}
				if(mr.sharedMaterial.mainTexture.name == "red_carpet02" && Singleton<AssetBundleManager>.I.IsLoaded<Texture>(AssetBundleLabel.CasinoModels__Bg.ToString(), "purple_carpet02"))
				{
					var tex = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Bg, "purple_carpet02");
					mr.material.mainTexture = tex;
				}
			}
		}

		// In the else-if chain, the first matching prefix wins. Names starting with hasira match
		// first and get nothing. Both lambert70 and bk_ lead to blackjack, and "door" must match
		// exactly.
		var bgChildren = casinoBg.transform.GetComponentsInChildren<Transform>(true);
		var idx = 0;
		foreach (Transform bg in bgChildren)
		{
			if (Regex.IsMatch(bg.gameObject.name, @"^hasira"))
			{
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^bakara_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineBakara);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^ru_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineRoulette);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^surotto_siro03_surotto_siro_kobetu_tes_pasted__polySurface34SG1|^surotto_03_surotto_kobetu1_lambert47"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineSlot);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^po_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachinePoker);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^lambert70"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineBlackjack);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^lambert53"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineReversi);
			}
			else if(Regex.IsMatch(bg.gameObject.name, @"^golf_BG_v001_lambert71"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineGolf);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^bk_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineBlackjack);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^texas_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineTexasHoldEm);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^daifugo_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineDaifugo);
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^daisyo_dragon_mat"))
			{
				AddMachineColliderComponent(
					bg.gameObject,
					BtnMachineSicBo,
					new Vector3(-50.0f, -15.0f, 70.0f),
					Vector3.zero,
					true);
			}
			else if (bg.gameObject.name == "door")
			{
				AddMachineColliderComponent(
					bg.gameObject,
					BtnMachineVip,
					new Vector3(-40.0f, -20.0f, 60.0f),
					new Vector3(-2.0f, 0.0f, 2.0f));
			}
			else if (Regex.IsMatch(bg.gameObject.name, @"^monitor_pos"))
			{
				// Each direct child of a monitor_pos object is stored in m_monitorPosMap under its
				// own name, for use by createMonitorPos.
				foreach (Transform trans in bg.GetChildren(true))
				{
					m_monitorPosMap.Add(trans.name, trans);
				}
			}

			// This test is separate from the chain above and is not anchored, so any name
			// containing one of these fragments in any case is culled at distance 30. For example,
			// "Light_01" matches light_. The five swappable tables are left out here and are
			// registered by the Enable methods instead.
			if (Regex.IsMatch(bg.gameObject.name, @"isu|ba_|po_|bj_|ru_|light_|sul_|jk_|te_|fugo_", RegexOptions.IgnoreCase) 
				&& bg.gameObject.name != "po_GP1" && bg.gameObject.name != "te_GP1" && bg.gameObject.name != "ba_GP2"
				&& bg.gameObject.name != "fugo_GP01" && bg.gameObject.name != "jk_GP1")
			{
				m_cullingObjects.Add(new CullingInfo(bg, 30.0f));
			}

			++idx;
		}

		// These calls run after the scan, so the colliders and the monitor map they may rely on
		// are already in place.
		setSittingPoses();

		AddCachColliderComponent(m_cashierCollider);
		AddResortColliderComponent(m_resortCollider);

		// LimitedObject starts hidden. m_limitedObjectParent is set to the background root whether
		// or not LimitedObject exists.
		Transform limitedObj = casinoBg.transform.FindChild("LimitedObject");
		if (limitedObj != null)
		{
			m_limitedObject = limitedObj;
			m_limitedObject.gameObject.SetActive(false);
		}

		m_limitedObjectParent = casinoBg.transform;

		// The root is activated, and each statue gets its collider and is added to
		// m_topRankCharaPoses. Its numbered parent is then hidden, so all statues start invisible
		// while still being listed.
		Transform topRankChRoot = casinoBg.transform.FindChild("TopRankCharaRoot");
		if (topRankChRoot != null)
		{
			topRankChRoot.gameObject.SetActive(true);
			Transform rank1st = topRankChRoot.FindChild("1/Chara");
			if (rank1st != null)
			{
				AddMachineColliderComponent(rank1st.gameObject, BtnMachineStatueGold, new Vector3(0, 4.5f, -0), new Vector3(0.5f, 0, 0.5f));
				m_topRankCharaPoses.Add(rank1st.transform);
				rank1st.parent.gameObject.SetActive(false);
			}
			Transform rank2nd = topRankChRoot.FindChild("2/Chara");
			if (rank2nd != null)
			{
				AddMachineColliderComponent(rank2nd.gameObject, BtnMachineStatueSilver, new Vector3(0, 4.5f, -0), new Vector3(0.5f, 0, 0.5f));
				m_topRankCharaPoses.Add(rank2nd.transform);
				rank2nd.parent.gameObject.SetActive(false);
			}
			Transform rank3rd = topRankChRoot.FindChild("3/Chara");
			if (rank3rd != null)
			{
				AddMachineColliderComponent(rank3rd.gameObject, BtnMachineStatueBronze, new Vector3(0, 4.5f, -0), new Vector3(0.5f, 0, 0.5f));
				m_topRankCharaPoses.Add(rank3rd.transform);
				rank3rd.parent.gameObject.SetActive(false);
			}
		}

		setWalkingNode(casinoBg);
		setDropChip();

		// Renderers are assigned to animators by shared material name and parent name, and only
		// the first matching branch applies. Random start frames keep machines out of step:
		// Range(1,6) gives 1–5 and Range(1,7) gives 1–6, both 1-based. Range(0,3) gives 0–2 for
		// three light textures and Range(0,2) gives 0–1 for two.
		var allRenderers = casinoBg.transform.GetComponentsInChildren<MeshRenderer>(true);
		foreach (var allRen in allRenderers)
		{
			var rendName = allRen.sharedMaterial.name;
			if (rendName.Contains("surotto_03_lambert3") || rendName.Contains("surotto_siro03_surotto_siro_kobetu_tes_lambert1SG1"))
			{
				SlotAnim anim = new SlotAnim(allRen, UnityEngine.Random.Range(1, 6));
				m_slotAnims.Add(anim);
			}
			else if (allRen.transform.parent.name.Contains("slot_light") && rendName.Contains("casino_BG_light_surotto_siro03_raito01_light_glow_blue"))
			{
				var texs = new List<Texture>();
				texs.Add(m_lightTexY);
				texs.Add(m_lightTexG);
				texs.Add(m_lightTexP);
				// Upper light groups switch every 1.0 s; the lower groups built below use 0.5 s.
				SlotLightAnim anim = new SlotLightAnim(allRen, UnityEngine.Random.Range(0, 3), 1.0f, texs);
				m_slotLightAnimsLeftUpper.Add(anim);
			}
			else if ((allRen.transform.parent.name.Contains("jk_light") || allRen.transform.parent.name.Contains("s_light"))
					 && rendName.Contains("casino_BG_light_surotto_siro03_raito01_lambert38"))
			{
				var texs = new List<Texture>();
				texs.Add(m_lightTexY);
				texs.Add(m_lightTexR);
				texs.Add(m_lightTexG);
				SlotLightAnim anim = new SlotLightAnim(allRen, UnityEngine.Random.Range(0, 3), 1.0f, texs);
				m_slotLightAnimsRightUpper.Add(anim);
			}
			else if (allRen.transform.parent.name.Contains("s_light") && rendName.Contains("casino_BG_light_surotto_siro03_raito01_light_glow_blue"))
			{
				var texs = new List<Texture>();
				texs.Add(m_lightTexY);
				texs.Add(m_lightTexP);
				SlotLightAnim anim = new SlotLightAnim(allRen, UnityEngine.Random.Range(0, 2), 0.5f, texs);
				m_slotLightAnimsLeftLower.Add(anim);
			}
			else if (allRen.transform.parent.name.Contains("sul_light") &&
					 (rendName.Contains("casino_BG_light_surotto_03_raito01_lambert38")
					  || rendName.Contains("casino_BG_light_surotto_siro03_raito01_lambert38")))
			{
				var texs = new List<Texture>();
				texs.Add(m_lightTexR);
				texs.Add(m_lightTexG);
				SlotLightAnim anim = new SlotLightAnim(allRen, UnityEngine.Random.Range(0, 2), 0.5f, texs);
				m_slotLightAnimsRightLower.Add(anim);
			}
			else if (allRen.transform.parent.name.Contains("reversi") && rendName.Contains("reversi_tex_anim"))
			{
				ReversiAnim anim = new ReversiAnim(allRen, UnityEngine.Random.Range(1, 7));
				m_reversiAnims.Add(anim);
			}
		}

		// These start only after all lists are filled. A list that is empty here makes its
		// coroutine end at once, and nothing restarts it.
		StartCoroutine(slotAnim());
		StartCoroutine(slotLightAnimLU());
		StartCoroutine(slotLightAnimRU());
		StartCoroutine(slotLightAnimLL());
		StartCoroutine(slotLightAnimRL());
		StartCoroutine(reversiAnim());

		createMonitorPos();
		SetPlayerPosYTrigger(casinoBg.transform);
	}

	/// <summary>
	/// Advances every slot mesh one frame every 0.05 s. Instead of looping, each run starts a fresh
	/// copy of itself after the wait and then ends, so the cycle continues while the list is
	/// non-empty.
	/// </summary>
	private IEnumerator slotAnim()
	{
		if (m_slotAnims.Count > 0)
		{
			foreach (SlotAnim anim in m_slotAnims)
			{
				anim.UpdateTexture(m_slotTextures);
			}
			yield return new WaitForSeconds(0.05f);

			StartCoroutine(slotAnim());
		}
	}

	/// <summary>
	/// The wait is read from the first element's interval; every light in this group was built with
	/// 1.0 s.
	/// </summary>
	private IEnumerator slotLightAnimLU()
	{
		if (m_slotLightAnimsLeftUpper.Count > 0)
		{
			foreach (SlotLightAnim anim in m_slotLightAnimsLeftUpper)
			{
				anim.UpdateTexture();
			}
			yield return new WaitForSeconds(m_slotLightAnimsLeftUpper[0].GetInterval());

			StartCoroutine(slotLightAnimLU());
		}
	}
	/// <summary>
	/// Same cycle as slotLightAnimLU, for the right-upper group (1.0 s).
	/// </summary>
	private IEnumerator slotLightAnimRU()
	{
		if (m_slotLightAnimsRightUpper.Count > 0)
		{
			foreach (SlotLightAnim anim in m_slotLightAnimsRightUpper)
			{
				anim.UpdateTexture();
			}
			yield return new WaitForSeconds(m_slotLightAnimsRightUpper[0].GetInterval());

			StartCoroutine(slotLightAnimRU());
		}
	}
	/// <summary>
	/// Same cycle, for the left-lower group; its lights were built with 0.5 s.
	/// </summary>
	private IEnumerator slotLightAnimLL()
	{
		if (m_slotLightAnimsLeftLower.Count > 0)
		{
			foreach (SlotLightAnim anim in m_slotLightAnimsLeftLower)
			{
				anim.UpdateTexture();
			}
			yield return new WaitForSeconds(m_slotLightAnimsLeftLower[0].GetInterval());

			StartCoroutine(slotLightAnimLL());
		}
	}
	/// <summary>
	/// Same cycle, for the right-lower group; its lights were built with 0.5 s.
	/// </summary>
	private IEnumerator slotLightAnimRL()
	{
		if (m_slotLightAnimsRightLower.Count > 0)
		{
			foreach (SlotLightAnim anim in m_slotLightAnimsRightLower)
			{
				anim.UpdateTexture();
			}
			yield return new WaitForSeconds(m_slotLightAnimsRightLower[0].GetInterval());

			StartCoroutine(slotLightAnimRL());
		}
	}

	/// <summary>
	/// Flips every reversi mesh to its next frame every 2 s, restarting itself the same way
	/// slotAnim does.
	/// </summary>
	private IEnumerator reversiAnim()
	{
		if (m_reversiAnims.Count > 0)
		{
			foreach (ReversiAnim anim in m_reversiAnims)
			{
				anim.UpdateTexture(m_reversiTextures);
			}
			yield return new WaitForSeconds(2.0f);

			StartCoroutine(reversiAnim());
		}
	}

	/// <summary>
	/// Drops the references to the prefab assets loaded in Init.
	/// </summary>
	private void OnDestroy()
	{
		m_resCasinoLight = null;
		m_resCasinoBg = null;
	}

	/// <summary>
	/// Calls base.Init first, then loads assets. Textures are fetched before CreateBg runs so the
	/// animators can use them. The loop runs once (idx 0), creating CasinoBg1 at z = 20×0 = 0. The
	/// light prefab is added only after CreateBg, so CreateBg's scans never see it.
	/// </summary>
	public override void Init(Camera camera2d, Camera camera3d, Camera rayCamera)
	{
		base.Init(camera2d, camera3d, rayCamera);

		m_resCasinoBg = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CasinoModels__Bg, "CasinoBgPrefab");
		m_resCasinoLight = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CasinoModels__Bg, "CasinoLightPrefab");

		for (int idx = 1; idx <= 5; ++idx)
		{
			// The name is built by concatenation, so idx 1–5 gives slot_loop_001 to slot_loop_005;
			// likewise the next loop gives reversi_0001 to reversi_0006.
			m_slotTextures.Add(Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Bg, "slot_loop_00" + idx));
		}

		for (int idx = 1; idx <= 6; ++idx )
		{
			m_reversiTextures.Add(Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Bg, "reversi_000" + idx));
		}

		m_lightTexY = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Bg, "light_col");
		m_lightTexR = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Bg, "light_col_red");
		m_lightTexG = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Bg, "light_col_midori");
		m_lightTexP = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Bg, "light_col_pur");

		for (int idx = 0; idx < 1; ++idx)
		{
			GameObject casinoBg = UnityEngine.Object.Instantiate(m_resCasinoBg) as GameObject;
			casinoBg.name = "CasinoBg" + (idx + 1);
			casinoBg.transform.parent = transform;
			Vector3 pos = Vector3.zero;
			pos.z = 20 * idx;
			casinoBg.transform.localPosition = pos;
			CreateBg(casinoBg);

			GameObject casinoLight = UnityEngine.Object.Instantiate(m_resCasinoLight) as GameObject;
			casinoLight.name = "CasinoLight";
			casinoLight.transform.parent = casinoBg.transform;
			casinoLight.transform.localPosition = Vector3.zero;
			Util.RefreshShader(casinoLight);

			// Each direct child of the light prefab is registered for culling at
			// CULLING_OBJECT_LIGHT_DISTANCE.
			for (int i = 0; i < casinoLight.transform.childCount; ++i)
			{
				AddCulling3DObject(casinoLight.transform.GetChild(i), CULLING_OBJECT_LIGHT_DISTANCE);
			}
		}
	}

	/// <summary>
	/// True shows the texas table and floor and hides the poker ones; false does the reverse. The
	/// table being shown is registered for culling at 30, since CreateBg left these tables out.
	/// Each object is null-checked on its own.
	/// </summary>
	public void TexasEnable(bool texas)
	{
		if (m_texasTableObject != null)
		{
			m_texasTableObject.SetActive(texas);
			if (texas)
			{
				m_cullingObjects.Add(new CullingInfo(m_texasTableObject.transform, 30.0f));
			}
		}
		if (m_pokerTableObject != null)
		{
			m_pokerTableObject.SetActive(texas == false);
			if (!texas)
			{
				m_cullingObjects.Add(new CullingInfo(m_pokerTableObject.transform, 30.0f));
			}
		}
		if (m_texasYukaObject != null)
		{
			m_texasYukaObject.SetActive(texas);
		}
		if (m_pokerYukaObject != null)
		{
			m_pokerYukaObject.SetActive(texas == false);
		}
	}

	/// <summary>
	/// Same swap between daifugo and baccarat objects. Turning daifugo off also calls
	/// changeDaifugoSittingPoses.
	/// </summary>
	public void DaifugoEnable(bool daifugo)
	{
		if (m_daifugoTableObject != null)
		{
			m_daifugoTableObject.SetActive(daifugo);
			if (daifugo)
			{
				m_cullingObjects.Add(new CullingInfo(m_daifugoTableObject.transform, 30.0f));
			}
		}
		if (m_baccaratTableObject != null)
		{
			m_baccaratTableObject.SetActive(daifugo == false);
			if(!daifugo)
			{
				m_cullingObjects.Add(new CullingInfo(m_baccaratTableObject.transform, 30.0f));
			}
		}
		if (m_daifugoYukaObject != null)
		{
			m_daifugoYukaObject.SetActive(daifugo);
		}
		if (m_baccaratYukaObject != null)
		{
			m_baccaratYukaObject.SetActive(daifugo == false);
		}

		if (!daifugo)
		{
			changeDaifugoSittingPoses();
		}
	}

	/// <summary>
	/// Swaps between the SicBo table and jk_GP1. Enabling SicBo also calls disableSlotSittingPoses.
	/// </summary>
	public void SicBoEnable(bool sicBo)
	{
		if (m_sicBoTableObject != null)
		{
			m_sicBoTableObject.SetActive(sicBo);
			if (sicBo)
			{
				m_cullingObjects.Add(new CullingInfo(m_sicBoTableObject.transform, 30.0f));
			}
		}
		if (m_jk1TableObject != null)
		{
			m_jk1TableObject.SetActive(sicBo == false);
			if (!sicBo)
			{
				m_cullingObjects.Add(new CullingInfo(m_jk1TableObject.transform, 30.0f));
			}
		}
		if (sicBo)
		{
			disableSlotSittingPoses();
		}
	}
	
	/// <summary>
	/// Applies the VIP state again. When open, the clip is held at 4×60/18 ≈ 13.33 s. When closed,
	/// it is held at 4×0/18 = 0 s with speed 0, which is unlike CreateBg, where the closed case
	/// calls Stop.
	/// </summary>
	public void ResetVipDisp()
	{
		if (m_bgEffect5 != null)
		{
			m_bgEffect5.gameObject.SetActive(Singleton<TutorialManager>.I.IsTutorialVipRoomOpen());
		}
		if (m_bgAnim != null)
		{
			if (Singleton<TutorialManager>.I.IsTutorialVipRoomOpen())
			{
				m_bgAnim[m_bgAnim.clip.name].time = 4.0f * 60.0f / 18.0f;
				m_bgAnim[m_bgAnim.clip.name].speed = 0.0f;
				m_bgAnim.Play();
			}
			else
			{
				m_bgAnim[m_bgAnim.clip.name].time = 4.0f * 0.0f / 18.0f;
				m_bgAnim[m_bgAnim.clip.name].speed = 0.0f;
				m_bgAnim.Play();
			}
		}
	}

	/// <summary>
	/// Scans every collider under parent, inactive ones included, whose name contains
	/// PlayerPosYTrigger and splits on '_' into exactly three parts. Parts 1 and 2 become m_defY
	/// and m_addY, and a part that fails to parse yields 0. For example, "PlayerPosYTrigger_1.5_2"
	/// gives 1.5 and 2, while "PlayerPosYTrigger_1_2_3" splits into four parts and is skipped.
	/// </summary>
	public static void SetPlayerPosYTrigger(Transform parent)
	{
		var trans = parent.GetComponentsInChildren<Collider>(true);
		foreach (var t in trans)
		{
			if (t.name.Contains("PlayerPosYTrigger"))
			{
				var parentName = t.name;
				var nameSplit = parentName.Split('_');
				if (nameSplit.Length == 3)
				{
					var flDef = 0.0f;
					float.TryParse(nameSplit[1], out flDef);
					var flAdd = 0.0f;
					float.TryParse(nameSplit[2], out flAdd);
					var player = t.gameObject.GetOrAddComponent<PlayerPosYTrigger>();

					player.m_defY = flDef;
					player.m_addY = flAdd;
				}
			}
		}
	}

	/// <summary>
	/// Holds a 1-based frame index from 1 to 5 into the shared slot texture list, which needs at
	/// least five entries. Starting at 4, calls show texs[3], then texs[4], then wrap to texs[0].
	/// </summary>
	private class SlotAnim
	{
		private MeshRenderer m_mr;
		private int m_idx;

		public SlotAnim(MeshRenderer mr, int idx)
		{
			m_mr = mr;
			m_idx = idx;
		}

		public void UpdateTexture(List<Texture> texs)
		{
			m_mr.material.mainTexture = texs[m_idx - 1];

			++m_idx;
			if (m_idx > 5)
			{
				m_idx = 1;
			}
		}
	}

	/// <summary>
	/// Holds a 0-based index that wraps at the size of its own texture list. With two textures and
	/// a start of 1, calls show m_tex[1], then m_tex[0], and so on.
	/// </summary>
	private class SlotLightAnim
	{
		private MeshRenderer m_mr;
		private int m_idx;
		private float m_interval;
		private List<Texture> m_tex;

		public SlotLightAnim(MeshRenderer mr, int idx, float interval, List<Texture> tex)
		{
			m_mr = mr;
			m_idx = idx;
			m_interval = interval;
			m_tex = tex;
		}

		public void UpdateTexture()
		{
			m_mr.material.mainTexture = m_tex[m_idx];

			++m_idx;
			if (m_idx >= m_tex.Count)
			{
				m_idx = 0;
			}
		}
		public float GetInterval()
		{
			return m_interval;
		}
	}

	/// <summary>
	/// Holds a 1-based frame index from 1 to 6 into the shared reversi list; after frame 6
	/// (texs[5]) it wraps back to texs[0].
	/// </summary>
	private class ReversiAnim
	{
		private MeshRenderer m_mr;
		private int m_idx;
		public ReversiAnim(MeshRenderer mr, int idx)
		{
			m_mr = mr;
			m_idx = idx;
		}

		public void UpdateTexture(List<Texture> texs)
		{
			m_mr.material.mainTexture = texs[m_idx - 1];

			++m_idx;
			if (m_idx > 6)
			{
				m_idx = 1;
			}
		}
	}

}
