// Stand-in for the scene data of the friends' messages, the status popup's follow and appeal buttons and its appeal line, and the menu's serial codes: what a saved prefab holds beyond its component type.
using System.Collections.Generic;
using UnityEngine;

public static partial class Player
{
	private static void RegisterFriendScenes()
	{
		// The status popup's follow, unfollow and remove-follower buttons, and the user's own appeal button
		Resources.SetUpPrefab("Prefabs/View/Common/UserStatusPopupView", prefab =>
		{
			UserStatusPopup popup = SceneField<UserStatusPopup>(prefab.GetComponent<UserStatusPopupView>(), "m_UserStatusPopup");
			FieldButton(popup, "m_followButton", "BtnFollow");
			FieldButton(popup, "m_followRemoveButton", "BtnRemoveFollow");
			FieldButton(popup, "m_followerRemoveButton", "BtnRemoveFollower");
			FieldButton(popup, "m_objAppealButton", "BtnAppeal");
		});

		// The appeal line's popup: the animation it opens and closes with, its input shown in its label, its buttons
		Resources.SetUpPrefab("Prefabs/View/Common/AppealCommentPopup", prefab =>
		{
			AppealCommentPopupView appeal = prefab.GetComponent<AppealCommentPopupView>();
			prefab.AddComponent<Animation>();
			SceneInput(SceneField<UIInput>(appeal, "m_uiInput"), SceneField<UILabel>(appeal, "m_appealComment"), appeal);
			foreach (string name in new[] { "BtnAppealOK", "BtnAppealCancel" })
			{
				SceneField<List<BoxCollider>>(appeal, "m_buttonColliders").Add(SceneButton(prefab, name).GetComponent<BoxCollider>());
			}
		});

		// The messages with a mutual friend, hidden until opened: its close button and its send button (shown where the user may
		// write), the input beside it
		Resources.SetUpPrefab("prefabs/View/Resort/FriendList2", prefab =>
		{
			FriendMessageView messages = SceneField<FriendMessageView>(prefab.GetComponent<FriendListView>(), "m_friendMessageView");
			SceneButton(messages.gameObject, "BtnClose");
			FieldButton(messages, "m_inputButton", "BtnSendMessage");
			messages.gameObject.SetActive(false);
		});

		// The menu's serial code button, among those it grows on opening, and the serial code popup it opens: its list, the
		// label shown when the list is empty and its cancel button in the popup, and each row's send button with its input
		Resources.SetUpPrefab("prefabs/View/Common/Menu", prefab =>
		{
			SceneField<List<GameObject>>(prefab.GetComponent<MenuView>(), "m_listButtons").Add(SceneButton(prefab, "BtnSerialCode"));
		});
		Resources.RegisterPrefab("prefabs/View/Common/InputSerialCodePopup", typeof(InputSerialCodePopup), prefab =>
		{
			InputSerialCodePopup serials = prefab.GetComponent<InputSerialCodePopup>();
			GameObject popup = SceneField<GameObject>(serials, "m_popupObject");
			ScenePlace(serials, popup, "m_ListObject", "m_LabelNotFound");
			SceneButton(popup, "BtnSerialCancel");
		});
		Resources.SetUpPrefab("Prefabs/View/Common/SerialCodeListItem", prefab =>
		{
			SerialCodeListItem item = prefab.GetComponent<SerialCodeListItem>();
			FieldButton(item, "m_SendButton", "BtnSerialSend");
			SceneField<UIInput>(item, "m_SerialInput").gameObject.AddComponent<BoxCollider>().transform.SetParent(SceneField<Button>(item, "m_SendButton").transform, false);
		});
	}

	/// <summary>
	/// A field's object made the button its handler reads: named so, with a collider on layer 10.
	/// </summary>
	private static void FieldButton(Component owner, string field, string name)
	{
		object value = SceneField<object>(owner, field);
		GameObject button = value is GameObject ? (GameObject)value : ((Component)value).gameObject;
		button.layer = GameObjectLayer.Collider;
		if (button.GetComponent<BoxCollider>() == null)
		{
			button.AddComponent<BoxCollider>();
		}
		(button.GetComponent<Button>() ?? button.AddComponent<Button>()).SetBtnName(name);
	}
}
