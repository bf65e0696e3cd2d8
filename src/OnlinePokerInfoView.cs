/*
 * Pages through a list of sprites with next and previous buttons and a 1-based "page/total" label.
 * m_sprites must not be empty, since SetPage(0) indexes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnlinePokerInfoView : MonoBehaviour
{
	private int m_activePage;
	[SerializeField]
	private SpriteRenderer m_activeSprite;
	[SerializeField]
	private List<Sprite> m_sprites;
	[SerializeField]
	private GameObject m_nextButton;
	[SerializeField]
	private GameObject m_prevButton;
	[SerializeField]
	private exSpriteFont m_pageFont;

	public void InitInfo()
	{
		SetPage(0);
		m_nextButton.SetActive(true);
		m_prevButton.SetActive(false);

		m_pageFont.text = (m_activePage+1).ToString() + "/" + m_sprites.Count;
	}

	/// <summary>
	/// Checks the last page first, so a single page shows only the previous button.
	/// </summary>
	private void SetPage(int page)
	{
		m_activePage = page;
		m_activeSprite.sprite = m_sprites[page];
		m_pageFont.text = (m_activePage+1).ToString() + "/" + m_sprites.Count;
		if (m_activePage == m_sprites.Count - 1)
		{
			m_nextButton.SetActive(false);
			m_prevButton.SetActive(true);
		}
		else if (m_activePage == 0)
		{
			m_nextButton.SetActive(true);
			m_prevButton.SetActive(false);
		}
		else
		{
			m_nextButton.SetActive(true);
			m_prevButton.SetActive(true);
		}
	}

	public void NextPage()
	{
		if (m_activePage >= m_sprites.Count - 1) return;
		SetPage(m_activePage + 1);
	}

	public void PrevPage()
	{
		if (m_activePage == 0) return;
		SetPage(m_activePage - 1);
	}
}
