using UnityEngine;

/// <summary>
/// The player's own casino skill shown over their seat in an online game: the skill of the avatar
/// they wear, masked when the current event does not take it.
/// </summary>
public class OnlineMyCasinoSkillView : MyCasinoSkillView
{
	private bool m_isShow = false;

	public bool IsShow
	{
		get { return m_isShow; }
	}

	public static OnlineMyCasinoSkillView Create(Transform parent)
	{
		OnlineMyCasinoSkillView view = null;
		Util.GetResourceObject(ref view, "Prefabs/View/Casino/OnlineMyCasinoSkillView", parent, Vector3.zero);
		view.transform.localScale = Vector3.one;
		view.gameObject.SetActive(false);
		return view;
	}

	public void Show(OnlineGameEvent onlineGameEvent)
	{
		Avatar avatar = Singleton<ServerDataManager>.I.GetAvatar(Singleton<ServerDataManager>.I.user.avatarId);
		if (avatar == null || !avatar.hasCasinoSkill)
		{
			return;
		}
		CasinoSkill casinoSkill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
		SetCasinoSkill(casinoSkill);
		SetUserCasinoSkill(Singleton<ServerDataManager>.I.userCasinoSkill);
		SetMask(casinoSkill.IsInEventSkill && (onlineGameEvent == null || !onlineGameEvent.CheckEventTargetSkill(casinoSkill)));
		m_isShow = true;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		m_isShow = false;
		gameObject.SetActive(false);
	}
}
