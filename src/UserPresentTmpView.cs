/*
 * Fills one row of the gift list from a UserPresent: expiry text, a name built per item type, an
 * optional icon, and a button whose name carries the present id for UserPresentListView's touch
 * handler.
 */
using UnityEngine;
using System;

public class UserPresentTmpView : MonoBehaviour {
	[SerializeField] private UILabel m_nameText;		//アイテム名
	[SerializeField] private UILabel m_InfoText;		//アイテムの説明
	[SerializeField] private UILabel m_expiredAt;		//有効期限
	[SerializeField] private UI2DSprite m_PresentImage;	//アイテム画像
	[SerializeField] private Button m_BtnUserPresent;	//プレゼントを受け取るボタン
	private Vector3 m_sizeTicket = new Vector3(0.8f , 0.5f , 1.0f);
	private Vector3 m_sizeDia    = new Vector3(0.7f , 0.5f , 1.0f);

	public void Init(UserPresent present , Camera cam) {

		m_InfoText.text = present.text;
		
		// 有効期限
		TimeSpan expiredAfter = new TimeSpan(present.expiredAt.Ticks - DateTime.Now.Ticks);
		// Shows the largest non-zero unit of time left, e.g. 2 days 5 hours shows 2 days and 3
		// hours 20 minutes shows 3 hours. More than a year hides the label. Under a minute, or
		// already past, falls through to the expired text, since every component is then zero or
		// negative.
		if (expiredAfter.Days > 365) {
			m_expiredAt.gameObject.SetActive(false);
		}else if(expiredAfter.Days > 0) {
			m_expiredAt.text = string.Format(Util.GetString("ACCEPT_EXPIRED_AT_DAYS"), expiredAfter.Days.ToString());
		} else if (expiredAfter.Hours > 0) {
			m_expiredAt.text = string.Format(Util.GetString("ACCEPT_EXPIRED_AT_HOURS"), expiredAfter.Hours.ToString());
		} else if (expiredAfter.Minutes > 0) {
			m_expiredAt.text = string.Format(Util.GetString("ACCEPT_EXPIRED_AT_MINUTES"), expiredAfter.Minutes.ToString());
		} else {
			m_expiredAt.text = Util.GetString("ACCEPT_EXPIRED_AT_EXPIRED");
		}

		// Stays null for types that set no sprite, which leaves the prefab's image in place.
		Sprite image = null;
		switch (present.type)
		{
		// Buildings and decorations show their name times the amount; buses and plane ferries show
		// the name alone.
		case (int)UserPresent.ItemType.BUILDING: 						//建物
		{
			Building building = Singleton<ServerDataManager>.I.GetBuilding((int)present.itemId);
			m_nameText.text = building.name + Util.GetString("UNIT_KAKERU") + present.amount;
		}
			break;
		case (int)UserPresent.ItemType.DECORATION: 						//装飾品
		{
			Decoration decoration = Singleton<CasinoApp>.I.GetDecoration((int)present.itemId);
			m_nameText.text = decoration.name + Util.GetString("UNIT_KAKERU") + present.amount;
		}
			break;
		case (int)UserPresent.ItemType.BUS: 							//レッドベアーエクスプレス
		{
			Bus bus = Singleton<CasinoApp>.I.GetBus((int)present.itemId);
			m_nameText.text = bus.name;
		}
			break;
		case (int)UserPresent.ItemType.PLANE_FERRY: 					//ビリオンエクスプレス
		{
			PlaneFerry planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry((int)present.itemId);
			m_nameText.text = planeFerry.name;
		}
			break;
		case (int)UserPresent.ItemType.ITEM:							//アイテム
		{
			UserItem userItem = Singleton<CasinoApp>.I.GetUserItem((int)present.itemId);
			
			// Item sprites are looked up by item id; the money, chip, experience and gold sprites
			// are looked up by type number.
			image = Resources.Load < Sprite > ("Sprites/Items/" + (int)present.itemId);
			// Ticket and gold icons are scaled down, each with its own fixed factor.
			m_PresentImage.gameObject.transform.localScale = m_sizeTicket;
			m_nameText.text = userItem.name + Util.GetString("UNIT_KAKERU") + present.amount;
		}
			break;
			
		case (int)UserPresent.ItemType.MONEY:												//マネー
			m_nameText.text = present.amount + Util.GetString("UNIT_MONEY");
			image = Resources.Load < Sprite > ("Sprites/Common/present_" + present.type); 
			break;
		case (int)UserPresent.ItemType.CHIP:												//チップ
			m_nameText.text = present.amount + Util.GetString("UNIT_CHIP");
			image = Resources.Load < Sprite > ("Sprites/Common/present_" + present.type);
			break;
		case (int)UserPresent.ItemType.EXPERIENCE:											//経験値
			m_nameText.text = present.amount + Util.GetString("UNIT_EXP");
			image = Resources.Load < Sprite > ("Sprites/Common/present_" + present.type);
			break;
		case (int)UserPresent.ItemType.GOLD_MEDAL:											//ゴールドメダル
			image = Resources.Load < Sprite > ("Sprites/Common/present_" + present.type);
			m_PresentImage.gameObject.transform.localScale = m_sizeDia;
			m_nameText.text = Util.GetString("UNIT_GOLD") + Util.GetString("UNIT_KAKERU") + present.amount;
			break;
			
		case (int)UserPresent.ItemType.AVATAR: 							//アバター
		{
			Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar((int)present.itemId);
			
			m_nameText.text = string.Format(Util.GetString("AVATAR_NO"), avatar.id);
			// Avatar thumbnails load asynchronously; once one loads, the sprite's bounds set the
			// widget size.
			ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(), avatar.modelId.ToString(), m_PresentImage, () => {
				Sprite s = m_PresentImage.sprite2D;
				m_PresentImage.SetDimensions((int)s.bounds.size.x, (int)s.bounds.size.y);
			});
		}
			break;
		default:
			m_nameText.text = present.name + Util.GetString("UNIT_KAKERU") + present.amount;
			break;
		}

		if (image != null)
			m_PresentImage.sprite2D = image;

		// UserPresentListView splits this name on '_' and sends the part after it as the present
		// id.
		m_BtnUserPresent.SetBtnName("BtnUserPresent_" + present.id);
	}
}
