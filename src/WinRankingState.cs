/*
 * Turns a decoded server response, held as nested dictionaries and object lists, into win-ranking
 * data: the next reward threshold with its rewards, per-game rank and points, and skits with
 * optional presents. ParseWinRankingState creates the target when the ref is null and otherwise
 * reuses it. In both cases it replaces all three members, so nothing from an earlier parse
 * survives. Nested parsers read each field through Util.ParseInt or Util.ParseString with a
 * fallback of 0 where one is given.
 */
using System;
using System.Collections.Generic;

public class WinRankingState
{
    public class GameState
    {
        private int m_gameId;

        private int m_rank;

        private int m_lastPoint;

        private int m_totalPoint;

        public int gameId
        {
            get
            {
                return this.m_gameId;
            }
        }

        public int rank
        {
            get
            {
                return this.m_rank;
            }
        }

        public int lastPoint
        {
            get
            {
                return this.m_lastPoint;
            }
        }

        public int totalPoint
        {
            get
            {
                return this.m_totalPoint;
            }
        }

        /// <summary>
        /// Each of the four fields is read with a fallback of 0. The instance is built directly
        /// from one game-state dictionary.
        /// </summary>
        public static WinRankingState.GameState ParseGameStates(Dictionary<string, object> gameStateJson)
        {
            return new WinRankingState.GameState
            {
                m_gameId = Util.ParseInt(gameStateJson, "gameId", 0),
                m_rank = Util.ParseInt(gameStateJson, "rank", 0),
                m_lastPoint = Util.ParseInt(gameStateJson, "lastPoint", 0),
                m_totalPoint = Util.ParseInt(gameStateJson, "totalPoint", 0)
            };
        }
    }

    public class NextReward
    {
        private int m_needPoint;

        private List<Reward> m_rewards = new List<Reward>();

        public int needPoint
        {
            get
            {
                return this.m_needPoint;
            }
        }

        public List<Reward> rewards
        {
            get
            {
                return this.m_rewards;
            }
        }

        public static WinRankingState.NextReward ParseNextReward(Dictionary<string, object> nextRewardsJson)
        {
            WinRankingState.NextReward nextReward = new WinRankingState.NextReward();
            nextReward.m_needPoint = Util.ParseInt(nextRewardsJson, "needPoint", 0);
            // Without a "rewards" key, the list stays empty rather than null.
            if (nextRewardsJson.ContainsKey("rewards"))
            {
                List<object> list = nextRewardsJson["rewards"] as List<object>;
                // The foreach casts each element to a dictionary, so an element of another type
                // throws InvalidCastException.
                foreach (Dictionary<string, object> current in list)
                {
                    // Reward takes type, item id and amount in that order. The type is cast from
                    // the integer without a range check.
                    nextReward.m_rewards.Add(new Reward((Reward.Type)Util.ParseInt(current, "type", 0), Util.ParseInt(current, "itemId", 0), Util.ParseInt(current, "amount", 0)));
                }
            }
            return nextReward;
        }
    }

    public class Skit
    {
        private int m_position;

        private int m_avatarId;

        /// <summary>
        /// -1 only survives for a Skit made with new. ParseSkit overwrites it with the parsed
        /// value, using a fallback of 0.
        /// </summary>
        private int m_motionId = -1;

        private string m_message = string.Empty;

        /// <summary>
        /// This stays null, not empty, when the skit JSON has no "rewards" key, so callers must
        /// check for null.
        /// </summary>
        private List<WinRankingState.Skit.SkitPresent> m_skitPresents;

        public int position
        {
            get
            {
                return this.m_position;
            }
        }

        public int avatarId
        {
            get
            {
                return this.m_avatarId;
            }
        }

        public int motionId
        {
            get
            {
                return this.m_motionId;
            }
        }

        public string message
        {
            get
            {
                return this.m_message;
            }
        }

        public List<WinRankingState.Skit.SkitPresent> skitPresents
        {
            get
            {
                return this.m_skitPresents;
            }
        }

