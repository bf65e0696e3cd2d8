/*
 * Fills one row of an achievement list from an Achievement: its title and text, an icon and text
 * background chosen by the icon value, and an achieved or in-progress state with its reward. It
 * also sets a new-mark and a progress bar sized to BAR_SIZE.
 */
using UnityEngine;

public class NativeAchievementList : MonoBehaviour
{
	[SerializeField] private UILabel m_nativeAchievementTitle;
	[SerializeField] private UILabel m_nativeAchievementText;
	[SerializeField] private UILabel m_nativeAchievementRewardValue;
	[SerializeField] private UI2DSprite m_icon;
	[SerializeField] private UI2DSprite m_diaIcon;
	[SerializeField] private UI2DSprite m_textBg;
	
	[SerializeField] private GameObject m_inProgress;
	[SerializeField] private GameObject m_achieved;
	
	[SerializeField] private UILabel m_labelProgress;
	[SerializeField] private UI2DSprite m_barProgress;

	[SerializeField] private GameObject m_objNewIcon;

    private const float BAR_SIZE = 232f;

	public void Init(Achievement achievement)
	{
		//見た目に関わる処理
		this.m_nativeAchievementTitle.text = achievement.title;
		this.m_nativeAchievementText.text = achievement.text;
		
		//見た目の条件部分
		if(achievement.icon == 1)
		{
			m_icon.sprite2D = Resources.Load<Sprite>("Sprites/Common/achievementResort");
			m_textBg.sprite2D= Resources.Load<Sprite>("Sprites/Common/dotBlue");
		}else{
			m_textBg.sprite2D= Resources.Load<Sprite>("Sprites/Common/dotRed");
		}
		
		if(achievement.isAchieved)
		{
			this.m_inProgress.SetActive(false);
			this.m_achieved.SetActive(true);
		}else{
			m_inProgress.SetActive(true);
			this.m_achieved.SetActive(false);
			// With avatarId 0 the reward count is shown beside the diamond icon. Otherwise the
			// diamond is hidden and the avatar number is formatted into the label.
			if (achievement.avatarId == 0)
			{
				this.m_nativeAchievementRewardValue.text = "     × " + achievement.reward.ToString ();
			}
			else
			{
				m_diaIcon.gameObject.SetActive(false);
				this.m_nativeAchievementRewardValue.text = string.Format(Util.GetString("AVATAR_NO"), achievement.avatarId);
			}
		}

		// The new-mark shows whenever LocalDataManager reports true for this achievement's id.
		m_objNewIcon.SetActive(Singleton<LocalDataManager>.I.CheckClearAchievement(achievement.id));

		if( !achievement.isAchieved )
		{
			this.m_nativeAchievementText.text = achievement.text;
			this.m_labelProgress.text = achievement.prog.ToString () + "/" + achievement.goal.ToString ();
			// プログレス処理
			float rate = (float)achievement.prog / (float)achievement.goal;
			this.m_barProgress.width = Mathf.FloorToInt(BAR_SIZE * rate);
		}
	}

}
