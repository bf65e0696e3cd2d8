/*
 * Fetches a history piece from the base Get and, only when it is a Sic Bo piece, fills it with the
 * dice and re-lays out the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGUIGameHistorySicBo: NGUIGameHistory
{
	private NGUIGameHistoryPieceSicBo GetPieceSicBo()
	{
		var result = Get();
		return result as NGUIGameHistoryPieceSicBo;
	}
	public void SetSicBoHistory(List<int> numbers)
	{
		var piece = GetPieceSicBo();
		if (piece != null)
		{
			piece.Set(numbers);

			Reposition();
		}
	}
}
