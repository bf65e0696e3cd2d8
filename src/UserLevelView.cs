/*
 * Animates a user's level and experience bar from one float: its integer part is the level shown
 * and its fractional part the bar fill. SetUser sets the target value, and Update moves the shown
 * value toward it each frame. DrawExperienceShow then writes the bar, the level label and the
 * experience text from the shown value. Collecting experience pauses that motion through a shared
 * flag until a thrown effect reports its end, so the bar only fills after the effect arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserLevelView : MonoBehaviour {

	private Camera m_camera;

	/// <summary>
	/// Shown value, level plus fraction; it starts at 0, which SetUser treats as not yet
	/// initialised.
	/// </summary>
	[SerializeField]
	private float m_currentExperienceShow;
	[SerializeField]
	private int m_level = 1;
	[SerializeField]
	private int m_requiredExperience;
	[SerializeField]
	private int m_experience;
	[SerializeField]
	private float m_experienceShow;

	/// <summary>
	/// Required experience per level, filled only from SetUser; the first value stored for a level
	/// is kept.
	/// </summary>
	private Dictionary<int, int> m_requiredExperiences = new Dictionary<int, int>();
	[SerializeField]
	private BarView m_userLevelExpView;

	/// <summary>
	/// While true, Update neither advances nor redraws the bar; Start and each collect effect's end
	/// callback clear it.
	/// </summary>
	private bool m_isParseExperienceShow = true;
	private bool m_levelupFlag;

	private int m_beforeShowLevel = 1;


	[SerializeField]
	private UILabel m_objLevelText;
	[SerializeField]
	private UILabel m_objExperienceText;
	[SerializeField]
	private Transform m_effectParent;
	[SerializeField]
	private Transform m_expPos;
	[SerializeField]
	private UICollectAnimation m_prefabExpEffect;
	[SerializeField]
	private DropItemEffect m_dropExpEffect;
	[SerializeField]
	private Animation m_expAnimation;


	[SerializeField]
	private UILabel m_userNameText;
	[SerializeField]
	private UILabel m_requiredExperienceText;


	public void SetCamera (Camera cam) {
		m_camera = cam;
	}

	public int level {
		get {
			return m_level;
		}
	}

	public int levelShow {
		get {
			return (int)m_currentExperienceShow;
		}
	}

	public bool levelupFlag {
		get {
			return m_levelupFlag;
		}
	}


	public void SetUser( User user ) {
		m_levelupFlag = false;
		m_isParseExperienceShow = true;
		m_level = user.level;
		if (false == m_requiredExperiences.ContainsKey(user.level))
			m_requiredExperiences.Add(user.level, Singleton<ServerDataManager>.I.user.requiredExperience);
		m_experience = user.experience;
		// Target value, e.g. level 4 with rate 0.25 gives 4.25.
		m_experienceShow = m_level + user.experienceRate;

		// Only the first call jumps straight to the target; later calls leave the shown value for
		// Update to animate.
		if (m_currentExperienceShow == 0)
		{
			m_currentExperienceShow = m_experienceShow;
			m_beforeShowLevel = (int)m_currentExperienceShow;
			DrawExperienceShow();
		}

		m_requiredExperience = user.requiredExperience;
		m_requiredExperienceText.text = "/" + user.requiredExperience.ToString();
	}

	public void RefreshExp(){
		m_experience = Singleton<ServerDataManager>.I.user.experience;
	}

	private void UpdateShowLevel() {
		m_objLevelText.text = ((int)m_currentExperienceShow).ToString();
	}

	public void SkipAnimation() {
		m_currentExperienceShow = m_experienceShow;
		DrawExperienceShow();
	}

	public enum ExpSound {
		None = 0,
		Get = 1,
		Bar = 2,
		Both = 3
	}

	public void CollectExp(int exp, Vector3 collectPos, Camera camera, int expSe = (int)ExpSound.None) {
		// A zero gain returns before any sound or effect.
		if (exp == 0)
			return;
		
		switch ((ExpSound)Util.ConvertInt(expSe)) {
		case ExpSound.Get:
		case ExpSound.Both:
			//経験値獲得SE
			Singleton<SoundManager>.I.PlaySound(9);
			break;
		}
		
		// Coroutines can't be started on an inactive object, so neither the pause nor the effect
		// happens then.
		if (this.gameObject.GetActive()) {
			int effectCount = 1;
			if (exp > 1)
				effectCount = Mathf.Min(Mathf.FloorToInt(exp * 0.1f) + 2, 1);

			m_isParseExperienceShow = true;
			StartCoroutine(DropExpEffect(effectCount, collectPos, camera, exp, expSe));
		}
	}

	private IEnumerator DropExpEffect(int effectCount, Vector3 collectPos, Camera camera, int addExp, int expSe) {

		for (int i = 0; i < effectCount; i++)
		{
			DropItemEffect expEffect = Instantiate(m_dropExpEffect) as DropItemEffect;
			
			expEffect.transform.position = collectPos;
			expEffect.transform.parent = m_effectParent;
			expEffect.SetWorldCamera(camera);
			expEffect.SetGuiCamera(m_camera);
			expEffect.SetGoalPos(m_expPos);
			expEffect.SetAnimation(m_expAnimation);
			if (i == 0) {
				switch ((ExpSound)Util.ConvertInt(expSe)) {
				case ExpSound.Bar:
				case ExpSound.Both:
					expEffect.soundName = "10";
					break;
				}
			}
			// Every effect's end resumes the bar; only the first carries the gained experience.
			expEffect.SetEndCallback((val) => {
				m_isParseExperienceShow = false;
			}, i == 0 ? addExp : 0);

			// Each spawned effect is thrown at the end of its frame, so spawns are spread one per
			// frame.
			yield return new WaitForEndOfFrame();
			expEffect.ThrowTo();
		}
		
	}

	private void DrawExperienceShow() {
		int showingLevel = (int)m_currentExperienceShow;
		// True only when the shown level differs from m_beforeShowLevel and the flag was false on
		// the previous draw; any other draw clears it.
		if (m_beforeShowLevel != showingLevel && !m_levelupFlag)
			m_levelupFlag = true;
		else
			m_levelupFlag = false;

		//現在のレベルに必要な経験値を取り出す
		int showingRequiredExperience = 0;
		if (m_requiredExperiences.ContainsKey(showingLevel)) {
			showingRequiredExperience = m_requiredExperiences[showingLevel];
		} else {
			// Without the current level's requirement nothing can be derived, so the whole draw is
			// skipped.
			if (!m_requiredExperiences.ContainsKey(m_level))
				return;
			
			int startingExperience = m_requiredExperiences[m_level];
			int lastExperience = startingExperience;
			int lastLevel = showingLevel;
			// Searches down to level 2 for the nearest cached level; if none is found, lastLevel
			// ends at 1 and lastExperience keeps the current level's value.
			for (; lastLevel >= 2; lastLevel--) {
				if (m_requiredExperiences.ContainsKey(lastLevel)) {
					lastExperience = m_requiredExperiences[lastLevel];
					break;
				}
			}
			// E.g. level 10 needs 1000 and level 5 is cached at 500; showing level 8 gives rate
			// (10-8)/(10-5)=0.4, and 0.4*500+500=700.
			float rate = (float)(m_level - showingLevel) / (m_level - lastLevel);
			rate = Mathf.Min(Mathf.Max(rate, 0f), 1f);
			showingRequiredExperience = (int)(rate * (startingExperience - lastExperience)) + lastExperience;
		}

		float experienceShow = m_currentExperienceShow - (int)m_currentExperienceShow;

		m_userLevelExpView.SetRate(experienceShow);
		int currentExperience = (int)(experienceShow * showingRequiredExperience);
		// At the real level the figure can't exceed the actual experience, and reaching that level
		// resets the level-up baseline.
		if (showingLevel == m_level) {
			currentExperience = Mathf.Min(m_experience, currentExperience);
			m_beforeShowLevel = m_level;
		}
		// Once the animation has settled, the exact experience replaces the derived figure.
		if (m_currentExperienceShow == m_experienceShow) {
			m_objExperienceText.text = m_experience.ToString();
		} else {
			m_objExperienceText.text = currentExperience.ToString();
		}

		UpdateShowLevel();
	}

	void Start() {
		m_isParseExperienceShow = false;
	}

	private void Update() {
		if (!m_isParseExperienceShow) {
			if (m_currentExperienceShow < m_experienceShow) {
				//レベルが上がっていた時は、補間する。
				m_currentExperienceShow += Time.deltaTime * 0.6f;	//基準0.6
				float sub = Mathf.Abs(m_experienceShow - m_currentExperienceShow);
				if (sub < 0.1f || m_experienceShow < m_currentExperienceShow) {
					m_currentExperienceShow = m_experienceShow;
				}
			}

			DrawExperienceShow();
		}
	}

	public bool IsAnimation() {
		if (m_currentExperienceShow == m_experienceShow)
			return false;
		return true;
	}
}
