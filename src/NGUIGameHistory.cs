using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The last results of a table, newest first; the oldest piece is reused once the list is full.
/// </summary>
public class NGUIGameHistory : MonoBehaviour
{
	[SerializeField]
	private NGUIGameHistoryPiece m_piecePrefab;

	[SerializeField]
	private UIGrid m_grid;

	[SerializeField]
	private int m_maxHistoryCount = 10;

	private List<NGUIGameHistoryPiece> m_pieces = new List<NGUIGameHistoryPiece>();

	private string m_spriteAssetBundleLabel;

	public void Init(OnlineGameControllerAbstruct.UiType uiType)
	{
		m_spriteAssetBundleLabel = uiType == OnlineGameControllerAbstruct.UiType.Normal ?
			AssetBundleLabel.Sprites__OnlineGame__Normal.ToString() : AssetBundleLabel.Sprites__OnlineGame__Vip.ToString();
	}

	/// <summary>The piece for a new result, put at the head of the list.</summary>
	protected NGUIGameHistoryPiece Get()
	{
		NGUIGameHistoryPiece piece;
		if (m_pieces.Count < m_maxHistoryCount)
		{
			piece = Util.GetInstantiateObject(m_piecePrefab, m_grid.transform, null);
		}
		else
		{
			piece = m_pieces[m_pieces.Count - 1];
			m_pieces.RemoveAt(m_pieces.Count - 1);
		}
		piece.spriteAssetBundleLabel = m_spriteAssetBundleLabel;
		m_pieces.Insert(0, piece);
		return piece;
	}

	protected void Reposition()
	{
		for (int i = 0; i < m_pieces.Count; i++)
		{
			m_pieces[i].name = string.Format("Result_{0:00}", i + 1);
			m_pieces[i].transform.SetSiblingIndex(i);
		}
		m_grid.Reposition();
	}

	/// <summary>The winning pocket in its colour; -1 is "00".</summary>
	public void SetRouletteHistory(int number)
	{
		var piece = Get();
		switch (CasinoRouletteView.GetNumberColor(number))
		{
		case CasinoRouletteView.POCKET_COLOR_RED:
			piece.Set(NGUIGameHistoryPiece.SpriteType.Red);
			break;
		case CasinoRouletteView.POCKET_COLOR_BLACK:
			piece.Set(NGUIGameHistoryPiece.SpriteType.Black);
			break;
		default:
			piece.Set(NGUIGameHistoryPiece.SpriteType.Green);
			break;
		}
		piece.SetText(number != CasinoRouletteView.ZERO_ZERO ? number.ToString() : "00");
		Reposition();
	}

	/// <summary>The winning side: "player", "banker", or a draw.</summary>
	public void SetBaccaratHistory(string winPoint)
	{
		var piece = Get();
		switch (winPoint)
		{
		case OnlineBaccaratController.POINT_NAME_PLAYER:
			piece.Set(NGUIGameHistoryPiece.SpriteType.Player);
			break;
		case OnlineBaccaratController.POINT_NAME_BANKER:
			piece.Set(NGUIGameHistoryPiece.SpriteType.Banker);
			break;
		default:
			piece.Set(NGUIGameHistoryPiece.SpriteType.Draw);
			break;
		}
		Reposition();
	}

	/// <summary>The dealer's final score: a blackjack is 21 on the first two cards, over 21 a bust.</summary>
	public void SetBlackjackHistory(object dealerScore, bool isTwoCards)
	{
		int score = Util.ConvertInt(dealerScore);
		var piece = Get();
		if (score == 21 && isTwoCards)
		{
			piece.Set(NGUIGameHistoryPiece.SpriteType.Blackjack);
		}
		else if (21 < score)
		{
			piece.Set(NGUIGameHistoryPiece.SpriteType.Bust);
		}
		else
		{
			piece.Set(NGUIGameHistoryPiece.SpriteType.Score);
			piece.SetText(score.ToString());
		}
		Reposition();
	}
}
