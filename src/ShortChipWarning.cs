/*
 * Shows a text label that moves linearly from one position to another over the given time while
 * fading, then hides it and runs an optional callback. Whether it is playing comes from the
 * label's active state, so a second Play is ignored until the first run hides the label.
 */
using UnityEngine;
using System;

public class ShortChipWarning: MonoBehaviour {

	[SerializeField]
	UILabel				m_label;

	public void Play(string text , Vector3 from,Vector3 to,float time, System.Action onComplete = null,bool isLocal = true ){
		
		if(isPlaying){
			return;
		}
		
		Color color = Color.white;

		if(isLocal){
			m_label.transform.localPosition	= from;
		}else{
			m_label.transform.position		= from;
		}
		m_label.text					= text;
		m_label.color					= color;
		m_label.gameObject.SetActive(true);
		
		iTween.MoveTo(m_label.gameObject, iTween.Hash(
			"position",		to,
			"time",			time,
			"islocal",			isLocal,
			"easetype",		iTween.EaseType.linear,
			"oncomplete",	(Action)(()=>{
				Hide();
				if(onComplete != null){
					onComplete.Invoke();
				}
			}))
		);
		// The fade starts at half the duration and lasts 40% of it: with time 2 it runs from 1s to
		// 1.8s. Alpha, green and blue drop together while red stays at 1.
		iTween.ValueTo(m_label.gameObject, iTween.Hash(
			"from",			1.0f,
			"to",			0.0f,
			"delay",			time*0.5f,
			"time",			time*0.4f,
			"onupdate",		(Action<float>)((val)=>{
				color.a	= color.g = color.b	= val;
				m_label.color	= color;
			}))
		);
	}
	
	public bool isPlaying{ get { return m_label.gameObject.activeSelf; } }
	public void Hide(){ m_label.gameObject.SetActive(false); }
}
