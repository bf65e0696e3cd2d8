/*
 * Builds a scrollable pulldown of strings and tracks which one is picked. Init stores the camera
 * and list and instantiates one item per string, stacking the items vertically inside the clipping
 * panel. Show and Close play the popup animation forward or back. HandleTouchEvent is not an
 * Update, so the owner must call it; it maps a released click on an item button named Pulldown_N
 * back to index N and writes that string to the target label.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIPulldownList : MonoBehaviour
{
	/// <summary> UIcamera 2D camera. </summary>
	private Camera m_camera;	
	/// <summary>　属性切り替えに表示するボタンのラベル。 </summary>
	[SerializeField]
	public UILabel m_targetLabel;	
	/// <summary> 選択中の属性番目数値。 </summary>
	[SerializeField]
	public int m_selectIndex;
	/// <summary> 追加される子供 </summary>
	private List<UIPulldownListItem> m_listPulldownListItemView = new List<UIPulldownListItem>();
	/// <summary> プルダウンに表示する属性のリスト </summary>
	[SerializeField]
	private List<string> m_listPulldown = new List<string>();
	/// <summary> スクロール範囲。追加される子供の数だけスクロール位置を変更する。 </summary>
	[SerializeField]
	private UIPanel m_uiPanelScroller;
	/// <summary> プルダウン全部格納しているオブジェクト。 </summary>
	[SerializeField]
	private GameObject m_pulldownPopup;
	/// <summary> プルダウンの子供プレハブ。追加される子供。 </summary>
	[SerializeField]
	private UIPulldownListItem m_prefabPulldownItemView;
	/// <summary> プルダウンオープン状態 </summary>
	private bool m_isOpen;

	/// <summary> プルダウンオープンプロパティ </summary>
	public bool isOpen { get { return m_isOpen; } }

	public void Init(Camera camera, List<string> list) {
		m_camera = camera;
		m_listPulldown = list;
		CreatePulldownList();
	}

	/// <summary> プルダウンオープンメソッド </summary>
	public void Show()
	{
		if (m_isOpen) {
			return;
	}
		m_isOpen = true;
		m_pulldownPopup.gameObject.SetActive(true);
		Util.PlayAnimation(m_pulldownPopup.animation, null);
	}

	/// <summary> プルダウンクローズメソッド </summary>
	public void Close()
	{
		if (!m_isOpen) {
			return;
		}
		m_isOpen = false;
		// Plays the open animation backwards; the popup object is not deactivated here.
		Util.PlayBackAnimation(m_pulldownPopup.animation, null);
	}

	/// <summary> タッチイベント処理メソッド  </summary>
	/// <remarks>
	/// プルダウン内で子供アイテムを　クリックした時の処理。
	/// </remarks>
	public void HandleTouchEvent()
	{
		if (Input.GetMouseButtonUp(0)) {
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
			var hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton != null) {
				// Item buttons are named by UIPulldownListItem.SetTextData as Pulldown_ plus their
				// list position, so the part after the underscore indexes m_listPulldown directly.
				string[] strArr = hitButton.btnName.Split('_');
				switch (strArr[0]) {
				case "Pulldown":
						m_selectIndex = int.Parse(strArr[1]);
						m_targetLabel.text = m_listPulldown[m_selectIndex].ToString();
						Close();
						break;
				}
			}
		}
	}

	/// <summary> プルダウンリスト生成メソッド </summary>
	private void CreatePulldownList() {
		// 生成済みリストを [Destroy] -> [Clear]
		foreach (UIPulldownListItem item in m_listPulldownListItemView) {
			// Destroys items from an earlier Init, so repeated calls rebuild the list rather than
			// append to it.
			UnityEngine.Object.Destroy(item.gameObject);
		}
		m_listPulldownListItemView.Clear();

		// 属性数だけアイテムを生成する。
		foreach (var str in m_listPulldown) {
			UIPulldownListItem recordItem = UnityEngine.Object.Instantiate(m_prefabPulldownItemView)as UIPulldownListItem;

			// UIcamera 2D camera　配布
			recordItem.Init(m_camera);

			// 生成プレハブ テキスト配布
            recordItem.SetTextData(m_listPulldownListItemView.Count, str);

			// プルダウンリストにアイテムひとつ追加する。
			recordItem.transform.parent = m_uiPanelScroller.transform;

			// Setting transform.parent keeps world position and scale, so both are reset here to
			// place the item at the panel origin with unit scale before layout.
			recordItem.transform.localPosition = Vector3.zero;
			recordItem.transform.localScale = Vector3.one;

			// プルダウンリストに追加する。
			m_listPulldownListItemView.Add(recordItem);
		}

		// プルダウンリスト内の子アイテムの座標を最適化する。
		for (int i = 1; i < m_listPulldownListItemView.Count; ++i) {
			// Each item goes directly below the previous one, at the previous item's |y| plus its
			// height. With heights of 42, items sit at 0, -42 and -84.
			float yOffSetHeight = (Mathf.Abs(m_listPulldownListItemView[i - 1].transform.localPosition.y) + m_listPulldownListItemView[i - 1].GetHeight());
			m_listPulldownListItemView[i].transform.localPosition = Vector3.down * yOffSetHeight;
		}

		// スクロール移動位置を計算する。
		float UIpanelClipHeight = Mathf.Abs(m_listPulldownListItemView[m_listPulldownListItemView.Count - 1].transform.localPosition.y) + m_listPulldownListItemView[m_listPulldownListItemView.Count - 1].GetHeight();
		if (UIpanelClipHeight >= m_uiPanelScroller.height) {
			// When content overflows the panel, the panel is raised by the overflow plus 75 and
			// its clip offset is lowered by the same amount, keeping the clip area in place while
			// the list scrolls. For example, content 500 and panel 300 give diffY 275.
			float diffY = UIpanelClipHeight - m_uiPanelScroller.height + 75;
			m_uiPanelScroller.gameObject.transform.localPosition = Vector3.up * diffY;
			m_uiPanelScroller.clipOffset = Vector2.up * -diffY;
		} else {
			m_uiPanelScroller.gameObject.transform.localPosition = Vector3.zero + new Vector3(0, 75, 0);
			m_uiPanelScroller.clipOffset = Vector2.zero;
		}
	}
}
