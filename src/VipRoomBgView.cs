/*
 * Builds the VIP room from the VipRoomBgPrefab asset and wires its child objects by name: machine
 * prefixes get colliders bound to the base class's machine buttons, warp gates and player-height
 * markers are collected, monitor positions are mapped and machines get distance culling. InitWarp
 * must follow Init, since the gate list it walks is filled in CreateBg. SicBoEnable picks which of
 * the sic bo table and the jk_GP1 table is shown, and the three slot-effect methods swap that
 * table's shaders for the warp shader, drive its threshold and put the shaders back, sharing two
 * index-aligned lists.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Background of the VIP room: the casino floor's machines, cashier and exit on two floors joined
/// by warp gates, with the sic bo table that can take the jackpot slots' place.
/// </summary>
public class VipRoomBgView : CasinoBgViewAbstract
{
	private const float CULLING_OBJECT_DISTANCE = 30.0f;

	public Transform m_limitedObjectParent;
	public Transform m_warpEffectUpper;
	public Transform m_warpEffectLower;
	public Transform m_warpEffectSicBo;

	private GameObject m_sicBoTableObject;
	private GameObject m_jkTableObject;
	private List<Transform> m_warpGates = new List<Transform>();

	private List<Renderer> m_slotEffectRenderers = new List<Renderer>();
	private List<string> m_slotEffectShaderNames = new List<string>();

	public override void Init(Camera camera2d, Camera camera3d, Camera rayCamera)
	{
		base.Init(camera2d, camera3d, rayCamera);

		GameObject resBg = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.VipRoom__Bg, "VipRoomBgPrefab");
		GameObject vipRoomBg = UnityEngine.Object.Instantiate(resBg) as GameObject;
		vipRoomBg.name = "VipRoomBg";
		vipRoomBg.transform.parent = transform;
		vipRoomBg.transform.localPosition = Vector3.zero;
		CreateBg(vipRoomBg);
	}

	protected override void CreateBg(GameObject vipRoomBg)
	{
		Util.RefreshShader(vipRoomBg);

		m_limitedObjectParent = vipRoomBg.transform;
		// FindOrSelf falls back to the prefab root, so these three fields point at the root when
		// the child is missing.
		m_warpEffectUpper = FindOrSelf(vipRoomBg.transform, "WarpEffectUpper");
		m_warpEffectLower = FindOrSelf(vipRoomBg.transform, "WarpEffectLower");
		m_warpEffectSicBo = FindOrSelf(vipRoomBg.transform, "WarpEffectSicBo");

		Transform dropChip = vipRoomBg.transform.FindChild("DropChips");
		if (dropChip != null)
		{
			// Without a DropChips child the base class's m_dropChipRoot is left as it was.
			m_dropChipRoot = dropChip;
		}

		// The true argument includes inactive objects, such as a hidden table, and the list starts
		// with the root itself; the else-if chain stops at the first name that matches, while the
		// culling test below runs for every object.
		foreach (Transform bg in vipRoomBg.transform.GetComponentsInChildren<Transform>(true))
		{
			string name = bg.gameObject.name;
			if (name == "SicBo")
			{
				m_sicBoTableObject = bg.gameObject;
			}
			else if (name == "jk_GP1")
			{
				m_jkTableObject = bg.gameObject;
			}
			else if (Regex.IsMatch(name, @"^WarpGate"))
			{
				m_warpGates.Add(bg);
			}
			else if (Regex.IsMatch(name, @"^VipRoomWarpPlayerPosY_"))
			{
				// "VipRoomWarpPlayerPosY_<y>" keeps the player on the floor at height y.
				float posY = 0.0f;
				// Split('_')[1] takes the part after the first underscore, e.g.
				// "VipRoomWarpPlayerPosY_1.5" gives 1.5; text that does not parse leaves posY at
				// 0.
				float.TryParse(name.Split('_')[1], out posY);
				bg.gameObject.GetOrAddComponent<VipRoomWarpPlayerPosY>().Init(posY);
			}
			else if (Regex.IsMatch(name, @"^monitor_pos"))
			{
				foreach (Transform trans in bg.GetChildren(true))
				{
					m_monitorPosMap.Add(trans.name, trans);
				}
			}
			else if (Regex.IsMatch(name, @"^ru_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineRoulette, null, null, true);
			}
			else if (Regex.IsMatch(name, @"^po_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachinePoker, null, null, true);
			}
			else if (Regex.IsMatch(name, @"^bakara_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineBakara, null, null, true);
			}
			else if (Regex.IsMatch(name, @"^bk_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineBlackjack, null, null, true);
			}
			else if (Regex.IsMatch(name, @"^slot_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineSlot, null, null, true);
			}
			else if (Regex.IsMatch(name, @"^five_"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineFiveReels, null, null, true);
			}
			else if (Regex.IsMatch(name, @"^daisyo_dragon_mat"))
			{
				AddMachineColliderComponent(bg.gameObject, BtnMachineSicBo, null, null, true);
			}

			// The pattern is not anchored and ignores case, so it matches anywhere in the name,
			// e.g. "Table_BA_01"; jk_GP1 is left out because SicBoEnable adds its culling only
			// when that table is shown.
			if (Regex.IsMatch(name, @"ba_|po_|bj_|ru_|light_|jk_|slot_|five_", RegexOptions.IgnoreCase) && name != "jk_GP1")
			{
				AddCulling3DObject(bg, CULLING_OBJECT_DISTANCE);
			}
		}

		setSittingPoses();
		AddCachColliderComponent(m_cashierCollider);
		AddResortColliderComponent(m_resortCollider);
		setWalkingNode(vipRoomBg);
		setDropChip();
		createMonitorPos();
		CasinoBgView.SetPlayerPosYTrigger(vipRoomBg.transform);
	}

	private Transform FindOrSelf(Transform root, string name)
	{
		Transform found = root.FindChild(name);
		return found != null ? found : root;
	}

	/// <summary>
	/// Each "WarpGate" carries a "Destination" child; walking into the gate warps the player there.
	/// </summary>
	public void InitWarp(OnlineVipRoomController ctrl)
	{
		// A gate without a Destination child gets no collider; GetOrAddComponent lets a second
		// call reuse the same components and only swap the controller.
		foreach (Transform gate in m_warpGates)
		{
			Transform destination = gate.FindChild("Destination");
			if (destination == null)
			{
				continue;
			}
			BoxCollider box = gate.gameObject.GetOrAddComponent<BoxCollider>();
			box.isTrigger = true;
			WarpGate warpGate = gate.gameObject.GetOrAddComponent<WarpGate>();
			warpGate.m_controller = ctrl;
			warpGate.m_destination = destination;
		}
	}

	/// <summary>
	/// true shows the sic bo table and hides jk_GP1, false the reverse; only true turns off the
	/// slot sitting poses, and false does not turn them back on.
	/// </summary>
	public void SicBoEnable(bool sicBo)
	{
		if (m_sicBoTableObject != null)
		{
			m_sicBoTableObject.SetActive(sicBo);
			if (sicBo)
			{
				AddCulling3DObject(m_sicBoTableObject.transform, CULLING_OBJECT_DISTANCE);
			}
		}
		if (m_jkTableObject != null)
		{
			m_jkTableObject.SetActive(!sicBo);
			if (!sicBo)
			{
				AddCulling3DObject(m_jkTableObject.transform, CULLING_OBJECT_DISTANCE);
			}
		}
		if (sicBo)
		{
			disableSlotSittingPoses();
		}
	}

	/// <summary>
	/// The tutorial shows the VIP slots (or the sic bo table) appearing with the warp shader; the
	/// threshold then runs from hidden to shown.
	/// </summary>
	public void InitVipSlotEffect(bool isSicbo)
	{
		// Restoring first empties both lists, so each renderer and its old shader name end up at
		// the same index.
		ResetSlotEffectShader();
		GameObject target = isSicbo ? m_sicBoTableObject : m_jkTableObject;
		if (target == null)
		{
			return;
		}
		foreach (Renderer renderer in target.GetComponentsInChildren<Renderer>(true))
		{
			// Renderer.material gives this renderer its own material copy, so only this table
			// changes; the old shader name is kept before the swap so ResetSlotEffectShader can
			// choose what to put back.
			m_slotEffectShaderNames.Add(renderer.material.shader.name);
			renderer.material.shader = Resources.Load<Shader>("Shaders/VipRoom/Warp");
			renderer.material.SetColor("_Color", new Color(1, 1, 1, 0.5f));
			renderer.material.SetFloat("_Threshold", -4.0f);
			m_slotEffectRenderers.Add(renderer);
		}
	}

	public void SetVipSlotEffect(float threshold)
	{
		foreach (Renderer renderer in m_slotEffectRenderers)
		{
			renderer.material.SetFloat("_Threshold", threshold);
		}
	}

	public void ResetSlotEffectShader()
	{
		for (int i = 0; i < m_slotEffectRenderers.Count; ++i)
		{
			Renderer renderer = m_slotEffectRenderers[i];
			if (renderer == null)
			{
				continue;
			}
			// Shaders whose name holds "Metallic" get Shaders/Metallic back, all others
			// Shaders/Toon, and the color becomes opaque white whatever it was; destroyed
			// renderers are skipped, yet both lists are still cleared below.
			renderer.material.shader = Resources.Load<Shader>(m_slotEffectShaderNames[i].Contains("Metallic") ? "Shaders/Metallic" : "Shaders/Toon");
			renderer.material.SetColor("_Color", new Color(1, 1, 1, 1));
		}
		m_slotEffectRenderers.Clear();
		m_slotEffectShaderNames.Clear();
	}

	private class WarpGate : MonoBehaviour
	{
		public OnlineVipRoomController m_controller;
		public Transform m_destination;

		private void OnTriggerEnter(Collider collider)
		{
			// Only the object named CasinoPlayerView warps, and only after InitWarp has set a
			// controller.
			if (collider.name == "CasinoPlayerView" && m_controller != null)
			{
				m_controller.Warp(m_destination.position);
			}
		}
	}
}
