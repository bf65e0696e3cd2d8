using System;
using UnityEngine;

/// <summary>
/// Clap stamp sent to another seat: it flies from the sender to the target's stamp position and
/// is handed back when it has shown there.
/// </summary>
public class OnlineCommuCrap : MonoBehaviour
{
	private const float MOVE_TIME = 0.5f;
	private const float SHOW_TIME = 1.0f;

	public void Init(Vector3 toPos, Vector3 offset, Action<OnlineCommuCrap> onFinished)
	{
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
