using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 3D sic bo scene: the dome shaken and the dice turned to the numbers the server sent.
/// </summary>
public class SicBoView : MonoBehaviour
{
	/// <summary>Rotation that turns each face, 1 to 6, upward.</summary>
	static readonly Vector3[] FaceUpAngles = new Vector3[] {
		new Vector3(0f, 0f, 0f),
		new Vector3(-90f, 0f, 0f),
		new Vector3(0f, 0f, 90f),
		new Vector3(0f, 0f, -90f),
		new Vector3(90f, 0f, 0f),
		new Vector3(180f, 0f, 0f),
	};

	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private Transform[] m_dice;

	[SerializeField]
	private float m_playTime = 3f;

	[SerializeField]
	private float m_waitTime = 4f;

	public static SicBoView CreateSicBoView(Transform parent)
	{
		SicBoView sicBoView = null;
		Util.GetResourceObject(ref sicBoView, "Prefabs/Casino/SicBoView", parent);
		sicBoView.transform.Initialize(parent);
		sicBoView.Hide();
		return sicBoView;
	}

	public void Play(List<int> diceNumbers, out float playTime, out float waitTime)
	{
		gameObject.SetActive(true);
		for (int i = 0; i < m_dice.Length && i < diceNumbers.Count; i++)
		{
			m_dice[i].localEulerAngles = FaceUpAngles[Mathf.Clamp(diceNumbers[i], 1, 6) - 1];
		}
		if (m_animator != null)
		{
			m_animator.SetTrigger("Play");
		}
		playTime = m_playTime;
		waitTime = m_waitTime;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
