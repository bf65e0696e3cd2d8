/*
 * Displays the event schedule as a scrolling list: a banner, the events running now, a second
 * banner, then upcoming events. CreateEventScheduleListViewItem loads the prefab, stores an
 * optional game controller and initialises the view. Show then waits for both the sprite bundle
 * and the schedule request before building the list. Banners and schedule items share one parent,
 * so CalcItemLocalPosition lays them out together, and EnableScroll turns scrolling on only when
 * they overflow. Taps open a game, toggle a reservation or close the view, and where a game opens
 * from depends on whether a controller was supplied.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventScheduleBannerListVIewItem : MonoBehaviour
{
    [SerializeField]
    private CasinoUI2DSprite m_image;

    public float height { get { return m_image.height; } }


    // カジノグランプリのスケジュールバナーを設定する
    public void SetCasinoGrandPrixBanner()
    {
        // The sprite loads asynchronously. The sprite and its pixel-perfect size are applied only
        // when the callback fires.
        Singleton<ResourceManager>.I.LoadAsync<Sprite>(
            AssetBundleLabel.Sprites__OnlineCasino__CasinoGrandPrix__OnlineGame.ToString(),
            "banner_schedule",
            (Sprite sprite) =>
            {
                m_image.sprite2D = sprite;
                m_image.MakePixelPerfect();
            });
    }
}

public class EventScheduleListView : CasinoScrollViewBase<EventScheduleListViewItem, EventScheduleDataModel>
{
    [SerializeField]
    private EventScheduleBannerListVIewItem m_bannerPrefab;
    private List<EventScheduleBannerListVIewItem> m_bannerItems = new List<EventScheduleBannerListVIewItem>();

    readonly private List<string> m_loadAssetBundle = new List<string>
    { 
        AssetBundleLabel.Sprites__EventScheduleV2.ToString()
    };

    /// <summary>
    /// This is null when the list is opened outside a game, and GoToGameFromSchedule branches on
    /// it.
    /// </summary>
    private OnlineGameControllerAbstruct m_ctrl;

    private List<EventScheduleDataModel> m_nowEventScheduleList;
    private List<EventScheduleDataModel> m_nextEventScheduleList;


    // Viewを生成する
    public static EventScheduleListView CreateEventScheduleListViewItem(OnlineGameControllerAbstruct ctrl, Transform parent)
    {
        EventScheduleListView listView = null;
        Util.GetResourceObject(ref listView, "Prefabs/View/Casino/EventScheduleListView");

        listView.SetController(ctrl);
        listView.Init(parent);
        return listView;
    }

    // ゲームのコントローラーをセットする
    protected void SetController(OnlineGameControllerAbstruct ctrl)
    {
        this.m_ctrl = ctrl;
    }

    // 初期化する
    protected override void Init(Transform parent)
    {
        base.Init(parent);

        m_camera.depth = CustomCameraDepth.EventScheduleListViewDepth;
        this.transform.localPosition = CustomViewPosition.EventScheduleListViewPosition;
    }

    // スケジュールを表示する
    public override void Show()
    {
        base.Show();
        StartCoroutine( _Show() );
    }

    // スケジュールを表示する
    private IEnumerator _Show() 
    {
        // The bundle load and the schedule request run side by side, and the loop below waits for
        // both to finish.
        Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle);

        bool requestCompleted = false;
        RequestEventSchedule(() => { requestCompleted = true; });

        while (!Singleton<AssetBundleManager>.I.IsLoaded(m_loadAssetBundle) || !requestCompleted) 
        {
            yield return null;
        }

        ShowListView();
    }

    // リストビューを表示する
    private void ShowListView()
    {
        StartCoroutine(_ShowListView(m_nowEventScheduleList, m_nextEventScheduleList));
    }

    // “現在開催中”のタイマーが切れたとき
    private void OnTimeUp(EventScheduleListViewItem item)
    {
        // Fetches a fresh schedule, then removes every item and banner and builds the list again
        // from scratch.
        RequestEventSchedule(() =>
        {
            ClearItems();
            ShowListView();
        });
    }

    // リストビューの各アイテムの座標を計算する
    protected override Vector3 CalcItemLocalPosition(int index)
    {
        // Each banner before the index adds half its height plus half a cell, and each index past
        // the banners adds a full cell. With two 100-high banners and 80-high cells, index 1 sits
        // at 90, index 2 at 180 and index 3 at 260, all measured downward.
        float position = 0;

        // バナー分の座標を加算
        for (int i = 0; i < m_bannerItems.Count ; ++i)
        {
            if (index <= i)
            {
                // バナーの表示位置より早い場合は処理しない。
                break;
            }

            EventScheduleBannerListVIewItem banner = m_bannerItems[i];
            position += (banner.height / 2.0f) + (m_itemsParent.cellHeight / 2.0f);
        }

        int indexFromItem = index - m_bannerItems.Count;
        if (0 < indexFromItem)
        {
            position += indexFromItem * m_itemsParent.cellHeight;
        }

        return Vector3.down * position;
    }

    // スクロールを有効化する
    private void EnableScroll()
    {
        // Total content height is the sum of all banners plus one cell per item. Scrolling is
        // enabled only when this total exceeds the height of the panel's clip region.
        float totalY = 0f;
        foreach (EventScheduleBannerListVIewItem banner in m_bannerItems)
        {
            totalY += banner.height;
        }
        totalY += m_itemsParent.cellHeight * m_items.Count;

        m_uiScrollView.enabled = m_uiScrollView.panel.baseClipRegion.w < totalY;
    }

    // スケジュール一覧を表示する
    private IEnumerator _ShowListView(List<EventScheduleDataModel> nowEventScheduleList, List<EventScheduleDataModel> nextEventScheduleList)
    {
        // 開催中バナーを作って配置する
        {
            // Banners go into m_bannerItems and schedule items into m_items, both under the same
            // grid parent.
            EventScheduleBannerListVIewItem banner = Util.GetInstantiateObject(m_bannerPrefab);
            banner.transform.Initialize(m_itemsParent.transform);
            banner.SetCasinoGrandPrixBanner();

            m_bannerItems.Add(banner);
        }

        // 開催中リストビューを作成する
        if (nowEventScheduleList.Count > 0)
        {
            foreach (EventScheduleDataModel model in nowEventScheduleList)
            {
                CreateItem(model, true);
            }
        }

        // 開催予定バナーを作って配置する
        {
            EventScheduleBannerListVIewItem banner = Util.GetInstantiateObject(m_bannerPrefab);
            banner.transform.Initialize(m_itemsParent.transform);
            banner.SetCasinoGrandPrixBanner();

            m_bannerItems.Add(banner);
        }

        // 開催予定リストビューを作成する
        if (nextEventScheduleList.Count > 0)
        {
            DateTime d = DateTime.Now;

            foreach (EventScheduleDataModel model in nextEventScheduleList)
            {
                // Skips any model whose gameId already has an item, so each game appears once and
                // keeps the first item created for it.
                if (m_items.Exists(x => x.model.gameId == model.gameId))
                {
                    // すでに現在リストに登録されているようならスキップ
                    continue;
                }

                CreateItem(model, false);
            }
        }

        // リストビューの表示位置設定をそろえる
        // （これを行わないと、余剰な表示位置が空いて表示バグの原因となる）
        m_itemsParent.repositionNow = true;
        // After the grid is asked to reposition, the scroll view is shifted down by one cell
        // height.
        m_uiScrollView.transform.localPosition = Vector3.down * m_itemsParent.cellHeight;

        // 高速でループしても生成中には処理されない様にキューに入れる
        int prevItemCount = -1;
        // The count starts at -1 so at least one frame passes. The loop then waits until the item
        // count stays the same over a frame before sizing the scroll area.
        while (prevItemCount != m_items.Count)
        {
            prevItemCount = m_items.Count;
            yield return null;
        }

        EnableScroll();
    }

    // 通常のリストビューを作成する
    private EventScheduleListViewItem CreateItem(EventScheduleDataModel model, bool isOpen)
    {
        // Each item is parented to the grid, filled from its model with a flag marking it as
        // running or upcoming, and registered in m_items.
        EventScheduleListViewItem item = Util.GetInstantiateObject(m_itemPrefab);
        item.transform.Initialize(m_itemsParent.transform);
        item.Set(model, isOpen);
        m_items.Add(item);
        return item;
    }

    protected override void ClearItems()
    {
        base.ClearItems();

        // Banners are cleared here as well, so a rebuild after OnTimeUp starts with an empty
        // banner list and positions count from zero.
        foreach (EventScheduleBannerListVIewItem item in m_bannerItems)
        {
            Destroy(item.gameObject);
        }

        m_bannerItems.Clear();
    }

    // ビューを閉じる
    public override void Close()
    {
        base.Close();

        ClearItems();
        // Items are cleared immediately, and the view object itself is destroyed after the
        // Util.OneFrameTime delay.
        Destroy(gameObject, Util.OneFrameTime);
    }

    // タッチイベントを処理する
    public override bool HandleTouchEvent()
    {
        // A press raycasts to store the hit button, and the release acts on it. The text of the
        // button name before the first '_' selects the action, and the method returns true in
        // every case.
        if (Input.GetMouseButtonDown(0))
        {
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
        }
        if (Input.GetMouseButtonUp(0))
        {
            Button button = Singleton<ButtonManager>.I.hitButton;
            if (button != null)
            {
                string[] btnType = button.btnName.Split('_');
                switch (btnType[0])
                {
                    case "GoToGame":
                        EventScheduleListViewItem item = button.GetComponentInParent<EventScheduleListViewItem>();
                        if(item != null)
                        {
                            // The view closes before navigating, and the target game comes from
                            // the item's model.
                            Close();
                            GoToGameFromSchedule(item.model.gameId, (int)item.model.roomLevel, item.model.linkType);
                        }
                        break;
                    case "ReservedGame":
                        EventScheduleListViewItem reservedItem = button.GetComponentInParent<EventScheduleListViewItem>();
                        if (reservedItem != null)
                        {
                            // The item's current reservation state is passed along with its model.
                            reservedItem.ReserveSchedule(reservedItem.model, reservedItem.isReserved);
                        }
                        break;
                    case "OK":
                        Close();
                        break;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// スケジュールからのゲーム遷移
    /// </summary>
    private void GoToGameFromSchedule(int gameId, int roomLevel, int linkType)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        // linkType 2 opens the rate rooms list for the game at the given room level. A linkType of
        // 1, or any other value, taps the game in the game list.
        switch (linkType)
        {
        case 1:
          parameters.Add ("action", "TapGameListButton");
          parameters.Add ("value", gameId.ToString ());
          break;
        case 2:
          parameters.Add ("action", "ShowRateRoomsList");
          parameters.Add ("value", gameId.ToString ());
          parameters.Add ("level", roomLevel.ToString ());
          break;
        default:
          parameters.Add ("action", "TapGameListButton");
          parameters.Add ("value", gameId.ToString ());
          break;
        }

        // ゲーム外から遷移する時はそのゲームが画面遷移の対象かチェックする
        if (m_ctrl == null)
        {
            // Outside a game, the game controller opens directly only when three conditions hold:
            // the game exists, the user's level reaches its unlockLevel, and linkType is 0.
            // Otherwise the online casino controller opens with the parameters built above.
            OnlineGame onlineGame = Singleton<ServerDataManager>.I.onlineGameList.Find(x => x.id == gameId );
            if (onlineGame != null && Singleton<ServerDataManager>.I.user.level >= onlineGame.unlockLevel && linkType == 0)
            {
                OnlineCasinoControllerAbstract.SwitchOnlineGameController(onlineGame);
            }
            else
            {
                // ゲーム外から遷移したとき
                Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino, parameters);
            }
        }
        else
        {
            // ゲーム内から遷移したとき
            m_ctrl.GoToGameFromSchedule(gameId, parameters, linkType);
        }        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<ResourceManager>.I.StopLoadingAssetBundles();
        Singleton<AssetBundleManager>.I.Release(m_loadAssetBundle);
    }

    public void RequestEventSchedule(Action callback)
    {
            // The success handler builds fresh now and next lists from the response arrays and
            // then invokes callback. A list stays empty when its key is absent. The error handler
            // does nothing, so callback runs only on success.
            Singleton<NetworkManager>.I.Post(
            "/ajax/schedule/list",
            null,
            null,
            (Dictionary<string, object> response) => {

                m_nowEventScheduleList = new List<EventScheduleDataModel>();
                m_nextEventScheduleList = new List<EventScheduleDataModel>();
                if ( response.ContainsKey("now") )
                {
                  var now = response ["now"] as List<object>;
                  foreach (Dictionary<string, object> item in now)
                  {
                    m_nowEventScheduleList.Add(EventScheduleDataModel.ParseEventScheduleDataModel(item));
                  }
                } 
                if ( response.ContainsKey("next") )
                {
                  var next = response ["next"] as List<object>;
                  foreach (Dictionary<string, object> item in next)
                  {
                    m_nextEventScheduleList.Add(EventScheduleDataModel.ParseEventScheduleDataModel(item));
                  }
                } 
                callback();
            },
            (string message, Dictionary<string, object> obj) =>
            {
            },
            NetworkManager.RequestOptions.NONE,
            1f
            );
    }
}
