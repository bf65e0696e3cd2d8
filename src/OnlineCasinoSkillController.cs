/*
 * Runs the casino-skill layer of an online game. It marks each player's skill aura as active,
 * inactive or hidden, and opens the local player's skill menu or info view. It also sends skill
 * use and cancel requests over the web socket, plays success effects, and parses skill fields from
 * server messages. Init must come first: before it, IsImplimented is false and Close and
 * SuccessSkillCoroutine do nothing, while the other instance methods would read a null controller
 * or mapping. The menu and info view are built lazily on first access. The skill that ShowMenu
 * stores in the info view is the one the Run, Cancel and passive requests later read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Online casino skill controller.
/// この中にあるものは基本的にカジノゲーム専用
/// とりあえずプライオリティは最低なので、大元は機能分散したい
/// </summary>
public class OnlineCasinoSkillController : MonoBehaviour
{
    /// <summary>
    /// Labels come from the AssetBundleLabel enum names through ToString, so renaming an enum
    /// member changes the bundle name requested.
    /// </summary>
    public static readonly List<string> s_preLoadAssetBundles = new List<string> {
        AssetBundleLabel.Effects__LimitedCasinoSkill__InGame.ToString(),
        AssetBundleLabel.Sprites__CasinoSkill__Common.ToString()
    };

    /// <summary>
    /// The Run plus Info set is what ShowMenu passes when the local player's skill is active.
    /// </summary>
    private static OnlineCasinoSkillButtons.Button[] s_activeButtonsOn = new OnlineCasinoSkillButtons.Button[] { OnlineCasinoSkillButtons.Button.Run, OnlineCasinoSkillButtons.Button.Info };
    /// <summary>
    /// Same layout with Cancel in place of Run.
    /// </summary>
    private static OnlineCasinoSkillButtons.Button[] s_activeButtonsOff = new OnlineCasinoSkillButtons.Button[] { OnlineCasinoSkillButtons.Button.Cancel, OnlineCasinoSkillButtons.Button.Info };
    private static OnlineCasinoSkillButtons.Button[] s_passiveButtons = new OnlineCasinoSkillButtons.Button[] { OnlineCasinoSkillButtons.Button.Info };
    private static OnlineCasinoSkillButtons.Button[] s_othersButtons = new OnlineCasinoSkillButtons.Button[] { OnlineCasinoSkillButtons.Button.Info };

    [SerializeField]
    private Camera m_camera2d;

    // effect
    [Serializable]
    protected class EffectPrefab : GameObjectPrefab<EffectType> { }

    /// <summary>
    /// The super variants are the base value plus 100, and each variant is picked by
    /// CasinoSkill.IsStrong in SuccessSkillCoroutine.
    /// </summary>
    public enum EffectType
    {
        SUCCESS_MINE = 1,
        SUCCESS_MINE_SUPER = 101,
        SUCCESS_OTHERS = 3,
        SUCCESS_OTHERS_SUPER = 103
    }

    [SerializeField]
    protected List<EffectPrefab> m_EffectPrefabs;
    /// <summary>
    /// Built in Init from the serialized prefab list, so it is null until Init runs.
    /// </summary>
    protected GameObjectMapping<EffectType, EffectPrefab> m_EffectMapping;
    [SerializeField]
    private UIPanel m_skillEffectPanel;
    [SerializeField]
    private Transform m_skillEffectParent;

    // menu
    [SerializeField]
    private UIPanel m_skilllMenuPanel;
    [SerializeField]
    private Transform m_skillMenuParent;

    private OnlineCasinoSkillButtons m_onlineCasinoSkillMenu;

    /// <summary>
    /// The first read creates the menu under m_skillMenuParent and attaches a depth helper once, so
    /// CloseMenu on a fresh controller also builds the menu.
    /// </summary>
    private OnlineCasinoSkillButtons onlineCasinoSkillMenu
    {
        get
        {
            if (m_onlineCasinoSkillMenu == null)
            {
                m_onlineCasinoSkillMenu = OnlineCasinoSkillButtons.Create(m_skillMenuParent);
                AddDepthHelper(m_onlineCasinoSkillMenu.gameObject, m_skilllMenuPanel);
            }
            return m_onlineCasinoSkillMenu;
        }
    }

    // info
    [SerializeField]
    private UIPanel m_skillInfoPanel;
    [SerializeField]
    private Transform m_skillInfoParent;

    private OnlineMyCasinoSkillView m_onlineCasinoSkillView;

    /// <summary>
    /// Created on first read without a depth helper; the same instance also holds the skill that
    /// the request methods check.
    /// </summary>
    private OnlineMyCasinoSkillView onlineCasinoSkillView
    {
        get
        {
            if (m_onlineCasinoSkillView == null)
            {
                m_onlineCasinoSkillView = OnlineMyCasinoSkillView.Create(m_skillInfoParent);
            }
            return m_onlineCasinoSkillView;
        }
    }


    private OnlineGameControllerAbstruct m_gameController;
    private ISkillGamePlayer m_targetGamePlayer;
    /// <summary>
    /// Keyed by user id, then by effect type, so each player gets one reusable instance per effect.
    /// Entries are only added here; HideSkillEffect just deactivates them.
    /// </summary>
    private Dictionary<int, Dictionary<EffectType, GameObject>> m_userEffectMapping = new Dictionary<int, Dictionary<EffectType, GameObject>>();

    /// <summary>
    /// True only after Init has received a non-null controller.
    /// </summary>
    public bool IsImplimented { get { return m_gameController != null; } }

    public void Init(OnlineGameControllerAbstruct gameController)
    {
        m_gameController = gameController;
        m_EffectMapping = new GameObjectMapping<EffectType, EffectPrefab>(m_EffectPrefabs);
    }

    public bool IsShow
    {
        // Reads the backing fields rather than the properties, so asking this does not create the
        // menu or view.
        get { return IsImplimented && ((m_onlineCasinoSkillMenu != null && m_onlineCasinoSkillMenu.IsShow) || (m_onlineCasinoSkillView != null && m_onlineCasinoSkillView.IsShow)); }
    }

    private bool isMe(ISkillGamePlayer gamePlayer)
    {
        // Compares seat numbers, not user ids.
        return gamePlayer.OnlinePlayer.number == m_gameController.myNumber;
    }

    public void Close()
    {
        // Guarded because CloseMenu and CloseInfo go through the lazy properties and would
        // otherwise build UI before Init.
        if (IsImplimented)
        {
            CloseMenu();
            CloseInfo();
        }
    }

    /// <summary>
    /// スキルのeffectを付ける
    /// </summary>
    /// <param name="gamePlayer"></param>
    public void UpdatePlayer(ISkillGamePlayer gamePlayer, bool isFriendRoom)
    {
        // Decision order: no skill, an invalid skill or a friend room hides both effects; a wrong
        // game type shows the inactive effect. An event-only skill is active only while the
        // current event targets it, and any other valid skill is active. A passive skill owned by
        // the local player then triggers RunPassiveSkill on every call, whichever effect was
        // chosen.
        Avatar avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(gamePlayer.OnlinePlayer.AvatarId);
        if (avatar.hasCasinoSkill)
        {
            CasinoSkill skill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
            if (skill.IsValid && !isFriendRoom)
            {
                if (skill.IsValidGameType(m_gameController.onlineGameType))
                {
                    if (skill.IsInEventSkill)
                    {
                        OnlineGameEvent ev = m_gameController.onlineGameEvent;
                        if (ev != null && ev.CheckEventTargetSkill(skill))
                        {
                            gamePlayer.ShowActiveSkillEffect(skill);
                            gamePlayer.HideDeactiveSkillEffect();
                        }
                        else
                        {
                            gamePlayer.ShowDeactiveSkillEffect();
                            gamePlayer.HideActiveSkillEffect();
                        }
                        if (skill.IsPassive && isMe(gamePlayer))
                        {
                            RunPassiveSkill();
                        }
                    }
                    else
                    {
                        gamePlayer.ShowActiveSkillEffect(skill);
                        gamePlayer.HideDeactiveSkillEffect();
                        if (skill.IsPassive && isMe(gamePlayer))
                        {
                            RunPassiveSkill();
                        }
                    }
                }
                else
                {
                    gamePlayer.ShowDeactiveSkillEffect();
                    gamePlayer.HideActiveSkillEffect();
                }
            }
            else
            {
                gamePlayer.HideActiveSkillEffect();
                gamePlayer.HideDeactiveSkillEffect();
            }
        }
        else
        {
            gamePlayer.HideActiveSkillEffect();
            gamePlayer.HideDeactiveSkillEffect();
        }
    }

    /// <summary>
    /// スキルボタンを表示する
    /// </summary>
    /// <param name="gamePlayer"></param>
    public void ShowMenu(ISkillGamePlayer gamePlayer)
    {
        m_targetGamePlayer = gamePlayer;
        // The thumbnail position is read before any check, and the target player is kept so
        // ShowInfo can place the view later.
        Vector3 thumbnailPosition = GetThumbnailPosition(gamePlayer);
        Avatar avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(gamePlayer.OnlinePlayer.AvatarId);
        if (avatar.hasCasinoSkill)
        {
            CasinoSkill skill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
            // Only the local player's own valid skill for this game type opens anything; tapping
            // another player does nothing.
            if (skill.IsValidGameType(m_gameController.onlineGameType) && skill.IsValid && isMe(gamePlayer))
            {
                // Event-only skills show nothing outside an event. A passive skill opens the info
                // view, an active one its menu.
                if (skill.IsInEventSkill && m_gameController.IsInOnlineGameEvent == false)
                {
                    // With IsInOnlineGameEvent false, an event-only skill opens neither menu nor
                    // info.
                    return; // イベント中のみ有効なスキル
                }
                else if (skill.IsPassive)
                {
                    ShowInfo();
                }
                else
                {
                    // An active skill's menu: Run and Info, on the player's thumbnail
                    onlineCasinoSkillView.SetCasinoSkill(skill);
                    onlineCasinoSkillMenu.Show(s_activeButtonsOn, thumbnailPosition);
                }
            }
        }
    }

    /// <summary>
    /// Goes through the property, so the menu is created if it does not exist yet.
    /// </summary>
    public void CloseMenu()
    {
        onlineCasinoSkillMenu.Close();
    }

    // 情報を表示
    private void ShowInfo()
    {
        Vector3 thumbnailPosition = GetThumbnailPosition(m_targetGamePlayer);
        // Only x and y follow the thumbnail; z keeps the view's own depth.
        onlineCasinoSkillView.transform.position = new Vector3(thumbnailPosition.x, thumbnailPosition.y, onlineCasinoSkillView.transform.position.z);
        onlineCasinoSkillView.Show(m_gameController.onlineGameEvent);
    }

    private void CloseInfo()
    {
        onlineCasinoSkillView.Close();
    }

    // パッシブスキルを使うリクエスト
    private void RunPassiveSkill()
    {
        // Sends only when the view already holds a passive skill that is valid for the current
        // game type.
        if (onlineCasinoSkillView.HasCasinoSkill && onlineCasinoSkillView.CasinoSkill.IsPassive && onlineCasinoSkillView.CasinoSkill.IsValidGameType(m_gameController.onlineGameType) && onlineCasinoSkillView.CasinoSkill.IsValid)
        {
            // The request carries the skill id and weight as strings, the same payload that
            // RunActiveSkill sends.
            Singleton<WebSocketManager>.I.Send("send", "skill",
                "skillId", onlineCasinoSkillView.CasinoSkill.id.ToString(),
                "weight", onlineCasinoSkillView.CasinoSkill.weight.ToString());
        }
    }

    //アクティブスキルを使うリクエスト
    private void RunActiveSkill()
    {
        if (onlineCasinoSkillView.HasCasinoSkill && !onlineCasinoSkillView.CasinoSkill.IsPassive && onlineCasinoSkillView.CasinoSkill.IsValidGameType(m_gameController.onlineGameType) && onlineCasinoSkillView.CasinoSkill.IsValid)
        {
            Singleton<WebSocketManager>.I.Send("send", "skill",
                "skillId", onlineCasinoSkillView.CasinoSkill.id.ToString(),
                "weight", onlineCasinoSkillView.CasinoSkill.weight.ToString());
            // The menu closes only when the request was sent; a failed check leaves it open.
            CloseMenu();
        }
    }

    //スキル情報の取消し
    private void CancelSkill()
    {
        // Unlike the run paths, IsValid is not required here, so a cancel can still be sent for an
        // invalidated active skill.
        if (onlineCasinoSkillView.HasCasinoSkill && !onlineCasinoSkillView.CasinoSkill.IsPassive && onlineCasinoSkillView.CasinoSkill.IsValidGameType(m_gameController.onlineGameType))
        {
            Singleton<WebSocketManager>.I.Send("send", "skillCancel");
            CloseMenu();
        }
    }

    public IEnumerator RunActiveSkillCoroutine(ISkillGamePlayer gamePlayer)
    {
        yield return null;
    }

    public IEnumerator CancelSkillCoroutine(ISkillGamePlayer gamePlayer)
    {
        yield return null;
    }

    private enum Sound
    {
        /// <summary>
        /// Cast to int and passed to SoundManager as its sound id.
        /// </summary>
        SUCCESS_SKILL = 182
    }


    /// <summary>
    /// For the local player, the own-success effect is loaded asynchronously, and the coroutine
    /// waits frame by frame until the load callback sets isLoaded before playing the sound. For
    /// other players, a cached effect is shown on their thumbnail for two seconds and then
    /// deactivated.
    /// </summary>
    public IEnumerator SuccessSkillCoroutine(ISkillGamePlayer gamePlayer)
    {
        if (IsImplimented)
        {
            Avatar avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(gamePlayer.OnlinePlayer.AvatarId);
            CasinoSkill skill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
            if (isMe(gamePlayer))
            {
                bool isLoaded = false;
                m_EffectMapping.LoadAsync(skill.IsStrong ? EffectType.SUCCESS_MINE_SUPER : EffectType.SUCCESS_MINE, (GameObject go) =>
                {
                    // The own effect is centred on the effect parent, not on the player's
                    // thumbnail.
                    Vector3 thumbnailPosition = m_skillEffectParent.transform.position;
                    AddDepthHelper(go, m_skillEffectPanel);
                    go.transform.position = new Vector3(thumbnailPosition.x, thumbnailPosition.y, go.transform.position.z);

                    go.SetActive(true);
                    isLoaded = true;
                }, m_skillEffectParent, Vector3.one);
                // Without this wait the sound would play before the effect appears.
                while (isLoaded == false)
                {
                    yield return null;
                }
                Singleton<SoundManager>.I.PlaySound((int)Sound.SUCCESS_SKILL);
            }
            else
            {
                EffectType effectType = skill.IsStrong ? EffectType.SUCCESS_OTHERS_SUPER : EffectType.SUCCESS_OTHERS;
                ShowSkillEffect(effectType, gamePlayer);
                Singleton<SoundManager>.I.PlaySound((int)Sound.SUCCESS_SKILL);
                yield return new WaitForSeconds(2);
                HideSkillEffect(effectType, gamePlayer);
            }
        }
    }

    public void Hide()
    {
        // HideAll on the mapping runs first, then Close shuts the menu and info view when
        // initialised.
        m_EffectMapping.HideAll();
        Close();
    }

    public void Dispose()
    {
        // Only UI that was actually created is destroyed; the null checks use the fields so
        // nothing new is built.
        m_EffectMapping.Dispose();
        if (m_onlineCasinoSkillMenu != null)
        {
            UnityEngine.Object.Destroy(m_onlineCasinoSkillMenu.gameObject);
        }
        if (m_onlineCasinoSkillView != null)
        {
            UnityEngine.Object.Destroy(m_onlineCasinoSkillView.gameObject);
        }
    }

    /// <summary>
    /// Returns false when a mouse release was consumed by the skill UI; otherwise it returns true
    /// only when no skill UI remains shown. Example: releasing on a button named "BtnSkillRun_1"
    /// splits to "BtnSkillRun", sends the active-skill request and returns false.
    /// </summary>
    public bool HandleTouchEvent()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Button tapped = Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera2d);
            if (tapped != null)
            {
            }
        }

        if (Input.GetMouseButton(0))
        {
        }

        if (Input.GetMouseButtonUp(0))
        {
            // While the info view is open, any release just closes it and skips button handling.
            if (m_onlineCasinoSkillView != null && onlineCasinoSkillView.IsShow)
            {
                onlineCasinoSkillView.Close();
                return false;
            }
            Button hitButton = Singleton<ButtonManager>.I.hitButton;
            if (hitButton != null)
            {
                // Only the part before the first underscore selects the action, so suffixed button
                // names map to the same case.
                string[] elements = hitButton.btnName.Split(new[] { '_' });
                switch (elements[0])
                {
                    case "BtnSkillInfo":
                        ShowInfo();
                        CloseMenu();
                        return false;
                    case "BtnSkillRun":
                        RunActiveSkill();
                        return false;
                    case "BtnSkillCancel":
                        CancelSkill();
                        return false;
                }
            }
            // A release on nothing, or on a button not matched above, closes the menu.
            CloseMenu();
        }
        return !IsShow;
    }

    protected Vector3 GetThumbnailPosition(ISkillGamePlayer gamePlayer)
    {
        return gamePlayer.ThumbnailTrans.position;
    }

    // プレイヤーにスキルエフェクトを付ける。
    protected void ShowSkillEffect(EffectType effectType, ISkillGamePlayer gamePlayer, bool isCenter = false)
    {
        // Defaults to the effect parent's position; only isCenter false moves the effect to the
        // player's thumbnail.
        Vector3 thumbnailPosition = m_skillEffectParent.transform.position;
        if (isCenter == false)
        {
            thumbnailPosition = GetThumbnailPosition(gamePlayer);
        }
        int userId = gamePlayer.OnlinePlayer.UserId;
        GameObject effect = null;

        // A second success for the same user and effect reuses the cached object instead of
        // instantiating another.
        if (m_userEffectMapping.ContainsKey(userId) && m_userEffectMapping[userId].ContainsKey(effectType))
        {
            effect = m_userEffectMapping[userId][effectType];
        }
        else
        {
            // New instances are registered and given a depth helper once, at creation.
            effect = m_EffectMapping.Instantiate(effectType, m_skillEffectParent, Vector3.one);
            if (!m_userEffectMapping.ContainsKey(userId))
            {
                m_userEffectMapping.Add(userId, new Dictionary<EffectType, GameObject>());
            }
            m_userEffectMapping[userId].Add(effectType, effect);
            AddDepthHelper(effect, m_skillEffectPanel);
        }
        // x and y come from the target position, while z keeps the effect's own depth.
        effect.transform.position = new Vector3(thumbnailPosition.x, thumbnailPosition.y, effect.transform.position.z);
        effect.SetActive(true);
    }

    protected void HideSkillEffect(EffectType effectType, ISkillGamePlayer gamePlayer)
    {
        int userId = gamePlayer.OnlinePlayer.UserId;
        // Does nothing if that effect was never shown for this user.
        if (m_userEffectMapping.ContainsKey(userId) && m_userEffectMapping[userId].ContainsKey(effectType))
        {
            GameObject effect = m_userEffectMapping[userId][effectType];
            effect.SetActive(false);
        }
    }

    // サムネイルに描画パネルを追加する
    protected void AddDepthHelper(GameObject obj, UIPanel panel)
    {
        // The component check stops a second helper being added when the same object passes
        // through here again.
        if (panel != null && obj.GetComponent<SyncNGUIDepthHelper>() == null)
        {
            SyncNGUIDepthHelper target = obj.AddComponent<SyncNGUIDepthHelper>();
            target.SetTarget(panel);
        }
    }

    public static KeyValuePair<int, int> ParseSkill(Dictionary<string, object> json)
    {
        // Key is the "num" field and value is "weight"; each defaults to 0 when absent.
        return new KeyValuePair<int, int>(Util.ParseInt(json, "num", 0), Util.ParseInt(json, "weight", 0));
    }

    /// <summary>
    /// Returns 0 when "num" is absent.
    /// </summary>
    public static int ParseSkillCancel(Dictionary<string, object> json)
    {
        return Util.ParseInt(json, "num", 0);
    }

    public static Dictionary<int, UserCasinoSkill> ParseUserCasinoSkills(Dictionary<string, object> json)
    {
        Dictionary<int, UserCasinoSkill> dic = new Dictionary<int, UserCasinoSkill>();
        // A missing "ucss" entry, or one that is not a dictionary, gives an empty result rather
        // than an error.
        if (!json.ContainsKey("ucss")) return dic;
        var dict1 = json["ucss"] as Dictionary<string, object>;
        if (dict1 == null) return dic;
        foreach (var pair in dict1)
        {
            // Keys are numeric strings; a key that int.Parse cannot read throws FormatException.
            int num = int.Parse(pair.Key);
            UserCasinoSkill skill = new UserCasinoSkill();
            skill.Parse(pair.Value as Dictionary<string, object>);
            dic.Add(num, skill);
        }
        return dic;
    }

    public static Dictionary<int, int> ParseResultCasinoSkills(Dictionary<string, object> json)
    {
        Dictionary<int, int> dic = new Dictionary<int, int>();
        // Same shape as ParseUserCasinoSkills, but under "rcss" and with plain weights as values.
        if (!json.ContainsKey("rcss")) return dic;
        var dict1 = json["rcss"] as Dictionary<string, object>;
        if (dict1 == null) return dic;
        foreach (var pair in dict1)
        {
            int num = int.Parse(pair.Key);
            // Convert.ToInt32 accepts numeric values boxed as other number types or as numeric
            // strings.
            int weight = Convert.ToInt32(pair.Value);
            dic.Add(num, weight);
        }
        return dic;
    }
}
