/*
 * Tracks a single pressed Button chosen by a raycast from a screen point and drives its press
 * lifecycle. Raycast picks the first collider the ray hits, while RaycastAll picks the hit whose
 * collider center lies closest to the ray line; both store the hit, camera, layer mask and press
 * point, and activate the new button while deactivating the previous one. LateUpdate then forwards
 * mouse down, hold and up to that button each frame, plays its sound and clears it on release, and
 * cancels the selection if the pointer drags too far or the ray no longer finds the target.
 * Callers must raycast on press for LateUpdate to have anything to track.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ButtonManager : Singleton<ButtonManager>
{
	/// <summary>
	/// 選択中のボタンオブジェクト.
	/// </summary>
	[SerializeField]
	private Button m_hitButton = null;
	/// <summary>
	/// 選択中のボタンオブジェクトのname.
	/// </summary>
	[SerializeField]
	private string m_hitButtonName = null;
	/// <summary>
	/// Colliderの摘要範囲.
	/// </summary>
	[SerializeField]
	private int m_hitLayMask = 0;
	/// <summary>
	/// 選択中のボタンオブジェクトにRaycastで使用したCamera.
	/// </summary>
	private Camera m_hitCamera = null;
	/// <summary>
	/// 選択中のボタンオブジェクトのColliderへのレイキャスト時の結果.
	/// </summary>
	private RaycastHit m_hit = default(RaycastHit);

	/// <summary>
	/// 選択中のボタンオブジェクトの認知方法.
	/// </summary>
	private HitType m_hitType = HitType.None;
	/// <summary>
	/// 選択中のボタンオブジェクトをユーザが最初に選択した場所.
	/// </summary>
	private Vector3 m_startScreenPoint = Vector3.zero;
	/// <summary>
	/// ユーザが現在選択している場所.
	/// </summary>
	private Vector3 m_endScreenPoint = Vector3.zero;

	/// <summary>
	/// 一つ前の選択場所と次の選択場所の距離.
	/// </summary>
	[SerializeField]
	private float m_moveDistance = 0f;

	/// <summary>
	/// None also covers a RaycastAll whose closest hit is not a button; Collider is only set by
	/// Raycast hitting a non-button collider.
	/// </summary>
	public ButtonManager.HitType hitType
	{
		get
		{
			return this.m_hitType;
		}
	}

	/// <summary>
	/// 選択中のボタンオブジェクトを返す.
	/// </summary>
	public Button hitButton
	{
		get
		{
			return this.m_hitButton;
		}
	}
	/// <summary>
	/// Holds the last hit kept by Raycast or RaycastAll; it is not reset by ClearHitButton.
	/// </summary>
	public RaycastHit hit
	{
		get
		{
			return this.m_hit;
		}
	}
	[SerializeField]
	private RaycastHistory m_raycastHistory = null;

	/// <summary>
	/// Debug record of the most recent RaycastAll: the ray and every hit with the score used to
	/// choose between them.
	/// </summary>
	[System.Serializable]
	public class RaycastHistory
	{
		public Ray ray;
		public List<GameObject> hitObjects = new List<GameObject>();

		public List<HitHistory> hitHistories = new List<HitHistory>();

		public RaycastHistory(Ray ray)
		{
			this.ray = ray;
		}

		[Serializable]
		public class HitHistory
		{
			public GameObject obj;
			public Vector3 point;
			public Vector3 colliderCenter;
			/// <summary>
			/// Squared distance of the collider center from the ray line; with origin (0,0,0),
			/// direction (0,0,1) and center (3,4,10) the cross product is (-4,3,0), giving 25, a
			/// distance of 5.
			/// </summary>
			public float sqlDistance;

			public HitHistory(RaycastHit hit, float sqlDistance)
			{
				this.obj = hit.collider.gameObject;
				this.point = hit.point;
				this.colliderCenter = hit.collider.bounds.center;
				this.sqlDistance = sqlDistance;
			}
		}
	}

	public enum HitType
	{
		None,
		Raycast,
		RaycastAll,
		Collider,
	}

	/// <summary>
	/// 選択中のボタンオブジェクトの初期化.
	/// </summary>
	public void ClearHitButton()
	{
		if (m_hitButton != null)
		{
			m_hitButton.Deactive();
			m_hitButton.MouseButtonUp();
		}
		m_hitType = HitType.None;
		m_hitButton = null;
		m_hitButtonName = null;
	}

	/// <summary>
	/// レイキャストでボタンオブジェクトを選択する.
	/// </summary>
	/// <returns>ボタンオブジェクト.</returns>
	/// <param name="screenPoint">Screen point.</param>
	/// <param name="camera">Camera.</param>
	public Button Raycast(Vector3 screenPoint, Camera camera)
	{
		// The default mask 1024 is 1 << 10, so only colliders on layer 10 are considered.
		return this.Raycast(screenPoint, camera, 1024);
	}

	/// <summary>
	/// Raycasts when the finger goes down; when it is lifted, the button it went down on, else null.
	/// </summary>
	public Button GetReleasedButton(Camera camera)
	{
		if (Input.GetMouseButtonDown(0))
		{
			Raycast(Input.mousePosition, camera);
		}
		return Input.GetMouseButtonUp(0) ? hitButton : null;
	}

	/// <summary>
	/// レイキャストでボタンオブジェクトを選択する.
	/// 適用範囲を変更するケースで使用する.
	/// </summary>
	/// <returns>ボタンオブジェクト.</returns>
	/// <param name="screenPoint">Screen point.</param>
	/// <param name="camera">Camera.</param>
	public Button Raycast(Vector3 screenPoint, Camera camera, int layerMask)
	{
		Ray ray = camera.ScreenPointToRay(screenPoint);

		if (!Physics.Raycast(ray.origin, ray.direction, out m_hit, Mathf.Infinity, layerMask))
		{
			m_hitType = HitType.None;
			m_hitButton = null;
			return null;
		}

		// Hitting a collider without a Button returns null and marks the type as Collider, which
		// LateUpdate does not track.
		Button prevHitButton = m_hitButton;
		m_hitButton = m_hit.collider.gameObject.GetComponent<Button>();
		if (m_hitButton == null)
		{
			m_hitType = HitType.Collider;
			return null;
		}

		m_hitCamera = camera;
		m_hitButtonName = m_hitButton.btnName;
		m_hitLayMask = layerMask;
		
		// Activation only changes when the button differs, so pressing the same button again does
		// not re-trigger Active.
		if (m_hitButton != prevHitButton)
		{
			if (prevHitButton != null)
			{
				prevHitButton.Deactive();
			}
			m_hitButton.Active();
		}
		// Both points are reset so LateUpdate's drag check measures from this press.
		m_startScreenPoint = screenPoint;
		m_endScreenPoint = screenPoint;
		m_hitType = HitType.Raycast;

		return this.m_hitButton;
	}

	/// <summary>
	/// すべてのボタンオブジェクトを選択する.
	/// </summary>
	/// <returns>一番選択しやすいボタンオブジェクト.</returns>
	/// <param name="screenPoint">Screen point.</param>
	/// <param name="camera">Camera.</param>
	/// <param name="layerMask">Layer mask.</param>
	public Button RaycastAll(Vector3 screenPoint, Camera camera, int layerMask)
	{
		Ray ray = camera.ScreenPointToRay(screenPoint);
		// Scoring by closeness to the ray line rather than distance along it lets a button be
		// chosen even when another collider sits in front of it.
		var hitArray = Physics.RaycastAll(ray, float.PositiveInfinity, layerMask);
		if (hitArray.Length <= 0)
		{
			m_hitType = HitType.None;
			m_hitButton = null;
			return null;
		}

		m_raycastHistory = new RaycastHistory(ray);
		float minSqlDistance = float.MaxValue;
		for (int i = 0; i < hitArray.Length; ++i)
		{
			RaycastHit hit = hitArray[i];
			float sqlDistance = Vector3.Cross(ray.direction, hit.collider.bounds.center - ray.origin).sqrMagnitude;
			m_raycastHistory.hitHistories.Add(new RaycastHistory.HitHistory(hit, sqlDistance));
			// Strictly smaller scores win, so on a tie the earlier hit in the array is kept.
			if (sqlDistance >= minSqlDistance) continue;
			minSqlDistance = sqlDistance;
			this.m_hit = hit;
		}

		Button prevHitButton = m_hitButton;
		// Only the winning hit is checked for a Button; if it has none the result is null even
		// when another hit was a button.
		this.m_hitButton = this.m_hit.collider.gameObject.GetComponent<Button>();
		if (this.m_hitButton == null)
		{
			this.m_hitType = HitType.None;
			return null;
		}

		this.m_hitCamera = camera;
		this.m_hitButtonName = this.m_hitButton.btnName;
		this.m_hitLayMask = layerMask;
		if (m_hitButton != prevHitButton)
		{
			if (prevHitButton != null)
			{
				prevHitButton.Deactive();
			}
			m_hitButton.Active();
		}
		this.m_startScreenPoint = screenPoint;
		this.m_endScreenPoint = screenPoint;
		this.m_hitType = ButtonManager.HitType.RaycastAll;

		return this.m_hitButton;
	}

	/// <summary>
	/// Events are forwarded in down, hold, up order, and a release ends the frame's work right
	/// after clearing.
	/// </summary>
	private void LateUpdate()
	{
		if (this.m_hitButton == null)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			m_hitButton.MouseButtonDown();
		}

		if (Input.GetMouseButton(0))
		{
			m_hitButton.MouseButton();
		}

		if (Input.GetMouseButtonUp(0))
		{
			if (!String.IsNullOrEmpty(m_hitButton.soundName))
			{
				// The sound name must parse as an integer; Int32.Parse throws FormatException for
				// any other text.
				Singleton<SoundManager>.I.PlaySound(Int32.Parse(m_hitButton.soundName), false, false, 1f);
			}
			ClearHitButton();

			return;
		}

		m_endScreenPoint = Input.mousePosition;
		if (this.m_hitCamera != null)
		{
			Vector3 start = this.m_hitCamera.ScreenToViewportPoint(m_startScreenPoint);
			start.z = 0f;
			Vector3 end = this.m_hitCamera.ScreenToViewportPoint(m_endScreenPoint);
			end.z = 0f;
			// The threshold is a squared viewport distance, about 0.077 of the view; moving from
			// (0.5,0.5) to (0.56,0.55) gives 0.0036 + 0.0025 = 0.0061 and cancels the press.
			if (Vector3.SqrMagnitude(end - start) > 0.006f)
			{
				ClearHitButton();
				return;
			}
		}


		Ray ray = m_hitCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		switch (m_hitType)
		{
			case HitType.Raycast:
				// In Raycast mode any collider on the stored mask keeps the press alive; it is not
				// compared with the original button.
				if (!Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, m_hitLayMask))
				{
					ClearHitButton();
					return;
				}
				break;
			case HitType.RaycastAll:
				var hitArray = Physics.RaycastAll(ray, float.PositiveInfinity, m_hitLayMask);
				bool isFind = false;
				foreach (var item in hitArray)
				{
					// RaycastAll mode requires the originally chosen collider to still be among
					// the hits; its absence cancels the press.
					if (item.collider != m_hit.collider) continue;
					hit = item;
					isFind = true;
					if (m_hitButton != hit.collider.gameObject.GetComponent<Button>())
					{ 
						ClearHitButton();
						return;
					}
					break;
				}
				if (!isFind)
				{
					ClearHitButton();
					return;
				}
				break;
			// None and Collider selections are not re-checked here.
			default:
				return;
		}
	}
}
