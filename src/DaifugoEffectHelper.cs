/*
 * Moves one child object from this object's local origin to a target point over a set time, after
 * a delay. PlayEffect finds the moving child and the particle child by name, turns the world
 * target into local space, resets the mover and sets the particle's height to the target's height.
 * It then schedules Begin, after which Update interpolates the mover each frame and places it on
 * the target when the time runs out.
 */
using UnityEngine;

public class DaifugoEffectHelper : MonoBehaviour
{
	private GameObject m_moveObj;

	[SerializeField]
	private string m_moveObjName;

	private GameObject m_particleObj;

	[SerializeField]
	private string m_particleObjName;

	private Vector3 m_targetPos;

	private float m_time;

	private float m_length;

	private bool m_isPlaying;

	private GameObjectBundleHelper m_bundleHelper;

	private void Start()
	{
		this.m_bundleHelper = base.GetComponent<GameObjectBundleHelper>();
	}

	public void PlayEffect(Vector3 targetPos, float delay, float length)
	{
		if (this.m_bundleHelper == null)
		{
			this.m_bundleHelper = base.GetComponent<GameObjectBundleHelper>();
		}
		if (this.m_bundleHelper != null)
		{
			this.m_bundleHelper.SetBundle();
		}
		// Passing true also returns inactive children, so disabled objects are found too. If
		// several children share a name, the last one visited is kept.
		Transform[] componentsInChildren = base.transform.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Transform transform = componentsInChildren[i];
			if (transform.name == this.m_moveObjName)
			{
				this.m_moveObj = transform.gameObject;
			}
			else if (transform.name == this.m_particleObjName)
			{
				this.m_particleObj = transform.gameObject;
			}
		}
		// The target is stored in local space so that the lerp from Vector3.zero in Update is
		// relative to this transform.
		this.m_targetPos = base.transform.InverseTransformPoint(targetPos);
		this.m_length = length;
		this.m_isPlaying = false;
		this.m_time = 0f;
		if (this.m_moveObj != null)
		{
			this.m_moveObj.transform.localPosition = Vector3.zero;
		}
		if (this.m_particleObj != null)
		{
			Vector3 localPosition = this.m_particleObj.transform.localPosition;
			localPosition.y = this.m_targetPos.y;
			this.m_particleObj.transform.localPosition = localPosition;
		}
		base.Invoke("Begin", delay);
	}

	private void Begin()
	{
		this.m_isPlaying = true;
	}

	private void Update()
	{
		if (this.m_isPlaying)
		{
			if (this.m_moveObj != null)
			{
				// Time is added after the lerp, so the first playing frame leaves the mover at the
				// origin. For example, a length of 2 with 1 second elapsed gives t = 0.5, halfway
				// to the target.
				this.m_moveObj.transform.localPosition = Vector3.Lerp(Vector3.zero, this.m_targetPos, this.m_time / this.m_length);
			}
			this.m_time += Time.deltaTime;
			if (this.m_time > this.m_length)
			{
				// The last lerp used the time from before this frame's delta, so its t was below
				// 1. The mover is placed exactly on the target here.
				this.m_isPlaying = false;
				if (this.m_moveObj != null)
				{
					this.m_moveObj.transform.localPosition = this.m_targetPos;
				}
			}
		}
	}
}
