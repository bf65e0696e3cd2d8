/*
 * Fills a panel for another user with name, level, avatar thumbnail and a follow-status icon, and
 * routes its touches. An open status popup takes touches first, then presses on layer-10 colliders
 * are swallowed, and on release the hit button's name picks follow, remove or the status popup.
 */
using System;
using UnityEngine;

public class FriendStatus : MonoBehaviour {
	[SerializeField]
	Camera m_camera;
	[SerializeField]
	UILabel m_nameText;
	[SerializeField]
	UILabel m_lvText;
	[SerializeField]
	UI2DSprite m_image;
	[SerializeField]
	UI2DSprite m_icon;
	[SerializeField]
	UILabel m_noAvatarText;

	[SerializeField]
	GameObject m_collider;

	void Start ()
	{
		m_icon.gameObject.SetActive(false);
		// The collider layer set here matches the 1 << 10 raycast mask in HandleTouchEvent.
		m_collider.layer = 10;
	}

	void Update ()
	{
	}

	public void Init ( User user ) {
		m_nameText.text = user.name;
		m_lvText.text = user.level.ToString ();
		m_noAvatarText.text = Util.GetString ("NO_AVATAR_SET");

		int modelId = Singleton<ServerDataManager>.I.GetAvatarModelId(user.avatarId);
		if(user.id == 1) modelId = 1100101; //暫定でラキーちゃん
		// A model id of 0 means no thumbnail; the "no avatar" text stays visible until a loaded
		// image hides it.
		if (modelId != 0) {
			ResourceImage.SetAsyncImage (PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString (), modelId.ToString (), m_image, delegate {
				Sprite sprite = m_image.sprite2D;
				m_image.transform.localPosition = Vector3.up;
				m_noAvatarText.gameObject.SetActive (false);
			}, null);
		} else {
			m_noAvatarText.gameObject.SetActive (true);
		}

		m_icon.gameObject.SetActive (false);
	}

	public void SetStatus( int userId, int status ) {
		// For user id 1 the icon is left untouched; FOLLOW_STATUS_NONE hides it, and the other
		// statuses load their sprite and show it.
		if (userId != 1) {
			Sprite sprite = null;
			switch ( (UserFriend.Status)status ) {
				case UserFriend.Status.FOLLOW_STATUS_NONE:
					m_icon.gameObject.SetActive(false);
					return;
				case UserFriend.Status.FOLLOW_STATUS_MY_ONEWAY:
					sprite = UnityEngine.Resources.Load<Sprite>("Sprites/Common/icon_follow");
					break;
				case UserFriend.Status.FOLLOW_STATUS_PARTNER_ONEWAY:
					sprite = UnityEngine.Resources.Load<Sprite>("Sprites/Common/icon_follower");
					break;
				case UserFriend.Status.FOLLOW_STATUS_MUTUAL:
					sprite = UnityEngine.Resources.Load<Sprite>("Sprites/Common/icon_sougo");
					break;
			}
			m_icon.sprite2D = sprite;
			m_icon.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Returns true when this panel consumed the touch, so the caller can skip its own handling.
	/// </summary>
	public bool HandleTouchEvent( OtherResortController ctrl ) {
		if (ctrl.IsOpenUserStatusPopupView()) {
			ctrl.UserStatusPopupView.HandleTouchEvent(null);
			return true;
		}

		// Camera
		if (Input.GetMouseButtonDown(0)) {
			if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera, 1 << 10) != null) {
				return true;
			}
		}
		
		// Button
		if(Input.GetMouseButtonUp(0)) {
			Button btn = Singleton<ButtonManager>.I.hitButton;
			if(btn != null) {
				// Only the part before the first underscore is compared; for example,
				// "BtnFollow_2" matches "BtnFollow".
				string[] btnNames = btn.btnName.Split(new char[]{'_'});
				if(btnNames[0] == "BtnFollow") {
					ctrl.SendFollow();
					return true;
				} else if(btnNames[0] == "BtnRemove") {
					ctrl.SendRemove();
					return true;
				} else if(btnNames[0] == "BtnFriendStatus") {
					// For a user where IsBigBear is true the status popup is not shown, and the
					// touch falls through to false.
					if (!ctrl.otherUser.IsBigBear())
					{
						ctrl.UserStatusPopupView.Show (UserStatusPopup.MODE.FRIEND_STATUS_OTHER_RESORT, ctrl.otherUser.id, true);
						return true;
					}
				}
			}
		}
		return false;
	}
}
