/*
 * Drives one player's seat in a game UI: name label, chip counter text, avatar model, and the
 * rank-based frame, background and league icon. Init binds an OnlinePlayer and refreshes every
 * element, and Clear unbinds it. The chip methods keep a logical total in m_Chip, while the
 * TextMesh shows either that total or a counting animation toward it. Sprite loads finish
 * asynchronously, so their callbacks check that the component still exists before touching it.
 */
using UnityEngine;

public class UIGamePlayerBase : MonoBehaviour, ISkillGamePlayer
{
	[SerializeField] protected ModelThumbnailView m_Avatar;
	[SerializeField] protected UILabel m_NameText;
	[SerializeField] protected TextMesh m_ChipText;
	[SerializeField] protected GameObject m_ShoutButton;
	[SerializeField]private SpriteRendererHelper m_avatarFrame;
	[SerializeField]private SpriteRendererHelper m_avatarBackground;
	[SerializeField]private SpriteRendererHelper m_divisionIcon;
	[SerializeField]private Transform m_skillTrans;
	[SerializeField]private GameObject m_charaMask;
	protected OnlinePlayer m_OnlinePlayer;
	protected long m_Chip;
	private Transform m_thumbnailTrans;

	public OnlinePlayer OnlinePlayer { get { return m_OnlinePlayer; } }
	public GameObject AvatarGo { get { return m_Avatar.gameObject; } }
	/// <summary>
	/// Returns 0 while no player is bound, for example after Clear.
	/// </summary>
	public int PlayerNumber { get { return m_OnlinePlayer != null ? m_OnlinePlayer.number : 0; } }
	public long Chip { get { return m_Chip; } }
	public GameObject ShoutButton { get { return m_ShoutButton; } }
	/// <summary>
	/// Looks the child path up on each access and yields null if the hierarchy has no such child.
	/// </summary>
	public Transform ChipTrans { get { return transform.Find("Chip/Chip"); } }
	public Transform SkillTrans { get { return m_skillTrans; } }
	public Transform ThumbnailTrans
	{
		get
		{
			// Lazily caches this object's own transform on first access.
			if (m_thumbnailTrans == null)
			{
				m_thumbnailTrans = transform;
			}
			return m_thumbnailTrans;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
    public virtual void Init(OnlinePlayer onlinePlayer)
    {
		gameObject.SetActive(true);

		m_Chip = onlinePlayer.Chip;
		m_NameText.text = onlinePlayer.name;
		SetChip(onlinePlayer.Chip);
		// Compares against the previously bound player before m_OnlinePlayer is replaced at the
		// end, so the avatar model is rebuilt only on first bind or when the avatar id changes.
		if (OnlinePlayer == null || OnlinePlayer.AvatarId != onlinePlayer.AvatarId)
		{
            // ユーザープレイヤーの場合、ホームに戻ったときにアバターが更新されているので、消してから作る必要がある。
            m_Avatar.ReCreate(onlinePlayer.AvatarId, null);
		}

		// プレイヤーのランクを適用する。
		if (m_avatarFrame != null)
		{
			// ユーザーのランクを正しいものに差し替える
			Util.LoadAvatarFrame(onlinePlayer.rank1, sprite =>
				{
					// Unity's overloaded null check is true once this component is destroyed, so a
					// sprite arriving after the seat is gone is dropped.
					if (this != null)
					{
						m_avatarFrame.SetSprite(sprite);
					}
				});
		}

		if (m_avatarBackground != null)
		{
			// ユーザーのランクを正しいものに差し替える
			Util.LoadAvatarBg(onlinePlayer.rank1, sprite =>
			{
				if (this != null)
				{
					m_avatarBackground.SetSprite(sprite);
				}
			});
		}

		if (m_divisionIcon != null)
		{
			// The league division icon is shown only once the user has the LEAGUE tutorial stage
			// recorded; otherwise it is hidden.
			if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialStage.LEAGUE))
			{
				Util.LoadLeagueFont(onlinePlayer.rank1, sprite =>
				{
					if (this != null)
					{
						m_divisionIcon.gameObject.SetActive(true);
						m_divisionIcon.SetSprite(sprite);
					}
				});
			}
			else
			{
				m_divisionIcon.gameObject.SetActive(false);
			}
		}

		EnableCharaMask(false);

		// Assigned last because the avatar comparison above needs the old value.
		m_OnlinePlayer = onlinePlayer;
    }

	/// <summary>
	/// 情報クリア
	/// </summary>
    public void Clear()
    {
		SetChip(0);
		m_OnlinePlayer = null;
		m_Avatar.Destroy();
		m_NameText.text = string.Empty;
		EnableCharaMask(false);
    }

	/// <summary>
	/// チップ表示を追加
	/// </summary>
	/// <param name="amount">追加量</param>
	/// <param name="duration">アニメーション速度。0で即時反映。</param>
	public virtual void AddChip(long amount, float duration = 0)
	{
		var from = Chip;
		var to = Chip + amount;

		// The logical total is updated at once; only the displayed text animates, and the final
		// callback shows the current total.
		m_Chip = to;

		// A zero or negative duration updates the label at once. Otherwise, for example with Chip
		// 100, amount 50 and duration 0.5, the text counts from 100 to 150 over half a second.
		if (duration <= 0)
		{
			SetChip(to);
			return;
		}

		Util.CountUpNumber(
			gameObject,
			from,
			to,
			duration,
			value =>
			{
				m_ChipText.text = Util.FormatNumber(value);
			},
			() =>
			{
				// Shows m_Chip as it is when the count ends, so a change made during the animation
				// wins over this animation's target.
				SetChip(m_Chip);
			});
	}

	/// <summary>
	/// チップ表示から引く
	/// </summary>
	/// <param name="amount">引く量</param>
	/// <param name="duration">アニメーション速度。0で即時反映。</param>
	/// <returns>アニメーションが適用されるか</returns>
	public virtual bool ReduceChip(long amount, float duration = 0)
	{
		// Refuses, with no change to total or text, when the amount exceeds the current total:
		// Chip 30 with amount 50 returns false, while amount 30 leaves 0.
		if (Chip < amount)
		{
			return false;
		}

		var from = Chip;
		var to = Chip - amount;

		m_Chip = to;

		if (duration <= 0)
		{
			SetChip(to);
			return true;
		}

		Util.CountUpNumber(
			gameObject,
			from,
			to,
			duration,
			value =>
			{
				m_ChipText.text = Util.FormatNumber(value);
			},
			() =>
			{
				SetChip(m_Chip);
			});

		return true;
	}

	/// <summary>
	/// Overwrites the logical total as well as the text, unlike SetChipText, which only changes the
	/// label and skips a missing one.
	/// </summary>
	public void SetChip(long amount)
	{
		m_Chip = amount;
		m_ChipText.text = Util.FormatNumber(m_Chip);
	}

	public void SetChipText(string text)
	{
		if (m_ChipText != null)
		{
			m_ChipText.text = text;
		}
	}

	public void EnableCharaMask(bool enable)
	{
		if (m_charaMask != null)
		{
			m_charaMask.gameObject.SetActive(enable);
		}
	}

	#region Skill

	public void ShowActiveSkillEffect(CasinoSkill casinoSkill)
	{
	}

	public void HideActiveSkillEffect()
	{
	}

	public void ShowDeactiveSkillEffect()
	{
	}
	
	public void HideDeactiveSkillEffect()
	{
	}

	#endregion
}
