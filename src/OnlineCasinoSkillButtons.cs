/*
 * Shows a popup of up to four skill buttons at a given point and lets callers grey buttons out.
 * Create loads the prefab under a parent and then runs Init, which builds m_btnMap from the
 * serialized m_btnObjects; every lookup depends on that map. Show resets all buttons, turns on the
 * requested ones, places them using the root set for their count, rotates the popup for the pivot
 * and moves it to the point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnlineCasinoSkillButtons : MonoBehaviour {

	private Camera m_cam;

	[SerializeField]
	private Transform[] m_btn1Roots;

	[SerializeField]
	private Transform[] m_btn2Roots;

	[SerializeField]
	private Transform[] m_btn3Roots;

	[SerializeField]
	private Transform[] m_btn4Roots;

	[SerializeField]
	private Transform m_bg1;

	[SerializeField]
	private Transform m_bg3;

	public enum Button
	{
		Info = 1,
		Run,
		Cancel,
	}

	[Serializable]
	public class ButtonObject
	{
		[SerializeField]
		private Button m_btn;

		public Button btn
		{
			get
			{
				return m_btn;
			}
		}

		[SerializeField]
		private GameObject m_obj;

		public GameObject obj
		{
			get
			{
				return m_obj;
			}
		}

		public Transform transform
		{
			get
			{
				return m_obj.transform;
			}
		}

		[SerializeField]
		private SpriteRenderer m_sprite;

		public SpriteRenderer sprite
		{
			get
			{
				return m_sprite;
			}
		}

		private bool m_isValid;

		public bool isValid
		{
			get
			{
				return m_isValid;
			}
		}

		public void SetActive(bool isActive)
		{
			m_obj.SetActive(isActive);
		}

		/// <summary>
		/// Valid buttons are drawn in full white and invalid ones are tinted to 70% grey, and the
		/// flag that isValid returns is updated at the same time.
		/// </summary>
		public void SetValid(bool isValid)
		{
			m_isValid = isValid;
			if (isValid)
			{
				m_sprite.color = Color.white;
			}
			else
			{
				m_sprite.color = new Color(0.7f, 0.7f, 0.7f);
			}
		}
	}

	[SerializeField]
	protected List<ButtonObject> m_btnObjects = new List<ButtonObject>();

	protected Dictionary<Button, ButtonObject> m_btnMap = new Dictionary<Button, ButtonObject>();
	
	public static OnlineCasinoSkillButtons Create(Transform parentView)
	{
		OnlineCasinoSkillButtons ret = null;
		Util.GetResourceObject(ref ret, "Prefabs/View/Casino/OnlineCasinoSkillButtons", parentView);
		ret.Init();
		return ret;
	}

	public bool IsShow
	{
		get
		{
			return gameObject.GetActive();
		}
	}

	public void SetCamera(Camera cam)
	{
		m_cam = cam;
	}

	private void Init()
	{
		// Clearing first means Init can run again without re-adding old entries. Two list entries
		// with the same button still make Add throw.
		m_btnMap.Clear();
		for (int i = 0; i < m_btnObjects.Count; i++)
		{
			m_btnMap.Add(m_btnObjects[i].btn, m_btnObjects[i]);
		}
	}

	void Update () 
	{
		
	}

	private void UpdatePosition(Vector3 pos)
	{
		// Only x and y of the given point are kept, and local z is then zeroed as well, so the
		// popup sits on its parent's plane whatever depth is passed.
		transform.position = new Vector3(pos.x, pos.y, 0);

		Vector3 localPos = transform.localPosition;
		localPos.z = 0;
		transform.localPosition = localPos;
	}

	public void SetTurn(bool turn)
	{
	}

	public void Show(Button[] buttons, Vector3 pos)
	{
		InitButtons(buttons, Pivot.BottomLeft);
		UpdatePosition(pos);
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public enum Pivot
	{
		TopLeft = 0,
		BottomLeft,
		BottomRight,
		TopRight,
	}

	private void InitButtons(Button[] buttons, Pivot pivot)
	{
		for (int j = 0; j < m_btnObjects.Count; j++)
		{
			// Every button starts hidden and valid, so a greyed state from an earlier showing does
			// not carry over.
			m_btnObjects[j].SetActive(false);
			m_btnObjects[j].SetValid(true);
		}

		List<Transform> targets = new List<Transform>();
		for (int i = 0; i < buttons.Length; i++)
		{
			if (m_btnMap.ContainsKey(buttons[i]))
			{
				m_btnMap[buttons[i]].SetActive(true);
				targets.Add(m_btnMap[buttons[i]].transform);
			}
		}

		int index = 0;
		Transform[] roots = null;
		m_bg1.gameObject.SetActive(false);
		m_bg3.gameObject.SetActive(false);
		// Two to four buttons get their own root layout and the larger background. Zero, one or
		// more than four use the one-button roots and the small background.
		if (targets.Count == 2)
		{
			roots = m_btn2Roots;
			m_bg3.gameObject.SetActive(true);
		}
		else if (targets.Count == 3)
		{
			roots = m_btn3Roots;
			m_bg3.gameObject.SetActive(true);
		}
		else if (targets.Count == 4)
		{
			roots = m_btn4Roots;
			m_bg3.gameObject.SetActive(true);
		}
		else
		{
			roots = m_btn1Roots;
			m_bg1.gameObject.SetActive(true);
		}

		float z = 0;
		switch (pivot)
		{
		case Pivot.BottomLeft:
			z = 90;
			break;
		case Pivot.TopLeft:
			z = 0;
			break;
		case Pivot.BottomRight:
			z = 180;
			break;
		case Pivot.TopRight:
			z = 270;
			break;
		}
		transform.eulerAngles = new Vector3(0, 0, z);

		// Buttons take root positions in request order, and their world rotation is reset so they
		// stay upright after the popup is rotated (90 degrees for BottomLeft).
		foreach (Transform target in targets)
		{
			target.localPosition = roots[index].localPosition;
			target.eulerAngles = new Vector3(0, 0, 0);
			index++;
		}
	}

	/// <summary>
	/// Both this and IsValidBtn throw KeyNotFoundException for a button that is not in m_btnMap.
	/// </summary>
	public void SetValidBtn(Button btn, bool isValid)
	{
		m_btnMap[btn].SetValid(isValid);
	}

	public bool IsValidBtn(Button btn)
	{
		return m_btnMap[btn].isValid;
	}
}
