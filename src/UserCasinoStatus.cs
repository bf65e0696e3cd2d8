/*
 * Keeps daily and total GameStatus records for eleven games. Parse walks the games in turn;
 * ParseGame finds each game's sub-dictionary and parses its daily and total parts through
 * GameStatus.Parse. Before the first Parse every record is an empty GameStatus with zero counts,
 * and every Parse overwrites all of them.
 */
using System.Collections.Generic;

/// <summary>
/// A player's casino play figures, per game, for today and in total. A game the server sends no
/// figures for is null after Parse.
/// </summary>
public class UserCasinoStatus
{
	/// <summary>
	/// Counters for one game over one period, each read from a short key in the server dictionary.
	/// </summary>
	public class GameStatus
	{
		public long m_playCount;
		public long m_winCount;
		public long m_loseCount;
		public long m_drawCount;
		public long m_totalWinChip;
		public long m_maxWinChip;
		public long m_totalBetChip;
		public int m_yaku;
		public long m_jackpot;
		public long m_jackpod;
		public long m_big;
		public long m_spin;
		public long m_rush;
		public long m_scatter;
		public long m_blackjackCount;
		public long m_daifugoCount;
		public long m_kakumeiCount;

		public static GameStatus Parse(Dictionary<string, object> dic)
		{
			// A null part gives null rather than a zeroed record, so a game with total figures but
			// no daily ones has a null daily record.
			if (dic == null) { return null; }
			var status = new GameStatus();
			status.m_playCount = Util.ParseLong(dic, "play");
			status.m_winCount = Util.ParseLong(dic, "win");
			status.m_loseCount = Util.ParseLong(dic, "lose");
			status.m_drawCount = Util.ParseLong(dic, "draw");
			status.m_totalWinChip = Util.ParseLong(dic, "totalWin");
			status.m_maxWinChip = Util.ParseLong(dic, "maxWin");
			status.m_totalBetChip = Util.ParseLong(dic, "totalBet");
			status.m_yaku = Util.ParseInt(dic, "yaku", 0);
			status.m_jackpot = Util.ParseLong(dic, "jackpot");
			// m_jackpod always receives the same value as m_jackpot, since the dictionary has no
			// key of its own for it.
			status.m_jackpod = status.m_jackpot;
			status.m_big = Util.ParseLong(dic, "big");
			status.m_spin = Util.ParseLong(dic, "spin");
			status.m_rush = Util.ParseLong(dic, "rush");
			status.m_scatter = Util.ParseLong(dic, "scatter");
			status.m_blackjackCount = Util.ParseLong(dic, "blackjack");
			status.m_daifugoCount = Util.ParseLong(dic, "daifugo");
			status.m_kakumeiCount = Util.ParseLong(dic, "kakumei");
			return status;
		}
	}

	/// <summary>
	/// Each record starts as an empty object, so the fields are non-null before the first Parse.
	/// </summary>
	public GameStatus m_rouletteDaily = new GameStatus();
	public GameStatus m_rouletteTotal = new GameStatus();
	public GameStatus m_baccaratDaily = new GameStatus();
	public GameStatus m_baccaratTotal = new GameStatus();
	public GameStatus m_slotDaily = new GameStatus();
	public GameStatus m_slotTotal = new GameStatus();
	public GameStatus m_pokerDaily = new GameStatus();
	public GameStatus m_pokerTotal = new GameStatus();
	public GameStatus m_reversiDaily = new GameStatus();
	public GameStatus m_reversiTotal = new GameStatus();
	public GameStatus m_putterGolfDaily = new GameStatus();
	public GameStatus m_putterGolfTotal = new GameStatus();
	public GameStatus m_blackjackDaily = new GameStatus();
	public GameStatus m_blackjackTotal = new GameStatus();
	public GameStatus m_fiveReelsDaily = new GameStatus();
	public GameStatus m_fiveReelsTotal = new GameStatus();
	public GameStatus m_texasHoldEmDaily = new GameStatus();
	public GameStatus m_texasHoldEmTotal = new GameStatus();
	public GameStatus m_daifugoDaily = new GameStatus();
	public GameStatus m_daifugoTotal = new GameStatus();
	public GameStatus m_sicBoDaily = new GameStatus();
	public GameStatus m_sicBoTotal = new GameStatus();

	/// <summary>
	/// Each game is a key ("roulette", "baccarat", ...) holding "daily" and "total" figures.
	/// </summary>
	public void Parse(Dictionary<string, object> dic)
	{
		ParseGame(dic, "roulette", out m_rouletteDaily, out m_rouletteTotal);
		ParseGame(dic, "baccarat", out m_baccaratDaily, out m_baccaratTotal);
		ParseGame(dic, "slot", out m_slotDaily, out m_slotTotal);
		ParseGame(dic, "poker", out m_pokerDaily, out m_pokerTotal);
		ParseGame(dic, "reversi", out m_reversiDaily, out m_reversiTotal);
		// Some server keys are shorter than the field names: "putter" fills the putter-golf
		// fields, "fivereel" the five-reel ones, and "texas" the Texas Hold'em ones.
		ParseGame(dic, "putter", out m_putterGolfDaily, out m_putterGolfTotal);
		ParseGame(dic, "blackjack", out m_blackjackDaily, out m_blackjackTotal);
		ParseGame(dic, "fivereel", out m_fiveReelsDaily, out m_fiveReelsTotal);
		ParseGame(dic, "texas", out m_texasHoldEmDaily, out m_texasHoldEmTotal);
		ParseGame(dic, "daifugo", out m_daifugoDaily, out m_daifugoTotal);
		ParseGame(dic, "sicbo", out m_sicBoDaily, out m_sicBoTotal);
	}

	/// <summary>
	/// Whenever the game's sub-dictionary comes back null, both outputs are null. Otherwise each
	/// part goes through GameStatus.Parse on its own, so one period can be null while the other is
	/// filled.
	/// </summary>
	static void ParseGame(Dictionary<string, object> dic, string game, out GameStatus daily, out GameStatus total)
	{
		var gameDic = dic == null ? null : Util.ParseDictionary(dic, game);
		daily = gameDic == null ? null : GameStatus.Parse(Util.ParseDictionary(gameDic, "daily"));
		total = gameDic == null ? null : GameStatus.Parse(Util.ParseDictionary(gameDic, "total"));
	}
}
