/*
 * Shows a popup for a received casino reward. Init looks up the reward by its type, sets its name
 * and image, and plays a sound. One second later it activates and animates the UI root. Most
 * images load asynchronously and are sized in the load callback, while item images load at once
 * from Resources. HandleTouchEvent is polled by the caller; a release on BtnOK calls Close, which
 * turns off the effect and background and plays the root animation backwards.
 */
using System;
using System.Collections;
using UnityEngine;

public class GiftGetPopup : MonoBehaviour
{
	[SerializeField]
	private UI2DSprite m_sprite = null;
	[SerializeField]
	private UILabel m_name = null;
	[SerializeField]
	private Camera m_cam = null;
	[SerializeField]
	private Collider m_button = null;
	[SerializeField]
	private GameObject m_uiRoot = null;
	[SerializeField]
	private GameObject m_effect = null;
	[SerializeField]
	private GameObject m_bg = null;

	private bool m_isOpen = false;
	/// <summary>
	/// Scale passed to the image scaling helpers; it is never changed from Vector3.one here.
	/// </summary>
	private Vector3 m_spriteScale = Vector3.one;

	public bool isOpen
	{
		get {return this.m_isOpen;}
	}

	private void Start()
	{
		// The root stays hidden until startAnim activates it.
		m_uiRoot.gameObject.SetActive(false);
	}

	private void Update()
	{
	}

	/// <summary>
	/// Waits one second after Init before activating the root and playing its animation.
	/// </summary>
	private IEnumerator startAnim()
	{
		yield return new WaitForSeconds(1);
		m_uiRoot.gameObject.SetActive(true);
		Util.PlayAnimation(m_uiRoot.animation);
	}

	public void Init(CasinoReward casinoReward)
	{
		switch(casinoReward.type)
		{
		case Reward.Type.Building:
			Building building = ServerDataManager.I.GetBuilding(casinoReward.itemId);
			m_name.text = building.name;
			// Runs once the image has loaded. The sprite is sized to the loaded sprite's bounds,
			// truncated to ints, e.g. 128.6 by 64.2 gives 128 by 64, and then scaled.
			ResourceImage.SetAsyncMiddleImage(building.id, m_sprite, delegate(){
				Sprite spr = m_sprite.sprite2D;
				m_sprite.SetDimensions((int)spr.bounds.size.x ,(int)spr.bounds.size.y);
				ResourceImage.SetMiddleImageScale(m_sprite.transform, spr, m_spriteScale);
			});
			break;
		case Reward.Type.Decoration:
			Decoration deco = CasinoApp.I.GetDecoration(casinoReward.itemId);
			m_name.text = deco.name;
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Deco__.ToString(), deco.id.ToString(), m_sprite, delegate(){
				Sprite spr = m_sprite.sprite2D;
				m_sprite.SetDimensions((int)spr.bounds.size.x ,(int)spr.bounds.size.y);
				ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
			});
			break;
		case Reward.Type.Bus:
			Bus bus = CasinoApp.I.GetBus (casinoReward.itemId);
			m_name.text = bus.name;
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), bus.modelId.ToString(), m_sprite, delegate(){
				Sprite spr = m_sprite.sprite2D;
				m_sprite.SetDimensions((int)spr.bounds.size.x ,(int)spr.bounds.size.y);
				ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
			});
			break;
		case Reward.Type.Item:
			UserItem item = CasinoApp.I.GetUserItem(casinoReward.itemId);
			m_name.text = item.name;
			// Item images load synchronously from Resources, so sizing happens right away.
			m_sprite.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + item.itemId);
			Sprite sprite = m_sprite.sprite2D;
			m_sprite.SetDimensions((int)sprite.bounds.size.x ,(int)sprite.bounds.size.y);
			ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
			break;
		// The name comes from the localized AVATAR_NO format filled with the pid, and the image is
		// looked up by model id. No scaling helper runs for avatars.
		case Reward.Type.Avatar:
			//リソースの指定でPIDが入ってくる
			int pid = casinoReward.itemId;
			//リソースIDを引っ張ってくる
			int resourceId = ServerDataManager.I.GetAvatarModelId(pid);
			m_name.text = string.Format(Util.GetString("AVATAR_NO"), pid);
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarSnapshot__.ToString(), resourceId.ToString(), m_sprite, delegate(){
				Sprite spr = m_sprite.sprite2D;
				m_sprite.SetDimensions((int)spr.bounds.size.x ,(int)spr.bounds.size.y);
			});
			break;
		case Reward.Type.PlaneFerry:
			PlaneFerry planeFerry = ServerDataManager.I.GetPlaneFerry (casinoReward.itemId);
			m_name.text = planeFerry.name;
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), planeFerry.modelId.ToString(), m_sprite, delegate(){
				Sprite spr = m_sprite.sprite2D;
				m_sprite.SetDimensions((int)spr.bounds.size.x ,(int)spr.bounds.size.y);
				ResourceImage.SetMiddleImageScaleReset(m_sprite.transform, m_spriteScale);
			});
			break;
		}
		// Set even when the reward type matches no case; name and image then keep their previous
		// values.
		this.m_isOpen = true;
		m_button.gameObject.layer = 10;

		Singleton<SoundManager>.I.PlaySound((Int32)SoundId.SE_1081_CAS_DECORATION,false,false,1.0f);

		StartCoroutine (startAnim ());
	}

	public void Close()
	{
		// Repeated calls do nothing once the popup is closed.
		if(!this.m_isOpen)
			return;
		this.m_isOpen = false;
		m_effect.SetActive (false);
		m_bg.SetActive (false);
		Util.PlayBackAnimation(m_uiRoot.animation);
	}

	public void HandleTouchEvent(OnlineCasinoControllerAbstract ctrl)
	{
		if(Input.GetMouseButtonDown(0))
		{
			// Only records the hit; the release branch reads it back through hitButton.
			ButtonManager.I.Raycast(Input.mousePosition, m_cam);
		}

		if(Input.GetMouseButtonUp(0))
		{
			Button button = ButtonManager.I.hitButton;
			if(button != null)
			{
				switch(button.btnName)
				{
				// Any other button name is ignored.
				case "BtnOK":
					Close();
					break;
				default:
					break;
				}
			}
		}
	}
}
