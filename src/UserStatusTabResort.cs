/*
 * Rebuilds the resort tab on each UpdateParams: the rows of the previous call are destroyed, one
 * row is made per entry of the response's "userItems" list, then the grid is laid out again and
 * the detail view hidden.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resort tab of the profile popup: the items the player holds, in a grid; pressing one shows its
/// details.
/// </summary>
public class UserStatusTabResort : UserStatusTabBase
{
	[SerializeField] private UIGrid m_itemGrid;
	[SerializeField] private UserStatusPopupItemListView m_itemPrefab;
	[SerializeField] private UserStatusItemDetailView m_userStatusItemDetailView;

	private List<UserStatusPopupItemListView> m_items = new List<UserStatusPopupItemListView>();

	public UserStatusItemDetailView userStatusItemDetailView
	{
		get { return m_userStatusItemDetailView; }
	}

	public override void UpdateParams(Dictionary<string, object> response, int userId)
	{
		foreach (UserStatusPopupItemListView item in m_items)
		{
			Destroy(item.gameObject);
		}
		m_items.Clear();

		// A null response, a missing key or a value that is not a list all give an empty grid; the
		// reposition and hide below still run.
		var userItems = response != null && response.ContainsKey("userItems") ? response["userItems"] as List<object> : null;
		if (userItems != null)
		{
			foreach (object userItem in userItems)
			{
				UserStatusPopupItemListView item = Util.GetInstantiateObject<UserStatusPopupItemListView>(m_itemPrefab, m_itemGrid.transform);
				item.SetItemData(UserItem.ParseDictionary(userItem as Dictionary<string, object>));
				m_items.Add(item);
			}
		}
		m_itemGrid.Reposition();
		m_userStatusItemDetailView.Hide();
	}
}
