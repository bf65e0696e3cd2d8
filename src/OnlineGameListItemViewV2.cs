/*
 * Configures one entry of a game list from a game type or a game record. It picks a background
 * colour, game and title sprites, a background pattern, machine frame sprites and a button name
 * from the list position. The record overload calls the type overload first, which hides the event
 * emblem. It then may start an asynchronous emblem load whose callback shows the emblem again, so
 * this order must hold. OnDestroy drops the sprite references held by the renderers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OnlineGameListItemViewV2 : MonoBehaviour
{
	/// <summary>
	/// Inspector-set entry matching a game type to its background colour; the type overload of Init
	/// looks it up by type.
	/// </summary>
	[Serializable]
	private class ResourceInfo
	{
		public OnlineGame.Type type = OnlineGame.Type.Roulette;
		public Color  color = Color.white;
		public string imageAssetName = string.Empty;
	}

	private OnlineGame.Type m_Type;

	public OnlineGame.Type Type
	{
		get
		{
			return m_Type;
		}
	}

	private OnlineGame m_OnlineGame;

	public OnlineGame OnlineGame
	{
		get
		{
			return m_OnlineGame;
		}
	}

	[SerializeField]
	private Button m_button;

	[SerializeField]
	private SpriteRenderer m_bg;

	[SerializeField]
	private SpriteRenderer m_image;
	
	[SerializeField]
	private SpriteRenderer m_imageText;

	[SerializeField]
	private SpriteRenderer m_EventImage;

	[SerializeField]
	private GameObject m_bgPattern;

	[SerializeField]
	private GameObject m_bgPattern2;


	[SerializeField]
	private List<SyncNGUIDepthHelper> m_syncNGUIDepthHelpers;

	[SerializeField]
	private SpriteRenderer m_machineFrame;

	[SerializeField]
	private SpriteRenderer m_machineBg;

	[SerializeField]
	private List<ResourceInfo> m_resources = new List<ResourceInfo>();

	public void Init(int index, OnlineGame onlineGame, List<OnlineGame> gameSets, Camera cam)
	{
		Init(index, onlineGame.type, cam, onlineGame.isVip, onlineGame.HasEventRoom());

		// Only the first element of gameSets is inspected, because the break ends the loop after
		// one pass whether or not an emblem was requested; an empty list loads nothing.
		if (Singleton<TutorialManager>.I.IsEndTutorial()) {
			foreach (OnlineGame gameSet in gameSets){
				if (gameSet.gameStartEffect != null && gameSet.gameStartEffect.IsOpen() && gameSet.gameStartEffect.isUseIcon)
				{ // spriteアイコンを取得
					string AssetName = PartialAssetBundleLabel.Sprites__OnlineCasino__Emblem__.ToString()
						+ gameSet.gameStartEffect.name;
					// The asset name is the emblem label prefix followed by the effect name. The
					// callback uses Unity's destroyed-object comparison on this, so a view
					// destroyed before loading finishes is not touched.
					Singleton<ResourceManager>.I.LoadAsync<Sprite>(AssetName, gameSet.gameStartEffect.name, (sprite) =>
					{
						if (this != null && m_EventImage != null)
						{
							m_EventImage.sprite = sprite;
							m_EventImage.gameObject.SetActive(true);
						}
					});
				}
				break;
			}
		}
			
		m_OnlineGame = onlineGame;

	}

	public void Init(int index, OnlineGame.Type type, Camera cam, bool isVip, bool isEvent)
	{
		m_Type = type;

		SetButtonName("BtnGame_" + index);

		// An unregistered type returns here after the button is named, leaving colours, sprites,
		// patterns and the event emblem as they were.
		ResourceInfo resource = m_resources.Find(x => x.type == type);

		if (resource == null) {
			return;
		}

		// Vip ignores its registered colour and always uses black.
		if (type == OnlineGame.Type.Vip) {
			m_bg.color = Color.black;
		} else {
			m_bg.color = resource.color;
		}
		m_image.transform.localScale = Vector3.one;
		m_image.sprite = OnlineGame.GetGameImage(type);
		m_imageText.sprite = OnlineGame.GetGameTextImage(type, isEvent);
		// Statue types and Vip show the second pattern. Any other type shows the first pattern
		// only when not an event, so Roulette with isEvent true shows neither.
		switch (type) {
		case OnlineGame.Type.StatueGold:
		case OnlineGame.Type.StatueSilver:
		case OnlineGame.Type.StatueBronze:
		case OnlineGame.Type.Vip:
			m_bgPattern.gameObject.SetActive(false);
			m_bgPattern2.gameObject.SetActive(true);
			break;
		default:
			m_bgPattern.gameObject.SetActive(!isEvent);
			m_bgPattern2.gameObject.SetActive(false);
			break;
		}
		switch (type) {
		// FriendRoom always uses the standard machine sprites whatever isEvent and isVip are. For
		// other types isEvent takes precedence over isVip.
		case OnlineGame.Type.FriendRoom:
			m_machineFrame.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back1");
			m_machineBg.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back2");
			break;
			
		default:
			if (isEvent) {
				m_machineFrame.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back_event1");
				m_machineBg.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back_event3");
				m_machineBg.color = Color.white;
			} else if (!isVip) {
				m_machineFrame.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back1");
				m_machineBg.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back2");
			} else { 
				m_machineFrame.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back_vip1");
				m_machineBg.sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine, "machine_back_vip2");
			}
			break;
		}
		// Hidden here; the record overload of Init may show it again when its emblem load
		// completes.
		m_EventImage.gameObject.SetActive(false);
	}

	public void SetButtonName(string buttonName)
	{
		m_button.SetBtnName(buttonName);
	}

	public string btnName
	{
		get
		{
			return m_button.btnName;
		}
	}

	public void SetFramePosition(Vector3 pos)
	{
		m_button.transform.localPosition = pos;
	}

	/// <summary>
	/// Retargets every depth helper to the given panel and refreshes it straight away.
	/// </summary>
	public void SyncNGUIDepth(UIPanel target)
	{
		foreach (var e in m_syncNGUIDepthHelpers)
		{
			e.SetTarget(target, 0, false);
			e.Refresh();
		}
	}

	/// <summary>
	/// Clears sprite references on each renderer; the null checks skip renderers that are
	/// unassigned or already destroyed.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (m_bg != null)
		{
			m_bg.sprite = null;
		}

		if (m_image != null)
		{
			m_image.sprite = null;
		}

		if (m_imageText != null)
		{
			m_imageText.sprite = null;
		}

		if (m_EventImage != null)
		{
			m_EventImage.sprite = null;
		}

		if (m_machineFrame != null)
		{
			m_machineFrame.sprite = null;
		}

		if (m_machineBg != null)
		{
			m_machineBg.sprite = null;
		}
	}
}
