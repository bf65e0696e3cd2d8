/*
 * Toggles a scene view between playing and stopped: Play enables the camera, switches the material
 * to the outline shader and fades in, while Stop disables the camera, switches to the blur shader
 * and fades out. Each frame, a changed m_alpha is pushed into the material's blur step and the
 * plane's color.
 */
using UnityEngine;

public class HallGameScene : MonoBehaviour {
	[SerializeField]
	private Camera m_camera;
	[SerializeField]
	private SimplePlane m_simplePlane;
	[SerializeField]
	private Shader m_outlineShader;
	[SerializeField]
	private Shader m_gauseShader;
	private Material m_material;
	[SerializeField]
	private float m_alpha = 1.0f;
	private float m_preAlpha = 1.0f;
	private int m_registStopSceneRemainingFrameCount = -1;
	private void Awake() {
		var gameMeshRenderers = gameObject.transform.GetComponentsInChildren<MeshRenderer>();
		foreach(var g in gameMeshRenderers) {
			// Stops at the first renderer without a shared material, so m_material is the instance
			// material of the last renderer before it.
			if( g.sharedMaterial == null ) break;
			m_material = g.material;
		}
	}

	private void SetGauseShader() {
		if( m_material ) {
			m_material.shader = m_gauseShader;
		}
	}

	private void SetOutlineShader() {
		if( m_material ) {
			m_material.shader = m_outlineShader;
		}
	}

	/// <summary>
	/// The scene counts as playing exactly while its camera is enabled.
	/// </summary>
	public bool IsPlayingScene() {
		return m_camera.enabled;
	}

	public void Play() {
		m_camera.enabled = true;
		SetOutlineShader();
		animation.Play( "FadeInAnimation" );
	}
	public void Stop() {
		// Set to 2 so the countdown in Update reaches zero two frames after Stop.
		m_registStopSceneRemainingFrameCount = 2;
		m_camera.enabled = false;
		SetGauseShader();
		animation.Play( "FadeOutAnimation" );
	}
	private void Update() {
		if ( --m_registStopSceneRemainingFrameCount == 0 ) {
			m_registStopSceneRemainingFrameCount = -1;
		}
		// Material and plane are updated only on frames where m_alpha differs from the last
		// applied value.
		if( m_alpha != m_preAlpha ) {
			Color col = Color.white;
			col.a = m_alpha;
			// The blur offset scales with alpha, e.g. m_alpha 0.5 gives 0.5/256 ≈ 0.00195.
			float g = 1 / 256.0f * m_alpha;
			m_material.SetFloat("_GaussDx", g);
			m_material.SetFloat("_GaussDy", g);

			m_simplePlane.SetColor(col);
			m_preAlpha = m_alpha;
		}
	}
}
