/*
 * Shows one partition of a resort. Init is for the player's own resort, InitOthers for someone
 * else's, and Open for a partition whose opening has just started. All three call Refresh, which
 * moves the view and sets the shovel, the pre-effect and the clock button from the partition
 * state. Update then shows a countdown while the partition is upgrading and not yet complete. The
 * remaining methods toggle or destroy single effect objects; the destroying ones also clear the
 * field, so later calls skip it.
 */
using UnityEngine;

/// <summary>
/// ユーザーの区画. 開放中の残り時間、シャベル、開放エフェクトを表示する
/// </summary>
public class UserPartitionView : MonoBehaviour
{
	[SerializeField] GameObject m_shovel = null;
	[SerializeField] GameObject m_effectBefore = null;
	[SerializeField] GameObject m_effectArea = null;
	[SerializeField] GameObject m_selectObj = null;
	[SerializeField] exSpriteFont m_remainingTimeFont = null;
	// The clock tapped while the partition opens (the resort's "ClockPartition_<id>")
	[SerializeField] Button m_clockButton = null;

	Camera m_camera = null;
	Camera m_camera2d = null;
	Partition m_partition = null;
	ResortController m_resort = null;
	/// <summary>
	/// True for someone else's resort, where the shovel and the clock button stay hidden.
	/// </summary>
	bool m_others = false;
	GameObject m_userPartitionEventView = null;

	public Partition partition { get { return m_partition; } }

	public void SetCamera(Camera camera, Camera camera2d)
	{
		m_camera = camera;
		m_camera2d = camera2d;
		if (m_remainingTimeFont != null)
		{
			m_remainingTimeFont.renderCamera = camera;
		}
	}

	public void Init(Partition partition, Vector3 pos, ResortController resort)
	{
		m_resort = resort;
		m_others = false;
		Refresh(partition, pos);
	}

	/// <summary>
	/// 他人のリゾートの区画
	/// </summary>
	public void InitOthers(Partition partition, Vector3 pos)
	{
		m_resort = null;
		m_others = true;
		Refresh(partition, pos);
	}

	/// <summary>
	/// 区画の開放を始めた
	/// </summary>
	public void Open(Partition partition, Vector3 pos)
	{
		Refresh(partition, pos);
		PlayEffectArea();
	}

	void Refresh(Partition partition, Vector3 pos)
	{
		m_partition = partition;
		transform.position = pos;
		// Opening means the Upgrading state; a null partition counts as not opening and hides
		// everything that depends on it.
		bool opening = partition != null && partition.state == Partition.State.Upgrading;
		if (m_shovel != null)
		{
			m_shovel.SetActive(opening && !m_others);
		}
		if (m_effectBefore != null)
		{
			m_effectBefore.SetActive(partition != null && partition.state == Partition.State.Close);
		}
		if (m_clockButton != null)
		{
			m_clockButton.gameObject.SetActive(opening && !m_others);
			// The name is set only while opening, since only then is the partition known to be
			// non-null. In another player's resort the button still gets its name even though it
			// is hidden.
			if (opening)
			{
				m_clockButton.SetBtnName("ClockPartition_" + partition.id);
			}
		}
	}

	public void ShowShovel(int partitionId)
	{
		if (m_shovel != null)
		{
			m_shovel.SetActive(true);
		}
	}

	public void SetSelect(bool select)
	{
		if (m_selectObj != null)
		{
			m_selectObj.SetActive(select);
		}
	}

	public void DestroyUserPartitionEventView()
	{
		if (m_userPartitionEventView != null)
		{
			Destroy(m_userPartitionEventView);
			m_userPartitionEventView = null;
		}
	}

	public void PlayEffectArea()
	{
		if (m_effectArea != null)
		{
			m_effectArea.SetActive(true);
		}
	}

	public void DestroyEffectArea()
	{
		if (m_effectArea != null)
		{
			Destroy(m_effectArea);
			m_effectArea = null;
		}
	}

	public void StopLoopEffectBefor()
	{
		if (m_effectBefore != null)
		{
			m_effectBefore.SetActive(false);
		}
	}

	public void DestroyEffectBefor()
	{
		if (m_effectBefore != null)
		{
			Destroy(m_effectBefore);
			m_effectBefore = null;
		}
	}

	void Update()
	{
		if (m_remainingTimeFont == null || m_partition == null)
		{
			return;
		}
		// The countdown hides once the partition reports completion, even while the state still
		// reads Upgrading.
		bool opening = m_partition.state == Partition.State.Upgrading && !m_partition.IsCompleted();
		m_remainingTimeFont.gameObject.SetActive(opening);
		if (opening)
		{
			// Rewritten every frame, so the countdown follows remainingTime.
			m_remainingTimeFont.text = Util.FormatTime(m_partition.remainingTime);
		}
	}
}
