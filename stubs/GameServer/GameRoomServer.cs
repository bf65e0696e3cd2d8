// Stand-in for the game's server: the slots' spins, and the rooms of daifugo, reversi and putter golf on the tables' WebSocket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace CasinoServer
{
	public partial class GameServer
	{
		// A line's pay per chip bet, by the symbol it shows on three reels from the left (more
		// reels pay it again for each): the lower the id, the rarer the symbol
		private static readonly int[] SLOT_PAYS = { 0, 50, 20, 10, 5, 3, 2, 2, 1, 1 };

		// The five-reel slot's reels show their symbols as digits of this base, the lowest the top row (VideoReel)
		private const int VIDEO_REEL_BASE = 10;

		private static readonly Random s_random = new Random();

		private JsonObject AnswerGames(string path, JsonObject data, JsonObject userData, JsonObject my)
		{
			switch (path)
			{
				case "/ajax/slot/spin":
				case "/ajax/slot2/spin":
				case "/ajax/slot302/spin":
				case "/ajax/fivereels/spin":
					return Spin(path, data, my);
			}
			return null;
		}

		// A stop drawn on each reel's strip (rows 0-2 show the strip from it on); each line bet
		// that shows one symbol on three or more reels from the left wins its pay times the bet
		private JsonObject Spin(string path, JsonObject data, JsonObject my)
		{
			JsonNode info = m_state["answers"][path.Replace("/spin", "/info")];
			List<JsonArray> reels = info["reels"].AsArray().Select(reel => reel.AsArray()).ToList();
			JsonArray lines = info["lines"].AsArray();
			long bet = long.Parse((string)data["bet"]);
			int lineCount = int.Parse((string)data["line"]);
			long bets = bet * lineCount;
			if (bets > Num(my["chip"]))
			{
				return new JsonObject { ["error"] = "SHORT_CHIP" };
			}

			List<int> stops = reels.Select(reel => s_random.Next(reel.Count)).ToList();
			Func<int, int, int> shown = (reel, row) => (int)Num(reels[reel][(stops[reel] + row) % reels[reel].Count]);
			JsonArray winLines = new JsonArray();
			long winChip = 0;
			for (int line = 0; line < lineCount && line < lines.Count; line++)
			{
				List<int> symbols = Enumerable.Range(0, reels.Count).Select(reel => shown(reel, (int)Num(lines[line][reel]))).ToList();
				int count = symbols.TakeWhile(symbol => symbol == symbols[0]).Count();
				if (count >= 3)
				{
					winLines.Add(new JsonObject { ["line"] = line, ["cnt"] = count, ["symbol"] = symbols[0] });
					winChip += (symbols[0] < SLOT_PAYS.Length ? SLOT_PAYS[symbols[0]] : 1) * (count - 2) * bet;
				}
			}
			my["chip"] = Num(my["chip"]) - bets + winChip;

			JsonArray stop = new JsonArray();
			for (int reel = 0; reel < reels.Count; reel++)
			{
				// A video reel is stopped at the symbols it shows, a strip reel at its strip's place
				int reelIndex = reel;
				stop.Add(path == "/ajax/fivereels/spin"
					? Enumerable.Range(0, 3).Sum(row => shown(reelIndex, row) * (int)Math.Pow(VIDEO_REEL_BASE, row))
					: stops[reel]);
			}
			return new JsonObject { ["stop"] = stop, ["bets"] = bets, ["winLines"] = winLines, ["winChip"] = winChip, ["chips"] = Num(my["chip"]) };
		}

		private partial bool PlayGameRoom(Table table, JsonObject message)
		{
			return false;
		}
	}
}
