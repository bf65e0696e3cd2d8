/*
 * Turns one schedule entry from a parsed server response dictionary into a model.
 * ParseEventScheduleDataModel is the only code that writes the private fields, and every public
 * property has only a getter. Each key is optional, and an absent key leaves the field's default.
 * The model also records the app's elapsed time when it is created, which the list row later
 * combines with limit to count down.
 */
using System;
using System.Collections.Generic;

public class EventScheduleDataModel : CasinoScrollViewItemModelBase
{
    public const int LinkTypeGoToGame = 0;
    public const int LinkTypeShowGameList = 1;
    public const int LinkTypeShowRateList = 2;

    public EventScheduleDataModel()
    {

    }

    private int m_id;
    public int id { get { return m_id; } }
    private OnlineGame.Type m_gameType;
    public OnlineGame.Type gameType { get { return m_gameType;} }
    private int m_gameId;
    public int gameId { get { return m_gameId; } }
    private int m_scheduleType;
    public int scheduleType { get { return m_scheduleType; } }
    private int m_linkType;
    public int linkType { get { return m_linkType; } }
    private string m_assetName = string.Empty;
    public string assetName { get { return m_assetName; } }
    private string m_lnMessage;
    public string lnMessage { get { return m_lnMessage; } }
    /// <summary>
    /// Without starttime or endtime the schedule spans MinValue to MaxValue.
    /// </summary>
    private DateTime m_startTime = DateTime.MinValue;
    public DateTime startTime { get { return m_startTime; } }
    private DateTime m_endTime = DateTime.MaxValue;
    public DateTime endTime { get { return m_endTime; } }
    private int m_limit;
    public int limit { get { return m_limit; } }
    /// <summary>
    /// Captured when the instance is constructed, which is during parsing. StartTimer and
    /// ReserveSchedule add limit to it as seconds, so limit counts from this moment.
    /// </summary>
    private float m_cachedTime = Util.launchElapsedTime;
    public float cachedTime { get { return m_cachedTime;} }
    private List<Reward> m_specialRewards = new List<Reward>();
    public List<Reward> specialRewards { get { return m_specialRewards; } }
    private OnlineGame.RoomLevel m_roomLevel;
    public OnlineGame.RoomLevel roomLevel { get { return m_roomLevel; } }
    
    /// <summary>
    /// Keys map to fields as playId to gameType, schTp to scheduleType, lnkTp to linkType, assetNm
    /// to assetName, lnMsg to lnMessage and level to roomLevel; id, gameId, limit, starttime and
    /// endtime match their names. Missing keys keep their defaults: 0 for numbers and enums, an
    /// empty assetName and a null lnMessage.
    /// </summary>
    public static EventScheduleDataModel ParseEventScheduleDataModel(Dictionary<string, object> response)
    {
        EventScheduleDataModel eventScheduleDataModel = new EventScheduleDataModel();
        if (response.ContainsKey("id"))
        {
            eventScheduleDataModel.m_id = Util.ParseInt(response, "id");
        }

        if (response.ContainsKey("playId"))
        {
            eventScheduleDataModel.m_gameType = (OnlineGame.Type)Util.ParseInt(response, "playId");
        }
        
        if (response.ContainsKey("gameId"))
        {
            eventScheduleDataModel.m_gameId = Util.ParseInt(response, "gameId");
        }
        
        if (response.ContainsKey("schTp"))
        {
            eventScheduleDataModel.m_scheduleType = Util.ParseInt(response, "schTp");
        }
        
        if (response.ContainsKey("lnkTp"))
        {
            eventScheduleDataModel.m_linkType = Util.ParseInt(response, "lnkTp");
        }

        if (response.ContainsKey("assetNm"))
        {
            eventScheduleDataModel.m_assetName = Util.ParseString(response, "assetNm");
        }
        
        if (response.ContainsKey("lnMsg"))
        {
            eventScheduleDataModel.m_lnMessage = Util.ParseString(response, "lnMsg");
        }

        if (response.ContainsKey("starttime"))
        {
            // Convert.ToDateTime takes the raw value, so a string is parsed with the current
            // culture's rules.
            eventScheduleDataModel.m_startTime = Convert.ToDateTime(response["starttime"]);
        }

        if (response.ContainsKey("endtime"))
        {
            eventScheduleDataModel.m_endTime = Convert.ToDateTime(response["endtime"]);
        }

        if (response.ContainsKey("limit"))
        {
            eventScheduleDataModel.m_limit = Util.ParseInt(response, "limit");
        }
        
        if (response.ContainsKey("level"))
        {
            eventScheduleDataModel.m_roomLevel = (OnlineGame.RoomLevel)Util.ParseInt(response, "level");
        }

        // otherReward is read as a list of dictionaries. Only entries that carry a "reward" string
        // add a Reward, in list order, and entries without that key are skipped.
        if (response.ContainsKey("otherReward"))
        {
            List<object> dictObjects = response["otherReward"] as List<object>;
            foreach (object obj in dictObjects)
            {
                Dictionary<string, object> dict = obj as Dictionary<string, object>;
                if (dict.ContainsKey("reward"))
                {
                    string rewardString = dict["reward"] as string;
                    eventScheduleDataModel.m_specialRewards.Add(
                        Reward.ParseLiveRankingReward(rewardString));
                }
            }
        }
        
        return eventScheduleDataModel;
    }
}
