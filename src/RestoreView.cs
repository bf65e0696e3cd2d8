/*
 * Lists the player's limited buses, plane/ferries and stored plane/ferries, filtered by the
 * allowed kinds. It lets the player select them by tapping and posts the selection to the server
 * in one request. On success it parses the returned data, reports the new user through onRestored
 * and rebuilds the list from the fresh data. m_isSending blocks all touch handling while a request
 * is pending, and isUpdated tells the caller whether a restore succeeded since the last Open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Restore screen of the token exchange: the player's limited-time rewards of the kinds the
/// server allows are listed; the ones tapped are handed back to the server in one request.
/// </summary>
public class RestoreView : MonoBehaviour
{
	[SerializeField] private UIGrid m_grid;
	[SerializeField] private GameObject m_restoreButton;

	private Camera m_camera;
	/// <summary>
	/// ItemType values allowed in the list; null allows every kind.
	/// </summary>
	private int[] m_restoreTypes;
	private bool m_isOpen = false;
	/// <summary>
	/// Set on a successful restore; reset on each Open.
	/// </summary>
	private bool m_isUpdated = false;
	/// <summary>
	/// True from Post until either callback runs; touches are ignored meanwhile.
	/// </summary>
	private bool m_isSending = false;
	private List<RestoreViewListItem> m_items = new List<RestoreViewListItem>();

	public Action<User> onRestored;

	public bool isOpen
	{
		get { return m_isOpen; }
	}

	public bool isUpdated
	{
		get { return m_isUpdated; }
	}

	/// <summary>
	/// restoreTypes holds the RestoreViewListItem.ItemType values that may be restored; null allows
	/// every kind.
	/// </summary>
	public static RestoreView CreateRestoreView(Transform parent, Camera camera, int[] restoreTypes)
	{
		RestoreView view = null;
		// The loader fills view; the camera and type filter must be set before Open, because
		// CreateItems and touch handling read them.
		Util.GetResourceObject(ref view, "Prefabs/View/Casino/Restore/RestoreView", parent, Vector3.zero);
		view.transform.localScale = Vector3.one;
		view.m_camera = camera;
		view.m_restoreTypes = restoreTypes;
		return view;
	}

	public void Open()
	{
		m_isOpen = true;
		// Reset per opening so the caller sees only restores made in this session.
		m_isUpdated = false;
		gameObject.SetActive(true);
		CreateItems();
	}

	public void Close()
	{
		m_isOpen = false;
		gameObject.SetActive(false);
	}

	private void CreateItems()
	{
		// Earlier items are destroyed so reopening or rebuilding after a restore does not add
		// duplicates.
		foreach (RestoreViewListItem item in m_items)
		{
			Destroy(item.gameObject);
		}
		m_items.Clear();

		var models = new List<object>();
		models.AddRange(Singleton<ServerDataManager>.I.userBuses.ToArray());
		models.AddRange(Singleton<ServerDataManager>.I.userPlaneFerries.ToArray());
		models.AddRange(Singleton<ServerDataManager>.I.userPlaneFerryStorages.ToArray());
		foreach (object model in models)
		{
			var wrapper = new RestoreViewListItem.RestoreModelWrapper(model);
			// Only limited models with a request key are listed, since SendRestore groups the post
			// by that key.
			if (!wrapper.isLimited || string.IsNullOrEmpty(wrapper.requestKey))
			{
				continue;
			}
			// With a filter set, any kind not in the array is left out.
			if (m_restoreTypes != null && Array.IndexOf(m_restoreTypes, (int)wrapper.itemType) < 0)
			{
				continue;
			}
			m_items.Add(RestoreViewListItem.CreateRestoreViewListItem(m_grid.transform, wrapper));
		}
		m_grid.Reposition();
		// The restore button shows only when there is at least one item.
		m_restoreButton.SetActive(m_items.Count > 0);
	}

	public void HandleTouchEvent()
	{
		Button button = Singleton<ButtonManager>.I.GetReleasedButton(m_camera);
		// No released button, or a request in flight, ends handling here.
		if (button == null || m_isSending)
		{
			return;
		}
		switch (button.btnName)
		{
		case "BtnClose":
			Close();
			break;
		case "RestoreItem":
			RestoreViewListItem item = button.GetComponentInParent<RestoreViewListItem>();
			// Only restorable items respond to a tap.
			if (item != null && item.isRestorable)
			{
				item.Select();
			}
			break;
		case "BtnRestore":
			SendRestore();
			break;
		}
	}

	/// <summary>
	/// The selected ids go under each kind's request key, comma separated.
	/// </summary>
	private void SendRestore()
	{
		var ids = new Dictionary<string, List<string>>();
		// Groups selected ids by request key: ids 3 and 7 under key A and id 12 under key B become
		// the params [A, "3,7", B, "12"].
		foreach (RestoreViewListItem item in m_items.FindAll(x => x.isSelected))
		{
			string key = item.modelWrapper.requestKey;
			if (!ids.ContainsKey(key))
			{
				ids.Add(key, new List<string>());
			}
			ids[key].Add(item.modelWrapper.id.ToString());
		}
		// With nothing selected, no request is sent.
		if (ids.Count == 0)
		{
			return;
		}
		var postParams = new List<string>();
		foreach (var pair in ids)
		{
			postParams.Add(pair.Key);
			postParams.Add(string.Join(",", pair.Value.ToArray()));
		}

		// Set before posting so taps during the request are ignored.
		m_isSending = true;
		Singleton<NetworkManager>.I.Post("/ajax/casinoreward/restore", postParams.ToArray(), null, (dic) => {
			// On success every data kind is re-parsed before the list is rebuilt, so the list
			// reflects the server's new state.
			m_isSending = false;
			m_isUpdated = true;
			Singleton<ServerDataManager>.I.ParseUserBuses(dic);
			Singleton<ServerDataManager>.I.ParseUserPlaneFerries(dic);
			Singleton<ServerDataManager>.I.ParseUserPlaneFerryStorage(dic);
			Singleton<ServerDataManager>.I.ParseCasinoReward(dic);
			User user = Singleton<ServerDataManager>.I.ParseUser(dic);
			if (user != null && onRestored != null)
			{
				onRestored(user);
			}
			CreateItems();
		}, (errorMessage, dic) => {
			// On failure only the sending flag is cleared; the list and selections stay as they
			// were.
			m_isSending = false;
		});
	}
}
