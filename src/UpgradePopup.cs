/*
 * Shows a confirmation popup for upgrading a building, bus or plane/ferry, or for opening a new
 * partition, and handles its buttons. Each Open overload fills the title, message, image, up to
 * three before/after parameter rows, time, cost and required items, and records a target id and a
 * SubmitAction. HandleTouchEvent later reads that action to decide what the submit button sends
 * through the ResortController. SetCost and SetRequiredItems both write the submit button, so
 * every Open that uses both sets the items after the cost. SetCamera must be called before touches
 * are handled, because the raycast and the tutorial arrow use that camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradePopup : PopupAbstract {
	/// <summary>
	/// Id of the building, plane/ferry or partition passed to the last Open. It is sent with the
	/// submit request and used to find the vehicle views.
	/// </summary>
	private int m_targetId;
	/// <summary>
	/// Chosen by Open, switched to MoveToTokenExchange by SetRequiredItems when items are short,
	/// and reset to None when the close button is used.
	/// </summary>
	private SubmitAction m_submitAction;

	public SubmitAction submitAction { get { return m_submitAction; } }

	private Camera m_cam;

	public void SetCamera(Camera cam) {
		m_cam = cam;
	}

	public int targetId { get { return m_targetId; } }

	[SerializeField]
	private UILabel m_title;
	[SerializeField]
	private UILabel m_message;


	[SerializeField]
	private UI2DSprite m_image;

	[SerializeField]
	private UpgradePopupParam m_param1;
	[SerializeField]
	private UpgradePopupParam m_param2;
	[SerializeField]
	private UpgradePopupParam m_param3;

	[SerializeField]
	private Sprite m_icon_customers1;
	[SerializeField]
	private Sprite m_icon_customers2;
	[SerializeField]
	private Sprite m_icon_customers3;
	[SerializeField]
	private Sprite m_icon_profit1;
	[SerializeField]
	private Sprite m_icon_charm;
	[SerializeField]
	private Sprite m_icon_construction;
	[SerializeField]
	private Sprite m_icon_deco;


	[SerializeField]
	private Transform m_transTime;
	[SerializeField]
	private UILabel m_timeText;

	[SerializeField]
	private UILabel m_btnSubmitText;
	/// <summary>
	/// Position of the submit label beside the upgrade icon, captured in Awake. SetCost restores it
	/// for paid actions and centres the label for free ones.
	/// </summary>
	private Vector3	m_btnSubmitTextDefaultPos;

	[SerializeField]
	private Transform m_btnUpgradeIcon;

	[SerializeField]
	private UISprite m_popup;
	/// <summary>
	/// Popup height with the item section shown. HideItems subtracts m_itemHeight, so a default of
	/// 600 with a 120 item section gives 480.
	/// </summary>
	private int m_defaultPopupHeight;
	[SerializeField]
	private UISprite m_items;
	private int m_itemHeight;
	[SerializeField]
	private UI2DSprite m_itemImage;
[SerializeField]
	private UILabel m_itemRequiredCount;
	[SerializeField]
	private UILabel m_itemCount;
	[SerializeField]
	private Transform m_itemNote;

	[SerializeField]
	private GameObject m_buttonMask;

	/// <summary>
	/// ShowParam indexes these directly, so m_paramsPos1 needs one anchor, m_paramsPos2 two and
	/// m_paramsPos3 three.
	/// </summary>
	[SerializeField]
	private List<Transform> m_paramsPos1;
	[SerializeField]
	private List<Transform> m_paramsPos2;
	[SerializeField]
	private List<Transform> m_paramsPos3;

	/// <summary>
	/// Comma-separated ids of the items the user lacks, handed to the token exchange screen.
	/// </summary>
	private string m_requiredItem;
	/// <summary>
	/// Stored by SetCost and compared with the user's money again at submit time.
	/// </summary>
	private int m_upgradeCost;

	/// <summary>
	/// Captures the layout defaults before any Open changes them; HideItems, ShowItems and SetCost
	/// rely on these values.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_itemHeight = m_items.height;
		m_defaultPopupHeight = m_popup.height;
		m_btnSubmitTextDefaultPos = m_btnSubmitText.transform.localPosition;
	}

	private void SetImage(string label, string imageName, float scale = 1f, bool building = false) {

		// Cleared first so the previous sprite is not shown while the new one loads.
		m_image.sprite2D = null;
		ResourceImage.SetAsyncImage(label, imageName, m_image, () => {
			float imageScale = 1f * scale;

			var sprite = m_image.sprite2D;
			if (building) {
				imageScale *= ResourceImage.GetMiddleImageScale(sprite);
			}
			// Sizes the widget to the sprite bounds times the scale, floored; a 200 by 100 sprite
			// at 0.92 becomes 184 by 92.
			m_image.SetDimensions(Mathf.FloorToInt(sprite.bounds.size.x * imageScale), Mathf.FloorToInt(sprite.bounds.size.y * imageScale));
		});
	}

	/// <summary>
	/// Activates the first num rows and moves them to that layout's anchors. Any num outside 1 to 3
	/// leaves the rows as they were.
	/// </summary>
	private void ShowParam(int num) {
		switch (num) {
		case 1:
			m_param1.gameObject.SetActive(true);
			m_param1.transform.localPosition = m_paramsPos1[0].localPosition;
			m_param2.gameObject.SetActive(false);
			m_param3.gameObject.SetActive(false);
			break;
		case 2:
			m_param1.gameObject.SetActive(true);
			m_param1.transform.localPosition = m_paramsPos2[0].localPosition;
			m_param2.gameObject.SetActive(true);
			m_param2.transform.localPosition = m_paramsPos2[1].localPosition;
			m_param3.gameObject.SetActive(false);
			break;
		case 3:
			m_param1.gameObject.SetActive(true);
			m_param1.transform.localPosition = m_paramsPos3[0].localPosition;
			m_param2.gameObject.SetActive(true);
			m_param2.transform.localPosition = m_paramsPos3[1].localPosition;
			m_param3.gameObject.SetActive(true);
			m_param3.transform.localPosition = m_paramsPos3[2].localPosition;
			break;
		default: break;
		}
	}

	public bool Open(UserBuilding userBuilding) {
		// If the base popup refuses to open, returns false before touching any field.
		if (!base.Open()) return false;

		m_buttonMask.SetActive(false);

		var building = Singleton<ServerDataManager>.I.GetBuilding(userBuilding.buildingId);
		var param = Building.CollectParams.Parse(userBuilding.parameters);
		var nextParam = Building.CollectParams.Parse(userBuilding.nextParameters);

		this.m_submitAction = SubmitAction.UpgradeUserBuilding;
		this.m_targetId = userBuilding.id;

		int nextLevel = userBuilding.level + 1;
		m_title.text = string.Format(Util.GetString("UPDATE_TITLE"), userBuilding.level, nextLevel);
		m_message.text = string.Format(Util.GetString("UPDATE_MESSAGE"), building.name, nextLevel);

		SetImage(PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(), userBuilding.nextImageId.ToString(), 0.92f, true);
		m_image.transform.localPosition = Vector3.down * 115;

		m_param1.SetName(Util.GetString("UPGRADE_BUILDING_MAX_GUEST"));
		m_param1.SetIcon(m_icon_construction);
		m_param1.SetBefore(param.maxGuest.ToString());
		m_param1.SetAfter(nextParam.maxGuest.ToString());

		m_param2.SetName(Util.GetString("ISLAND_VISITORS"));
		m_param2.SetIcon(m_icon_customers2);
		m_param2.SetBefore(userBuilding.attractGuest.ToString());
		m_param2.SetAfter(userBuilding.nextAttractGuest.ToString());

		// The sales row appears only when the hourly value changes with the level; otherwise only
		// two rows are laid out.
		if (param.hourly != nextParam.hourly) {
			m_param3.SetName(Util.GetString("SALE_PER_GUEST"));
			m_param3.SetBefore(param.hourly.ToString());
			m_param3.SetAfter(nextParam.hourly.ToString());
			m_param3.SetIcon(m_icon_profit1);
			ShowParam(3);
		} else {
			ShowParam(2);
		}

		m_timeText.text = Util.FormatTime(userBuilding.upgradeTime);
		m_transTime.gameObject.SetActive(true);

		SetCost(userBuilding.upgradeCost);

		// Applied after the cost so that an item shortage can replace the cost label and submit
		// action with the token exchange.
		SetRequiredItems(userBuilding.upgradeItems);

		return true;
	}

	/// <summary>
	/// An empty list hides the item section and leaves the cost-based button as it is. Every item
	/// writes the same image and count widgets, so the last item's values stay visible. An item the
	/// user holds fewer of than required switches the button to token exchange.
	/// </summary>
	public void SetRequiredItems(List<RequiredItem> requiredItems) {
		if (requiredItems.Count <= 0) {
			HideItems();
			return;
		}
		m_requiredItem = string.Empty;
		foreach (var item in requiredItems) {
			var userItem = Singleton<CasinoApp>.I.GetUserItem(item.itemId);

			m_itemImage.sprite2D = Resources.Load<Sprite>("Sprites/Items/" + item.itemId);
			m_itemCount.text = userItem.count.ToString();
			m_itemRequiredCount.text = "x" + item.count.ToString();

			if (userItem.count < item.count) {
				m_itemNote.gameObject.SetActive(true);

				m_btnSubmitText.color = Color.white;
				m_btnSubmitText.text = Util.GetString("UPDATE_BUTTON_EXCHANGE");
				m_submitAction = SubmitAction.MoveToTokenExchange;
				m_btnUpgradeIcon.gameObject.SetActive(false);
				m_btnSubmitText.transform.localPosition = Vector3.zero;

				// Two short items with ids 5 and 9 give "5,9".
				m_requiredItem += m_requiredItem.Length == 0 ? item.itemId.ToString() : "," + item.itemId.ToString();
			} else {
				m_itemNote.gameObject.SetActive(false);
			}
		}
		ShowItems();
	}

	/// <summary>
	/// Only opens the base popup; the rows, target and submit action keep whatever an earlier Open
	/// set.
	/// </summary>
	public bool Open(UserBus userBus) {
		if (!base.Open()) return false;

		return true;
	}

	public bool Open(UserPlaneFerry userPlaneFerry) {
		if (!base.Open()) return false;

		var planeFerry = Singleton<ServerDataManager>.I.GetPlaneFerry(userPlaneFerry.planeFerryId);

		this.m_submitAction = SubmitAction.UpgradeUserPlaneFerry;
		this.m_targetId = userPlaneFerry.id;

		int nextLevel = userPlaneFerry.level + 1;
		m_title.text = string.Format(Util.GetString("UPDATE_TITLE"), userPlaneFerry.level, nextLevel);
		m_message.text = string.Format(Util.GetString("UPDATE_MESSAGE"), planeFerry.name, nextLevel);

		// Ferries and planes use different scales and offsets within the traffic sprite set.
		if (planeFerry.category == PlaneFerry.Category.Ferry) {
			SetImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), userPlaneFerry.nextModelId.ToString(), 1f);
			m_image.transform.localPosition = Vector3.down * 65;
		} else {
			SetImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), userPlaneFerry.nextModelId.ToString(), 0.92f);
			m_image.transform.localPosition = Vector3.down * 100;
		}



		m_param1.SetName(Util.GetString("ISLAND_VISITORS"));
		m_param1.SetIcon(m_icon_customers2);
		m_param1.SetBefore("+" + userPlaneFerry.attract + "%");
		m_param1.SetAfter("+" + userPlaneFerry.nextAttract + "%");

		ShowParam(1);

		// Plane/ferry upgrades hide both the time row and the item section.
		m_transTime.gameObject.SetActive(false);

		SetCost(userPlaneFerry.nextCost);

		HideItems();

		return true;
	}

	public bool Open(Partition partition) {
		if (!base.Open()) return false;
		// Counts positions across all open partitions, skipping those in the large building map,
		// to show totals before and after this partition. With 10 counted positions and 3 new
		// middle ones, the row reads 10 then 13.
		int middleBuildingPosCount = Partition.GetMiddleBuildingPosCount(partition);
		int decoPosCount = partition.decorationPoses.Count;

		int buildingPosCount = 0;
		int decorationPosCount = 0;
		foreach (var visited in Singleton<CasinoApp>.I.partitions) {
			if (visited.state != Partition.State.Open) {
				continue;
			}
			foreach (var pos in visited.poses) {
				if (Singleton<ServerDataManager>.I.largeBuildingPosMap.ContainsKey(pos)) continue;
				++buildingPosCount;
			}
			decorationPosCount += visited.decorationPoses.Count;
		}

		this.m_submitAction = SubmitAction.CreatePartition;
		this.m_targetId = partition.id;

		// The title shows how many new positions, building plus decoration, this partition adds.
		m_title.text = string.Format(Util.GetString("AREA_OPEN_TITLE"), middleBuildingPosCount + decoPosCount);
		m_message.text = string.Format(Util.GetString("UPDATE_CREATE_PARTITION"), Util.GetString("BUILDING_POS_TYPE_" + (int)partition.posType));

		// Ground partitions that contain a middle building position use the large variant of the
		// position-type sprite.
		if (partition.posType == Building.PosType.Ground && Partition.CheckMiddleBuildingPos(partition)) {
			m_image.sprite2D = Resources.Load<Sprite>("Sprites/Resort/PosType/" + ((int)partition.posType).ToString() + "_large");
		} else {
			m_image.sprite2D = Resources.Load<Sprite>("Sprites/Resort/PosType/" + (int)partition.posType);
		}

		float imageScale = 1f;

		var sprite = m_image.sprite2D;
		// The sprite is loaded synchronously here, so the widget is sized at once to its bounds.
		m_image.SetDimensions(Mathf.FloorToInt(sprite.bounds.size.x * imageScale), Mathf.FloorToInt(sprite.bounds.size.y * imageScale));

		m_image.transform.localPosition = Vector3.down * 60;

		m_param1.SetName(Util.GetString("BUILDING_POS_COUNT"));
		m_param1.SetIcon(m_icon_construction);
		m_param1.SetBefore(buildingPosCount.ToString());
		m_param1.SetAfter((buildingPosCount + middleBuildingPosCount).ToString());

		if (decoPosCount > 0) {
			m_param2.gameObject.SetActive(true);
			m_param2.SetName(Util.GetString("DECORATION_POS_COUNT"));
			m_param2.SetIcon(m_icon_deco);
			m_param2.SetBefore(decorationPosCount.ToString());
			m_param2.SetAfter((decorationPosCount + decoPosCount).ToString());
			ShowParam(2);
		} else {
			ShowParam(1);
		}

		m_timeText.text = Util.FormatTime(partition.openTime);
		m_transTime.gameObject.SetActive(true);

		SetCost(partition.cost);

		SetRequiredItems(partition.requiredItems);

		gameObject.SetActive(true);

		// Shows the tutorial arrow on the submit button until tutorial 32 is recorded; Close
		// removes it again.
		if (!Singleton<ServerDataManager>.I.ExistUserTutorial(32)) {
			Singleton<TutorialManager>.I.SetArrow(true, m_btnSubmitText.parent.gameObject, m_cam, 80f);
		}

		return true;
	}

	/// <summary>
	/// A cost of zero shows the free text, hides the icon and centres the label. The label turns
	/// red when money is below the cost, for example 500 against 800.
	/// </summary>
	private void SetCost(int cost) {
		m_btnSubmitText.text = cost > 0 ? Util.FormatNumber(cost) : Util.GetString("UPGRADE_COST_FREE");
		if (Singleton<ServerDataManager>.I.user.money >= cost) {
			m_btnSubmitText.color = Color.white;
		} else {
			m_btnSubmitText.color = Color.red;
		}
		m_btnUpgradeIcon.gameObject.SetActive(cost > 0);
		m_btnSubmitText.transform.localPosition = cost > 0 ? m_btnSubmitTextDefaultPos : Vector3.zero;
		m_upgradeCost = cost;
	}

	private void HideItems() {
		m_items.gameObject.SetActive(false);
		m_popup.height = m_defaultPopupHeight - m_itemHeight;
	}

	private void ShowItems() {
		m_items.gameObject.SetActive(true);
		m_popup.height = m_defaultPopupHeight;
	}

	public override bool Close() {
		if (!base.Close()) return false;
		Singleton<TutorialManager>.I.SetArrow(false);
		return true;
	}

	/// <summary>
	/// Raycasts on press and acts on the button hit at release. Returns false when the base handler
	/// returns true, after the close button, and after any submit except token exchange. Token
	/// exchange returns true after switching controllers, and other paths also return true.
	/// </summary>
	public bool HandleTouchEvent(ResortController resort) {
		if (base.HandleTouchEvent()) return false;

		// 複数タッチ判定
		if (Input.touchCount > 1) {
			return true;
		}

		if (Input.GetMouseButtonDown (0)) {
			Singleton<ButtonManager>.I.Raycast (Input.mousePosition, m_cam);
		}
		if (Input.GetMouseButtonUp (0)) {
			Button b = Singleton<ButtonManager>.I.hitButton;
			if (b != null) {
				switch (b.btnName) {
				case "BtnClose":
					// Resumes the paused vehicle while the action still reads
					// UpgradeUserPlaneFerry; clearing the action first would make playFerry return
					// early.
					playFerry(resort);
					m_submitAction = SubmitAction.None;
					this.Close ();
					return false;
				case "BtnSubmit":
					switch (m_submitAction) {
					case UpgradePopup.SubmitAction.UpgradeUserBuilding:
						if(CheckUpgradeCost()){
							// The upgrade needs a free builder. When all builders are busy, the
							// server is asked for a builder extension offer. If one exists, the
							// popup closes and offers the shop, and a purchase sends the upgrade.
							// Otherwise an error popup closes this one.
							if(Singleton<ServerDataManager>.I.user.builder > Singleton<ServerDataManager>.I.GetUsingBuilderCount()){
								resort.SendUpgradeUserBuilding(this.m_targetId);
								this.Close();
							}else{
								Singleton<NetworkManager>.I.Post ("/ajax/builderextension/list", null, null, (dic) => {
									var bid = dic["builderExtension"] as Dictionary<string, object>;
									if(bid != null){
										Close();
										Singleton<CommonUIManager>.I.ShowTextButtonPopup (string.Format(Util.GetString("ERROR_CODE_BUILDING_SHORT_BUILDER_BUY"), new string[]{}).Replace("\\n", System.Environment.NewLine), Util.GetString("EXTENSION_BUILDER"),
											() => {
												resort.menu.OpenBuilderExtensionShop(() => {
													resort.SendUpgradeUserBuilding(this.m_targetId);
												});
											}, null);
									}else{
										Singleton<CommonUIManager>.I.ShowPopup (Util.GetString ("ERROR_CODE_BUILDING_SHORT_BUILDER"), () => {
											Close();
										});
									}
								});
							}
						}
						break;
					case UpgradePopup.SubmitAction.UpgradeUserBus:
						if(CheckUpgradeCost()){
							resort.SendUpgradeUserBus(this.m_targetId);
							this.Close();
						}
						break;
					case UpgradePopup.SubmitAction.UpgradeUserPlaneFerry:
						if(CheckUpgradeCost()){
							resort.SendUpgradePlaneFerry(this.m_targetId);
							this.Close();
						}else{
							// The vehicle is resumed before the action is cleared, so the playFerry call below does nothing.
							playFerry(resort);
							m_submitAction = SubmitAction.None;
						}
						// After a successful send the action is still UpgradeUserPlaneFerry, so
						// this resumes the vehicle.
						playFerry(resort);
						break;
					case UpgradePopup.SubmitAction.CreatePartition:
						if(CheckUpgradeCost()){
							resort.SendCreatePartition(this.m_targetId);
							this.Close();
						}
						break;
					case UpgradePopup.SubmitAction.MoveToTokenExchange:
							var dic = new Dictionary<string, object>();
							dic.Add("action", "TokenExchange");
							dic.Add("requiredItems", m_requiredItem);
							Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino, dic);
							return true;
					}
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Compares the money with the cost stored by SetCost. When money is short, it shows a message
	/// whose confirmation closes this popup.
	/// </summary>
	private bool CheckUpgradeCost(){
		if(Singleton<ServerDataManager>.I.user.money >= m_upgradeCost){
			return true;
		}else{

			Singleton<CommonUIManager>.I.ShowPopup (Util.GetString ("SHORT_MONEY"), () => {
				Close();
			});

			return false;
		}
	}
	/// <summary>
	/// Acts only for plane/ferry upgrades. It looks up the ferry and airplane views by the target
	/// id, releases their wait and unpauses the ferry.
	/// </summary>
	public void playFerry(ResortController resort){
		if (m_submitAction != SubmitAction.UpgradeUserPlaneFerry)
			return;
		FerryView ferryView = resort.resortManager.ferryManager.GetFerryView(m_targetId);
		if (ferryView != null) {
			ferryView.SetWait(false);
			ferryView.Pause (false);
		}
		AirPlaneView airplaneView = resort.resortManager.resortBgView.GetAirplaneView(m_targetId);
		if (airplaneView != null) {
			airplaneView.SetWait(false);
		}
	}

	/// <summary>
	/// None marks a popup dismissed with the close button, which also stops playFerry from acting.
	/// </summary>
	public enum SubmitAction {
		UpgradeUserBuilding,
		UpgradeUserBus,
		UpgradeUserPlaneFerry,
		CreatePartition,
		MoveToTokenExchange,
		None,
	}
}
