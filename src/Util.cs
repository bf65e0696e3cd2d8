/*
 * Gathers the game's static helpers on one MonoBehaviour: text and table lookups, Unix time stamps
 * and time formatting, animation and tween playback, prefab creation with caller-held caches,
 * conversion of values from string-keyed object dictionaries, random draws and small math. Two
 * places fill the static state the helpers share. The static constructor computes the epoch origin
 * and a first time stamp, and Awake copies the inspector-assigned lists and colours into static
 * fields that the lookup methods read, so those lookups need a Util Awake to have run first.
 * Instance finds or creates a component in the scene, giving coroutine helpers such as SetTimeOut
 * and PlayAnimation an object to run on. That component's Update keeps the cached time stamp
 * current.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Text.RegularExpressions;

/// <summary>
/// Unity3Dの雑多なメソッドを呼びだす
/// </summary>
public class Util : MonoBehaviour
{
    /// <summary>
    /// VIPリーグの定数
    /// </summary>
	public const string VIP_LEAGUE = "VIP";

    /// <summary>
    /// デフォルトリーグの定数
    /// </summary>
	public const string DEFAULT_LEAGUE = "G";

    /// <summary>
    /// チュートリアルのリーグの定数
    /// </summary>
    public const string TUTORIAL_LEAGUE = "ZZZ";

    /// <summary>
    /// Cache for the Instance getter. The getter searches the scene and creates a component only
    /// while this is null, and Unity's overloaded null check also counts a destroyed component as
    /// null.
    /// </summary>
    private static Util m_Instance;

    /// <summary>
    /// The epoch is midnight on 1970-01-01 UTC, held with an unspecified kind.
    /// </summary>
    private static readonly DateTime UnixTimeStampDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    /// <summary>
    /// Readonly, so only the static constructor assigns it. RefreshTimeStamp subtracts it from the
    /// current UTC ticks on every call.
    /// </summary>
    private static readonly long UnixTimestampOrigin;

	// 起動した時刻（アプリを起動してからの経過時間を取得するために使用する）
	private static DateTime m_startTime = DateTime.Now;

    // 現在時刻のUnixTimestamp(秒)
    public static long s_unixTimeStamp;

    // 茶色（文字情報）
    [SerializeField]
    private Color m_fontColorBrown;
    /// <summary>
    /// Static copy of the serialized colour. Awake fills it, and until a Util component has woken
    /// the fontColorBrown getter returns the default Color.
    /// </summary>
    private static Color m_staticFontColorBrown;

    // ゴールド
    [SerializeField]
    private Color m_fontColorMoney;
    /// <summary>
    /// Static copy of the serialized money colour, filled by Awake and read only through
    /// fontColorMoney.
    /// </summary>
    private static Color m_staticFontColorMoney;


    // 文字列 一覧
    [SerializeField]
    private GameStringList m_gameStringList = new GameStringList("GameStringList.tsv");
    /// <summary>
    /// Null until Awake copies the serialized list. GetString, and therefore GetStringFormat,
    /// FormatTime and LoginTime, dereference it without a check, so calling them before any Util
    /// Awake throws.
    /// </summary>
    private static GameStringList m_staticGameStringList = null;

    // チュートリアル操作 一覧
    [SerializeField]
    private TutorialList m_tutorialList = new TutorialList("TutorialList.tsv");
    /// <summary>
    /// Awake fills this, and SetupTutorialData can replace it later. GetTutorialData reads
    /// whichever list was assigned last.
    /// </summary>
    private static TutorialList m_staticTutorialList = null;

    // チュートリアル文字列 一覧
    [SerializeField]
    private SecretaryStringList m_tutorialStringList = new SecretaryStringList("TutorialStringList.tsv");
    /// <summary>
    /// Awake fills this, and SetupTutorialStringData can replace it. It feeds both
    /// GetTutorialString and GetTutorialAnimationKind.
    /// </summary>
    private static SecretaryStringList m_staticTutorialStringList = null;

    // 秘書文字列 一覧
    [SerializeField]
    private SecretaryStringList m_secretaryStringList = new SecretaryStringList("SecretaryStringList.tsv");
    /// <summary>
    /// Holds the secretary text and animation entries read by GetSecretaryString and
    /// GetSecretaryAnimationKind.
    /// </summary>
    private static SecretaryStringList m_staticSecretaryStringList = null;

    // 会話 一覧
    [SerializeField]
    private CharaTalkList m_charaTalkList = new CharaTalkList("CharaTalkList.tsv");
    /// <summary>
    /// Returned whole by GetCharaTalkList, so callers share this one list object.
    /// </summary>
    private static CharaTalkList m_staticCharaTalkList = null;

    // 会話文字列 一覧
    [SerializeField]
    private GameStringList m_charaTalkStringList = new GameStringList("CharaTalkStringList.tsv");
    /// <summary>
    /// A GameStringList kept apart from the general strings. GetCharaTalkString returns its values
    /// with no newline conversion.
    /// </summary>
    private static GameStringList m_staticCharaTalkStringList = null;
    
    // チャット データ
    [SerializeField]
    private OnlineChatParamList m_onlineChatParamList = new OnlineChatParamList("OnlineChatParamList.tsv");
    /// <summary>
    /// Searched linearly by GetOnlineChatParam and GetOnlineChatParamList rather than looked up by
    /// key.
    /// </summary>
    private static OnlineChatParamList m_staticOnlineChatParamList = null;

    static Util()
    {
        // The origin is stored as UTC ticks so that DateTime.UtcNow.Ticks minus it gives UTC
        // seconds since the epoch without converting every frame. The static constructor runs this
        // before RefreshTimeStamp, which needs the origin.
        UnixTimestampOrigin = UnixTimeStampDate.Ticks;
        // Gives s_unixTimeStamp a value as soon as the type initializes, so UnixTimestamp is
        // usable before any Update has run or when no component exists.
        RefreshTimeStamp();
    }

    //=========================================================================
    /// <summary>
    /// Utilのシングルトンインスタンス
    /// </summary>
    public static Util Instance
    {
        // Lazily resolves the component. An existing one in the scene is reused first, and only
        // when none exists is a new GameObject made.
        get
        {
            if (m_Instance == null)
            {
                // FindObjectOfType returns an active loaded component of this type, if there is
                // one.
                m_Instance = FindObjectOfType<Util>();
                
                if (m_Instance == null)
                {
                    // The new GameObject is named after the type, here "Util".
                    var obj = new GameObject(typeof(Util).Name);

                    // AddComponent runs Awake on the new component at once. The static lists and
                    // colours are then taken from this component's field initializers rather than
                    // from values set up in a scene.
                    m_Instance = obj.AddComponent<Util>();
                }
            }

            return m_Instance;
        }
    }


    //=========================================================================
    void Update() {
        // The cached stamp advances only while some Util component is enabled and updating.
        // Between frames it can lag real time by up to one frame.
        RefreshTimeStamp();
    }

    /// <summary>
    /// 現在時刻のUnixTimestamp(秒)を返す
    /// ※ただし、サーバーの時刻が取得できている場合はサーバーの時刻を使用する
    /// </summary>
    /// <returns>
    /// 現在時刻のUnixTimestamp(秒)
    /// </returns>
    public static long UnixTimestamp
    {
        get
        {
            // Prefers the server clock. HasInstance is checked first so that reading the time does
            // not touch ServerDataManager.I when no instance exists.
            if (ServerDataManager.HasInstance())
            {
                int serverNow = ServerDataManager.I.serverNow;

                // Zero or negative counts as "no server time yet", and the local UTC stamp is used
                // instead.
                if (0 < serverNow)
                {
                    return serverNow;
				}
            }

            return s_unixTimeStamp;
        }
    }


	//=========================================================================
	/// <summary>
	/// 起動してからの経過時間を秒単位で取得する
	/// </summary>
	public static int launchElapsedTime
	{
		get
		{
			// Both ends use local device time, and the cast truncates. For example, 2.9 s after
			// m_startTime gives 2. m_startTime is a static field initializer, so the count runs
			// from when this type was first initialized.
			return (int)(DateTime.Now - m_startTime).TotalSeconds;
		}
	}

    /// <summary>
    /// 現在時刻のUnixTimestamp(秒)を更新する
    /// </summary>
    private static void RefreshTimeStamp()
    {
        // Integer division truncates to whole seconds. Ticks are 100 ns units, so 15,000,000 ticks
        // past the origin gives 1.
        s_unixTimeStamp = (DateTime.UtcNow.Ticks - UnixTimestampOrigin) / TimeSpan.TicksPerSecond;
    }

    /// <summary>
    /// DateTime subtraction compares ticks and ignores Kind, so the unspecified-kind epoch acts as
    /// UTC once the argument has been converted to universal time.
    /// </summary>
    public static int ConvertDateTimeToTimeStamp(DateTime datetime)
    {
        // A DateTime of Local or Unspecified kind is read as device time and turned into UTC
        // seconds. The double-to-int cast truncates fractions.
        return (int)(datetime.ToUniversalTime() - UnixTimeStampDate).TotalSeconds;
    }


    //=====================================================
    public static Color fontColorBrown
    {
        get
        {
            return m_staticFontColorBrown;
        }
    }

    public static Color fontColorMoney
    {
        get
        {
            return m_staticFontColorMoney;
        }
    }

//=====================================================

    void Awake()
    {
        // Publishes this component's serialized data to the static fields that the static helpers
        // read. If several Util components wake, the last Awake wins.
        m_staticGameStringList = m_gameStringList;
        m_staticTutorialList = m_tutorialList;
        m_staticTutorialStringList = m_tutorialStringList;
        m_staticSecretaryStringList = m_secretaryStringList;

        m_staticFontColorBrown = m_fontColorBrown;
        m_staticFontColorMoney = m_fontColorMoney;

        m_staticOnlineChatParamList = m_onlineChatParamList;

        m_staticCharaTalkList = m_charaTalkList;
        m_staticCharaTalkStringList = m_charaTalkStringList;
    }
        

    // 整形済み時間
    public static string FormatTime(int sec)
    {
        // Shows at most two units: the largest non-zero unit, then the next non-zero one below it.
        // For 90061 s (1 d 1 h 1 min 1 s) the result is "1<day> 1<hour>", and the minutes and
        // seconds are dropped. For 86400 s the result is "1<day> 0<second>", and for 45 s it is
        // "45<second>". Unit labels come from GetString, so a missing label shows as its key.
        TimeSpan time = new TimeSpan(0, 0, sec);
        
        if (time.Days > 0)
        {
            if (time.Hours > 0)
            {
                return string.Format("{0}{1} {2}{3}", time.Days, GetString("UNIT_DAY"), time.Hours, GetString("UNIT_HOUR"));
            }
            else if ( time.Minutes > 0)
            {
                return string.Format("{0}{1} {2}{3}", time.Days, GetString("UNIT_DAY"), time.Minutes, GetString("UNIT_MINUTE"));
            }
            else
            {
                return string.Format("{0}{1} {2}{3}", time.Days, GetString("UNIT_DAY"), time.Seconds, GetString("UNIT_SECOND"));
            }
        }
        else if (time.Hours > 0)
        {
            if (time.Minutes > 0)
            {
                return string.Format("{0}{1} {2}{3}", time.Hours, GetString("UNIT_HOUR"), time.Minutes, GetString("UNIT_MINUTE"));
            }
            else
            {
                return string.Format("{0}{1} {2}{3}", time.Hours, GetString("UNIT_HOUR"), time.Seconds, GetString("UNIT_SECOND"));
            }
        }
        else if (time.Minutes > 0)
        {
            return string.Format("{0}{1} {2}{3}", time.Minutes, GetString("UNIT_MINUTE"), time.Seconds, GetString("UNIT_SECOND"));
        }
        else
        {
            return string.Format("{0}{1}", time.Seconds, GetString("UNIT_SECOND"));
        }
    }
    /// <summary>
    /// Returns only the largest non-zero unit. Here `hours` first holds the seconds left after
    /// whole days, and `minutes` holds whole hours. Later `hours` is reused for the seconds left
    /// after those hours, and `mins` holds whole minutes. Example: 7384 s gives days 0 and minutes
    /// 2, so the result is "2" plus FRIEND_LOGIN_TIME_HOURS. Example: 125 s gives mins 2, so the
    /// result is "2" plus FRIEND_LOGIN_TIME_MIN.
    /// </summary>
    public static string LoginTime(int sec)
    {
        Int32 days = Mathf.FloorToInt(sec / (60 * 60 * 24));
        Int32 hours = sec - (days * (60 * 60 * 24));
        Int32 minutes = Mathf.FloorToInt(hours / (60 * 60));
        if (days > 0)
        {
            return days + GetString("FRIEND_LOGIN_TIME_DAYS");
        }

        hours = hours - (minutes * (60 * 60));
        Int32 mins = Mathf.FloorToInt(hours / (60));
        if (minutes > 0)
        {
            return minutes + GetString("FRIEND_LOGIN_TIME_HOURS");
        }

        Int32 seconds = hours - (mins * (60));
        if (mins > 0)
        {
            return mins + GetString("FRIEND_LOGIN_TIME_MIN");
        }

        return seconds + GetString("FRIEND_LOGIN_TIME_SEC");
    }

    public static float PlayAnimation(Animation anime, Action onFinished = null)
    {
        // Rewinds every state on the component and sets it to forward speed, not only the default
        // clip, so an earlier reverse playback does not carry over.
        foreach (AnimationState state in anime)
        {
            state.time = 0;
            state.speed = 1;
        }
        Util util = Util.Instance;
        // The coroutine runs on the shared Util component. It keeps running after the caller is
        // disabled and stops only if that component's object goes away.
        util.StartCoroutine(util._PlayAnimation(anime, onFinished));
        // The returned duration is the default clip's length at normal speed, whichever states
        // were reset.
        return anime.clip.length;
    }

    private IEnumerator _PlayAnimation(Animation anime, Action onFinished = null)
    {
        // Play() with no name starts the default clip, using the time and speed set by the caller.
        anime.Play();
        if (onFinished != null)
        {
            // Waits in scaled time for one clip length. Reverse playback at speed -1 takes the
            // same time. Without a callback the coroutine ends right after Play.
            yield return new WaitForSeconds(anime.clip.length);
            onFinished();
        }
    }

    public static void SetStartAnimation(Animation anime)
    {
        // Rewinds only the default clip's state and neither plays nor changes its speed.
        anime[anime.clip.name].time = 0f;
    }

    public static float PlayBackAnimation(Animation anime, Action onFinished = null)
    {
        foreach (AnimationState state in anime)
        {
            // Each state starts at its end and runs backwards at speed -1, so the clip plays from
            // its last frame to its first.
            state.time = state.length;
            state.speed = -1;
        }
        Util util = Util.Instance;
        util.StartCoroutine(util._PlayAnimation(anime, onFinished));
        return anime.clip.length;
    }

    public static void PlayAnimationByName(Animation anime, string name)
    {
        // The name must match a state on this component. The indexer gives null for an unknown
        // name, and these assignments then throw.
        anime[name].time = 0;
        anime[name].speed = 1;
        anime.Play(name);
    }

    public static void PlayBackAnimationByName(Animation anime, string name)
    {
        // Mirrors PlayAnimationByName: it starts at the state's end with negative speed, so the
        // named clip plays backwards once.
        anime[name].time = anime[name].length;
        anime[name].speed = -1;
        anime.Play(name);
    }

    // 文字列の取得
    public static string GetString(string key)
    {
        // Found values have their literal backslash-n sequences turned into real newlines by
        // ReplaceNewLine.
        if (m_staticGameStringList.map.ContainsKey(key) == true)
        {
            var value = m_staticGameStringList.map[key];
            return Util.ReplaceNewLine(value);
        }

        // A missing key comes back unchanged, so an absent entry shows as its key instead of as
        // null.
        return key;
    }


    // 文字列＋パラメータ の取得
    public static string GetStringFormat(string key, params object[] values)
    {
        // The looked-up text is the format string. Example: a value "Won {0} chips" with 500 gives
        // "Won 500 chips". Text with stray braces, or fewer arguments than placeholders, makes
        // string.Format throw FormatException.
        return string.Format(GetString(key), values);
    }

    // チュートリアルデータのセットアップ
    public static void SetupTutorialData(TutorialList list)
    {
        // Replaces the list Awake assigned. Every later GetTutorialData call reads the new list.
        m_staticTutorialList = list;
    }

    // チュートリアルデータの取得
    public static List<TutorialList.TutorialAction> GetTutorialData(string key)
    {
        // Returns the stored list object itself, so changes a caller makes affect later lookups. A
        // missing key gives null.
        if (m_staticTutorialList.map.ContainsKey(key) == true)
        {
            return m_staticTutorialList.map[key];
        }

        return null;
    }

    // チュートリアル文字列データのセットアップ
    public static void SetupTutorialStringData(SecretaryStringList list)
    {
        // Replaces the tutorial text list for both GetTutorialString and GetTutorialAnimationKind.
        m_staticTutorialStringList = list;
    }

    // チュートリアル文字列データの取得
    public static string GetTutorialString(string key)
    {
        if (m_staticTutorialStringList.map.ContainsKey(key) == true)
        {
            // The text is returned as stored, with no newline conversion, unlike GetString and
            // GetSecretaryString.
            return m_staticTutorialStringList.map[key].text;
        }

        return null;
    }

    // チュートリアルアニメーション
    public static SecretaryCharaView.AnimationKind GetTutorialAnimationKind(string key)
    {
        if (m_staticTutorialStringList.map.ContainsKey(key))
        {
            return m_staticTutorialStringList.map[key].animationKind;
        }

        // StandLoop is the fallback animation for a missing key.
        return SecretaryCharaView.AnimationKind.StandLoop;
    }

    // 秘書文字列データの取得
    public static string GetSecretaryString(string key)
    {
        if (m_staticSecretaryStringList.map.ContainsKey(key) == true)
        {
            // "\\n" in C# is the two characters backslash and n, so this conversion matches
            // ReplaceNewLine.
            return m_staticSecretaryStringList.map[key].text.Replace("\\n", Environment.NewLine);
        }

        return null;
    }
    public static SecretaryCharaView.AnimationKind GetSecretaryAnimationKind(string key)
    {
        if (m_staticSecretaryStringList.map.ContainsKey(key))
        {
            return m_staticSecretaryStringList.map[key].animationKind;
        }

        // Same StandLoop fallback as the tutorial lookup.
        return SecretaryCharaView.AnimationKind.StandLoop;
    }

    /// <summary>
    /// マネーを文字列に変換する
    /// </summary>
    public static string GetMoneyString(long money)
    {
        // Plain digits with no digit grouping. FormatNumber is the grouped form.
        return money.ToString();
    }
    /// <summary>
    /// インゲームのチップを文字列に変換する
    /// </summary>
    public static string GetChipString(long chip)
    {
        return chip.ToString();
    }

    /// <summary>
    /// アバター(キャラ)をリゾート表示用にセットする
    /// </summary>
    public static void DisplayAvatarCharaForResort(int modelId)
    {
    }

    // 所有しているアバターのモデルID一覧
    public static List<string> GetAllCharaList()
    {
        // Model IDs as strings, in the order of ServerDataManager.I.avatars, with one entry per
        // avatar and duplicates kept.
        List<string> charaList = new List<string>();

        foreach (Avatar avatar in ServerDataManager.I.avatars)
        {
            charaList.Add(avatar.modelId.ToString());
        }

        return charaList;
    }

    // リゾートに設置している所有しているキャラのモデルID一覧
    public static List<string> GetResortCharaList()
    {
        List<string> charaList = new List<string>();

        foreach (Avatar avatar in ServerDataManager.I.avatars)
        {
            if (avatar.resort)
            {
                // Each placement flag is tested on its own. An avatar flagged for several places
                // appears in each matching list.
                charaList.Add(avatar.modelId.ToString());
            }
        }

        return charaList;
    }

    // ビーチに設置している所有しているキャラのモデルID一覧
    public static List<string> GetBeachCharaList()
    {
        List<string> charaList = new List<string>();

        foreach (Avatar avatar in ServerDataManager.I.avatars)
        {
            if (avatar.beach)
            {
                charaList.Add(avatar.modelId.ToString());
            }
        }

        return charaList;
    }

    // カジノに設置している所有しているキャラのモデルID一覧
    public static List<string> GetCasinoCharaList()
    {
        List<string> charaList = new List<string>();

        foreach (Avatar avatar in ServerDataManager.I.avatars)
        {
            if (avatar.casino)
            {
                charaList.Add(avatar.modelId.ToString());
            }
        }

        return charaList;
    }

    // ポーカーのディーラーに設定している所有しているキャラのモデルID一覧
    public static List<string> GetDealerCharaList()
    {
        List<string> charaList = new List<string>();

        foreach (Avatar avatar in ServerDataManager.I.avatars)
        {
            if (avatar.dealer)
            {
                charaList.Add(avatar.modelId.ToString());
            }
        }

        return charaList;
    }

    // ダイビングショップに設置している所有しているキャラのモデルID一覧
    public static List<string> GetDiverCharaList()
    {
        List<string> charaList = new List<string>();

        foreach (Avatar avatar in ServerDataManager.I.avatars)
        {
            if (avatar.diver)
            {
                charaList.Add(avatar.modelId.ToString());
            }
        }

        return charaList;
    }

    // 選択している待機アニメーション番号
    public static int GetSelectAnimNo(int modelId)
    {
        // The first avatar with a matching modelId wins, and its age field is returned as the
        // animation number.
        foreach (Avatar avatar in ServerDataManager.I.avatars)
        {
            if (avatar.modelId == modelId)
            {
                return avatar.age;
            }
        }

        // 1 is the fallback when no owned avatar has this model ID.
        return 1;
    }

    // バス待ち時間
    public static float GetBusWaitTime(int modelId)
    {
        foreach (Avatar avatar in ServerDataManager.I.avatars)
        {
            if (avatar.modelId == modelId)
            {
                // The first matching avatar's busWaitTime is returned. With no match the result is
                // 15.0f.
                return avatar.busWaitTime;
            }
        }

        return 15.0f;
    }

    // 建物に設置している所有しているキャラの情報一覧
    public static List<ResortCharaItem> GetResortCharaItem(int buidingId, bool great)
    {
        // Pure delegation to ServerDataManager.I, with the building ID and flag passed through
        // unchanged.
        return ServerDataManager.I.GetResortCharaItem(buidingId, great);
    }


    public static OnlineChatParamList.OnlineChatParam GetOnlineChatParam(int id)
    {
        // Matches on each entry's own id field rather than on the dictionary key. The first match
        // in enumeration order is returned, or null if none.
        foreach (var param in m_staticOnlineChatParamList.map)
        {
            if (param.Value.id == id)
            {
                return param.Value;
            }
        }

        return null;
    }


    public static List<OnlineChatParamList.OnlineChatParam> GetOnlineChatParamList(OnlineChat.Category category)
    {
        List<OnlineChatParamList.OnlineChatParam> result = new List<OnlineChatParamList.OnlineChatParam>();

        foreach (var param in m_staticOnlineChatParamList.map)
        {
			// Keeps a param when its category contains the enum value's ToString name. Results
			// follow the map's enumeration order, and an empty list means no match.
			if(param.Value.category.Contains(category.ToString()))
			{
	            result.Add(param.Value);
			}
        }

        return result;
    }
    
    /// <summary>
    /// 会話表示情報
    /// </summary>
    public static CharaTalkList GetCharaTalkList()
    {
        // Returns the shared static list, which is null before any Util Awake.
        return m_staticCharaTalkList;
    }
    public static string GetCharaTalkString(string key)
    {
        if (m_staticCharaTalkStringList.map.ContainsKey(key) == true)
        {
            // Returned as stored, with no newline conversion. A missing key gives null.
            return m_staticCharaTalkStringList.map[key];
        }

        return null;
    }


    /// <summary>
    /// gameObject を生成/取得する。すでに生成していたら生成したものを返す
    /// @brief リソースから GameObject を生成します。
    ///        生成した場合は, ローカルポジション, シェーダーの更新を行います。
    /// </summary>
    /// <param name="obj"> キャッシュ用のメンバ変数（必要か不明）</param>
    /// <param name="resObj"> 生成元のリソース</param>
    /// <param name="parent"> 子にする親</param>
    /// <param name="localPosition"> ローカルポジション（nullの時はリソースのポジションを採用）</param>
    /// <returns>生成した game object</returns>
    public static GameObject InstantiateGameObject(ref GameObject obj, GameObject resObj, Transform parent=null, Vector3? localPosition=null, bool refreshShader = false)
    {
        // A non-null cache returns early. Parent, position and shader are then left as they are.
        if( obj != null )
            return obj;

        obj = (GameObject)GameObject.Instantiate(resObj);
		// Records the prefab's local position before reparenting. Assigning transform.parent keeps
		// the world position and so changes localPosition, and restoring pos puts the original
		// offset back under the new parent.
		Vector3 pos = obj.transform.localPosition;
		
		if( parent != null )
			obj.transform.parent = parent;

		if( localPosition != null )
		{
            obj.transform.localPosition = localPosition.Value;
		}
        else
        {
            obj.transform.localPosition = pos;
        }

        // Optional step that re-resolves shaders on every renderer of the new object.
        if(refreshShader)
        {
            Util.RefreshShader(obj);
        }

        return obj;
    }

    /// <summary>
    /// gameObject を生成する、すでに生成していたら生成したものを返す
    /// @brief リソースから GameObject を生成します。<br>
    ///        生成した場合は, ローカルポジションの更新を行います。
    /// </summary>
    /// <param name="obj"> キャッシュ用のメンバ変数（必要か不明）</param>
    /// <param name="path"> リソースのパス</param>
    /// <param name="parent"> 子にする親</param>
    /// <param name="localPosition"> ローカルポジション（nullの時はリソースのポジションを採用）</param>
    /// <returns>生成した game object</returns>
    public static GameObject GetResourceGameObject(ref GameObject obj, string path, Transform parent=null, Vector3? localPosition=null)
    {
        // Checking the cache first skips the resource load entirely when an object already exists.
        if( obj != null )
            return obj;

		GameObject res = null;
		// res starts as null on every call, so GetResource always loads here. A path that loads
		// nothing passes null on to Instantiate, which then fails.
		GetResource(ref res, path);

        return InstantiateGameObject(ref obj, res, parent, localPosition);
    }

    /// <summary>
    /// オブジェクトを取得する、すでに生成していたら生成したものを返す
    /// </summary>
    public static T GetResourceObject<T>( ref T obj, string path, Transform parent = null, Vector3? localPosition = null ) where T : MonoBehaviour
    {
        // Returns the cached component unchanged when present.
        if( obj != null )
            return obj;

		GameObject res = null;
		GetResource(ref res, path);

        GameObject go = (GameObject)GameObject.Instantiate(res);
        // The component must be on the prefab's root, or obj is null and the transform access
        // below throws.
        obj = go.GetComponent<T>();

        // Unlike InstantiateGameObject, the local position is not restored after reparenting, so
        // the world position is kept unless localPosition is given.
        if( parent != null )
            obj.transform.parent = parent;

        if( localPosition != null )
            obj.transform.localPosition = localPosition.Value;

        return obj;
    }

    // リソースからオブジェクトを生成して返す
    public static T InstantiateResource<T>(string path) where T : MonoBehaviour
    {
        // リソースを取得し生成させる
        T res = ResourceManager.I.Load<T>(path);
        // Instantiating the component clones its whole GameObject and returns the matching
        // component on the clone.
        return (T)GameObject.Instantiate(res);
    }

    /// <summary>
    /// リソースを取得する。すでに取得していたらそのリソースを返す。
    /// @brief リソースを取得する 
    /// </summary>
    /// <param name="res"> キャッシュ用のメンバ変数</param>
    /// <param name="path"> リソースのパス</param>
    /// <returns>リソースオブジェクト</returns>
    public static T GetResource<T>(ref T res, string path) where T : UnityEngine.Object
    {
        // A non-null cache is returned without loading. A failed load leaves res null, so the next
        // call tries again.
        if (res != null)
            return res;

        res = ResourceManager.I.Load<T>(path);
        if (res == null)
        {
            return null;
        }
        return res;
    }

    /// <summary>
    /// prefab から GameObject を生成して返す
    /// </summary>
    /// <param name="prefab"> 生成元のプレハブ</param>
    /// <param name="parent"> 子にする親</param>
    /// <param name="position"> ワールドポジション（nullの時はローカルポジションを原点にする）</param>
    /// <returns>生成したオブジェクト</returns>
    public static T GetInstantiateObject<T>(T prefab, Transform parent = null, Vector3? position = null) where T : MonoBehaviour
    {
        // Instantiating the component clones its GameObject and yields the component on the copy.
        T component = (T)GameObject.Instantiate(prefab);
        Transform trans = component.transform;

        if (parent != null)
        {
            // Assigning parent keeps the clone's world position, and the steps below then override
            // it.
            trans.parent = parent;
        }

        if (position != null)
        {
            // A given position is in world space. Without one, the object sits at its parent's
            // origin.
            trans.position = position.Value;
        }
        else
        {
            trans.localPosition = Vector3.zero;
        }

        // Scale and rotation are always reset to identity, whatever the prefab had.
        trans.localScale = Vector3.one;
        trans.localRotation = Quaternion.identity;

        return component;
    }

    // prefab から GameObject を生成して返す
    public static GameObject GetInstantiateGameObject(GameObject prefab, Transform parent = null, Vector3? position = null)
    {
        // Same steps as GetInstantiateObject, applied to a plain GameObject prefab.
        GameObject component = (GameObject)GameObject.Instantiate(prefab);
        Transform trans = component.transform;

        if (parent != null)
        {
            trans.parent = parent;
        }

        if (position != null)
        {
            trans.position = position.Value;
        }
        else
        {
            trans.localPosition = Vector3.zero;
        }

        trans.localScale = Vector3.one;
        trans.localRotation = Quaternion.identity;

        return component;
    }

    /// <summary>
    /// オブジェクトを消す（MonoBehaviour用）
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="t"> 指定時間後に破棄 </param>
    public static void DestroyResourceObject<T>(ref T obj, float t=0.0f) where T : MonoBehaviour
    {
        // Unity's null check also treats an already destroyed object as null, so a repeat call
        // does nothing.
        if( obj == null )
            return;

        // Destroy is deferred to the end of the frame, or to t seconds later, and the whole
        // GameObject goes, not just the component.
        GameObject.Destroy(obj.gameObject, t);

        // The caller's reference is cleared at once, even though the object can live until the
        // deferred destroy.
        obj = null;
    }

    /// <summary>
    /// すぐ破棄する。
    /// </summary>
    /// <param name="obj"></param>
    public static void DestroyImmediateResourceObject<T>(ref T obj) where T : MonoBehaviour
    {
        if( obj == null )
            return;

		// Destroys the whole GameObject at once, within this call.
		GameObject.DestroyImmediate(obj.gameObject);
		
        obj = null;
    }

    /// <summary>
    /// SpriteRenderer を生成
    /// </summary>
    /// <param name="path"></param>
    /// <returns> 新しいスプライトレンダーオブジェクト </returns>
    public static SpriteRenderer InstantiateSpriteRenderer(string path)
    {
        // Every call loads the shared SpriteRenderer prefab, and the clone takes its sprite from
        // the given path.
        GameObject spriteResObj = ResourceManager.I.Load("Prefabs/Common/SpriteRenderer") as GameObject;
        SpriteRenderer obj = spriteResObj.GetComponent<SpriteRenderer>();

        SpriteRenderer spriteRenderer = GameObject.Instantiate(obj) as SpriteRenderer;

        // An empty or null path returns the clone with the prefab's own sprite.
        if (string.IsNullOrEmpty(path))
            return spriteRenderer;

        spriteRenderer.sprite = ResourceManager.I.Load<Sprite>(path);

        return spriteRenderer;
    }

    // アセットバンドルからスプライトレンダーを生成。
    public static SpriteRenderer InstantiateSpriteRendererAssetBundle(AssetBundleLabel label, string name)
    {
        // Same prefab as InstantiateSpriteRenderer. Only the sprite source differs:
        // AssetBundleManager, by label and name.
        GameObject spriteResObj = ResourceManager.I.Load("Prefabs/Common/SpriteRenderer") as GameObject;
        SpriteRenderer obj = spriteResObj.GetComponent<SpriteRenderer>();

        SpriteRenderer spriteRenderer = GameObject.Instantiate(obj) as SpriteRenderer;

        if (string.IsNullOrEmpty(name))
            return spriteRenderer;

        spriteRenderer.sprite = AssetBundleManager.I.Get<Sprite>(label, name);

        return spriteRenderer;
    }

    /// <summary>
    /// フォントの左端に位置を揃える
    /// </summary>
    /// <param name="spriteRenderer"></param>
    /// <param name="font"></param>
    public static void AjustSpriteToFontHead(ref SpriteRenderer spriteRenderer, ref exSpriteFont font)
    {
        // Commit runs first so that boundingRect reflects the current text before it is read.
        font.Commit();

        // Despite its name, this holds the full width scaled on x. It is halved in the position
        // formula.
        float halfSpriteWidth = spriteRenderer.sprite.bounds.size.x * spriteRenderer.transform.localScale.x;

        var position = spriteRenderer.transform.localPosition;
        // Moves the sprite half its width left of the text's left edge. Example: width 0.4 at
        // scale 2 gives 0.8; with font x 1.0 and boundingRect.x -0.5, the result is 1.0 - 0.5 -
        // 0.4 = 0.1. Only x changes.
        position.x = font.transform.localPosition.x + font.boundingRect.x - halfSpriteWidth / 2.0f;
        spriteRenderer.transform.localPosition = position;
    }

    /// <summary>
    /// 数値のカウントアップアニメーションを行います
    /// </summary>
    /// <param name="go"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="duration"></param>
    /// <param name="onUpdate"></param>
    /// <param name="onComplete"></param>
    public static void CountUpNumber(GameObject go,
                                     long start,
                                     long end,
                                     float duration = 3f,
                                     Action<long> onUpdate = null,
                                     Action onComplete = null)
    {
        // Tweens a fraction from 0 to 1 and maps it onto start..end.
        var time = duration;
        Action<float> _onUpdate = (float value) =>
        {
            if (onUpdate != null)
            {
                // Rounds up, so intermediate values never show below their exact point. Example:
                // start 100, end 200 at 0.505 gives 150.5, shown as 151. Lerp clamps the fraction,
                // so values stay between start and end.
                onUpdate(CeilToLong(Lerp(start, end, value)));
            }
        };

        Util.TweenValueTo(
           go,
           0,
           1,
           time,
           _onUpdate,
           onComplete);
    }

    /// <summary>
    /// iTweenの簡単なラッパメソッド（同じ処理を何回も書かないための簡易ヘルパメソッド）
    /// </summary>
    public static void TweenValueTo(GameObject go, float fromValue = 0, float toValue = 1, float duration = 1,
        Action<float> onUpdate = null, Action onComplete = null)
    {
        // Forwards to TweenValueToWithParam with no extra parameters.
        TweenValueToWithParam(go, fromValue, toValue, duration, onUpdate, onComplete, null);
    }


    /// <summary>
    /// パラメータつきiTweenの簡単なラッパメソッド（拡張して修正）
    /// </summary>
    public static void TweenValueToWithParam(GameObject go, float fromValue = 0, float toValue = 1, float duration = 1,
        Action<float> onUpdate = null, Action onComplete = null, Hashtable param = null)
    {
        // Wraps both callbacks so a null onUpdate or onComplete is skipped when the tween calls
        // them.
        var iTweenHash = iTween.Hash(
             "from", fromValue,
             "to", toValue,
             "time", duration,
             "onupdate", new Action<float>((value) =>
             {
                 if (onUpdate != null)
                 {
                     onUpdate(value);
                 }
             }),
             "oncomplete", new Action(() =>
             {
                 if (onComplete != null)
                 {
                     onComplete();
                 }
             })
             );

        // Extra entries overwrite same-named keys, so a caller can change any of from, to, time or
        // the callbacks, or add others such as easetype.
        if (param != null)
        {
            foreach (var key in param.Keys)
                iTweenHash[key] = param[key];
        }

        // iTween.Stop(go) ends every tween on the object, including scale tweens started by
        // PopupOpen or PopupClose, before the new one starts.
        iTween.Stop(go);
        iTween.ValueTo(go, iTweenHash);
    }

    public static int ConvertMiliSecondsToSeconds(int miliSeconds)
    {
        // Rounds up to whole seconds. 1 ms gives 1, 1000 gives 1, 1001 gives 2, and 0 gives 0.
        return Mathf.CeilToInt(miliSeconds / 1000f);
    }

    /// <summary>
    /// 数値変換して書式変換して整形
    /// </summary>
    public static string FormatNumber(long number)
    {
        // "#,0" groups thousands with the current culture's separator and always shows at least
        // one digit. 1234567 gives "1,234,567", and 0 gives "0".
        return number.ToString("#,0");
    }

    public static string FormatTextNumber(string hasNumText)
    {
        // Each run of digits is reformatted on its own. For example, "Win 12000 chips" becomes
        // "Win 12,000 chips". Runs are parsed as long.
        return Regex.Replace(hasNumText, @"\d+", (m) =>
        {
            // Leading zeros disappear, so "007" becomes "7". A run of digits too long for a long
            // makes Convert.ToInt64 throw OverflowException.
            return FormatNumber(Util.ConvertLong(m.Value));
        });
    }

    public static string ReplaceNewLine(string text)
    {
        // The verbatim @"\n" is a backslash followed by n, as stored in the text tables, not a
        // newline character.
        return text.Replace(@"\n", Environment.NewLine);
    }

    /// <summary>
    /// 抽選する
    /// </summary>
    public static bool DrawLots(int percent)
    {
        // The int overload excludes its upper bound, giving 0 to 99. percent 30 succeeds on 30 of
        // 100 draws; 0 or less never succeeds, and 100 or more always does.
        int randomNumber = UnityEngine.Random.Range(0, 100);

        return randomNumber < percent;
    }

    public static bool RandomWeight(int weight, int totalWeight = 100)
    {
        // The draw is 0 to totalWeight-1 and the comparison is inclusive. With weight 30 and total
        // 100, draws 0 through 30 return true.
        return UnityEngine.Random.Range(0, totalWeight) <= weight;
    }

    /// <summary>
    /// 指定した秒数後に指定した関数を実行する
    /// </summary>
    public static void SetTimeOut(float sec, Action func)
    {
        Util util = Util.Instance;
        // The coroutine belongs to the shared Util component, so func runs even if the caller's
        // object is gone.
        util.StartCoroutine(util._SetTimeOut(sec, func));
    }

    public static void SetTimeOut<T>(T script, float sec, Action func) where T:MonoBehaviour
    {
        Util util = Util.Instance;
        // The coroutine is started on script, so it stops when that script's object is destroyed
        // or deactivated. The null check also skips func if the script is destroyed just as the
        // wait ends.
        script.StartCoroutine(util._SetTimeOut(sec, new Action(()=>
        {
            if (script != null)
            {
                func();
            }
        })));
    }

    private IEnumerator _SetTimeOut(float sec, Action func)
    {
        // WaitForSeconds counts scaled time, so the delay stretches with Time.timeScale and does
        // not end while it is 0.
        yield return new WaitForSeconds(sec);
        func();
    }


    public static DateTime ParseDateTime(Dictionary<string, object> dic, string paramName)
    {
        // A missing key gives DateTime.MinValue, and so does a present null value through
        // Convert.ToDateTime. Strings are parsed with the current culture, and unparsable ones
        // throw.
        if (dic.ContainsKey(paramName) == false)
        {
            return DateTime.MinValue;
        }

        return Convert.ToDateTime(dic[paramName]);
    }

    /// <summary>
    /// 辞書型から文字列を取得します
    /// </summary>
    public static string ParseString(Dictionary<string, object> dic, string paramName)
    {
		// A missing key gives an empty string. A present value that is null or not a string gives
		// null through the `as` cast.
		if(dic.ContainsKey(paramName) == false)
		{
			return string.Empty;
		}
        return dic[paramName] as string;
    }

    /// <summary>
    /// 辞書型から整数を取得する
    /// @param defaultValue -1等にして、該当がなければ、処理を書いてください。
    ///                    デフォルトの引数を0にしているので、自信がないときは入れるといい
    /// </summary>
    public static int ParseInt(Dictionary<string, object> dic, string paramName, int defaultValue = 0)
    {
        // TryGetValue both tests and fetches the key in one lookup. Only a missing key gives
        // defaultValue; a present null converts to 0.
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return defaultValue;
        }
        
        // Convert.ToInt32 parses numeric strings and rounds doubles to the nearest even integer on
        // ties, so 2.5 gives 2 and 3.5 gives 4. Non-numeric text or values out of range throw.
        return ConvertInt(obj);
    }

    /// <summary>
    /// 辞書型から整数を取得する
    /// </summary>
    public static long ParseLong(Dictionary<string, object> dic, string paramName)
    {
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return 0L;
        }
        // Missing gives 0L. Present values follow Convert.ToInt64, where null gives 0 and bad text
        // throws.
        return ConvertLong(obj);
    }

    /// <summary>
    /// 辞書型からuintを取得する
    /// </summary>
    public static uint ParseUint(Dictionary<string, object> dic, string paramName)
    {
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return 0;
        }
        // Negative or too-large values make Convert.ToUInt32 throw OverflowException.
        return Convert.ToUInt32(obj);
    }

    /// <summary>
    /// 辞書型からブールを取得する
    /// </summary>
    public static bool ParseBoolean(Dictionary<string, object> dic, string paramName)
    {
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return false;
        }
        // Missing gives false. Present values follow ConvertBoolean.
        return ConvertBoolean(obj);
    }

    public static bool ConvertBoolean(object obj)
    {
        // Numbers convert as non-zero means true. Strings must be "true" or "false" in any case,
        // so "1" as a string throws FormatException.
        return Convert.ToBoolean(obj);
    }

    public static int ConvertInt(object obj)
    {
        return Convert.ToInt32(obj);
    }

    public static int ConvertInt(string obj, int fromBase)
    {
        // Parses text in the given base, so ("ff", 16) gives 255. The colour converters use this
        // for hex pairs.
        return Convert.ToInt32(obj, fromBase);
    }

    public static long ConvertLong(object obj)
    {
        // Shared by ParseLong, ConvertListLong and FormatTextNumber, so all three have the same
        // null and overflow behaviour.
        return Convert.ToInt64(obj);
    }

    /// <summary>
    /// 辞書型からfloatを取得する
    /// </summary>
    public static float ParseFloat(Dictionary<string, object> dic, string paramName)
    {
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return 0.0f;
        }
        // Strings are parsed with the current culture's decimal separator.
        return ConvertFloat(obj);
    }

    public static float ConvertFloat(object obj)
    {
        // Convert.ToSingle handles boxed numbers, and null gives 0.
        return Convert.ToSingle(obj);
    }

    public static Dictionary<string, object> ParseDictionary(Dictionary<string, object> dic, string paramName)
    {
        if (dic.ContainsKey(paramName) == false)
        {
            return null;
        }

        // Null both when the key is missing and when the value is not exactly this dictionary
        // type.
        return dic[paramName] as Dictionary<string, object>;
    }

    public static List<string> ParseListString(Dictionary<string, object> dic, string paramName)
    {
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return null;
        }

        // Only a List<object> value is accepted. Any other type gives null, as a missing key does.
        var list = obj as List<object>;
        if (list == null)
        {
            return null;
        }

        List<string> ret = new List<string>(list.Count);
        foreach (var e in list)
        {
            // A non-string element becomes a null entry, so the result keeps the source's count
            // and order.
            ret.Add(e as string);
        }

        return ret;
    }


    public static List<Dictionary<string, object>> ParseListDictionary(Dictionary<string, object> dic, string paramName)
    {
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return null;
        }

        var list = obj as List<object>;
        if (list == null)
        {
            return null;
        }

        List<Dictionary<string, object>> ret = new List<Dictionary<string, object>>(list.Count);
        foreach (var e in list)
        {
            // A non-dictionary element is added as null, keeping positions aligned with the source
            // list.
            var item = e as Dictionary<string, object>;

            ret.Add(item);
        }

        return ret;
    }

    public static List<int> ParseListInt(Dictionary<string, object> dic, string paramName)
    {
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return null;
        }

        // Missing key gives null. Otherwise every element goes through ConvertInt, and one bad
        // element throws for the whole list.
        return ConvertListInt(obj);
    }

    public static List<long> ParseListLong(Dictionary<string, object> dic, string paramName)
    {
        object obj = null;
        if (dic.TryGetValue(paramName, out obj) == false)
        {
            return null;
        }

        // Same pattern as ParseListInt, with long elements.
        return ConvertListLong(obj);
    }

    public static List<string> ConvertListString(object obj)
    {
        // Same as ParseListString without the dictionary lookup. Non-list input gives null.
        var list = obj as List<object>;
        if (list == null)
        {
            return null;
        }

        List<string> ret = new List<string>(list.Count);
        foreach (var e in list)
        {
            ret.Add(e as string);
        }

        return ret;
    }

    public static List<int> ConvertListInt(object obj)
    {
        var list = obj as List<object>;
        if (list == null)
        {
            return null;
        }

        List<int> ret = new List<int>(list.Count);
        foreach (var e in list)
        {
            // Each element is converted with Convert.ToInt32, so null elements become 0.
            ret.Add(Util.ConvertInt(e));
        }

        return ret;
    }

    public static List<long> ConvertListLong(object obj)
    {
        var list = obj as List<object>;
        if (list == null)
        {
            return null;
        }

        List<long> ret = new List<long>(list.Count);
        foreach (var e in list)
        {
            // Each element goes through Convert.ToInt64, and a null element becomes 0.
            ret.Add(Util.ConvertLong(e));
        }

        return ret;
    }

    /// <summary>
    /// オブジェクト名を階層で返してくれる
    /// 引数に深さを渡してやると、深さも表示してくれる
    /// </summary>
    public static string GetFullName(GameObject obj, int depth = 3)
    {
        string name = string.Empty;

        Transform tr = obj.transform;
        // Walks from the object toward the root and stops after depth transforms or at the root.
        // Example: "Button" under "Panel" under "Root", depth 3, gives "Button<Panel<Root". Depth
        // 0 gives an empty string.
        for (int i = 0; tr != null && i < depth; tr = tr.parent, i++)
        {
            if (string.IsNullOrEmpty(name))
            {
                name += tr.name;
            }
            else
            {
                name += "<" + tr.name;
            }
        }

        return name;
    }

    public static int GetCasinoExchangeRate()
    {
        // Straight delegation to the server data's exchange-rate object.
        return ServerDataManager.I.casinoChipExchangeRate.getChipExchangeRate();
    }

    public static void RefreshShader(GameObject gameObject)
    {
        // The `true` argument includes inactive children. Each renderer's shader is looked up
        // again by its own name and assigned to the shared material, which changes every object
        // using that material. Every renderer must have a sharedMaterial.
        foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sharedMaterial.shader = Shader.Find(renderer.sharedMaterial.shader.name);
        }
    }

    /// <summary>
    /// リーグのG～Pを返す
    /// </summary>
    public static string GetRankPrefix(string rank)
    {
        string prefix = string.Empty;
		// The tutorial check is an exact, case-sensitive match made before upper-casing, so only
		// "ZZZ" maps to "G" here.
		if (string.IsNullOrEmpty(rank)|| rank == TUTORIAL_LEAGUE)
		{
			prefix = "G";
		}
		else
		{
			prefix = rank.ToUpper();
			if (prefix != VIP_LEAGUE)
			{
				// Non-VIP ranks keep just their first letter after upper-casing, so "p3" gives
				// "P". VIP in any case stays "VIP".
				prefix = prefix.Substring(0, 1);
            }
		}
        return prefix;
    }

    /// <summary>
    /// リーグのアイコンの背景、フレームを読み込む
    /// </summary>
    public static void LoadAvatarFrame(string rank, AssetBundleLoadedSuccessCallback<Sprite> callback)
    {
        // The label enum's name is the bundle label and GetRankPrefix gives the asset name. The
        // failure handler is empty, so nothing here reacts to a failed load.
        ResourceManager.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__League_V63__Frame.ToString(),
                                            GetRankPrefix(rank),
                                            callback,
                                             new AssetBundleFailedCallback((error) =>
                                             {
                                             }));
    }

    /// <summary>
    /// リーグのアイコンの背景、フレームを読み込む
    /// </summary>
    public static void LoadAvatarBg(string rank, AssetBundleLoadedSuccessCallback<Sprite> callback)
    {
        // Same lookup as LoadAvatarFrame, against the background label.
        ResourceManager.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__League_V63__Bg.ToString(),
                                            GetRankPrefix(rank),
                                            callback,
                                             new AssetBundleFailedCallback((error) =>
                                             {
                                             }));
    }

    /// <summary>
    /// リーグのアイコンの背景、フレームを読み込むLarge
    /// </summary>
    public static void LoadAvatarBgLarge(string rank, AssetBundleLoadedSuccessCallback<Sprite> callback)
    {
        // Same lookup against the large-background label.
        ResourceManager.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__League_V63__BgLarge.ToString(),
                                            GetRankPrefix(rank),
                                            callback,
                                             new AssetBundleFailedCallback((error) =>
                                             {
                                             }));
    }

    /// <summary>
    /// リーグのフォントを読み込む
    /// </summary>
    public static void LoadLeagueFont(string rank, AssetBundleLoadedSuccessCallback<Sprite> callback)
	{
		// Unlike GetRankPrefix, the whole upper-cased rank is kept, so "p3" asks for "P3", while
		// empty or "ZZZ" asks for "G".
		string prefix = string.Empty;
		if (string.IsNullOrEmpty(rank)|| rank == TUTORIAL_LEAGUE)
		{
			prefix = "G";
		}
		else
		{
			prefix = rank.ToUpper();
		}
        ResourceManager.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineCasino__League_V63__Font.ToString(),
                                            prefix,
                                            callback,
                                             new AssetBundleFailedCallback((error) =>
                                             {
                                             }));
    }

    /// <summary>
    /// ゲームのランクを読み込む
    /// アセットバンドルに対応していない
    /// </summary>
    public static Sprite LoadRoomLevel(OnlineGame.RoomLevel roomLevel)
    {
        // The room level enum's integer value fills {0}, so a level with value 3 loads
        // "Sprites/OnlineCasino/roomlevel3".
        string path = "Sprites/OnlineCasino/roomlevel{0}";
        Sprite sprite = ResourceManager.I.Load<Sprite>(string.Format(path, (int)roomLevel));
        if (sprite == null)
        {
            // A missing sprite falls back to level 1. If that is missing too, the result is null.
            sprite = ResourceManager.I.Load<Sprite>(string.Format(path, 1));
        }

        return sprite;
    }

    /// <summary>
    /// リストをシャッフルした新しいリストを返す
    /// </summary>
    public static List<T> ShuffleList<T>(List<T> list)
    {
        // リストの作成
        List<T> workList = new List<T>();
        // Works on a copy, so the input list is never reordered.
        workList.AddRange(list);
        // 戻り値用
        List<T> toValue = new List<T>();
        // もともと配列にあるデータ数分取得
        for (int i = 0, n = list.Count; i < n; i++)
        {
            // Each step takes a uniformly random remaining element and removes it, so every
            // ordering is equally likely. RemoveAt shifts elements, costing time quadratic in the
            // list length.
            var index = UnityEngine.Random.Range(0, workList.Count);

            toValue.Add(workList[index]);
            workList.RemoveAt(index);
        }

        return toValue;
    }

    /// <summary>
    /// 子要素の名前から、子を探す（非アクティブの子も含む）
    /// </summary>
    public static Transform GetChildWithName(Transform node, string childName)
    {
        // The `true` argument includes inactive transforms. The result also contains node itself,
        // so a node named childName matches before any child.
        Transform[] childs = node.GetComponentsInChildren<Transform>(true);

        foreach (var child in childs)
        {
            // The first match in GetComponentsInChildren order wins when several descendants share
            // the name.
            if (child.name == childName)
                return child;
        }

        return null;
    }

    /// <summary>
    /// source カメラで見えている位置に合わせて、dest カメラ上の位置へ移動する
    /// ローカルの z 座標は元の値を保持する
    /// </summary>
    public static void CameraToCamera(Transform trans, Camera source, Camera dest)
    {
        // Same camera means the screen point would map back to the same place, so nothing is done.
        if (source == dest) return;

        // 変形元の位置を取得する
        float buf = trans.localPosition.z;

        // The screen point's z is the distance from the source camera. ScreenToWorldPoint reuses
        // it as the depth in front of the destination camera.
        Vector3 pos = source.WorldToScreenPoint(trans.position);
        Vector3 next = dest.ScreenToWorldPoint(pos);
        trans.position = next;
        // Restores the original local z, so only x and y follow the projection.
        trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, buf);
    }

    /// <summary>
    /// UI2DSprite のアスペクト比を直す
    /// 再表示するときにずれるようだ
    /// </summary>
    public static void AdjustUI2DSpriteSize(UI2DSprite ui2dSprite, float scale = 1.0f)
    {
        // Without a sprite there is nothing to size from, so the widget is left unchanged.
        Sprite sprite = ui2dSprite.sprite2D;
        if (sprite == null)
        {
            return;
        }
        // Uses the sprite's bounds in world units times scale, floored. For example, a bounds
        // width of 200.6 at scale 1 gives 200.
        ui2dSprite.SetDimensions(Mathf.FloorToInt(sprite.bounds.size.x * scale), Mathf.FloorToInt(sprite.bounds.size.y * scale));
    }

    public static void PopupOpen(GameObject go, Action onComplete = null)
    {
        // ScaleFrom starts at zero and animates back to the object's current local scale over 0.3
        // s. easeOutBack overshoots slightly before settling.
        iTween.ScaleFrom(go,
            iTween.Hash(
                "scale", Vector3.zero,
                "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack,
                "islocal", true,
                "oncomplete", new Action(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                })
            ));
    }

    public static void PopupClose(GameObject go, Action onComplete = null)
    {
        // Shrinks to zero local scale over 0.3 s. The object stays active at zero scale, and any
        // hiding is left to onComplete.
        iTween.ScaleTo(go,
            iTween.Hash(
                "scale", Vector3.zero,
                "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack,
                "islocal", true,
                "oncomplete", new Action(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                })
            ));
    }

    public static string GetErrorCodeString(NetworkErrorCode errorCode, string errorString)
    {
        // The numeric code is zero-padded to eight digits and placed in {0}. Code 404 gives
        // "00000404".
        return string.Format(errorString, ((int)errorCode).ToString("D8"));
    }

    /// <summary>
    /// 1フレーム当たりの処理時間
    /// </summary>
    public static float OneFrameTime
    {
        get
        {
            // A targetFrameRate of 60 gives about 0.0167 s. When no target is set, Unity reports
            // -1, and the result is then -1.
            return 1.0f / Application.targetFrameRate;
        }
    }

    /// <summary>
    /// 命名規則 1, 2, 3,.. という規則の GameObject
    /// </summary>
    public static void RandomActivateObject(GameObject obj)
    {
        // Looks for direct children named "1", "2" and so on up to "10", stopping at the first
        // missing number. Children after a gap are never touched.
        List<Transform> list = new List<Transform>();
        for (int i = 1; i <= 10; ++i)
        {
            Transform secretaryTrans = obj.transform.Find(i.ToString());
            if (secretaryTrans == null)
            {
                break;
            }
            // 子オブジェクトは一旦すべて非表示にする
            secretaryTrans.gameObject.SetActive(false);
            // Every child found is hidden first, so exactly one ends up active after the random
            // pick.
            list.Add(secretaryTrans);
        }
        if (list.Count > 0)
        {
            // ランダムに1体だけ表示
            list[UnityEngine.Random.Range(0, list.Count)].gameObject.SetActive(true);
        }
    }

    static readonly long s_hardwarePhysicalLowMemory = 536870912L;  // 0.5GB未満はlowMemoryとして扱う。

    public static bool IsHardwarePhysicalLowMemory()
    {
        // The platform query's error value is treated as not low on memory.
        long hardwarePhysicalMemory = Native.getHardwarePhysicalMemory();
        if (hardwarePhysicalMemory == Native.HARDWARE_PHYSICAL_MEMORY_ERROR)
        {
            return false;
        }

        // A strict comparison in bytes: memory exactly at the threshold does not count as low.
        return (hardwarePhysicalMemory < s_hardwarePhysicalLowMemory);
    }

    //  6桁の16進数の文字列を Color に変換する
    public static Color ConvertToColor(string str)
    {
        // Strings shorter than six characters give white. Only the first six characters are read,
        // and a leading '#' shifts the pairs so parsing fails.
        if (str.Length < 6)
        {
            return Color.white;
        }

        float r = ConvertInt(str.Substring(0, 2), 16);
        float g = ConvertInt(str.Substring(2, 2), 16);
        float b = ConvertInt(str.Substring(4, 2), 16);

        // Each byte is scaled to 0..1; "FF8000" gives red 1, green about 0.502, blue 0. Alpha is
        // left at the Color default of 1.
        return new Color((r / 255.0f), (g / 255.0f), (b / 255.0f));
    }

    //  8桁の16進数の文字列を Color に変換する
    public static Color ConvertToColorWithAlpha(string str)
    {
        // Needs eight characters and reads the alpha from the fourth hex pair.
        if (str.Length < 8)
        {
            return Color.white;
        }

        float r = ConvertInt(str.Substring(0, 2), 16);
        float g = ConvertInt(str.Substring(2, 2), 16);
        float b = ConvertInt(str.Substring(4, 2), 16);
        float a = ConvertInt(str.Substring(6, 2), 16);

        return new Color((r / 255.0f), (g / 255.0f), (b / 255.0f), (a / 255.0f));
    }

    public static Vector3 ToConvertNan(Vector3 vector)
    {
        // Vector3 is a struct, so only the local copy is changed and returned. Infinities are not
        // NaN and pass through unchanged.
        if (float.IsNaN(vector.x))
        {
            vector.x = 0.0f;
        }

        if (float.IsNaN(vector.y))
        {
            vector.y = 0.0f;
        }

        if (float.IsNaN(vector.z))
        {
            vector.z = 0.0f;
        }

        return vector;
    }

    /// <summary>
    /// long 同士で比較して小さい方を返す
    /// </summary>
    public static long Min(long a, long b)
    {
        // On a tie a is returned.
        if (a <= b)
        {
            return a;
        }
        else
        {
            return b;
        }
    }
    /// <summary>
    /// long 同士で比較して大きい方を返す
    /// </summary>
    public static long Max(long a, long b)
    {
        // On a tie a is returned, matching Min.
        if (a >= b)
        {
            return a;
        }
        else
        {
            return b;
        }
    }

    public static long CeilToLong(double f)
    {
        // Rounds toward positive infinity: 2.1 gives 3 and -2.1 gives -2. CountUpNumber relies on
        // this.
        return (long)Math.Ceiling(f);
    }

    public static long FloorToLong(double f)
    {
        // Rounds toward negative infinity: 2.9 gives 2 and -2.1 gives -3.
        return (long)Math.Floor(f);
    }

    public static long RoundToLong(double f)
    {
        // Math.Round rounds ties to even, so 2.5 gives 2 and 3.5 gives 4.
        return (long)Math.Round(f);
    }

    public static double Lerp(double from, double to, float t)
    {
        // t is clamped to 0..1 before use. From 100 to 200, t 0.25 gives 125 and t 1.5 gives 200.
        return from + (to - from) * Mathf.Clamp01(t);
    }
}
