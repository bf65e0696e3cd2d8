using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// An item (coin, chip, experience) that drops where it was collected, bounces, then flies to its counter on the screen;
/// on arrival the counter's animation and the sound play and the end callback gets the value.
/// </summary>
public class DropItemEffect : MonoBehaviour
{
	private const float FlyTime = 0.5f;
	private const float DropRange = 0.5f;

	public string soundName;

	protected Camera m_worldCamera;
	protected Camera m_guiCamera;
	protected Transform m_goalPos;
	private Animation m_animation;
	private Action<int> m_endCallback;
	private int m_value;

	public void SetWorldCamera(Camera camera)
	{
		m_worldCamera = camera;
	}

	public void SetGuiCamera(Camera camera)
	{
		m_guiCamera = camera;
	}

	public void SetGoalPos(Transform goalPos)
	{
		m_goalPos = goalPos;
	}

	public void SetAnimation(Animation animation)
	{
		m_animation = animation;
	}

	public void SetEndCallback(Action<int> endCallback, int value)
	{
		m_endCallback = endCallback;
		m_value = value;
	}

	public void ThrowTo()
	{
		StartCoroutine(ThrowToCoroutine());
	}

	private IEnumerator ThrowToCoroutine()
	{
		var throwable = GetComponent<Throwable>();
		if (throwable != null)
		{
			var drop = transform.position + new Vector3(UnityEngine.Random.Range(-DropRange, DropRange), 0f, UnityEngine.Random.Range(-DropRange, DropRange));
			yield return throwable.ThrowAt(drop);
		}
		if (m_goalPos != null)
		{
			iTween.MoveTo(gameObject, iTween.Hash("position", GetGoalWorldPos(), "time", FlyTime, "easetype", iTween.EaseType.easeInQuad));
			yield return new WaitForSeconds(FlyTime);
		}
		if (m_animation != null)
		{
			m_animation.Play();
		}
		if (!string.IsNullOrEmpty(soundName))
		{
			Singleton<SoundManager>.I.PlaySound(int.Parse(soundName));
		}
		if (m_endCallback != null)
		{
			m_endCallback(m_value);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// The goal sits on the GUI camera's screen; seen through the world camera it is at the same screen point.
	/// </summary>
	private Vector3 GetGoalWorldPos()
	{
		if (m_guiCamera == null || m_worldCamera == null)
		{
			return m_goalPos.position;
		}
		var screenPos = m_guiCamera.WorldToScreenPoint(m_goalPos.position);
		screenPos.z = m_worldCamera.WorldToScreenPoint(transform.position).z;
		return m_worldCamera.ScreenToWorldPoint(screenPos);
	}
}
