/*
 * Sets the five-reel slot's symbol rules on top of VideoReel: symbols 1 to 9, its own texture
 * bundle, and which symbols count as bonus, jackpot chance or normal. Each symbol also gets an
 * effect size when its data is created.
 */
using UnityEngine;

/// <summary>
/// Reel of the five-reel video slot: the server's stop is the symbols of its columns, packed as
/// digits (VideoReel).
/// </summary>
public class FiveReelsReel : VideoReel
{
	public const int BONUS_SYMBOL			= 1;
	public const int LAST_SYMBOL			= 9;

	private FiveReelsReel()
	{
		// The base class loads the symbol textures from this label.
		m_assetBundleLabel	= "Textures__OnlineFiveReels";
	}

	protected override int SymbolIdMin
	{
		get { return BONUS_SYMBOL; }
	}

	protected override int SymbolIdMax
	{
		get { return LAST_SYMBOL; }
	}

	public override bool IsBonusChanceSymbol(int symbolId)
	{
		return symbolId == BONUS_SYMBOL;
	}

	public override bool IsJackpotChanceSymbol(int symbolId)
	{
		// Symbol 1 counts as a jackpot chance only while IsJackpotChance holds.
		return IsJackpotChance && symbolId == BONUS_SYMBOL;
	}

	public override bool IsNormalSymbol(int symbolId)
	{
		// Normal means 2 to 9, leaving out the bonus symbol.
		return BONUS_SYMBOL < symbolId && symbolId <= LAST_SYMBOL;
	}

	protected override SymbolData CreateSymbolData(int symbolId, Vector3 position)
	{
		var data = base.CreateSymbolData(symbolId, position);
		// Lower ids get larger effects: 1 is Special, 2 Big, 3 and 4 Middle, and 5 to 9 Small.
		switch (symbolId)
		{
			case BONUS_SYMBOL:
				data.effect = SymbolData.EffectType.Special;
				break;
			case BONUS_SYMBOL + 1:
				data.effect = SymbolData.EffectType.Big;
				break;
			case BONUS_SYMBOL + 2:
			case BONUS_SYMBOL + 3:
				data.effect = SymbolData.EffectType.Middle;
				break;
			default:
				data.effect = SymbolData.EffectType.Small;
				break;
		}
		return data;
	}
}
