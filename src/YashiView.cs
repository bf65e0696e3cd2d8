/*
 * Rocks the object about Z on top of the ResortArticle update. m_rot is added to the current Z
 * angle every frame and swings between -m_rotMax and m_rotMax.
 */
using System;
using UnityEngine;

/// <summary>
/// YashiView.cs
/// </summary>
[ExecuteInEditMode]
public class YashiView : ResortArticle {
	  
	float m_rot = 0.0f;
	[SerializeField]
	float m_addRotate = 0.01f;
	[SerializeField]
	float m_rotMax =2f;
	float m_addRotateDir = 1f;
	
	void Awake(){
		m_rot = UnityEngine.Random.Range(-1.5f, 1.5f);
	}
		
	protected override void Update () {
		base.Update ();
		m_rot += m_addRotate * m_addRotateDir;
		// Past the limit, m_rot is clamped and the step reverses: 2.005 becomes 2, then it
		// decreases.
		if ( Mathf.Abs(m_rot) > m_rotMax){
			m_rot  = m_rotMax * m_addRotateDir;
			m_addRotateDir *= -1f;			
		}
		transform.rotation = Quaternion.Euler(0f,0f,m_rot + transform.rotation.eulerAngles.z);
					
	}
}
