/*
 * Shows one playing card in an NGUI panel as a back image plus a front built from child sprites,
 * chosen by the card's suit, number and Design. InstantiateTrumpView loads the prefab and calls
 * Init, which stores design, depth and layer, loads the back and sets up the button. SetTrump then
 * rebuilds the front using those stored values, and Update shows the front or the back depending
 * on which way the card faces. Front sprites are tracked in m_ui2dSprites so SetDepth and SetMask
 * can update them afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUITrumpView : TrumpViewBase
{
    /// <summary>
    /// Pop and PopKaiji share a front layout, as do Slash and SlashKaiji. The values from 101
    /// differ only in loading the card_kaiji back.
    /// </summary>
    public enum Design
    {
        Pop = 1,
        Slash = 2,

        //おっさんモード用
        PopKaiji = 101,
        SlashKaiji = 102
    }

    [SerializeField] private Design m_design;
	[SerializeField] private int m_depth;
	/// <summary>
	/// This layer is given to every front sprite when it is created.
	/// </summary>
	private int m_panalLayer;

	[SerializeField] private Transform m_transFront;
	[SerializeField] private Transform m_transBack;
	[SerializeField] private UI2DSprite m_imageBack;
	[SerializeField] private Button m_button;
	[SerializeField] private BoxCollider m_collider;

	private bool m_isMask;
	
	private List<UI2DSprite> m_ui2dSprites = new List<UI2DSprite>();

	#region properties
	public Button button{
		get{
			return m_button;
		}
	}
	#endregion

	#region methods
	public bool IsMask() {
		return m_isMask;
	}
	#endregion
	
	
	#region overrides
	public override void SetTrump(Trump trump)
	{
		// A Back card leaves m_Trump and the current face unchanged.
		if (trump.suit != Trump.Suit.Back)
		{
			m_Trump = trump;
			SetFrontImage();
		}
	}
	#endregion

	public void SetBtnName(string btnName)
	{
		if(btnName == null)
		{
			// A null name disables both the button and its collider, so the card cannot be
			// clicked.
			m_button.enabled = false;
			m_collider.enabled = false;
		}
		else
		{
			m_button.SetBtnName(btnName);
			m_button.enabled = true;

			
			// The collider takes its x and y from the back sprite's bounds, with depth 1. The
			// fixed 129 by 178 size is used when no back sprite is set.
			if(m_imageBack.sprite2D != null)
			{
				Vector3 size = m_imageBack.sprite2D.bounds.size;
				m_collider.size = new Vector3(size.x,size.y,1);
				m_collider.enabled = true;
			}
			else
			{
				m_collider.size = new Vector3 (129,  178, 1);
				m_collider.enabled = true;
			}

		}
	}

	public void Init(Design design, int panelLayer, int depth = 0, string btnName = null)
	{
		m_design = design;
        m_depth = depth;
		m_panalLayer = panelLayer;
		// Only the back image's layer is set here; front sprites get m_panalLayer when they are
		// created.
		m_imageBack.gameObject.SetLayer (panelLayer);
		SetBackImage();

		SetBtnName(btnName);
	}

	void SetFrontImage()
	{
		// The front is rebuilt from scratch each time, so the old child sprites go first. Their
		// entries are removed from m_ui2dSprites.
		foreach (Transform child in m_transFront)
		{
			Destroy(child.gameObject);
		}
		m_ui2dSprites.Clear();

		switch(m_design)
		{
			case Design.Pop:
			case Design.PopKaiji:
				
				string bgName = null;
				List<string> dynamicFaceNameList = new List<string>();

				switch(Trump.suit)
				{
					case Trump.Suit.Club:
					case Trump.Suit.Diamond:
					case Trump.Suit.Heart:
					case Trump.Suit.Spade:
						// A Heart 5 gives the background bg_Heart and the faces number_5,
						// suit_Heart and suit_Heart_s.
						bgName = "bg_" + Trump.suit;
						dynamicFaceNameList.Add ("number_" + Trump.number);
						dynamicFaceNameList.Add ("suit_" + Trump.suit);
						dynamicFaceNameList.Add ("suit_" + Trump.suit + "_s");
						break;
					case Trump.Suit.Joker:
						bgName = "bg_" + Trump.Suit.Joker;
						dynamicFaceNameList.Add ("number_" + Trump.Suit.Joker);
						dynamicFaceNameList.Add ("suit_" + Trump.Suit.Joker);
						break;
				}

				// Any suit not listed leaves bgName null and the list empty, so the front stays
				// blank.
				if(bgName != null)
				{
					CreateUI2DSprite(AssetBundleLabel.Sprites__OnlineGame__Trumps, bgName, Vector3.zero);
				}

				foreach (string dynamicFaceName in dynamicFaceNameList)
				{
					// Face layers are offset by -0.01 on z from the background so they stack over
					// it.
					CreateUI2DSprite(AssetBundleLabel.Sprites__OnlineGame__Trumps, dynamicFaceName, Vector3.back * 0.01f);
				}
				
				break;

			case Design.Slash:
			case Design.SlashKaiji:
				string slashBgName = null;
				List<string> slashDynamicFaceNameList = new List<string>();

				AssetBundleLabel faceAssetLabel = AssetBundleLabel.None;

				switch(Trump.suit)
				{
					case Trump.Suit.Club:
					case Trump.Suit.Diamond:
					case Trump.Suit.Heart:
					case Trump.Suit.Spade:
						slashBgName = "bg_" + Trump.suit;

						// Numbers 11 and up get their own background: Spade 12 uses bg_Spade_12,
						// while Spade 5 uses bg_Spade.
						if(Trump.number >= 11)
						{
							slashBgName = slashBgName + "_" + Trump.number;
						}

						faceAssetLabel = AssetBundleLabel.Sprites__OnlineGame__Trumps;
						slashDynamicFaceNameList.Add ("number_" + Trump.number);
						break;
					case Trump.Suit.Joker:
						//差し替えjoker用
						slashBgName = "bg_" + Trump.Suit.Joker;
						// The Joker's number sprite comes from the TrumpSlash bundle, while other
						// suits take theirs from Trumps. Slash backgrounds always come from
						// TrumpSlash.
						faceAssetLabel = AssetBundleLabel.Sprites__OnlineGame__TrumpSlash;
						slashDynamicFaceNameList.Add ("number_" + Trump.Suit.Joker);
						break;
				}

				if(slashBgName != null)
				{
					CreateUI2DSprite(AssetBundleLabel.Sprites__OnlineGame__TrumpSlash, slashBgName, Vector3.zero);
				}
				
				foreach (string slashDynamicFaceName in slashDynamicFaceNameList)
				{
					CreateUI2DSprite(faceAssetLabel, slashDynamicFaceName, Vector3.back * 0.01f);
				}
	
				break;
		}
	}
	
	void CreateUI2DSprite(AssetBundleLabel label, string path, Vector3 pos)
	{
		// Each sprite takes the current layer and depth, is parented under m_transFront with an
		// identity local transform, and is then resized by AdjustUI2DSpriteSize.
		GameObject child = new GameObject("2DSprite");
		UI2DSprite ui2dSprite = child.AddComponent<UI2DSprite>();
		ui2dSprite.gameObject.SetLayer (m_panalLayer);
		ui2dSprite.depth = m_depth;
		ui2dSprite.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(label, path);
		ui2dSprite.transform.parent = m_transFront;
		ui2dSprite.transform.localPosition = pos;
		ui2dSprite.transform.localScale = Vector3.one;
		ui2dSprite.transform.localRotation = Quaternion.identity;
		Util.AdjustUI2DSpriteSize(ui2dSprite, 1.0f);

		// Registering the sprite here lets SetDepth and SetMask reach it later.
		m_ui2dSprites.Add(ui2dSprite);
	}

	Vector3 SetBackImage()
	{
		switch(m_design)
		{
			case Design.Pop:
				m_imageBack.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineGame__Trumps, "bg_Reverse");
				Util.AdjustUI2DSpriteSize(m_imageBack, 1.0f);

				break;
			case Design.Slash:
				m_imageBack.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineGame__Trumps, "bg_Reverse");
				Util.AdjustUI2DSpriteSize(m_imageBack, 1.0f);

				break;

			case Design.PopKaiji:
			case Design.SlashKaiji:
				m_imageBack.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineGame__Trumps, "card_kaiji");
				Util.AdjustUI2DSpriteSize(m_imageBack, 1.0f);

				break;
		}
        // The back sprite's size is returned, but Init ignores it.
        return m_imageBack.sprite2D.bounds.size;
	}

	public static NGUITrumpView InstantiateTrumpView(Design design, int layer, int depth = 0, string btnName = null)
	{
		GameObject prefab = (GameObject)Resources.Load("Prefabs/Common/NGUITrumpView");
		GameObject child = (GameObject)Instantiate(prefab);

		NGUITrumpView trumpView = child.GetComponent<NGUITrumpView>();
		trumpView.Init(design, layer, depth, btnName);
		return trumpView;
	}

    void Update () {
        // カードの向きを向いてるかで判定
        if (transform.forward.z > 0) {
            m_transFront.gameObject.SetActive(true);
            m_transBack.gameObject.SetActive(false);
        } else {
            m_transFront.gameObject.SetActive(false);
            m_transBack.gameObject.SetActive(true);
        }
	}

	public void SetPanelLayer(UIPanel panel)
	{
		this.gameObject.SetLayer(panel.gameObject.layer);
	}

	public void SetDepth(int depth)
	{
		m_depth = depth;

		// Only the front sprites are updated; m_imageBack keeps its own depth.
		foreach(UI2DSprite sprite in m_ui2dSprites)
		{
			sprite.depth = m_depth;
		}
	}

	/// <summary>
	/// カードの色を灰色にする
	/// </summary>
	public void SetMask(bool active)
	{
		// A call with the current value does nothing.
		if(m_isMask == active) return;

		m_isMask = active;

		Color color = Color.white;

		if(active)
		{
			// A half-grey tint dims the front sprites, while the back image stays untinted.
			color = new Color(0.5f,0.5f,0.5f);
		}

		foreach(UI2DSprite sprite in m_ui2dSprites)
		{
			sprite.color = color;
		}
	}
}
