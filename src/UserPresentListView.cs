/*
 * Shows the user's gift inbox as pages of six rows and sends accept requests for one gift or a
 * whole page. ShowUserPresentList clamps the page and asks ServerDataManager for presents. In its
 * callback, DrawPresentList replaces the rows and keeps m_presentIds in step with them.
 * HandleTouchEvent turns button names into actions, and isAccepting blocks further touches until
 * AcceptResponse or the error callback clears it. AcceptResponse feeds the result to the data
 * managers, may resync the list, shows a popup that reloads page 1, and then raises OnAccept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserPresentListView : MonoBehaviour {
	[SerializeField]
	private Camera m_cam;
	[SerializeField]
	private Transform m_transPresentList;
	[SerializeField]
	private UILabel m_objPage;
	private int m_pages;
	[SerializeField]
	private UILabel m_objPages;
	[SerializeField]
	private bool m_isOpen;
	[SerializeField]
	private GameObject m_btnLeft;
	[SerializeField]
	private GameObject m_btnRight;
	[SerializeField]
	private GameObject m_btnPageAccept;
	[SerializeField]
	private UserPresentTmpView m_prefabUserPresentTmpView;

	private int CountPerPage = 6;
	private int m_page = 1;
	/// <summary>
	/// Ids of the rows on the current page, in the same order as m_objPresentList; BtnPageAccept
	/// sends all of them.
	/// </summary>
	[SerializeField]
	private List<string> m_presentIds = new List<string>();
	[SerializeField]
	private List<Transform> m_objPresentList = new List<Transform>();

	private bool isAccepting;

	public event Action OnAccept;

	public int page {
		get {
			return m_page;			
		}
	}

	public bool isOpen {
		get {
			return m_isOpen;
		}
	}

	public void SetCamera (Camera cam) {
		m_cam = cam;
	}

	public void Open() {
		if (m_isOpen)
			return;

		ShowUserPresentList(1);

		m_isOpen = true;
		Util.PlayAnimation(animation);
	}
	
	public void Close() {
		if (!m_isOpen)
			return;

		// m_isOpen is only cleared when the reversed animation finishes, in _FinishClose.
		Util.PlayBackAnimation(animation, _FinishClose);
	}
	
	private void _FinishClose() {
		
		m_isOpen = false;
		gameObject.SetActive(false);
	}

	public void ShowUserPresentList(int page) {
		if(page < 1)
			page = 1;

		int presentCount = Singleton<ServerDataManager>.I.presentCount;
		// C# integer division truncates toward zero, so 0 presents give 1 page, 6 give 1 and 7
		// give 2.
		int maxPage = (Mathf.FloorToInt((presentCount - 1) / CountPerPage)) + 1;
		if(page > maxPage) {
			page = maxPage;
		}

		m_page = page;
		// The fetch limit covers every present up to this page, e.g. page 2 with 8 presents gives
		// min(12, 8)=8.
		int limit = page * CountPerPage;
		if (limit > presentCount)
			limit = presentCount;

		// Runs when the presents arrive and uses the clamped page; the labels and buttons below
		// come from the count known before the call.
		Singleton<ServerDataManager>.I.GetUserPresents((userPresents) => {

			foreach (Transform trans in m_objPresentList) {								//リストに存在するプレゼントをすべて破棄
				Destroy (trans.gameObject);
			}
			m_objPresentList.Clear ();													//リストのプレゼントを0
			m_presentIds.Clear ();
			if (userPresents.Count < 1) {												//プレゼントがゼロだった時終了
				return;
			}

			// E.g. page 2 with 8 presents gives offset 6 and count 2; an offset past the end is
			// pulled back to the last present.
			int offset = (page - 1) * CountPerPage;										//ページ数に1ページ分の件数をかける
			if (offset >= userPresents.Count) {
				offset = userPresents.Count - 1;
			}

			int count = CountPerPage;
			if ((offset + CountPerPage) > userPresents.Count) {
				count = userPresents.Count - offset;
			}
			userPresents = userPresents.GetRange (offset, count);						//プレゼントを部分で取得
			DrawPresentList (userPresents);												//リストを描画
		}, limit);
		
		if (presentCount == 0) {
			m_btnPageAccept.SetActive (false);
		} else {
			m_btnPageAccept.SetActive (true);
		}

		m_objPage.text = page.ToString ();
		m_objPages.text = maxPage.ToString();
		m_btnLeft.SetActive (page > 1);
		m_btnRight.SetActive (page < maxPage);
	}

	public void DrawPresentList(List<UserPresent> userPresents) {
		// Rows go in two columns: odd num at x 0 and even num at x 373, each pair 136 units lower,
		// so num 3 and 4 share y -136.
		int num = 1;																	//１から左肩上がっていく

		for (int i = 0; i < userPresents.Count; i++) {
			Transform transform = null;
			UserPresent userPresent = userPresents [i];

			// Null entries are skipped without using a slot, so the grid stays packed.
			if (userPresent != null) {
				UserPresentTmpView userPresentTmpView = Instantiate (m_prefabUserPresentTmpView) as UserPresentTmpView;	//プレゼントのUIを生成
				userPresentTmpView.Init (userPresent, m_cam);
				transform = userPresentTmpView.transform;
				transform.parent = m_transPresentList;
				if (num % 2 == 0) {															//偶数だった時の処理
					transform.localPosition = new Vector3 (373, -136 * (num / 2 - 1), -10);
				} else {																	//奇数だった時の処理
					transform.localPosition = new Vector3 (0, -136 * ((num + 1) / 2 - 1), -10);
				}
				transform.localScale = new Vector3 (1, 1, 1);
				m_objPresentList.Add (transform);
				m_presentIds.Add (userPresent.id.ToString ());
				num++;
			}
		}
		m_transPresentList.gameObject.SetActive (true);
	}

	#region TouchEvent
	
	public void HandleTouchEvent() {

		if (isAccepting)
			return;
		
		// A press raycasts to pick a button; a release acts on whatever ButtonManager last hit.
		if (Input.GetMouseButtonDown(0)) {
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam, 1024);
		}
		
		if (Input.GetMouseButtonUp (0)) {
			Button btn = Singleton<ButtonManager>.I.hitButton;
			if (btn != null) {
				// Names are split on '_': the first part selects the action, and the second part,
				// on BtnUserPresent rows, is the present id set by UserPresentTmpView.
				string[] btnEvent = btn.btnName.Split ('_');
				switch (btnEvent [0]) {
				case "BtnUserPresent":
					if (isAccepting)
						break;
					// Set before the request so repeated touches are ignored; AcceptResponse or
					// the error callback clears it.
					isAccepting = true;
					Singleton<SoundManager>.I.PlaySound(323);
					Singleton<ServerDataManager>.I.SyncAndPost("/ajax/present/accept", new string[] { "presentIds", btnEvent [1] }, null, new HttpAuthSuccessCallback(AcceptResponse), (error, msg) => {
						isAccepting = false;
					}, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, 1f);
					break;
					
				case "BtnClose":
					Close ();
					break;
				case "BtnLeft":
					Singleton<SoundManager>.I.PlaySound(1);
					this.GetPrevPage ();
					break;
				case "BtnRight":
					Singleton<SoundManager>.I.PlaySound(1);
					this.GetNextPage ();
					break;
				case "BtnPageAccept":
					if (m_presentIds.Count <= 0)
						break;
					if (isAccepting)
						break;
					isAccepting = true;
					Singleton<SoundManager>.I.PlaySound(323);
					// Every row on the page goes in one request as a comma-separated id list.
					Singleton<ServerDataManager>.I.SyncAndPost("/ajax/present/accept", new string[] { "presentIds", String.Join(",", m_presentIds.ToArray()) }, null, new HttpAuthSuccessCallback(AcceptResponse), (error, msg) => {
						isAccepting = false;
					}, NetworkManager.RequestOptions.RESPONSE_CALLBACK_FORCE, 1f);
					break;
				}
			}
		}
	}

	public void GetPrevPage() {
		this.ShowUserPresentList (this.m_page - 1);
	}
	
	public void GetNextPage() {
		this.ShowUserPresentList (this.m_page + 1);
	}

	private void AcceptResponse(Dictionary<string, object> res) {
		// Cleared first, so touches resume even when the response holds neither result nor error.
		isAccepting = false;
		
		if (res != null && res.ContainsKey ("result")) {
			var result = res ["result"] as Dictionary<string, object>;
			
			Singleton<CasinoApp>.I.ParseUserItems (result);
			Singleton<CasinoApp>.I.ParseGold (result);
			Singleton<ServerDataManager>.I.ParseUser (result);
			Singleton<ServerDataManager>.I.ParseUserPresent (result);
			
			List<Building> buildings = Singleton<ServerDataManager>.I.ParseBuildings (result);
			// Each newly granted building, decoration, bus and plane ferry is recorded in
			// LocalDataManager's new-item lists, and so are the reward plane ferries held by
			// ServerDataManager.
			foreach (Building building in buildings) {
				Singleton<LocalDataManager>.I.AddNewBuildingList(building.id, building.id.ToString());
			}
			
			List<Decoration> decorations = Singleton<CasinoApp>.I.ParseDecorations (result);
			foreach (Decoration decoration in decorations) {
				Singleton<LocalDataManager>.I.AddNewDecorationList(decoration.id, decoration.id.ToString());
			}
			
			List<UserBus> buses = Singleton<ServerDataManager>.I.ParseUserBuses (result);
			foreach (UserBus bus in buses) {
				Singleton<LocalDataManager>.I.AddNewBusList(bus.busId, bus.busId.ToString());
			}
			List<UserPlaneFerry> planeFerries = Singleton<ServerDataManager>.I.ParseUserPlaneFerries(result);
			foreach (UserPlaneFerry planeFerry in planeFerries) {
				Singleton<LocalDataManager>.I.AddNewPlaneFerryList(planeFerry.planeFerryId, planeFerry.planeFerryId.ToString());
			}
			foreach (UserPlaneFerry planeFerry in Singleton<ServerDataManager>.I.userPlaneFerriesReward) {
				Singleton<LocalDataManager>.I.AddNewPlaneFerryList(planeFerry.planeFerryId, planeFerry.planeFerryId.ToString());
			}

			Singleton<ServerDataManager>.I.ParseUserAvatar (result);
			
			string acceptMessage = string.Empty;
			if (result.ContainsKey("acceptCount")) {
				acceptMessage = string.Format(Util.GetString("ACCEPT_USER_PRESENT_NUM"), Util.ParseInt(result, "acceptCount", 0));
			} else {
				acceptMessage = Util.GetString("ACCEPT_USER_PRESENT");
			}
			
			// A gap between the server's present count and the presents held locally triggers a
			// resync before the popup; e.g. a count of 10 with 7 held gives a fetch limit of
			// 10+6=16.
			int diff = Singleton<ServerDataManager>.I.presentCount - Singleton<ServerDataManager>.I.presentDataCount;
			
			if (diff != 0) {
				// 再取得
				Singleton<ServerDataManager>.I.SyncUserPresents ((userPresents) => {
					// Closing the popup reloads page 1 and closes the list once no presents
					// remain.
					Singleton<CommonUIManager>.I.ShowPopup (acceptMessage, () => {
						ShowUserPresentList(1);
						if (Singleton<ServerDataManager>.I.presentCount == 0)
							Close();
					});
				}, Singleton<ServerDataManager>.I.presentCount + (diff*2));
			} else {
				Singleton<CommonUIManager>.I.ShowPopup (acceptMessage, () => {
					ShowUserPresentList(1);
					if (Singleton<ServerDataManager>.I.presentCount == 0)
						Close();
				});
			}
		} else if (res != null && res.ContainsKey ("error")) {
			Singleton<CommonUIManager>.I.ShowPopup(res["error"].ToString());
		}
		
		// Raised after every response, whether it succeeded or not.
		if (OnAccept != null)
			OnAccept();
	}
	#endregion
	
}
