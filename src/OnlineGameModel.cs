/*
 * Holds serializable data models for online play, filled from server responses that arrive as
 * Dictionary<string, object> trees. OnlineGameAppInfoModel carries a node host, uri and port list;
 * OnlinePlayer carries one player; OnlineGame describes a game entry with its type, room level,
 * flags and start effect; OnlineGameRoom pairs a room id and name with a player list. The parsers
 * set a field only when its key is present, so absent keys keep the field defaults. OnlinePlayer
 * and the image helpers call the ServerDataManager, AssetBundleManager and ResourceManager
 * singletons, so those must be ready before these are used.
 */
using System;
using UnityEngine;
using System.Collections.Generic;



[Serializable]
public class OnlineGameAppInfoModel
{
    [SerializeField]
    private string m_NodeHost;
    [SerializeField]
    private string m_NodeUri;
    [SerializeField]
    private List <int> m_NodePorts;

    /// <summary>
    /// Private so that only ParseResponse can start from an empty model and fill fields one by one;
    /// other code must pass all three values to the public constructor.
    /// </summary>
    private OnlineGameAppInfoModel() {  }

    public OnlineGameAppInfoModel(string host, string uri, List <int> ports)
    {
        m_NodeHost = host;
        m_NodeUri = uri;
        // The caller's list is stored by reference, and NodePorts returns that same list, so later
        // changes to it on either side show up in the model.
        m_NodePorts = ports;
    }

    public string NodeHost { get { return m_NodeHost; } }
    public string NodeUri { get { return m_NodeUri; } }
    public List <int> NodePorts { get { return m_NodePorts; } }

    /// <summary>
    /// A null response yields a model with all three fields null. A missing key leaves its field
    /// null, and a value of the wrong type also becomes null through the as casts.
    /// </summary>
    public static OnlineGameAppInfoModel ParseResponse(Dictionary <string, object> response)
    {
        OnlineGameAppInfoModel model = new OnlineGameAppInfoModel();

        if(response != null)
        {
            if(response.ContainsKey("nodeHost"))
            {
                model.m_NodeHost = response["nodeHost"] as string;
            }
            if(response.ContainsKey("nodeUri"))
            {
                model.m_NodeUri = response["nodeUri"] as string;
            }
            if(response.ContainsKey("nodePorts")) 
            {
                List<object> nodePortsData = response["nodePorts"] as List<object>;
                // Each element goes through Convert.ToInt32, so ports boxed as long or string by
                // the JSON reader become int. For example, 8080L or "8080" both become 8080.
                model.m_NodePorts = nodePortsData.ConvertAll <int>(x => { return System.Convert.ToInt32(x); });
            }
        }
        return model;
    }

    public static OnlineGameAppInfoModel GetDevelopmentInfo(CasinoApp.Env env)
    {
            return null;
    }
}

[Serializable]
public class OnlinePlayer
{

	[SerializeField]
	private int m_number;

	[SerializeField]
	private string m_name;

    [SerializeField]
    private long m_Chip;

    [SerializeField]
    private int m_AvatarId;

    [SerializeField]
    private int m_UserId;

    [SerializeField]
    private string m_rank1;

    [SerializeField]
    private int m_casinoGpPoint;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public OnlinePlayer(int number, string name, long chip, int avatarId, int userId, string rank1)
	{
		m_number = number;
		m_name = name;
        m_Chip = chip;
        // The stored AvatarId is whatever GetAvatarModelId maps the given id to, not the raw
        // argument. This constructor leaves casinoGpPoint at 0.
        m_AvatarId = Singleton<ServerDataManager>.I.GetAvatarModelId(avatarId);
        m_UserId = userId;
        m_rank1 = rank1;
    }

    public OnlinePlayer(Dictionary<string, object> response)
    {
        // The short keys map as follows: num is the number, nm the name, c the chips, aId the
        // avatar, uid the user id, r1 the rank1 value and gp the casinoGpPoint. Missing values
        // fall back to what the Util parsers return, with 0 given as the int default.
        m_number = Util.ParseInt(response, "num", 0);
        m_name = Util.ParseString(response, "nm");
        m_Chip = Util.ParseLong(response, "c");
        // The avatar lookup happens only when aId is present; otherwise AvatarId stays 0 and the
        // manager is not called.
        if(response.ContainsKey("aId"))
        {
            m_AvatarId = Singleton<ServerDataManager>.I.GetAvatarModelId( Util.ParseInt(response, "aId", 0) );
        }
        m_UserId = Util.ParseInt(response, "uid", 0);
        m_rank1 = Util.ParseString(response, "r1");
        m_casinoGpPoint = Util.ParseInt(response, "gp", 0);
    }

    /// <summary>
    /// 名前
    /// </summary>
    public string name { get { return m_name; } }

