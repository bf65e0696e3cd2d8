using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Results of the live rankings the player took part in since the last visit, one row each with
/// the place, score and chip reward, and the total of the rewards.
/// </summary>
public class LiveRankingResultView : MonoBehaviour
{
	[SerializeField] private Camera m_camera;
	[SerializeField] private UIGrid m_grid;
	[SerializeField] private RankingResultListViewItem m_itemPrefab;
	[SerializeField] private UILabel m_totalRewardLabel;

	private List<RankingResultListViewItem> m_items = new List<RankingResultListViewItem>();
	private bool m_isOpen = false;

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public static LiveRankingResultView CreateLiveRankingResultView(Transform parent)
	{
		LiveRankingResultView view = null;
		Util.GetResourceObject(ref view, "Prefabs/View/Casino/LiveRankingResultView", parent, Vector3.zero);
		view.transform.localScale = Vector3.one;
		return view;
	}

	public void Show(List<object> liveResponse)
	{
		long total = 0;
		foreach (object result in liveResponse)
		{
			var model = RankingResultListViewItem.RankingResultDataModel.ParseRankingResultDataModel(result as Dictionary<string, object>);
			RankingResultListViewItem item = Util.GetInstantiateObject<RankingResultListViewItem>(m_itemPrefab, m_grid.transform);
			item.Set(model);
			total += item.chipRewardAmount;
			m_items.Add(item);
		}
		m_grid.Reposition();
		m_totalRewardLabel.text = Util.FormatNumber(total);
		m_isOpen = true;
		gameObject.SetActive(true);
	}

	public void HandleTouchEvent()
	{
		Button button = Singleton<ButtonManager>.I.GetReleasedButton(m_camera);
		if (button != null && button.btnName == "BtnClose")
		{
			m_isOpen = false;
			gameObject.SetActive(false);
		}
	}
}
