using System.Collections;
using UnityEngine;

/// <summary>
/// Status bar at the top right: the player's money, casino chips and gold (EG chips). Collected
/// coins fly to the money counter, which then counts up to the new amount.
/// </summary>
public class UserStatusView : MonoBehaviour
{
	[SerializeField] private UserChipView m_userChipView;
	[SerializeField] private UILabel m_moneyText;
	[SerializeField] private UILabel m_goldText;
	[SerializeField] private Button m_goldButton;
	[SerializeField] private GameObject m_goldRoot;
	[SerializeField] private Transform m_effectParent;
	[SerializeField] private Transform m_moneyPos;
	[SerializeField] private Animation m_moneyAnimation;
	[SerializeField] private Animation m_chipAnimation;
	[SerializeField] private DropItemEffect m_dropCoinEffect;

	private Camera m_camera;
	private long m_money;
	private long m_moneyShow;
	private long m_chip;
	private bool m_isParseMoneyShow;

	public Button chipButton
	{
		get { return m_userChipView.chipButton; }
	}

	public Button goldButton
	{
		get { return m_goldButton; }
	}

	public void SetCamera(Camera camera)
	{
		m_camera = camera;
		m_userChipView.SetCamera(camera);
	}

	public void SetUser(User user)
	{
		m_money = user.money;
		m_chip = user.chip;
		m_userChipView.SetChip((int)user.chip);
	}

	public void SetGold(int gold)
	{
		m_goldText.text = Util.FormatNumber(gold);
	}

	public void SetGoldActive(bool active)
	{
		m_goldRoot.SetActive(active);
	}

	public void AddMoney(long money)
	{
		m_money += money;
	}

	/// <summary>
	/// Shows the current values at once instead of counting to them.
	/// </summary>
	public void SkipAnimation()
	{
		m_isParseMoneyShow = false;
		m_moneyShow = m_money;
		DrawMoneyShow();
		m_userChipView.Init(m_chip, m_camera);
	}

	public void CollectChip(int chip, Vector3 collectPos, Camera camera, int effectCount)
	{
		m_chip += chip;
		m_userChipView.AddChip(chip);
		m_userChipView.CollectChip(chip, collectPos, camera, effectCount);
	}

	public void PlayChipAnimation()
	{
		if (m_chipAnimation != null)
		{
			m_chipAnimation.Play();
		}
	}

	/// <summary>
	/// The money counter holds still until the first coin lands.
	/// </summary>
	public void CollectCoin(int money, Vector3 collectPos, Camera camera, int effectCount, bool useSoundHelper)
	{
		Singleton<SoundManager>.I.PlaySound(SoundId.GET, false, false, 1.0f);
		if (money <= 0)
		{
			effectCount = 1;
		}
		m_isParseMoneyShow = true;
		StartCoroutine(DropCoinEffect(effectCount, collectPos, camera));
	}

	private IEnumerator DropCoinEffect(int effectCount, Vector3 collectPos, Camera camera)
	{
		for (int i = 0; i < effectCount; i++)
		{
			DropItemEffect coinEffect = Instantiate(m_dropCoinEffect) as DropItemEffect;
			coinEffect.transform.position = collectPos;
			coinEffect.transform.parent = m_effectParent;
			coinEffect.SetWorldCamera(camera);
			coinEffect.SetGuiCamera(m_camera);
			coinEffect.SetGoalPos(m_moneyPos);
			coinEffect.SetAnimation(m_moneyAnimation);
			coinEffect.SetEndCallback((val) => {
				m_isParseMoneyShow = false;
			}, 0);
			yield return new WaitForEndOfFrame();
			coinEffect.ThrowTo();
		}
	}

	private void Update()
	{
		if (m_isParseMoneyShow || m_moneyShow == m_money)
		{
			return;
		}
		// Closes the gap by three times its size per second, at least one a frame.
		long step = Util.CeilToLong(Time.deltaTime * System.Math.Abs(m_money - m_moneyShow) * 3);
		m_moneyShow = m_moneyShow < m_money ? System.Math.Min(m_moneyShow + step, m_money) : System.Math.Max(m_moneyShow - step, m_money);
		DrawMoneyShow();
	}

	private void DrawMoneyShow()
	{
		m_moneyText.text = Util.FormatNumber(m_moneyShow);
	}
}