	/// <summary>
	/// 番号
	/// </summary>
	public int number { get { return m_number; } }

    /// <summary>
    /// Chip is the only settable property, so a player's chip count can be updated in place after
    /// parsing.
    /// </summary>
    public long Chip { get { return m_Chip; } set { m_Chip = value; } }

    public int AvatarId { get { return m_AvatarId; } }

    public int UserId { get { return m_UserId; } }

    public string rank1 { get { return m_rank1; } }

    public int casinoGpPoint { get { return m_casinoGpPoint; } }

    /// <summary>
    /// プレイヤー一覧をパースする
    /// </summary>
    /// <returns></returns>
    public static List<OnlinePlayer> ParseOnlinePlayers(Dictionary<string, object> json, string paramName = "players")
    {
        // Returns an empty list when the key is missing or its value is not a List<object>.
        // Entries that are not dictionaries are skipped, so [ {..}, 5, {..} ] yields two players.
        var list = new List<OnlinePlayer>();

        if (!json.ContainsKey(paramName))
        {
            return list;
        }

        var players = json[paramName] as List<object>;
        if (players == null)
        {
            return list;
        }

        foreach (var player in players)
        {
            var ht = player as Dictionary<string, object>;
            if (ht == null)
            {
                continue;
            }
            list.Add(new OnlinePlayer(ht));
        }

        return list;
    }
}

/// <summary>
/// オンラインゲーム情報
/// </summary>
[Serializable]
public class OnlineGame
{

    public const int kSlotLiveGameId = 301;

    /// <summary>
    /// ゲーム開始表示場所フラグ
    /// </summary>
    public enum PlaceFlag
    {
        /// <summary>
        /// Bit values are used so the flags can be combined; for example, Casino | Vip equals 3.
        /// </summary>
        Casino = 1 << 0,
        Vip = 1 << 1,
    }

    public enum RoomLevel
    {
        None = 0,
        Low = 1,
        Middle = 2,
        High = 3,
    }

    public enum Type
    {
        None = 0,
        Roulette = 1,
        DrawPoker = 2,
        Slot = 3,
        Baccarat = 4,
        Reversi = 5,
        PutterGolf = 6,
        Blackjack = 7,
        TexasHoldEm = 8,
        FiveReels = 9,
        Daifugo = 10,
        SicBo = 11,
        /// <summary>
        /// Max takes the next implicit value, 12, right after SicBo = 11. The special entries from
        /// 94 upward lie outside that contiguous range.
        /// </summary>
        Max,
        FriendRoom = 94,
        FriendRoomJoin = 95,
        StatueGold = 96,
        StatueSilver = 97,
        StatueBronze = 98,
        Vip = 99,
        Top = 100,
        Tutorial = 101,
        TutorialBakara = 102,
    }

    /// <summary>
    /// ID
    /// </summary>
	[SerializeField]
    private int m_id;
	
    /// <summary>
    /// ID
    /// </summary>
    public int id
    {
        get { return m_id; }
    }

    /// <summary>
    /// ゲームのタイプ
    /// </summary>
	[SerializeField]
    private Type m_type;

    /// <summary>
    /// ゲームのタイプを取得
    /// </summary>
    public Type type { get { return m_type; } }
    
    /// <summary>
    /// イベントによって、一時的にタイプを変える
    /// </summary>
    public void SetType(Type type)
    {
        // This overwrites the parsed type with no copy kept, so every later read of type, and any
        // helper keyed by it, sees the replacement.
        m_type = type;
    }

    /// <summary>
    /// ルームランク
    /// </summary>
	[SerializeField]
	private RoomLevel m_roomLevel;
	
	/// <summary>
	/// ゲームのランク
	/// </summary>
	public RoomLevel roomLevel { get { return m_roomLevel; } }

	[SerializeField]
	private int m_unlockLevel;
	
	/// <summary>
	/// アンロックするレベル
	/// </summary>
	public int unlockLevel { get { return m_unlockLevel; } }

	/// <summary>
	/// VIPかどうか
	/// </summary>
	[SerializeField]
	private bool m_isVip;
	
	/// <summary>
	/// VIPかどうか
	/// </summary>
	public bool isVip { get { return m_isVip; } }

	/// <summary>
	/// Starts as an empty dictionary so parameters is non-null when the server sends no params.
	/// When params does arrive, the server's own dictionary object replaces this one.
	/// </summary>
	[SerializeField]
	private Dictionary<string, object> m_parameters = new Dictionary<string, object>();
	
	/// <summary>
	/// 引数
	/// </summary>
	public Dictionary<string, object> parameters { get { return m_parameters; } }


	[SerializeField]
	private int m_OpenEvent;

	// サーバー判断用
	public bool OpenEvent { get { return m_OpenEvent == 1; } }

