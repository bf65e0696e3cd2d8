/*
 * Makes a character's face blink by swapping the face material's texture between an open frame and
 * a closed frame. Attach finds the face material, requests the character's texture bundle and
 * marks the helper ready. PlayBlink only sets a flag; the coroutine starts on the next OnUpdate
 * call made while ready, so an owner must call OnUpdate regularly.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

//ブリンクの実装
public class CharaBlinkHelper : MonoBehaviour {
	public enum Expression {
		None = 0,
		Normal = 1,
	}

	private bool m_ready;
	private CharaModelFileParser m_modelParser;
	private Material m_faceMaterial;
	private bool m_playBlinkCoroutine = false;
	private bool m_stopBlink = false;
	[SerializeField]
	private float m_blinkCloseTime = 0.1f;
	[SerializeField]
	private float m_blinkOpenTime = 2.0f;
	[SerializeField]
	private Expression m_expression;

	public void Attach(CharaModelFileParser modelParser, Renderer[] renderers) {
		m_modelParser = modelParser;

		foreach (var renderer in renderers) {
			// Uses the first renderer whose shared material name contains "_kao". Reading
			// renderer.material gives this renderer its own material instance, so texture swaps do
			// not touch the shared asset.
			if (!Regex.IsMatch (renderer.sharedMaterial.name, "_kao", RegexOptions.CultureInvariant))
				continue; // faceMaterialを見つけるためのフィルタリング
			m_faceMaterial = renderer.material;
			break;
		}

		ResourceManager.I.LoadAsync<GameObject>(
			PartialAssetBundleLabel.CharaTextures__.ToString() + modelParser.textureId.ToString(),
			null,
			delegate(GameObject assetObject) {
				// The callback ignores the asset; RefreshFaceTexture later looks textures up under
				// the same bundle label.
				return;
			},
			null,
			null,
			false,
			PosType.TAIL,
			true
		);

		SetExpression(Expression.Normal);

		m_ready = true;
	}

	public void Detach() {
		m_ready = false;
		m_modelParser = null;
		m_faceMaterial = null;
	}

	/// <summary>
	/// Stops any running blink loop; the restart is deferred to OnUpdate.
	/// </summary>
	public void PlayBlink() {
		m_stopBlink = false;
		StopAllCoroutines();
		m_playBlinkCoroutine = true;
	}

	void OnEnable() {
		PlayBlink();
	}

	public void SetExpression(Expression expression) {
		m_expression = expression;
	}

	/// <summary>
	/// Waits until a face material exists. It then shows frame n for the open time, jittered by
	/// ±0.1 s, and frame n + 2 for the close time. For Normal that is ids "_01" and "_03" after the
	/// texture id.
	/// </summary>
	private IEnumerator PlayBlinkCoroutine() {
		while(m_faceMaterial == null) {
			yield return null;
		}

		while(!m_stopBlink) {
			RefreshFaceTexture((int)m_expression);
			yield return new WaitForSeconds(m_blinkOpenTime + Random.Range(-0.1f, 0.1f));
			RefreshFaceTexture((int)m_expression + 2);
			yield return new WaitForSeconds(m_blinkCloseTime);
		}

		RefreshFaceTexture((int)m_expression);
	}

	private void RefreshFaceTexture(int textureId) {
		// With None no texture is set. If the lookup fails or returns null, the current texture
		// stays.
		if (m_expression == Expression.None) return;

		Texture facialTexture;
		if (AssetBundleManager.I.TryGetValue<Texture>(PartialAssetBundleLabel.CharaTextures__.ToString() + m_modelParser.textureId.ToString(), m_modelParser.GetFaceResourceId(textureId), out facialTexture)) {
			if (facialTexture != null) {
				m_faceMaterial.mainTexture = facialTexture;
			}
		}
	}

	public void OnUpdate() {
		if (!m_ready) return;

		if (m_playBlinkCoroutine) {
			StartCoroutine(PlayBlinkCoroutine());  
			m_playBlinkCoroutine = false;
		}
	}
}
