/*
 * Drives a slide-out game menu. Init loads the bar and button sprites from the Normal or Vip asset
 * label and shrinks the buttons to 0.001 scale. MenuOpen slides the bar to x -430 and pops the
 * buttons in, and MenuClose reverses both steps. Together, m_isOpen and m_isAnimation make open
 * and close calls do nothing while a tween is running or when the menu is already in the requested
 * state. Colliders are off during the animation, and the Event and Exchange buttons stay masked
 * until the tutorial ends.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;

public class OnlineCasinoMenu : MonoBehaviour
{
	public enum GameMenuButtonType
	{
		Help = 0,
		Event,
		Exchange,
		Home,
	}

	/// <summary>
	/// trans holds the collider and is the object scaled for the pop animation. buttonImage and the
	/// first UI2DSprite under mask both receive the sprite named assetName.
	/// </summary>
	[System.Serializable]
	class GameMenuButton
	{
		public GameMenuButtonType	type;
		public string				assetName		= string.Empty;
		public Transform			trans;
		public GameObject			mask;
		public UI2DSprite			buttonImage;
	}

	bool m_isOpen, m_isAnimation;

	/// <summary>
	/// オープン中か
	/// </summary>
	public bool isOpen { get { return m_isOpen; } }

	[SerializeField] Transform		m_transBackGround;
	[SerializeField] List<GameMenuButton>		m_gameMenuButtons	= null;
	[SerializeField] UI2DSprite m_rendererBg;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(OnlineGameControllerAbstruct.UiType type)
	{
		EnableButtons(false);

		m_transBackGround.localPosition = Vector3.zero;

		var labelName = type == OnlineGameControllerAbstruct.UiType.Normal ?
			AssetBundleLabel.Sprites__OnlineGame__Normal.ToString () : AssetBundleLabel.Sprites__OnlineGame__Vip.ToString ();

		// background
		LoadHelper (m_rendererBg, labelName, "menu_bar");

		// テクスチャの設定
		for(int i=0;i<m_gameMenuButtons.Count;i++)
		{
			var minfo = m_gameMenuButtons[i];

			minfo.trans.localScale = Vector3.one * 0.001f;

			if(minfo.buttonImage != null)
			{
				LoadHelper (minfo.buttonImage, labelName, minfo.assetName);
			}

			if( minfo.mask != null )
			{
				var sprite = minfo.mask.GetComponentInChildren< UI2DSprite > ();
				LoadHelper( sprite, labelName, minfo.assetName );
			}
		}
		
		m_isAnimation = false;

		// チュートリアル未攻略であればマスクの表示
		EnableButtonWithMask(
			Singleton<TutorialManager>.I.IsEndTutorial()
			,OnlineCasinoMenu.GameMenuButtonType.Event
			,OnlineCasinoMenu.GameMenuButtonType.Exchange
		);
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	private void LoadHelper( UI2DSprite uiSprite, string label, string assetName )
	{
		// The callback checks this != null because Unity reports a destroyed component as null, so
		// a load that finishes after the menu is destroyed assigns nothing.
		Singleton<ResourceManager>.I.LoadAsync< Sprite >( 
			label
			,assetName
			,sprite => { if( this != null ) { uiSprite.sprite2D = sprite; } }
			,null
			,null
			,true
			,PosType.TAIL
			,true
		);
	}
	
	/// <summary>
	/// 全てのボタン入力の可否を更新
	/// </summary>
	private void EnableButtons( bool enable )
	{
		foreach( var minfo in m_gameMenuButtons )
		{
			minfo.trans.collider.enabled = enable;
		}
	}

	/// <summary>
	/// 対象ボタン入力の可否を更新（＋マスクの表示・非表示も変更）
	/// </summary>
	public void EnableButtonWithMask( bool enable, params GameMenuButtonType[] types)
	{
		// Each type is looked up with Find, which takes the first matching button, and types with
		// no button are skipped. The mask is shown whenever the button is disabled.
		if (types == null) { return; }

		foreach (var type in types)
		{
			var minfo = m_gameMenuButtons.Find(x => x.type == type);
			if (minfo != null)
			{	// チュートリアル攻略でマスクオフ
				minfo.trans.collider.enabled = enable;
				if( minfo.mask != null )
				{
					minfo.mask.SetActive( !enable );
				}
			}
		}
	}

	public void MenuOpen()
	{
		if(m_isAnimation || m_isOpen)
		{
			return;
		}
		
		m_isOpen		= true;
		m_isAnimation	= true;
		
		StartCoroutine(CroutineMenuOpen());
	}

	IEnumerator CroutineMenuOpen()
	{
		EnableButtons(false);

		iTween.MoveTo(m_transBackGround.gameObject,
		              iTween.Hash(
			"x",			-430f,
		"time",			0.3f,
		"easetype",		iTween.EaseType.easeOutBack,
		"islocal",		true));
		
		
		// The buttons start scaling 0.2s into the 0.3s slide, and the whole open takes 0.5s before
		// m_isAnimation is cleared.
		yield return new WaitForSeconds(0.2f);
		
		if( m_isOpen )
		{
			foreach(var minfo in m_gameMenuButtons)
			{
				iTween.ScaleTo(minfo.trans.gameObject,
				               iTween.Hash(
					"scale",		Vector3.one,
				"time",			0.3f,
				"easetype",		iTween.EaseType.easeOutBack,
				"islocal",		true));
			}

			// All buttons are enabled first and Event and Exchange are disabled again afterward;
			// reversing the order would leave them unlocked before the tutorial ends.
			EnableButtons(true);

			// チュートリアル未攻略であればマスクの表示
			if( !Singleton<TutorialManager>.I.IsEndTutorial() )
			{
				EnableButtonWithMask( false, OnlineCasinoMenu.GameMenuButtonType.Event, OnlineCasinoMenu.GameMenuButtonType.Exchange );
			}
		}

		yield return new WaitForSeconds(0.3f);
		
		m_isAnimation = false;
	}
	
	public void MenuClose()
	{
		if(m_isAnimation || !m_isOpen)
		{
			return;
		}
		
		m_isOpen		= false;
		m_isAnimation	= true;
		
		StartCoroutine(CroutineMenuClose());
	}
	
	
	
	IEnumerator CroutineMenuClose()
	{
		EnableButtons(false);
		
		// The bar's scale is reset to 1. The bar slides back to x 0 after 0.1s, so the close takes
		// 0.4s in total.
		m_transBackGround.gameObject.transform.localScale = Vector3.one;

		foreach(var minfo in m_gameMenuButtons)
		{
			iTween.ScaleTo(minfo.trans.gameObject,
			               iTween.Hash(
				"scale",		Vector3.one * 0.001f,
			"time",			0.3f,
			"easetype",		iTween.EaseType.easeInBack,
			"islocal",		true));
		}

		yield return new WaitForSeconds(0.1f);

 		iTween.MoveTo(m_transBackGround.gameObject,
 		              iTween.Hash(
			"x",		0f,
		"time",			0.3f,
		"easetype",		iTween.EaseType.easeInBack,
		"islocal",		true));

		yield return new WaitForSeconds(0.3f);

		m_isAnimation = false;
	}

	void OnDestroy()
	{
		m_gameMenuButtons.Clear();
	}
}
