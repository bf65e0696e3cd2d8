using UnityEngine;

/// <summary>
/// Reel of a strip slot: the reel texture is a strip of symbols, and the server's stop index is
/// the strip position shown in the first column.
/// </summary>
public abstract class SlotReel : ReelAbstract
{
	/// <summary>Strip position of the first column.</summary>
	protected int StopIndex { get; private set; }

	/// <summary>Wraps an index onto the strip, so one past the last symbol is the first.</summary>
	protected int AdjustSymbolIndex(int symbolIndex)
	{
		int count = TextureSymbolIndexCount;
		return ((symbolIndex % count) + count) % count;
	}

	/// <summary>A random stop, shown before the first result arrives.</summary>
	protected override void CreateSymbols()
	{
		CreateSymbols(Random.Range(0, TextureSymbolIndexCount));
	}

	protected override void CreateSymbols(int stopIndex)
	{
		ClearReelChildren();
		m_StopColumnSymbolDataList.Clear();

		StopIndex = AdjustSymbolIndex(stopIndex);
		for (int i = 0; i < Columns; ++i)
		{
			// Column i sits (i-1) symbols from the reel origin, as on a video reel.
			var pos = new Vector3(0.0f, m_SymbolOffsetY * (i - 1), 0.0f);
			m_StopColumnSymbolDataList.Add(CreateSymbolData(GetTextureSymbolId(AdjustSymbolIndex(StopIndex + i)), pos));
		}
	}
}
