/*
 * Shows a popup with one avatar's casino skill and snapshot image. Show looks up the avatar and
 * its skill through ServerDataManager and passes the skill to the skill view. It then loads the
 * snapshot sprite asynchronously and opens the popup only after the image has arrived. Init must
 * run first so touch handling has the camera for button raycasts.
 */
using UnityEngine;

// アバター情報のポップアップ表示
// アバターの説明文,スキルのツールチップはここで実装する

public class AvatarInfoPopup : PopupAbstract 
{
	[SerializeField] private UILabel		m_avatarName;		// アバター名
	[SerializeField] private UI2DSprite		m_avatarImg;		// アバターイメージ
	[SerializeField] private CasinoSkillView	m_skillView;		// スキルビュー
	
	private Camera							m_cam;
	
	// 初期化
	public void Init(Camera cam)
	{
		m_cam = cam;
	}
	
	/// アバター情報の設定
	public void Show(int avatarId)
	{
		Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(avatarId);
		// Show returns without opening when the avatar is missing or has no casino skill, so the
		// popup stays closed in both cases.
		if (avatar == null)
		{
			return;
		}
		
		if (!avatar.hasCasinoSkill)
		{
			return;
		}
		
		CasinoSkill casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
		m_skillView.SetCasinoSkill(casinoSkill);
		
		ResourceImage.SetAsyncImage(
			PartialAssetBundleLabel.Sprites__AvatarSnapshot__.ToString(),
			avatar.modelId.ToString(),
			m_avatarImg,
			() => 
			{
				Sprite sprite = m_avatarImg.sprite2D;
				// The widget is sized to the loaded sprite's bounds, truncated to whole units,
				// before Open, so the image appears at its own size.
				m_avatarImg.SetDimensions((int)sprite.bounds.size.x,(int)sprite.bounds.size.y);		
				Open();
			}
		);
	}
	
	// ポップアップを開く.
	public override bool Open()
	{
		if (!base.Open())
		{
			return false;
		}

		return true;
	}
	
	// ポップアップを閉じる.
	public override bool Close()
	{
		if (!base.Close())
		{
			return false;
		}

		return true;
	}

	public override bool HandleTouchEvent()
	{
		if( base.HandleTouchEvent() )
		{
			return true;
		}
		
		if( Input.GetMouseButtonDown(0) )
		{
		    // The press-time raycast is made only for its effect on ButtonManager; its result is
		    // not used here.
		    if( Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam) != null )
			{
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
		    Button hitButton = Singleton<ButtonManager>.I.hitButton;
		    if( hitButton != null )
			{
        		// Only the text before the first underscore picks the action, so "BtnClose" and
        		// "BtnClose_x" both close.
        		string[] command = hitButton.btnName.Split('_');
		        switch( command[0] )
				{
					case "BtnClose":
					{
						Close();
						return true;
					}
				}
			}
		}
		return false;
	}
}
