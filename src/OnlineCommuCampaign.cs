using System;
using UnityEngine;

/// <summary>
/// Campaign stamp: the campaign's effect, loaded from its bundle, flies to the target seat with
/// its sound and is handed back when it has shown there.
/// </summary>
public class OnlineCommuCampaign : MonoBehaviour
{
	private const float MOVE_TIME = 0.5f;
	private const float SHOW_TIME = 1.5f;

	private GameObject m_effect;

	public void Init(Vector3 toPos, Vector3 offset, string effectPath, string effectName, string buttonName, int soundId, Action<OnlineCommuCampaign> onFinished)
	{
		Singleton<ResourceManager>.I.LoadAsync<GameObject>(effectPath, effectName, (prefab) =>
		{
			if (this == null)
			{
				return;
			}
			m_effect = Instantiate(prefab) as GameObject;
			m_effect.transform.parent = transform;
			m_effect.transform.localPosition = Vector3.zero;
			m_effect.transform.localScale = Vector3.one;
		}, null);
		Singleton<SoundManager>.I.PlaySound(soundId);
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", toPos + offset,
			"time", MOVE_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", (Action)(() =>
			{
				Util.SetTimeOut(this, SHOW_TIME, () => onFinished(this));
			})));
	}
}