	/// <summary>
	/// イベントがあるかどうか
	/// </summary>
	/// <returns></returns>
	public int GetEvent()
	{
		// Returns the raw event value. HasEventRoom, by contrast, tests that value for exactly 1.
		return m_event;
	}


	[SerializeField]
	private int m_friend;

	/// <summary>
	/// フレンドルームがあるかどうか
	/// </summary>
	/// <returns></returns>
	public bool HasFriendRoom()
	{
		return (m_friend == 1);
	}

	[SerializeField]
	private int m_event;
	
	/// <summary>
	/// イベントルームがあるかどうか
	/// </summary>
	/// <returns></returns>
	public bool HasEventRoom()
	{
		return (m_event == 1);
	}

    [SerializeField]
    private GameStartEffect m_gameStartEffect;

    public GameStartEffect gameStartEffect { get {return m_gameStartEffect; } }
    
	public static OnlineGame ParseOnlineGame(Dictionary<string, object> json)
	{
		// Every top-level key (id, type, unlockLv, params, open, effect) is optional. Absent ones
		// keep their defaults: 0, Type.None, RoomLevel.None, false, an empty parameters dictionary
		// and a null gameStartEffect.
		OnlineGame model = new OnlineGame ();

		if (json.ContainsKey ("id")) {
			model.m_id = Util.ParseInt (json, "id", 0);
		}

		if (json.ContainsKey ("type")) {
			// The cast is unchecked, so an unknown number such as 50 is stored as (Type)50. The
			// asset-name helpers then return empty for it.
			model.m_type = (Type)Util.ParseInt (json, "type", 0);
		}
		
		if (json.ContainsKey ("unlockLv")) {
			model.m_unlockLevel = Util.ParseInt (json, "unlockLv", 0);
		}

		if (json.ContainsKey ("params")) {
			var parms = json["params"] as Dictionary<string, object>;
			if (parms != null) {
				model.m_parameters = parms;
				// Level, friend, event and vip are read only from inside params, not from the top
				// level. A params dictionary without level leaves roomLevel at None.
				model.m_roomLevel = RoomLevel.None;
				if (parms.ContainsKey("level")) {
					model.m_roomLevel = (RoomLevel)Util.ParseInt (parms, "level", 0);
				}
				
				if (parms.ContainsKey("friend")) {
					model.m_friend = Util.ParseInt (parms, "friend", 0);
				}

				if (parms.ContainsKey("event")) {
					model.m_event = Util.ParseInt (parms, "event", 0);
				}
				
				if (parms.ContainsKey("vip")) {
					// The VIP flag is true only when the value is exactly 1.
					model.m_isVip = (Util.ParseInt (parms, "vip", 0) == 1);
				}
			}
		}

        if (json.ContainsKey ("open")) {
			model.m_OpenEvent = Util.ParseInt (json, "open", 0);
		}

        // The raw effect object is handed to GameStartEffect only when the key exists and its
        // value is non-null; otherwise gameStartEffect stays null.
        if (json.ContainsKey("effect") && json["effect"] != null ) {
                model.m_gameStartEffect = new GameStartEffect(json["effect"]);
        }
		return model;
	}

	public static string GetGameTypeToString(Type type)
	{
		// The localization key is built from the numeric enum value. For example, Type.Baccarat
		// looks up ONLINE_GAME_TYPE_4.
		string result = Util.GetString("ONLINE_GAME_TYPE_" + (int)type);
		return result;
	}
	
	public static string GetGameTypeToString(Type type, RoomLevel roomLevel)
	{
		string result = GetGameTypeToString(type);
		// For example, Roulette with Middle becomes the game name followed by the text for
		// ONLINE_GAME_ROOMLEVEL_2 in parentheses. RoomLevel.None leaves the plain name.
		if (roomLevel != RoomLevel.None) {
			result = string.Format("{0}({1})", result, Util.GetString(string.Format("ONLINE_GAME_ROOMLEVEL_{0}", (int)roomLevel)));
		}
		return result;
	}

