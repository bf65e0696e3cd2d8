/*
 * Holds the shout button and background sprites of a bet-side panel. Init fills them from the
 * Normal or Vip sprite bundle, and GetSicBoFadeUIs exposes the widgets used for fading.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIBetLeftUI : MonoBehaviour {

	#region Variables

	[SerializeField] GameObject m_shoutRootObj;
	BoxCollider m_shoutCollider;
	[SerializeField] UI2DSprite m_bgSprite;
	[SerializeField] UI2DSprite m_shoutSprite;
	[SerializeField] UI2DSprite m_shoutMaskSprite;
	GameObject m_shoutMaskObj;
	[SerializeField] UI2DSprite m_shoutTextSprite;

	#endregion

	#region Accessor

	public GameObject shoutRootObj { get { return m_shoutRootObj; } }
	/// <summary>
	/// Caches the mask sprite's GameObject on first access.
	/// </summary>
	public GameObject shoutMaskObj {
		get { 
			if(m_shoutMaskObj == null) m_shoutMaskObj = m_shoutMaskSprite.gameObject;
			return m_shoutMaskObj;
		}
	}
	/// <summary>
	/// Reads the root's collider as a BoxCollider and caches it; any other collider type gives
	/// null, which is looked up again on each access.
	/// </summary>
	public BoxCollider buttonCollier {
		get {
			if(m_shoutCollider == null) {
				m_shoutCollider = m_shoutRootObj.collider as BoxCollider;
			}
			return m_shoutCollider;
		}
	}

	#endregion

	#region Components

	#endregion

	#region Callbacks

	#endregion

	#region Public Methods

	/// <summary>
	/// Builds a new list on each call; the mask sprite is not included.
	/// </summary>
	public List<UIRect> GetSicBoFadeUIs() {
		var list = new List<UIRect>();
		list.Add(m_bgSprite);
		list.Add(m_shoutSprite);
		list.Add(m_shoutTextSprite);
		return list;
	}

	/// <summary>
	/// Both loads are asynchronous. Each callback checks this, since the panel may be destroyed
	/// before loading ends, and the shout sprite is shared by the button and its mask.
	/// </summary>
	public void Init(OnlineGameControllerAbstruct.UiType type) {
		string font = (type == OnlineGameControllerAbstruct.UiType.Normal)
				? AssetBundleLabel.Sprites__OnlineGame__Normal.ToString()
				: AssetBundleLabel.Sprites__OnlineGame__Vip.ToString();
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(
				font,
				"btn_shout",
			sprite => {
				if(this != null) {
					m_shoutSprite.sprite2D = sprite;
					m_shoutMaskSprite.sprite2D = sprite;
			}
		}, null, null, true, PosType.TAIL, true);
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(
				font,
				"footer_L",
			sprite => {
				if(this != null) {
					m_bgSprite.sprite2D = sprite;
			}
		}, null, null, true, PosType.TAIL, true);
	}

	#endregion

	#region Events

	#endregion

	#region Private Methods

	#endregion
}