        public static WinRankingState.Skit ParseSkit(Dictionary<string, object> skitJson)
        {
            WinRankingState.Skit skit = new WinRankingState.Skit();
            skit.m_position = Util.ParseInt(skitJson, "position", 0);
            skit.m_avatarId = Util.ParseInt(skitJson, "avatarId", 0);
            skit.m_motionId = Util.ParseInt(skitJson, "motionId", 0);
            skit.m_message = Util.ParseString(skitJson, "message");
            // Presents are read from the key "rewards" and each entry fills a new SkitPresent.
            if (skitJson.ContainsKey("rewards"))
            {
                skit.m_skitPresents = new List<WinRankingState.Skit.SkitPresent>();
                List<object> list = skitJson["rewards"] as List<object>;
                foreach (Dictionary<string, object> current in list)
                {
                    WinRankingState.Skit.SkitPresent skitPresent = new WinRankingState.Skit.SkitPresent();
                    skitPresent.Parse(current);
                    skit.m_skitPresents.Add(skitPresent);
                }
            }
            return skit;
        }

        public class SkitPresent
        {
            private Reward.Type m_type;

            private int m_amount;

            private int m_itemId;

            public Reward.Type type
            {
                get
                {
                    return this.m_type;
                }
            }

            public int amount
            {
                get
                {
                    return this.m_amount;
                }
            }

            public int itemId
            {
                get
                {
                    return this.m_itemId;
                }
            }

            /// <summary>
            /// Type and amount are always read, with a fallback of 0.
            /// </summary>
            public void Parse(Dictionary<string, object> reward)
            {
                this.m_type = (Reward.Type)Util.ParseInt(reward, "type", 0);
                this.m_amount = Util.ParseInt(reward, "amount", 0);
                // itemId is read only when the key is present; otherwise it keeps its current
                // value, which is 0 for a new instance.
                if (reward.ContainsKey("itemId"))
                {
                    this.m_itemId = Util.ParseInt(reward, "itemId", 0);
                }
            }
        }
    }

    private WinRankingState.NextReward m_nextReward;

    private List<WinRankingState.GameState> m_gameStateList = new List<WinRankingState.GameState>();

    private List<WinRankingState.Skit> m_skitList = new List<WinRankingState.Skit>();

    public WinRankingState.NextReward nextReward
    {
        get
        {
            return this.m_nextReward;
        }
    }

    public List<WinRankingState.GameState> gameStateList
    {
        get
        {
            return this.m_gameStateList;
        }
    }

    public List<WinRankingState.Skit> skitList
    {
        get
        {
            return this.m_skitList;
        }
    }

    /// <summary>
    /// The ref parameter lets a caller pass null and receive a new instance, or pass an existing
    /// one to refill.
    /// </summary>
    public static void ParseWinRankingState(Dictionary<string, object> response, ref WinRankingState obj)
    {
        if (obj == null)
        {
            obj = new WinRankingState();
        }

        // A blank NextReward is assigned first, so nextReward is never null after parsing, even
        // when the key is missing or not a dictionary.
        obj.m_nextReward = new WinRankingState.NextReward();
        if (response.ContainsKey("nextReward"))
        {
            Dictionary<string, object> nextRewardsJson = response["nextReward"] as Dictionary<string, object>;
            if (nextRewardsJson != null)
            {
                obj.m_nextReward = WinRankingState.NextReward.ParseNextReward(nextRewardsJson);
            }
        }
        // Each list is replaced, not cleared. Any reference a caller held to the old list keeps
        // the old entries.
        obj.m_gameStateList = new List<WinRankingState.GameState>();
        if (response.ContainsKey("gameStates"))
        {
            List<object> list = response["gameStates"] as List<object>;
            if (list != null)
            {
                // A value under "gameStates" that is not a list is skipped, but each element must
                // be a dictionary or the cast throws.
                foreach (Dictionary<string, object> current in list)
                {
                    obj.m_gameStateList.Add(WinRankingState.GameState.ParseGameStates(current));
                }
            }
        }
        // Skits are parsed the same way as game states: a non-list value is skipped, and each
        // element goes through ParseSkit.
        obj.m_skitList = new List<WinRankingState.Skit>();
        if (response.ContainsKey("skits"))
        {
            List<object> list2 = response["skits"] as List<object>;
            if (list2 != null)
            {
                foreach (Dictionary<string, object> current2 in list2)
                {
                    obj.m_skitList.Add(WinRankingState.Skit.ParseSkit(current2));
                }
            }
        }
    }
}
