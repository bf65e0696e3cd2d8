/*
 * Drives a ranking overlay for an online game: a panel view and, for live and grand prix rankings,
 * a top list view, selected by m_viewType. CreateGameRankingView loads the prefab and calls Init,
 * which resets every panel and list. Init also switches to grand prix mode when the game is in a
 * running win ranking. StartLiveRanking and EndLiveRanking change mode, and ChangeRankingView then
 * activates only the panel and list that match m_viewType. Panel and list data come from
 * NetworkManager GET requests whose paths follow m_viewType. The list response is cached and
 * reused until the reflesh flag is set again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

public class GameRankingView : MonoBehaviour
{
    /// <summary>
    /// Chooses which panel and list view are active and which request paths are used.
    /// </summary>
    public enum RankingViewType
    {
        Slot,
        LiveRanking,
        CasinoGrandPrix,
    }

    [SerializeField] private UICamera m_UiCamera;

    [SerializeField] private GamePanelViewBase m_slotPanelView;
    [SerializeField] private LiveRankingPanelView m_liveRankingPanelView;
    [SerializeField] private CasinoGrandPrixPanelView m_casinoGpPanelView;

    [SerializeField] private LiveRankingListView m_liveRankingListView;
    [SerializeField] private CasinoGrandPrixRankingListView m_casinoGpRankingListView;

    [SerializeField] private GameObject m_background;

    private int m_gameId;
    private OnlineGame.Type m_gameType = OnlineGame.Type.Slot;
    private int m_eventState;
    /// <summary>
    /// Set only while a live ranking runs; its gameId is sent as the id parameter and its times
    /// fill in missing panel fields.
    /// </summary>
    private OnlineGameControllerAbstruct.LiveRankingInfo m_liveRankingInfo;

    /// <summary>
    /// Starts as LiveRanking; Init may change it to CasinoGrandPrix, and ChangeRankingView to Slot.
    /// </summary>
    private RankingViewType m_viewType = RankingViewType.LiveRanking;
    /// <summary>
    /// While false, both request methods return at once and SetListVIewRefleshFlag is ignored.
    /// </summary>
    private bool m_isRankingNow = false;

    /// <summary>
    /// While set, the local user's list entry is taken from the panel's own row and the list is
    /// re-sorted.
    /// </summary>
    private bool m_listViewUpdateLock = false;
    /// <summary>
    /// When set, the next list refresh requests new data instead of reusing m_listViewResponse.
    /// </summary>
    private bool m_listViewRefleshFlag = false;

    /// <summary>
    /// Whether the last press hit a button; HandleTouchEvent keeps returning it until the next
    /// press.
    /// </summary>
    private bool m_isHandle;
    /// <summary>
    /// Last list response, reused by RefleshListViewRanking while no refresh is pending.
    /// </summary>
    private Dictionary<string, object> m_listViewResponse = null;

    public event Action<RankingPlayerBase> OnTouchPanelPlayer;
    public event Action<RankingPlayerBase> OnTouchListViewPlayer;

    public int gameId
    {
        get { return m_gameId; }
    }

    public OnlineGame.Type gameType
    {
        get { return m_gameType; }
    }

    public int eventState
    {
        get { return m_eventState; }
    }

    public int liveRankingEventId
    {
        // Returns 0 when no live ranking is active; this value is sent as id in every request.
        get { return m_liveRankingInfo != null ? m_liveRankingInfo.gameId : 0; }
    }

    public static GameRankingView CreateGameRankingView(OnlineGame.Type type, Transform parent, int gameId, int eventState)
    {
        GameRankingView result = null;
        // Init runs right away because it gives each panel view its owner and hides them before
        // any other call.
        Util.GetResourceObject<GameRankingView>(ref result, "Prefabs/View/Casino/GameRankingView", parent);
        result.Init(type, gameId, eventState);
        return result;
    }

    private void Init(OnlineGame.Type type, int gameId, int eventState)
    {
        // init
        transform.Initialize();

        // set gameId
        m_gameId = gameId;
        m_gameType = type;

        // set env
        m_eventState = eventState;

        // re-set gameId
        if (m_gameType == OnlineGame.Type.Slot && m_eventState == 0)
        {
            m_gameId = 301;
        }

        // init panelview
        m_slotPanelView.Init(this);
        // Each panel starts inactive; ChangeRankingView or the grand prix branch below activates
        // one.
        m_slotPanelView.gameObject.SetActive(false);

        m_casinoGpPanelView.Init(this);
        m_casinoGpPanelView.gameObject.SetActive(false);

        m_liveRankingPanelView.Init(this);
        m_liveRankingPanelView.gameObject.SetActive(false);

        // reset listview
        m_liveRankingListView.Reset();
        m_casinoGpRankingListView.Reset();

        // hide background
        m_background.SetActive(false);

        // set UiCamera depth
        m_UiCamera.camera.depth = CustomCameraDepth.OnlineGameRankingViewDepth;

        // set transform position
        transform.localPosition = CustomViewPosition.OnlineGameRankingViewPosition;

        // A game of the running grand prix ranks its players by their points in it, until a live ranking starts
        WinRankingState winRanking = ServerDataManager.I.winRankingState;
        // Grand prix mode needs the ranking not termed, a state object present, and this game id
        // in its game state list.
        if (!ServerDataManager.I.winRankingTermed && winRanking != null && winRanking.gameStateList.Exists(x => x.gameId == m_gameId))
        {
            m_isRankingNow = true;
            m_viewType = RankingViewType.CasinoGrandPrix;
            m_casinoGpPanelView.gameObject.SetActive(true);
            m_casinoGpPanelView.ActiveTop30(true);
            // m_isRankingNow and m_viewType are set first, since the request is skipped without
            // the flag and its path follows the view type.
            RefleshPanelRanking();
        }
    }

    // set panel ui
    public void SetSlotPanelUI(AssetBundleLabel label, string tabAssetName, string windowAssetName)
    {
        // GET Tab
        var tabTransform = m_slotPanelView.transform.Find("Information/Tab/Image");
        // A missing child or sprite component is skipped, so the tab and the window are set
        // independently.
        if (tabTransform != null)
        {
            var img = tabTransform.GetComponent<CasinoUI2DSprite>();
            if (img != null)
            {
                img.SetAssetBundle(label, tabAssetName);
            }
        }

        // GET Window
        var windowTransform = m_slotPanelView.transform.Find("Information");
        if (windowTransform != null)
        {
            var img = windowTransform.GetComponent<CasinoUI2DSprite>();
            if (img != null)
            {
                img.SetAssetBundle(label, windowAssetName);
            }
        }
    }

    /// <summary>
    /// The state is set before the panel request so it carries the live event id and the response
    /// handler can fill in time fields. The reflesh flag, which needs m_isRankingNow, makes the
    /// next list open request new data.
    /// </summary>
    public void StartLiveRanking(OnlineGameControllerAbstruct.LiveRankingInfo liveRankingInfo)
    {
        m_isRankingNow = true;
        m_liveRankingInfo = liveRankingInfo;
        m_liveRankingPanelView.ActiveTop30(true);
        m_viewType = RankingViewType.LiveRanking;

        RefleshPanelRanking();
        SetListVIewRefleshFlag(true);
        ChangeRankingView();
    }

    /// <summary>
    /// After clearing live state, ChangeRankingView switches slot and five-reel games to the slot
    /// view; for other game types m_viewType stays LiveRanking.
    /// </summary>
    public void EndLiveRanking()
    {
        m_isRankingNow = false;
        m_liveRankingInfo = null;
        m_liveRankingPanelView.Reset();
        m_liveRankingPanelView.ActiveTop30(false);
        ChangeRankingView();
    }

    public void SetListViewUpdateLock(bool isLock)
    {
        m_listViewUpdateLock = isLock;
    }

    /// <summary>
    /// Ignored while no ranking runs, leaving the previous flag value in place.
    /// </summary>
    public void SetListVIewRefleshFlag(bool isReflesh)
    {
        if (m_isRankingNow == true)
        {
            m_listViewRefleshFlag = isReflesh;
        }
    }

    /// <summary>
    /// When isShowPanel is false, it takes the open state of the slot or live panel active before
    /// the switch. That way a panel that was open is shown again in the new mode.
    /// </summary>
    public void ChangeRankingView(bool isShowPanel = false)
    {
        if (m_isRankingNow == false)
        {
            if (m_gameType == OnlineGame.Type.Slot || m_gameType == OnlineGame.Type.FiveReels)
            {
                m_viewType = RankingViewType.Slot;
                m_background.SetActive(false);
            }
        }

        if (isShowPanel == false)
        {
            if (m_slotPanelView.gameObject.activeSelf)
            {
                isShowPanel = m_slotPanelView.isOpen;
            }
            else if (m_liveRankingPanelView.gameObject.activeSelf)
            {
                isShowPanel = m_liveRankingPanelView.isOpen;
            }
        }

        // Exactly one panel ends up active; of the list views only the live one follows the view
        // type here.
        m_slotPanelView.gameObject.SetActive(m_viewType == RankingViewType.Slot);
        m_liveRankingPanelView.gameObject.SetActive(m_viewType == RankingViewType.LiveRanking);
        m_casinoGpPanelView.gameObject.SetActive(m_viewType == RankingViewType.CasinoGrandPrix);

        m_liveRankingListView.gameObject.SetActive(m_viewType == RankingViewType.LiveRanking);

        // ShowPanel returns early if the now active panel is already open.
        if (isShowPanel == true)
        {
            ShowPanel();
        }
    }

    // only Casino slot
    public void ChangeRatePanel(Sprite ratePanel)
    {
        // Does nothing unless the slot panel has an Information/PayTable child with a UI2DSprite.
        var rateTransform = m_slotPanelView.transform.Find("Information/PayTable");
        if (rateTransform != null)
        {
            var sprite = rateTransform.GetComponent<UI2DSprite>();
            if (sprite != null)
            {
                sprite.sprite2D = ratePanel;
            }
        }
    }

    /// <summary>
    /// Polls mouse input on each call: a press records through the raycast whether it hit a button,
    /// and a release acts on ButtonManager's hit button. A true result means the press hit a button
    /// or the list view is open.
    /// </summary>
    public bool HandleTouchEvent()
    {
        if (Input.GetMouseButtonDown(0))
            m_isHandle = ButtonManager.I.Raycast(Input.mousePosition, m_UiCamera.camera) != null;

        if (Input.GetMouseButtonUp(0))
        {
            Button button = ButtonManager.I.hitButton;

            if (button != null)
            {
                switch (button.btnName)
                {
                    // Ranking Button
                    case "Ranking":
                        // Toggles the active panel; with no active panel neither call does
                        // anything.
                        if (IsPanelOpen() == false)
                            ShowPanel();
                        else
                            HidePanel();
                        break;

                    // Top30 Button
                    case "Top30":
                        if (IsListViewOpen() == false)
                            ShowListView();
                        else
                            HideListView();
                        break;

                    // close Button
                    case "Close":
                        HideListView();
                        break;

                    // Panel Player
                    case "PanelPlayer":
                        // The button sits on a child of the player row, so the row is read from
                        // its parent; without a row or a listener, not even the sound plays.
                        var panelPlayer = button.transform.parent.GetComponent<RankingPlayerBase>();
                        if (panelPlayer != null && this.OnTouchPanelPlayer != null)
                        {
                            Singleton<SoundManager>.I.PlaySound((Int32)SoundId.SE_1002_IRO_OK_ON, false, false, 1.0f);
                            this.OnTouchPanelPlayer(panelPlayer);
                        }
                        break;

                    // ListView Player
                    case "ListViewPlayer":
                        var listViewPlayer = button.transform.parent.GetComponent<RankingPlayerBase>();
                        if (listViewPlayer != null && this.OnTouchListViewPlayer != null)
                        {
                            Singleton<SoundManager>.I.PlaySound((Int32)SoundId.SE_1002_IRO_OK_ON, false, false, 1.0f);
                            this.OnTouchListViewPlayer(listViewPlayer);
                        }
                        break;
                }
            }
        }

        // An open list view claims every touch, including presses that missed its buttons.
        if (!m_isHandle)
            m_isHandle = IsListViewOpen();

        return m_isHandle;
    }

    /******* About RankingPanel */

    public bool IsPanelOpen()
    {
        var panel = GetActivePanelView();
        return panel != null && panel.isOpen;
    }

    public void ShowPanel()
    {
        if (IsPanelOpen() == true)
            return;

        var panel = GetActivePanelView();

        if (panel != null)
            panel.Show();
    }

    public void HidePanel()
    {
        if (IsPanelOpen() == false)
            return;

        var panel = GetActivePanelView();

        if (panel != null)
            panel.Hide();
    }

    public void HideButton()
    {
        var panel = GetActivePanelView();

        if (panel != null)
            panel.HideButton();
    }

    public void ShowButton()
    {
        var panel = GetActivePanelView();

        if (panel != null)
            panel.ShowButton();
    }

    // refresh panel for response
    public void RefleshPanelRanking(Dictionary<string, object> panelRankingResponse)
    {
        // This overload always sends the response to the live ranking panel, whatever the view
        // type; a null response is ignored.
        if (panelRankingResponse != null)
        {
            m_liveRankingPanelView.UpdateView(panelRankingResponse);
        }
    }

    // refresh panel
    public void RefleshPanelRanking()
    {
        // The view type is read again when the response arrives, so whichever panel is active then
        // receives it, if it is a RankingPanelViewBase.
        if (m_isRankingNow == false) return;

        NetworkManager.I.Get(
                GetPanelRankingRequestPath(),
                new string[] {
                    "gameType", ((int)m_gameType).ToString(),
                    "gameId", m_gameId.ToString(),
                    "id", liveRankingEventId.ToString(),
                },
                null,
                (Dictionary<string, object> response) =>
                {
                    if (response != null)
                    {
                        var panelView = GetActivePanelView() as RankingPanelViewBase;
                        if (panelView != null)
                        {
                            // 計算により求めるtime, eventInterval
                            if (m_liveRankingInfo != null)
                            {
                                // Values sent by the server are kept. For example, endTime 1000
                                // and serverNow 940 add time 60, and startTime 700 adds
                                // eventInterval 300.
                                if (response.ContainsKey("time") == false)
                                {
                                    response.Add("time", m_liveRankingInfo.endTime - ServerDataManager.I.serverNow);
                                }

                                if (response.ContainsKey("eventInterval") == false)
                                {
                                    response.Add("eventInterval", m_liveRankingInfo.endTime - m_liveRankingInfo.startTime);
                                }
                            }

                            panelView.UpdateView(response); 
                        }
                    }
                });
    }



    /******* About RankingListView */

    public bool IsListViewOpen()
    {
        var listview = GetActiveRankingListView();
        return listview != null && listview.isOpen;
    }

    public void ShowListView()
    {
        if (IsListViewOpen() == true)
            return;

        var listview = GetActiveRankingListView();

        if (listview != null)
        {
            // The list starts sliding in before its data arrives; the refresh fills it, and the
            // background shows alongside it.
            listview.Show();
            RefleshListViewRanking();
            m_background.SetActive(true);
        }
    }

    public void HideListView()
    {
        if (IsListViewOpen() == false)
            return;

        var listview = GetActiveRankingListView();

        if (listview != null)
        {
            listview.Hide();
            m_background.SetActive(false);
        }
    }

    /// <summary>
    /// Called after a game: it unlocks the local user's entry and marks cached data stale. If the
    /// list is closed, the new request waits until the list is next opened.
    /// </summary>
    public void RefleshListViewRankingAfterGame()
    {
        // set flag
        SetListViewUpdateLock(false);
        SetListVIewRefleshFlag(true);

        // not open
        if (IsListViewOpen() == false)
            return;

        // update view
        RefleshListViewRanking(false);
    }

    public void RefleshListViewRanking(bool isSlideIn = true)
    {
        if (m_isRankingNow == false) return;

        // The cache is used only when no refresh is pending and a response exists, so reopening
        // the list after a fetch sends no request.
        if (m_listViewRefleshFlag == false && m_listViewResponse != null)
        {
            // use response
            UpdateListView(m_listViewResponse, isSlideIn);
        }
        else
        {
            NetworkManager.I.Get(
                    GetTopRankingRequestPath(),
                    new string[] {
                    "gameType", ((int)m_gameType).ToString(),
                    "gameId", m_gameId.ToString(),
                    "id", liveRankingEventId.ToString(),
                    },
                    null,
                    (Dictionary<string, object> response) =>
                    {
                        // The cache is stored even if the list closed meanwhile. A null response
                        // leaves the cache null, so the next open requests again.
                        m_listViewRefleshFlag = false;
                        m_listViewResponse = response;
                        if (IsListViewOpen() == false)
                            return;
                        UpdateListView(m_listViewResponse, isSlideIn);
                    });
        }
    }

    /// <summary>
    /// Builds one model per userInfo entry. A response without the key gives the list an empty
    /// model list; a userInfo that is not a list updates nothing.
    /// </summary>
    private void UpdateListView(Dictionary<string, object> response, bool isSlideIn = false)
    {
        // get listview
        var listview = GetActiveRankingListView();
        if (listview == null)
            return;

        // create model
        var models = new List<RankingPlayerModelBase>();
        if (response.ContainsKey("userInfo"))
        {
            var userInfo = response["userInfo"] as List<object>;
            if (userInfo == null)
                return; // not array (maybe null)

            for (int i = 0; i < userInfo.Count; i++)
            {
                var playerData = userInfo[i] as Dictionary<string, object>;
                var model = new RankingPlayerModelBase(playerData);

                // While locked, the local user's server entry is replaced by a clone of the
                // panel's row for that user, if the panel has one.
                if (m_listViewUpdateLock && model.userId == ServerDataManager.I.user.id)
                {
                    var panelView = GetActivePanelView() as RankingPanelViewBase;
                    if (panelView != null)
                    {
                        var panelPlayer = panelView.GetMyRankingPlayer();
                        if (panelPlayer != null)
                        {
                            model = panelPlayer.Model.Clone();
                        }
                    }
                }

                models.Add(model);
            }

            // 自分のみ新しいデータをもってくるので再ソートする必要がある
            if (m_listViewUpdateLock == true)
            {
                // Sorts by score, then rewardChips, both descending. The long difference is
                // reduced to its sign: a = 300 and b = 500 give 200, return 1, so b comes first.
                // Equal scores fall back to rewardChips.
                models.Sort((a, b) =>
                {
                    long num = b.score - a.score;
                    if (num == 0)
                        num = b.rewardChips - a.rewardChips;
                    if (num > 0)
                        return 1;
                    if (num < 0)
                        return -1;
                    return 0;
                });
                // Ranks are renumbered 1 to n in the new order, so tied players still get distinct
                // ranks.
                for (int j = 0; j < models.Count; j++)
                {
                    models[j].SetRanking(j + 1);
                }
            }
        }

        // update
        listview.UpdateView(response, models, isSlideIn);
    }

    /******* About RankingView */

    private GamePanelViewBase GetActivePanelView()
    {
        // The slot panel is returned only in Slot mode.
        switch (m_viewType)
        {
            case RankingViewType.Slot:
                return m_slotPanelView;
            case RankingViewType.LiveRanking:
                return m_liveRankingPanelView;
            case RankingViewType.CasinoGrandPrix:
                return m_casinoGpPanelView;
            default:
                return null;
        }
    }

    /// <summary>
    /// Slot mode has no list view, so every list method does nothing there.
    /// </summary>
    private GameRankingListViewBase GetActiveRankingListView()
    {
        switch (m_viewType)
        {
            case RankingViewType.LiveRanking:
                return m_liveRankingListView;
            case RankingViewType.CasinoGrandPrix:
                return m_casinoGpRankingListView;
            default:
                return null;
        }
    }

    /// <summary>
    /// Any other view type, including Slot, falls back to the live paths.
    /// </summary>
    private string GetPanelRankingRequestPath()
    {
        switch (this.m_viewType)
        {
            case RankingViewType.LiveRanking:
                return "/ajax/ranking/live";
            case RankingViewType.CasinoGrandPrix:
                return "/ajax/winranking/getpanelstate";
            default:
                return "/ajax/ranking/live";
        }
    }

    private string GetTopRankingRequestPath()
    {
        switch (this.m_viewType)
        {
            case RankingViewType.LiveRanking:
                return "/ajax/ranking/live30";
            case RankingViewType.CasinoGrandPrix:
                return "/ajax/winranking/gettop30rankers";
            default:
                return "/ajax/ranking/live30";
        }
    }

    virtual protected void OnDestroy()
    {
    }
}
