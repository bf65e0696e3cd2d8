/*
 * Shows the chip-capacity extension offers as a grid of ChipExtensionCostList tiles and buys them
 * with gold. Show opens the popup, destroys old tiles and starts _Load, which waits for the shop
 * sprite bundle before requesting the offer list. ConvertToCasinoChipExtensionList parses the
 * offers and sorts them by order, and OnShow builds one tile per offer, keyed by id. Confirming a
 * tile purchase calls OnTouchExtendButton, whose success callback stores gold and user data and
 * calls OnCompleted to bump the purchase count and refresh that tile. Closing destroys the object,
 * and OnDestroy releases the bundle.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChipExtensionShopView : PopupAbstract
{

    #region enums
    /// <summary>
    /// 商品種別
    /// </summary>
    public enum MerchandiseType
    {
        /// <summary>チップ容量拡張</summary>
        EXTEND_LIMIT = 1,
    }
    #endregion

    /// <summary>カジノチップ拡張構造体</summary>
    [Serializable]
    public struct CasinoChipExtension
    {
        /// <summary>カジノチップ拡張ID</summary>
        public string casinoChipExtensionId;
        /// <summary>商品種別</summary>
        public MerchandiseType merchandiseType;
        /// <summary>価格</summary>
        public int cost;
        /// <summary>数量</summary>
        public int qty;
        /// <summary>購入上限</summary>
        public int limit;
        /// <summary>表示テキスト</summary>
        public string text;
        /// <summary>並び順</summary>
        public int order;
        /// <summary>購入回数</summary>
        public int purchaseCount;
    };

    /// <summary>必要なAssetBundle数</summary>
    readonly List<string> m_loadAssetBundle;
    #region constants
    /// <summary>オブジェクト名</summary>
    private const string ObjName = "ChipExtensionShop";
    #endregion

    #region SerializeFields
    ///カジノチップ拡張構造体リスト 
    [SerializeField]
    List<CasinoChipExtension> m_chipExtensionList;

    #endregion

    #region public members
    /// <summary>画面を閉じた時のコールバック</summary>
    System.Action m_closeCallBack;
    /// < summary>閉じるコールバック </ summary>
    public System.Action CloseCallBack
    {
        set
        {
            m_closeCallBack = value;
        }
    }
    #endregion

    #region private members
    /// <summary>UnityのCamera</summary>
    Camera m_cam;
    /// <summary>Gold購入が可能かどうか</summary>
    bool m_CanPurcaseGold;
    /// <summary>
    /// Tiles keyed by offer id; OnShow adds them with Add, so two offers with the same id throw
    /// ArgumentException.
    /// </summary>
    Dictionary<string, ChipExtensionCostList> m_chipExtensionCostPrefabList;
    [SerializeField]
    ChipExtensionCostList m_prefabChipExtensionCost;
    [SerializeField]
    GameObject m_chipExtensionCostPos;
    /// <summary>情報の共通UI</summary>
    MenuViewListener m_listener;

    /// <summary>所持上限テキスト</summary>
    [SerializeField]
    UILabel m_textChipExtensionLimit;
    [SerializeField]
    GameObject m_objChipExtensionLimit;
    #endregion

    #region MonoBehaviour methods
    /// <summary>コンストラクタ</summary>
    public ChipExtensionShopView()
    {
        // The same label list is the one _Load waits on and OnDestroy releases.
        m_loadAssetBundle = new List<string>
        {
            AssetBundleLabel.Sprites__Shop.ToString()
        };
        m_chipExtensionList = new List<CasinoChipExtension>();
        m_chipExtensionCostPrefabList = new Dictionary<string, ChipExtensionCostList>();
    }
    #endregion

    #region public methods
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="cam">Camera</param>
    public void Init(Camera cam, MenuViewListener listener)
    {
        m_cam = cam;
        m_listener = listener;
    }

    /// <summary>
    /// UIのリセット
    /// </summary>
    public void Clean()
    {
        ClearObjects();
    }


    private bool isBuying;
    /// <summary>
    /// オブジェクトのクリア
    /// </summary>
    void ClearObjects()
    {
        // Resets the purchase guard set by OnTouchExtendButton.
        isBuying = false;

        if (m_chipExtensionCostPrefabList != null)
        {
            foreach (KeyValuePair<string, ChipExtensionCostList> p in m_chipExtensionCostPrefabList)
            {
                // Destroys each tile's GameObject before the dictionary is emptied, so a reopened
                // shop starts with no leftover tiles.
                Destroy(p.Value.gameObject);
            }
            m_chipExtensionCostPrefabList.Clear();
        }

        // Hides the limit display until a new list response turns it back on.
        m_objChipExtensionLimit.SetActive(false);
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Show()
    {
        if (isOpen) return;
        Open();
        ClearObjects();
        // The list request waits for the asset bundle, because the tiles take their sprites from
        // it.
        StartCoroutine(_Load());
    }
    private IEnumerator _Load()
    {
        // Starts the load without waiting; the loop below polls IsLoaded once per frame.
        Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle, null, false);

        while (!Singleton<AssetBundleManager>.I.IsLoaded(m_loadAssetBundle))
        {
            yield return null;
        }

        // リスト情報
        Singleton<NetworkManager>.I.Post("/ajax/casinochipextension/list", null, null, delegate (Dictionary<string, object> dic)
        {
            // Clearing before parsing keeps a reopened shop from appending duplicates.
            m_chipExtensionList.Clear();
            ConvertToCasinoChipExtensionList(dic);

            OnShow();
        });
    }

    /// <summary>
    /// レスポンスをカジノチップ拡張リストに変換
    /// </summary>
    /// <param name="res"></param>
    private void ConvertToCasinoChipExtensionList(Dictionary<string, object> res)
    {
        m_textChipExtensionLimit.text = Util.FormatNumber(Util.ParseInt(res, "chipExtensionLimit"));
        m_objChipExtensionLimit.SetActive(true);

        // The response must contain "chipExtensionList" as a list; if the key is absent, the
        // indexer throws KeyNotFoundException.
        List<object> costList = res["chipExtensionList"] as List<object>;

        foreach (object v in costList)
        {
            Dictionary<string, object> costInfo = v as Dictionary<string, object>;

            // Entries that are not dictionaries are skipped silently.
            if (costInfo == null) continue;

            CasinoChipExtension casinoChipExtension = new CasinoChipExtension();

            //カジノチップ拡張ID
            casinoChipExtension.casinoChipExtensionId = costInfo["id"].ToString();
            //商品タイプ
            casinoChipExtension.merchandiseType = MerchandiseType.EXTEND_LIMIT;
            //金額
            casinoChipExtension.cost = int.Parse(costInfo["cost"].ToString());
            //数量
            casinoChipExtension.qty = int.Parse(costInfo["qty"].ToString());
            //購入上限
            casinoChipExtension.limit = int.Parse(costInfo["limit"].ToString());
            //テキスト
            casinoChipExtension.text = "+" + Util.FormatNumber(casinoChipExtension.qty);
            //表示順
            casinoChipExtension.order = int.Parse(costInfo["order"].ToString());
            //購入回数
            casinoChipExtension.purchaseCount = int.Parse(costInfo["purchase"].ToString());

            m_chipExtensionList.Add(casinoChipExtension);
        }

        // Ascending by order; e.g. orders 3 and 1 give 3 - 1 = 2, which places the order-1 offer
        // first.
        m_chipExtensionList.Sort((CasinoChipExtension p1, CasinoChipExtension p2) =>
        {
            return p1.order - p2.order;
        });
    }

    /// <summary>
    /// 生成した要素をリストに登録
    /// </summary>
    private void OnShow()
    {
        // Tiles go in three columns 240 apart; index 4 lands at x = (4 % 3) * 240 = 240. Every
        // index from 3 on uses y -204.
        int count = 0;
        int listX = 240;
        int listY = -204;

        foreach (CasinoChipExtension elem in m_chipExtensionList)
        {

            //prefabを生成
            ChipExtensionCostList chipExtensionCostList = (ChipExtensionCostList)Instantiate(m_prefabChipExtensionCost);
            chipExtensionCostList.transform.parent = m_chipExtensionCostPos.transform;
            if (count < 3) {
                chipExtensionCostList.transform.localPosition = new Vector3((count % 3) * listX, 0, -1);
            }
            else
            {
                chipExtensionCostList.transform.localPosition = new Vector3((count % 3) * listX, listY, -1);
            }
            chipExtensionCostList.transform.localScale = new Vector3(1, 1, 1);
            // The index is passed on so each tile picks its numbered sprites.
            chipExtensionCostList.Init(elem, count);

            m_chipExtensionCostPrefabList.Add(elem.casinoChipExtensionId, chipExtensionCostList);

            count++;
        }
    }

    /// <summary>
    /// 完了
    /// </summary>
    /// <param name="casinoChipExtensionId">chip extension identifier</param>
    public void OnCompleted(string casinoChipExtensionId)
    {
        isBuying = false;

        // An empty id skips the count update, popup, tile refresh and status update.
        if (casinoChipExtensionId == string.Empty) return;

        // 購入数を増やす
        var q = m_chipExtensionList.Find((CasinoChipExtension p) => { return p.merchandiseType == MerchandiseType.EXTEND_LIMIT && p.casinoChipExtensionId == casinoChipExtensionId; });
        q.purchaseCount++;
        m_chipExtensionList[m_chipExtensionList.FindIndex((CasinoChipExtension p) => { return p.merchandiseType == MerchandiseType.EXTEND_LIMIT && p.casinoChipExtensionId == casinoChipExtensionId; })] = q;

        string text = string.Format(Util.GetString("CHIP_EXTENSION_COMPLETE"),
            Util.FormatNumber(q.qty));
        Singleton<CommonUIManager>.I.ShowPopup(text, null);
        // Refresh only switches the tile to sold-out once the new purchase count reaches the
        // limit.
        m_chipExtensionCostPrefabList[casinoChipExtensionId].Refresh(q);
        // ステータス更新
        m_listener.UpdateUserStatus();

    }

    /// <summary>
    /// タッチ イベント
    /// </summary>
    public void TouchHandleEvent()
    {
        HandleTouchEvent();
    }

    /// <summary>
    /// ボタン処理
    /// </summary>
    /// <returns></returns>
    public override bool HandleTouchEvent()
    {
        if (base.HandleTouchEvent()) return true;

        if (Input.GetMouseButtonDown(0))
        {
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
        }

        // webviewが起動中は何もしない
        if (WebViewPopup.isOpen)
        {
            Singleton<WebViewPopup>.I.HandleTouchEvent();
            return true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            Button button = Singleton<ButtonManager>.I.hitButton;
            if (button != null)
            {
                string[] values = button.btnName.Split('_');
                switch (values[0])
                {
                    case "BtnClose":
                        Close();
                        break;
                    case "BtnChipExtension":
                        Singleton<SoundManager>.I.PlaySound(ConstValue.SEType.SE_T_04);

                        // values[1] is the id taken from the button name. With no match, Find
                        // returns a default struct with cost 0.
                        var q = m_chipExtensionList.Find((CasinoChipExtension p) => { return p.merchandiseType == MerchandiseType.EXTEND_LIMIT && p.casinoChipExtensionId == values[1]; });

                        if (Singleton<CasinoApp>.I.gold >= q.cost)
                        {
                            // Gold消費量が足りている場合
                            float breakThroughRate = Singleton<ServerDataManager>.I.user.breakThroughEffectRate;
                            // A rate of 0 or less is treated as 1, so the division never divides
                            // by zero.
                            if(breakThroughRate <= 0)
                            {
                                breakThroughRate = 1f;
                            }
                            int nowExChipCount = Singleton<ServerDataManager>.I.user.exchangeChip;
                            // Example: exchangeChip 3000 with rate 1.5 gives 2000 as the base
                            // count, and qty 500 makes the dialog show 2000 before and 2500 after.
                            int exChipCount =  Util.ConvertInt(nowExChipCount / breakThroughRate);
                            Singleton<CommonUIManager>.I.ShowPopupYesNo(string.Format(
                                Util.GetString("CHIP_EXTENSION_CONFIRM"), Util.FormatNumber(exChipCount), Util.FormatNumber(exChipCount + q.qty)),
                                false,
                                new System.Action(() =>
                                {
                                    // OKを選択
                                    OnTouchExtendButton(values[1]);
                                }),
                                null,
                                null
                            );
                        }
                        else
                        {
                            // Goldが足りない場合 （追加でゲームから遷移する場合もあるのでMenuController内部で渡す）
                            Singleton<CommonUIManager>.I.ShowTextButtonPopup(
                                Util.GetString("GOLD_SHORTAGE_MOVE_SHOP"),
                                Util.GetString("GO_TO_SHOP_BUTTON_TEXT"),
                                delegate ()
                                {
                                    // Closes first, then opens the diamond shop through the
                                    // listener cast to the matching controller type; under any
                                    // other controller, only the close happens.
                                    this.Close();

                                    // カジノ / VIPカジノでゲーム内のショップ起動
                                    if (Singleton<CasinoApp>.I.currentController.controllerName == ControllerName.OnlineVipRoom)
                                    {
                                        ((OnlineVipRoomController)m_listener).menu.OpenDiaShop();
                                    }
                                    else if (Singleton<CasinoApp>.I.currentController.controllerName == ControllerName.OnlineCasino)
                                    {
                                        ((OnlineCasinoController)m_listener).menu.OpenDiaShop();
                                    }
                                },
                                null
                            );
                        }

                        break;
                    case "paymentlaw":
                        // 特定商法表記
                        Singleton<WebViewPopup>.I.Open(
                            "/help/paymentlaw",
                            Util.GetString("PAYMENTLAW_POPUP_TITLE")
                        );
                        break;
                    case "commercialtransactions":
                        // 特定商取引表記
                        Singleton<WebViewPopup>.I.Open(
                            "/help/commercialtransactions",
                            Util.GetString("COMMERCIALTRANSACTIONS_POPUP_TITLE")
                        );
                        break;
                    case "goldtos":
                        // GOLD利用規約
                        Singleton<WebViewPopup>.I.Open(
                            "/help/goldtos",
                            Util.GetString("GOLDTOS_POPUP_TITLE")
                        );
                        break;
                    case "BtnHelp":
                        Singleton<WebViewPopup>.I.Open(
                            "/help/exchip",
                            Util.GetString("GAME_HELP_VIEW_TITLE")
                        );
                        break;
                }
                // Any hit button counts as handled, even when its name matches no case.
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 拡張ボタン押下
    /// </summary>
    public void OnTouchExtendButton(string value)
    {
        // Drops repeated confirmations while a request is in flight.
        if (isBuying) return;
        isBuying = true;

        // Looks the offer up again by id; the request sends its id as the extensionId value.
        var q = m_chipExtensionList.Find((CasinoChipExtension p) => { return p.merchandiseType == MerchandiseType.EXTEND_LIMIT && p.casinoChipExtensionId == value; });

        // 拡張リクエスト送信
        Singleton<NetworkManager>.I.Post("/ajax/casinochipextension/create",
            new string[2] { "extensionId", q.casinoChipExtensionId },
            null,
            delegate (Dictionary<string, object> dic)
            {
                Singleton<CasinoApp>.I.SetGold(Util.ParseInt(dic, "gold"));
                Singleton<ServerDataManager>.I.ParseUser(dic);


                // The tile and popup update before the limit label, which is then taken from the
                // same response.
                OnCompleted(q.casinoChipExtensionId);

                m_textChipExtensionLimit.text = Util.FormatNumber(Util.ParseInt(dic, "chipExtensionLimit"));

            }, (_errorMessage, _dic) =>
            {
                // Because NO_ERROR_POPUP is passed, this callback shows the server's error message
                // itself.
                Singleton<CommonUIManager>.I.ShowPopup(_errorMessage, null);
            }, NetworkManager.RequestOptions.NO_ERROR_POPUP);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    /// <returns></returns>
    public override bool Close()
    {
        // The close callback runs only when the base close succeeds.
        if (!base.Close()) return false;
        if (m_closeCallBack != null) m_closeCallBack();
        return true;
    }

    /// <summary>
    /// 閉じる終了
    /// </summary>
    protected override void _FinishClose()
    {
        base._FinishClose();

        // Destroying after the close finishes triggers OnDestroy, which releases the bundle.
        Destroy(gameObject);
    }

    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
        // Pending bundle loads are stopped before the shop bundle is released, so a load still
        // running from _Load does not continue.
        Singleton<ResourceManager>.I.StopLoadingAssetBundles();
        Singleton<AssetBundleManager>.I.Release(m_loadAssetBundle, false, true);

        if(m_chipExtensionList != null)
        {
            m_chipExtensionList.Clear();
        }

        // The lists are set to null after clearing; ClearObjects checks the dictionary for null
        // before use.
        m_chipExtensionList = null;

        if(m_chipExtensionCostPrefabList != null)
        {
            m_chipExtensionCostPrefabList.Clear();
        }
        m_chipExtensionCostPrefabList = null;
    }
    #endregion
}
