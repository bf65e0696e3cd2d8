/*
 * Reel with a fixed symbol set that sorts ids into bonus, jackpot and normal kinds and gives each
 * symbol an effect size. While a jackpot chance is on, the big bonus symbol is drawn as the
 * jackpot symbol, and the symbol in a given column of the window is read from the stop position.
 */
using UnityEngine;

public class ThirdSlotReel : SlotReel
{
	public const int BIG_BONUS_SYMBOL		= 1;
	public const int SPIN_BONUS_SYMBOL		= 2;
	public const int TRUMP_SYMBOL			= 3;
	public const int CHIP_SYMBOL			= 4;
	public const int PALM_SYMBOL			= 5;
	public const int CHERRY_SYMBOL			= 6;
	public const int JACKPOT_SYMBOL			= 101;

	private ThirdSlotReel()
	{
		m_assetBundleLabel	= "Textures__OnlineSlot2";
	}

	/// <summary>
	///  シンボルIDの最小値
	/// </summary>
	protected	override	int SymbolIdMin
	{
		// Ordinary ids run 1 to 6; the jackpot id 101 lies outside and appears only through the
		// swap in CreateSymbolData.
		get { return BIG_BONUS_SYMBOL; }
	}

	/// <summary>
	///  シンボルIDの最大値
	/// </summary>
	protected	override	int SymbolIdMax
	{
		get { return CHERRY_SYMBOL; }
	}

	public  override bool IsBonusChanceSymbol(int symbolId)
	{
		return symbolId == BIG_BONUS_SYMBOL || symbolId == SPIN_BONUS_SYMBOL;
	}

	public	override	bool	IsJackpotChanceSymbol( int symbolId )
	{
		return IsJackpotChance && symbolId == BIG_BONUS_SYMBOL;
	}

	public override bool IsNormalSymbol(int symbolId)
	{
		return symbolId == TRUMP_SYMBOL || symbolId == CHIP_SYMBOL || symbolId == PALM_SYMBOL;
	}

	protected override SymbolData CreateSymbolData(int symbolId, Vector3 position)
	{
		// Swapped before the base call, so the base builds data for the jackpot id; the switch
		// gives Special either way.
		if( IsJackpotChance && symbolId == BIG_BONUS_SYMBOL )
		{
			symbolId = JACKPOT_SYMBOL;
		}

		var data = base.CreateSymbolData(symbolId, position);
		switch (symbolId)
		{
			case BIG_BONUS_SYMBOL:
			case JACKPOT_SYMBOL:
				data.effect = SymbolData.EffectType.Special;
				break;
			case SPIN_BONUS_SYMBOL:
				data.effect = SymbolData.EffectType.Big;
				break;
			case PALM_SYMBOL:
			case CHERRY_SYMBOL:
				data.effect = SymbolData.EffectType.Small;
				break;
			// Trump and chip, and any id not listed above, get Middle.
			default:
				data.effect = SymbolData.EffectType.Middle;
				break;
		}
		return data;
	}

	/// <summary>
	/// リール枠内のシンボル取得
	/// </summary>
	/// <param name="columnIndex"></param>
	/// <returns></returns>
	public override int GetSymbolId(int columnIndex)
	{
		// Offsets the stop position by the column, normalises it with AdjustSymbolIndex, then
		// reads the id from the texture layout.
		var adjustedSymbolIndex = AdjustSymbolIndex(StopIndex + columnIndex);
		return GetTextureSymbolId(adjustedSymbolIndex);
	}
}
