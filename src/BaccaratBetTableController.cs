/*
 * Links the table's three bet areas to bet points and highlight objects. Both maps are filled once
 * in Awake and keyed by OnlineBaccaratController's point names. A screen touch becomes a bet point
 * by raycasting from the 3D camera onto this object's own layer and matching the hit against each
 * area. Odds arrive as a name-to-value dictionary and are copied into each point by its name.
 * Highlights are exclusive: lighting one turns the others off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Baccarat table: its three bet areas (player, banker, draw) and the chips placed on them.
/// </summary>
public class BaccaratBetTableController : MonoBehaviour
{
	[System.Serializable]
	public class BaccaratBetPoint : BetPoint
	{
		/// <summary>
		/// Stays 0 until SetOdds finds this point's name in the dictionary; a name that is missing
		/// keeps the previous value.
		/// </summary>
		float m_odds = 0f;

		Transform m_area;

		public BaccaratBetPoint(string name, Transform area)
		{
			m_Name = name;
			m_area = area;
		}

		public Transform area
		{
			get { return m_area; }
		}

		public override float Odds
		{
			get { return m_odds; }
		}

		/// <summary>
		/// Every index gives the area transform's position, so the index argument has no effect,
		/// here or in GetWinPosition.
		/// </summary>
		public override Vector3 GetPosition(int index = 0)
		{
			return m_area.position;
		}

		public override Vector3 GetWinPosition(int index = 0)
		{
			return m_area.position;
		}

		public void SetOdds(Dictionary<string, object> odds)
		{
			object value;
			// The lookup uses the name given at construction, so the odds dictionary must use the
			// same point names as Awake.
			if (odds.TryGetValue(m_Name, out value))
			{
				m_odds = Util.ConvertFloat(value);
			}
		}
	}

	[SerializeField]
	Camera m_3dCamera = null;

	/// <summary>The areas; each carries a collider that the finger's ray hits.</summary>
	[SerializeField]
	Transform m_playerArea;
	[SerializeField]
	Transform m_bankerArea;
	[SerializeField]
	Transform m_drawArea;

	[SerializeField]
	GameObject m_playerHighLight;
	[SerializeField]
	GameObject m_bankerHighLight;
	[SerializeField]
	GameObject m_drawHighLight;

	[SerializeField]
	GameObject m_collectEffect;

	Dictionary<string, BaccaratBetPoint> m_BetPointMap = new Dictionary<string, BaccaratBetPoint>();

	Dictionary<string, GameObject> m_highLightMap = new Dictionary<string, GameObject>();

	public Transform chipsRoot { get; private set; }

	void Awake()
	{
		if (chipsRoot == null)
		{
			var go = new GameObject("ChipsRoot");
			go.transform.Initialize(transform);
			chipsRoot = go.transform;
		}

		m_BetPointMap[OnlineBaccaratController.POINT_NAME_PLAYER] = new BaccaratBetPoint(OnlineBaccaratController.POINT_NAME_PLAYER, m_playerArea);
		m_BetPointMap[OnlineBaccaratController.POINT_NAME_BANKER] = new BaccaratBetPoint(OnlineBaccaratController.POINT_NAME_BANKER, m_bankerArea);
		m_BetPointMap[OnlineBaccaratController.POINT_NAME_DRAW] = new BaccaratBetPoint(OnlineBaccaratController.POINT_NAME_DRAW, m_drawArea);

		m_highLightMap[OnlineBaccaratController.POINT_NAME_PLAYER] = m_playerHighLight;
		m_highLightMap[OnlineBaccaratController.POINT_NAME_BANKER] = m_bankerHighLight;
		m_highLightMap[OnlineBaccaratController.POINT_NAME_DRAW] = m_drawHighLight;
		// Awake ends with all highlights off, so the table starts with none lit.
		HideHighLight();
	}

	public Camera Get3dCamera()
	{
		return m_3dCamera;
	}

	public Vector3 WorldToScreenPoint(Vector3 position)
	{
		return m_3dCamera.WorldToScreenPoint(position);
	}

	public BaccaratBetPoint GetBetPoint(string name)
	{
		BaccaratBetPoint betPoint;
		m_BetPointMap.TryGetValue(name, out betPoint);
		return betPoint;
	}

	/// <summary>The area whose collider is under a screen position, or null.</summary>
	public BaccaratBetPoint GetBetPoint(Vector3 screenPosition)
	{
		RaycastHit hit;
		var ray = m_3dCamera.ScreenPointToRay(screenPosition);
		// The mask holds only this object's own layer, so the area colliders must sit on that
		// layer to be found; the closest hit along the ray is the one tested.
		if (!Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, 1 << gameObject.layer))
		{
			return null;
		}
		foreach (var betPoint in m_BetPointMap.Values)
		{
			// A hit on any descendant of an area counts as that area; a hit outside all three
			// areas gives null.
			if (hit.transform == betPoint.area || hit.transform.IsChildOf(betPoint.area))
			{
				return betPoint;
			}
		}
		return null;
	}

	public void ResetOdds(Dictionary<string, object> odds)
	{
		foreach (var betPoint in m_BetPointMap.Values)
		{
			betPoint.SetOdds(odds);
		}
	}

	/// <summary>Lights the winning area.</summary>
	public void ShowHighLight(string name)
	{
		foreach (var pair in m_highLightMap)
		{
			// Each highlight is set active only if its key equals name, so an unknown name turns
			// all three off.
			pair.Value.SetActive(pair.Key == name);
		}
	}

	public void HideHighLight()
	{
		foreach (var highLight in m_highLightMap.Values)
		{
			highLight.SetActive(false);
		}
	}

	public void ShowCollectEffect()
	{
		m_collectEffect.SetActive(true);
	}

	public void HideCollectEffect()
	{
		m_collectEffect.SetActive(false);
	}
}
