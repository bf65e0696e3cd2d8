/*
 * Shows a popup with one decoration's name, attract bonus, image, position icon and description.
 * Show looks the decoration up by id and opens only if it exists. Open runs the base opening and
 * then fills the fields; the image and the description both arrive asynchronously. Touches go to
 * the base class first, then a BtnClose release closes the popup.
 */
using UnityEngine;
using System;

public class DecorationInfoPopup : PopupAbstract {
	[SerializeField]
	private UILabel m_decorationName;
	[SerializeField]
	private UILabel m_attractTextTitle;
	[SerializeField]
	private UILabel m_attractText;
	[SerializeField]
	private UILabel m_infoText;
	[SerializeField]
	private UI2DSprite m_decorationImg;
	[SerializeField]
	private UI2DSprite m_posIcon;
	
	private Decoration m_decoration;
	private Camera m_cam;
	
	public void Init( Camera cam ) {
		m_cam = cam;
	}
	
	public void Show( int decoId ) {
		m_decoration = Singleton<CasinoApp>.I.GetDecoration( decoId );

		// An unknown id leaves m_decoration null and the popup closed.
		if( m_decoration == null ) {
			return;
		}
		Open();

	}
	
	public override bool Open() {
		if( base.Open() == false ) {
			return false;
		}
		
		SetDecorationData();

		return true;
	}
	
	public override bool Close() {
		if( base.Close() == false ) {
			return false;
		}
		
		return true;
	}
	
	public void SetDecorationData() {
		
		// Cleared first so a previous decoration's description isn't shown while the request is
		// pending, or at all when the response has no text.
		m_infoText.text = string.Empty;
		
		m_decorationName.text = m_decoration.name;
		// An attract of 5 shows "+5%".
		m_attractText.text = "+" + m_decoration.attract + "%";
		
		// After loading, sizes the widget to the sprite's bounds, truncated to whole units.
		Action loadCallback =  delegate() {
			// 画像サイズを元の大きさにする
			Sprite sprite =  m_decorationImg.sprite2D;
			m_decorationImg.SetDimensions(  (int)sprite.bounds.size.x, (int)sprite.bounds.size.y );	

		};

		ResourceImage.SetAsyncImage( 
			PartialAssetBundleLabel.Sprites__Deco__.ToString(), 
			m_decoration.id.ToString(),
			m_decorationImg, 
			loadCallback,
			null
		);
		
		Singleton<NetworkManager>.I.Get( "/ajax/decoration/text", new string[] { "dId", m_decoration.id.ToString() }, null, ( dic ) => {
			if( dic.ContainsKey( "text" ) == false ) {
				return;
			}
			m_infoText.text = dic["text"] as string;
		}, null, NetworkManager.RequestOptions.NONE );
		
		m_posIcon.sprite2D =  m_decoration.LoadPositionSprite();
	}
	
	public override bool HandleTouchEvent() {
		if( base.HandleTouchEvent() ) {
			return true;
		}
		
		// ボタン上でタッチされたら
		if( Input.GetMouseButtonDown( 0 ) ) {
			if( Singleton<ButtonManager>.I.Raycast( Input.mousePosition, m_cam ) != null ) {
			}
		}
		
		// 上でタッチしてたボタンを上でリリースした場合
		if( Input.GetMouseButtonUp( 0 ) )
		{
			Button button = Singleton<ButtonManager>.I.hitButton;
			if( button != null )
			{
				string[] btnName = button.btnName.Split( new char[]{'_'} );
				// Returning true marks the touch as used; every other release falls through to
				// false.
				switch( btnName[0] )
				{
				case "BtnClose":
					Close();
					return true;	
				}
			}
		}
		return false;
	}
	
}
