/*
 * Shows a text message with one of two images. ShowBlackImage and ShowWhiteImage each turn their
 * own image on and the other off.
 */
using UnityEngine;

public class Yakuwari : MonoBehaviour
{
	[SerializeField]
	private TextMesh m_messsageText;

	[SerializeField]
	private SpriteRenderer m_blackImage;

	[SerializeField]
	private SpriteRenderer m_whiteImage;

	public void SetMessage(string message)
	{
		this.m_messsageText.text = message;
	}

	public void ShowBlackImage()
	{
		this.m_blackImage.gameObject.SetActive(true);
		this.m_whiteImage.gameObject.SetActive(false);
	}

	public void ShowWhiteImage()
	{
		this.m_blackImage.gameObject.SetActive(false);
		this.m_whiteImage.gameObject.SetActive(true);
	}

	private void OnDestroy()
	{
		this.m_blackImage = null;
		this.m_whiteImage = null;
	}
}