	public static Sprite GetGameImage(Type type)
	{
		// Types with no asset name (None, Max, Top, Tutorial, TutorialBakara and any unlisted
		// number) return null before any lookup is made.
		var name = GetGameImageAssetName(type);
        if( string.IsNullOrEmpty(name) ) return null;
        return Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine.ToString(), name);
    }

    public static void LoadGameImage(Type type, Action<Sprite> callback)
    {
        var name = GetGameImageAssetName(type);
        // For unmapped types this returns without ever invoking the callback, so a caller waiting
        // on it receives nothing.
        if(string.IsNullOrEmpty(name)) return;
        Singleton<ResourceManager>.I.LoadAsync<Sprite>(
            AssetBundleLabel.Sprites__Machine.ToString(), name,
            (Sprite sprite) => {
                callback(sprite);
            }
        );
    }

	public static void LoadGameImage(Type type, AssetBundleLabel label, Action<Sprite> callback)
	{
		// Same as the overload above, except that the caller picks the bundle label instead of
		// Sprites__Machine.
		var name = GetGameImageAssetName(type);
		if(string.IsNullOrEmpty(name)) return;
		Singleton<ResourceManager>.I.LoadAsync<Sprite>(
			label.ToString(), name,
			(Sprite sprite) => {
				callback(sprite);
			}
		);
	}

    private static string GetGameImageAssetName(Type type)
    {
        // Vip and the three statue types all share the machine_vip image. The two friend-room
        // types each have their own icon.
        switch (type)
        {
            case Type.Roulette:
                return "machine_roulette";
            case Type.DrawPoker:
                return "machine_poker";
            case Type.Slot:
                return "machine_slot";
            case Type.Baccarat:
                return "machine_baccarat";
            case Type.PutterGolf:
                return "machine_puttergolf";
            case Type.Reversi:
                return "machine_reversi";
            case Type.Blackjack:
                return "machine_blackjack";
            case Type.TexasHoldEm:
                return "machine_texas";
            case Type.FiveReels:
                return "machine_fivereels";
            case Type.Daifugo:
                return "machine_daifugo";
            case Type.SicBo:
                return "machine_sicbo";
            case Type.Vip:
            case Type.StatueGold:
            case Type.StatueSilver:
            case Type.StatueBronze:
                return "machine_vip";
            case Type.FriendRoom:
                return "icon_friend";
            case Type.FriendRoomJoin:
                return "icon_friend_join";
        }

        return string.Empty;
    }

    /// <summary>
    /// ゲームのテキストイメージファイル取得
    /// Spineとして表記する場合は使わないこと
    /// </summary>
    public static Sprite GetGameTextImage(Type type, bool isEvent)
    {
        var name = GetGameTextImageAssetName(type);
        if (string.IsNullOrEmpty(name)) return null;
        // The name is suffixed only when isEvent is true. For example, Slot with isEvent true asks
        // for moji_slot_event.
        return Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__Machine.ToString(), name + ((isEvent == true) ? "_event" : string.Empty));
    }

    public static void LoadGameTextImage(Type type, Action<Sprite> callback)
    {
        var name = GetGameTextImageAssetName(type);
        if (string.IsNullOrEmpty(name)) return;
        // Unlike GetGameTextImage, this has no event variant and always requests the base name;
        // unmapped types return without calling back.
        Singleton<ResourceManager>.I.LoadAsync<Sprite>(
            AssetBundleLabel.Sprites__Machine.ToString(), name,
            (Sprite sprite) => {
                callback(sprite);
            }
        );
    }

    private static string GetGameTextImageAssetName(Type type)
    {
        // FiveReels maps to moji_vip_slot rather than a name of its own, each statue rank gets its
        // own numbered text, and both friend-room types share moji_friend.
        switch (type)
        {
            case Type.Roulette:
                return "moji_roulette";
            case Type.DrawPoker:
                return "moji_poker";
            case Type.Slot:
                return "moji_slot";
            case Type.Baccarat:
                return "moji_baccarat";
            case Type.PutterGolf:
                return "moji_puttergolf";
            case Type.Reversi:
                return "moji_reversi";
            case Type.Blackjack:
                return "moji_blackjack";
            case Type.TexasHoldEm:
                return "moji_texas";
            case Type.FiveReels:
                return "moji_vip_slot";
            case Type.Daifugo:
                return "moji_daifugo";
            case Type.SicBo:
                return "moji_sicbo";
            case Type.Vip:
                return "moji_vip";
            case Type.StatueGold:
                return "moji_vip_no1";
            case Type.StatueSilver:
                return "moji_vip_no2";
            case Type.StatueBronze:
                return "moji_vip_no3";
            case Type.FriendRoom:
            case Type.FriendRoomJoin:
                return "moji_friend";
        }

        return string.Empty;
    }


    /// <summary>
    /// ゲームの会話画像ファイル取得
    /// beta時点では運用しない
    /// </summary>
    public Sprite GetGameIconLarge(Type type)
    {
        return null;
    }
}

/// <summary>
/// オンラインゲームルーム情報
/// </summary>
[Serializable]
public class OnlineGameRoom
{
	/// <summary>
	/// プレイヤー一覧
	/// </summary>
	[SerializeField]
	public List<OnlinePlayer> players = new List<OnlinePlayer>();

    [SerializeField]
    private int m_id;

    /// <summary>
    /// Only the id and name are set here; players starts empty through its field initializer.
    /// </summary>
    public OnlineGameRoom(int id, string gameName)
    {
        m_id = id;
        m_gameName = gameName;
    }

    public int id
    {
        get { return m_id; }
    }

    [SerializeField]
    private string m_gameName;

    public string gameName
    {
        get { return m_gameName; }
    }
}
