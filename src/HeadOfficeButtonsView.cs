/*
 * Shows a pop-up row of action buttons over a world position or a tracked object. Active hides
 * every button and then shows only the requested ones. It lays them out using the slot array for
 * that count, with a background to match. Update keeps the row on its target's screen position and
 * keeps the builder count current. SetCamera must come first, because positioning uses that
 * camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeadOfficeButtonsView : MonoBehaviour
{
	Vector3 m_targetPos;
	GameObject m_targetObject;
	Camera m_cam;
	[SerializeField]
	Transform m_objBtnCoin;
	[SerializeField]
	Transform m_objBtnInfo;
	[SerializeField]
	Transform m_objBtnAssistant;
	[SerializeField]
	Transform m_objBtnCasino;
	[SerializeField]
	Transform m_objBtnTrafficBus;
	[SerializeField]
	Transform m_objBtnTrafficFerry;
	[SerializeField]
	Transform m_objBtnTrafficAirplane;
	[SerializeField]
	Transform m_objBtnBuilderExtension;
	[SerializeField]
	exSpriteFont m_objBuilderText;
	[SerializeField]
	Transform[] m_btn1Roots;
	[SerializeField]
	Transform[] m_btn2Roots;
	[SerializeField]
	Transform[] m_btn3Roots;
	[SerializeField]
	Transform[] m_btn4Roots;
	[SerializeField]
	Transform[] m_btn5Roots;
	[SerializeField]
	Transform m_bg1;
	[SerializeField]
	Transform m_bg3;
	bool m_coinInteractable;

	public void SetCamera (Camera cam)
	{
		m_cam = cam;
		m_objBuilderText.renderCamera = cam;
	}
	
	/// <summary>
	/// Follows a fixed world point; the object overload below follows a moving target instead.
	/// </summary>
	public void Active (Vector3 pos, HeadOfficeButton[] buttons)
	{
		m_targetObject = null;
		m_targetPos = pos;
		UpdatePosition (pos);
		ActiveInternal(buttons);
	}

	public void Active (GameObject obj, HeadOfficeButton[] buttons)
	{
		m_targetObject = obj;
		UpdatePosition (obj.transform.position);
		ActiveInternal (buttons);
	}

	private void ActiveInternal(HeadOfficeButton[] buttons) {
		// 一旦隠す
		m_objBtnInfo.gameObject.SetActive (false);
		m_objBtnCoin.gameObject.SetActive (false);
		m_objBtnCasino.gameObject.SetActive (false);
		m_objBtnAssistant.gameObject.SetActive(false);
		m_objBtnTrafficBus.gameObject.SetActive(false);
		m_objBtnTrafficFerry.gameObject.SetActive(false);
		m_objBtnTrafficAirplane.gameObject.SetActive(false);
		m_objBtnBuilderExtension.gameObject.SetActive(false);
		
		List<Transform> list = new List<Transform>();
		// A button listed twice is added twice, takes the later slot and raises the count used to
		// choose the layout.
		foreach(HeadOfficeButton button in buttons) {
			switch (button) {
			case HeadOfficeButton.Coin:
				m_objBtnCoin.gameObject.SetActive(true);
				list.Add (m_objBtnCoin);
				break;
			case HeadOfficeButton.Info:
				m_objBtnInfo.gameObject.SetActive(true);
				list.Add (m_objBtnInfo);
				break;
			case HeadOfficeButton.Casino:
				m_objBtnCasino.gameObject.SetActive(true);
				list.Add (m_objBtnCasino);
				break;
			case HeadOfficeButton.Assistant:
				m_objBtnAssistant.gameObject.SetActive(true);
				list.Add (m_objBtnAssistant);
				break;
			case HeadOfficeButton.TrafficBus:
				m_objBtnTrafficBus.gameObject.SetActive(true);
				list.Add(m_objBtnTrafficBus);
				break;
			case HeadOfficeButton.TrafficFerry:
				m_objBtnTrafficFerry.gameObject.SetActive(true);
				list.Add(m_objBtnTrafficFerry);
				break;
			case HeadOfficeButton.TrafficAirplane:
				m_objBtnTrafficAirplane.gameObject.SetActive(true);
				list.Add(m_objBtnTrafficAirplane);
				break;

			case HeadOfficeButton.BuilderExtension:
				m_objBtnBuilderExtension.gameObject.SetActive(true);
				SetBuilderCount();
				list.Add(m_objBtnBuilderExtension);
				break;
			}
		}
		
		int i = 0;
		Transform[] btnRoots = null;
		m_bg1.gameObject.SetActive(false);
		m_bg3.gameObject.SetActive(false);
		// Counts 2 to 5 use the matching slot array with the wide background; any other count,
		// including 0 and 1, uses the single slot with the small background. For example, Coin,
		// Info, Casino gives 3, so the buttons fill m_btn3Roots[0..2] in that order.
		if(list.Count == 2) {
			btnRoots = m_btn2Roots;
			m_bg3.gameObject.SetActive(true);
		} else if(list.Count == 3) {
			btnRoots = m_btn3Roots;
			m_bg3.gameObject.SetActive(true);
		} else if(list.Count == 4) {
			btnRoots = m_btn4Roots;
			m_bg3.gameObject.SetActive(true);
		} else if(list.Count == 5) {
			btnRoots = m_btn5Roots;
			m_bg3.gameObject.SetActive(true);
		} else {
			btnRoots = m_btn1Roots;
			m_bg1.gameObject.SetActive(true);
		}
		foreach(Transform tr in list) {
			tr.localPosition = btnRoots[i].localPosition;
			tr.localScale = Vector3.one;
			++i;
		}
		
		gameObject.SetActive (true);
	}
	
	public void Deactive ()
	{
		m_targetObject = null;
		gameObject.SetActive (false);
	}

	void UpdatePosition (Vector3 pos)
	{
		// Converts the world point to screen pixels and shifts the origin by half the off-screen
		// size. Only X is scaled by the scene texture's X scale.
		Vector3 scrPos = m_cam.WorldToScreenPoint (pos);
		transform.localPosition = new Vector3 (scrPos.x * SceneTexture.GetScaleX () - SceneTexture.GetOffScreenSizeX ()*0.5f, scrPos.y - SceneTexture.GetOffScreenSizeY ()*0.5f, 0.0f);
	}

// コインボタンがインタラクティブかどうか
	public bool coinInteractable {
		get { return m_coinInteractable; }
	}
	/// <summary>
	/// A non-interactable coin button is drawn at 70% brightness, and the flag is stored for
	/// coinInteractable.
	/// </summary>
	public void SetInteractable( bool interactable )
	{
		m_coinInteractable = interactable;
		if (m_objBtnCoin != null) {
			if (interactable) {
				m_objBtnCoin.GetComponent<SpriteRenderer> ().color = new Color (1.0f, 1.0f, 1.0f);
			}
			else {
				m_objBtnCoin.GetComponent<SpriteRenderer> ().color = new Color (0.7f, 0.7f, 0.7f);
			}
		}
	}

	void SetBuilderCount()
	{
		// Shows free builders over total; for example, 3 builders with 1 in use reads "2/3".
		m_objBuilderText.text = (Singleton<ServerDataManager>.I.user.builder - Singleton<ServerDataManager>.I.GetUsingBuilderCount()) + "/" + Singleton<ServerDataManager>.I.user.builder;
	}

	void Update ()
	{
		// 追従対象が設定されていればその位置に、なければ指定座標に追従させる
		if (m_targetObject != null) {
			UpdatePosition (m_targetObject.transform.position);
		} else {
			UpdatePosition (m_targetPos);
		}

		// The builder text is refreshed every frame only while that button is showing.
		if (m_objBtnBuilderExtension.gameObject.activeSelf)
		{
			SetBuilderCount();
		}
	}
}
