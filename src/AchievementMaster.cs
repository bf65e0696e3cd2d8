/// <summary>
/// Achievement conditions of the casino games, numbered from 100.
/// </summary>
public class AchievementMaster
{
	/// <summary>
	/// Each name maps to a fixed int from 100 to 161, one each, with no gaps or repeats. Because
	/// these are const, each value is copied into the code that uses it when that code is compiled.
	/// </summary>
	public static class Achievement_Media
	{
		/// <summary>
		/// Names are in ordinal order, with upper case before lower case and '_' after letters and
		/// digits, and are numbered in that order. Inserting a name at its sorted place would shift
		/// every later number by one; a name added after Win_OneShot_Total can take 162 without
		/// moving any other.
		/// </summary>
		public const int Baccarat_PlayCount = 100;
		public const int Baccarat_Reaction = 101;
		public const int Baccarat_TotalPlay = 102;
		public const int Baccarat_winningStreak = 103;
		public const int Blackjack_Bet10 = 104;
		public const int Blackjack_PlayCount = 105;
		public const int Blackjack_TotalPlay = 106;
		public const int Blackjack_winningStreak = 107;
		public const int Casino_Use_Chip = 108;
		public const int Daifugo_PlayCount = 109;
		public const int Daifugo_Rank_Fifth = 110;
		public const int Daifugo_Rank_Master = 111;
		public const int Daifugo_Rank_Third = 112;
		public const int Daifugo_TotalPlay = 113;
		public const int Exchange_Count = 114;
		public const int Poker_Flash = 115;
		public const int Poker_Full = 116;
		public const int Poker_PlayCount = 117;
		public const int Poker_Royal = 118;
		public const int Poker_Three = 119;
		public const int Poker_TotalPlay = 120;
		public const int Poker_winningStreak = 121;
		public const int Putter_MaxPut = 122;
		public const int Putter_PlayCount = 123;
		public const int Putter_Reach = 124;
		public const int Putter_TotalPlay = 125;
		public const int Putter_winningStreak = 126;
		public const int Reversi_EverythingDraw = 127;
		public const int Reversi_EverythingLost = 128;
		public const int Reversi_EverythingWon = 129;
		public const int Reversi_PlayCount = 130;
		public const int Reversi_TotalPlay = 131;
		public const int Reversi_TwoChips = 132;
		public const int Reversi_winningStreak = 133;
		public const int Roulette_PlayCount = 134;
		public const int Roulette_TotalPlay = 135;
		public const int Roulette_winningStreak = 136;
		public const int Sicbo_TotalPlay = 137;
		public const int Slot2_Palm = 138;
		public const int Slot2_TotalPlay = 139;
		/// <summary>
		/// Slot302 sorts between Slot2 and Slot3 because comparison is by character, and '0' comes
		/// before '_'.
		/// </summary>
		public const int Slot302_PlayCount = 140;
		public const int Slot302_TotalPlay = 141;
		public const int Slot302_VoutariWin = 142;
		public const int Slot3_TotalPlay = 143;
		public const int SlotJP_Blue = 144;
		public const int SlotJP_Grand = 145;
		public const int SlotJP_Mega = 146;
		public const int SlotMW_MaxWinChips = 147;
		public const int Slot_SlideCount = 148;
		public const int Slot_TotalSpin = 149;
		public const int Texas_DW = 150;
		public const int Texas_Flash = 151;
		public const int Texas_Full = 152;
		public const int Texas_PlayCount = 153;
		/// <summary>
		/// Follows Texas_PlayCount because 'C' sorts before '_'.
		/// </summary>
		public const int Texas_Play_2 = 154;
		public const int Texas_Quit = 155;
		public const int Texas_TotalPlay = 156;
		public const int Win_Chip = 157;
		public const int Win_LeagueRank = 158;
		public const int Win_Live_1 = 159;
		public const int Win_Live_Entry = 160;
		/// <summary>
		/// 161 is the highest value in use.
		/// </summary>
		public const int Win_OneShot_Total = 161;
	}
}
