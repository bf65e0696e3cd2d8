/*
 * Fills one plane or ferry row. An owned one shows its passengers and, when upgradable, an upgrade
 * button; a locked one shows the required level. Both setters store the PlaneFerry that SetSprite
 * reads, so SetSprite must come after one of them.
 */
using UnityEngine;

/// <summary>
/// 乗り物一覧のフェリーの行. 持っていれば便の情報、なければ必要なレベルを出す
/// </summary>
public class TrafficPopupViewListItemFerry : MonoBehaviour
{
	[SerializeField] UILabel m_nameLabel = null;
	[SerializeField] UILabel m_infoLabel = null;
	[SerializeField] GameObject m_lockObj = null;
	[SerializeField] UI2DSprite m_sprite = null;
	[SerializeField] Button m_upgradeButton = null;

	PlaneFerry m_planeFerry = null;

	public void SetFerryPortData(UserPlaneFerry userPlaneFerry)
	{
		m_planeFerry = userPlaneFerry.planeFerry;
		m_nameLabel.text = m_planeFerry.name;
		m_infoLabel.text = userPlaneFerry.passengers.ToString();
		m_lockObj.SetActive(false);
		// The button name carries the category and the id; for example, an airplane with id 7
		// gives "UpgradeAirplane_7", and any other category takes the ferry prefix.
		m_upgradeButton.SetBtnName((m_planeFerry.category == PlaneFerry.Category.AirPlane ? "UpgradeAirplane_" : "UpgradeFerry_") + m_planeFerry.id);
		m_upgradeButton.gameObject.SetActive(userPlaneFerry.isUpgradable);
	}

	public void SetRequiredData(int planeFerryId)
	{
		m_planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(planeFerryId);
		m_nameLabel.text = m_planeFerry.name;
		m_infoLabel.text = Util.GetString("REQUIRED_USER_LEVEL") + m_planeFerry.requiredUserLevel.ToString();
		m_lockObj.SetActive(true);
		m_upgradeButton.gameObject.SetActive(false);
	}

	public void SetSprite()
	{
		m_sprite.sprite2D = Singleton<ResourceManager>.I.Load<Sprite>("Sprites/Resort/PlaneFerry/planeferry_" + m_planeFerry.modelId);
	}
}
