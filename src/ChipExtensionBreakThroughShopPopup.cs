/*
 * Shows one chip-limit breakthrough offer fetched from the server and lets the player buy it with
 * gold. Show opens the popup and posts the list request, ParseResponse fills
 * m_casinoChipExtensionBreakThrough from the response, and OnShow writes that offer into the
 * labels, including a projected exchange-chip count. HandleTouchEvent dispatches button releases
 * by the part of the button name before '_'. Confirming a purchase leads to
 * OnTouchBreakthroughButton, which posts the request, stores the returned gold, user data and
 * refresh timing, and calls OnCompletedBreakthrough. The isBuying flag blocks duplicate purchase
 * requests until completion clears it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChipExtensionBreakThroughShopPopup : PopupAbstract
{
    #region enums
    /// <summary>
    /// 商品種別
    /// </summary>
    public enum MerchandiseType
    {
        /// <summary>チップ容量拡張</summary>
        EXTEND_LIMIT = 1,
        /// <summary>チップ 所持上限拡張</summary>
        EXTEND_BREAKTHROUGH = 2,
    }
    #endregion

    /// <summary>カジノチップ拡張構造体</summary>
    [Serializable]
    public struct CasinoChipExtensionBreakThrough
    {
        /// <summary>カジノチップ拡張ID</summary>
        public string casinoChipBreakThroughExtensionId;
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
        /// <summary>
        /// Compared with ConstValue.BreakThroughType in OnShow to decide whether effectVal
        /// multiplies the current exchange-chip count or is added to it.
        /// </summary>
        public int type;
        /// <summary>
        /// Multiplier or addend for the projected exchange-chip count, depending on type; a float
        /// keeps fractional rates such as 1.5.
        /// </summary>
        public float effectVal;
    };

    #region constants
    /// <summary>オブジェクト名</summary>
    private const string ObjName = "ChipExtensionShop";
    #endregion

    #region SerializeFields
    /// <summary>カジノチップ拡張構造体リスト</summary>
    [SerializeField]
    List<CasinoChipExtensionBreakThrough> m_chipExtensionBreakThroughList = new List<CasinoChipExtensionBreakThrough>();

    /// <summary>
    /// The single offer this popup shows; ParseResponse overwrites only id, cost, text, type and
    /// effectVal, so a response without the breakthrough key leaves the previous values in place.
    /// </summary>
    [SerializeField]
    CasinoChipExtensionBreakThrough m_casinoChipExtensionBreakThrough;
    #endregion

    #region public members
    /// <summary>画面を閉じた時のコールバック</summary>
    System.Action m_closeCallBack;
    /// < summary>閉じるコールバック </ summary>
    public System.Action CloseCallBack
    {
        // Write-only; the stored callback is invoked by Close only after base.Close succeeds.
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
    /// <summary>情報の共通UI</summary>
    MenuViewListener m_listener;
    /// <summary>所持チップ容量テキスト</summary>
    [SerializeField]
    UILabel m_textPopupTitle;
    /// <summary>所持ダイア枚数テキスト</summary>
    [SerializeField]
    UILabel m_textDiaCount;
    /// <summary>所持上限テキスト</summary>
    [SerializeField]
    UILabel m_textChipExtensionLimit;
    /// <summary>現在の交換チップ数テキスト</summary>
    [SerializeField]
    UILabel m_textExChipCountBefore;
    /// <summary>交換後の交換チップ数テキスト</summary>
    [SerializeField]
    UILabel m_textExChipCountAfter;
    /// <summary>必要なコストテキスト</summary>
    [SerializeField]
    UILabel m_textRequiredCost;
    #endregion

    #region MonoBehaviour methods
    #endregion

    #region public methods
    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="cam">Camera</param>
    public void Init(Camera cam, MenuViewListener listener)
    {
        // Init must run before any touch handling or purchase: m_cam is used for button raycasts,
        // and m_listener is used for status updates and, in the gold-shortage path, is cast to the
        // current controller type.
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


    /// <summary>
    /// Set when a breakthrough request is sent; cleared by ClearObjects and
    /// OnCompletedBreakthrough. While it is set, OnTouchBreakthroughButton ignores further taps.
    /// </summary>
    private bool isBuying;
    /// <summary>
    /// オブジェクトのクリア
    /// </summary>
    void ClearObjects()
    {
        isBuying = false;
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Show()
    {
        // An already open popup returns here, so a repeated Show sends no second list request.
        if (isOpen) return;
        Open();
        // Runs after Open, so every fresh display starts with purchases unblocked.
        ClearObjects();

        // リスト情報
        Singleton<NetworkManager>.I.Post("/ajax/casinochipextension/list", null, null, delegate (Dictionary<string, object> dic)
        {
            m_chipExtensionBreakThroughList.Clear();
            ParseResponse(dic);

            // Runs even when ParseResponse returned early; the labels then show whatever the
            // struct held before.
            OnShow();
        });
    }

    /// <summary>
    /// 上限突破情報の解析
    /// </summary>
    /// <param name="res"></param>
    private void ParseResponse(Dictionary<string, object> res)
    {
        // A response without this key leaves the offer untouched.
        if (!res.ContainsKey("chipExtensionBreakthrough")) return;

        // The value is expected to be a dictionary holding id, cost, text, type and effectVal; a
        // missing key throws KeyNotFoundException from the indexers below.
        Dictionary<string, object> costInfo = res["chipExtensionBreakthrough"] as Dictionary<string, object>;

        //カジノチップ拡張ID
        m_casinoChipExtensionBreakThrough.casinoChipBreakThroughExtensionId = costInfo["id"].ToString();
        //金額
        m_casinoChipExtensionBreakThrough.cost = Util.ConvertInt(costInfo["cost"]);
        //テキスト
        m_casinoChipExtensionBreakThrough.text = costInfo["text"].ToString();
        m_casinoChipExtensionBreakThrough.type = Util.ConvertInt(costInfo["type"]);
        m_casinoChipExtensionBreakThrough.effectVal = Util.ConvertFloat(costInfo["effectVal"]);
    }

    /// <summary>
    /// 表示内容の設定
    /// </summary>
    private void OnShow()
    {
        m_textPopupTitle.text = Util.GetStringFormat("EXCHANGE_CHIP_POPUP_TITLE_TEXT", new object[] { m_casinoChipExtensionBreakThrough.text });
        // The diamond-count label shows the offer cost, the same value as the required-cost label
        // below.
        m_textDiaCount.text = m_casinoChipExtensionBreakThrough.cost.ToString();
        m_textChipExtensionLimit.text = m_casinoChipExtensionBreakThrough.text;
        m_textExChipCountBefore.text = Singleton<ServerDataManager>.I.user.exchangeChip.ToString();

        // Example: with exchangeChip 1000 and effectVal 1.5, a rate type shows 1500; with
        // effectVal 500, a count type also shows 1500; any other type shows "-".
        switch (m_casinoChipExtensionBreakThrough.type)
        {
            case ((int)ConstValue.BreakThroughType.EXCHANGE_CHIP_RATE):
                //倍率の場合はexchip * exchipBreak
                m_textExChipCountAfter.text = (Singleton<ServerDataManager>.I.user.exchangeChip * m_casinoChipExtensionBreakThrough.effectVal).ToString();
                break;
            case ((int)ConstValue.BreakThroughType.EXCHANGE_CHIP_COUNT):
                m_textExChipCountAfter.text = (Singleton<ServerDataManager>.I.user.exchangeChip + m_casinoChipExtensionBreakThrough.effectVal).ToString();
                break;
            default:
                m_textExChipCountAfter.text = "-";
                break;
        }
        m_textRequiredCost.text = m_casinoChipExtensionBreakThrough.cost.ToString();
    }

    /// <summary>
    /// 完了
    /// </summary>
    /// <param name="casinoChipExtensionId">chip extension identifier</param>
    public void OnCompletedBreakthrough(string casinoChipExtensionId)
    {
        // Cleared before the id check, so even an empty id re-enables purchasing.
        isBuying = false;

        // An empty id skips the completion popup and the status update.
        if (casinoChipExtensionId == string.Empty) return;

        string text = string.Format(Util.GetString("CHIP_EXTENSION_BREAKTHROUGH_COMPLETE"), m_casinoChipExtensionBreakThrough.text);
        // Closing happens only when the player dismisses the completion popup, and that close also
        // fires the close callback.
        Singleton<CommonUIManager>.I.ShowPopup(text, delegate ()
        {
            Close();
        });
        // ステータス更新
        m_listener.UpdateUserStatus();
    }

    /// <summary>
    /// タッチ イベント
    /// </summary>
    public void TouchHandleEvent()
    {
        // Wrapper that discards the bool result so the handler can be called as a plain action.
        HandleTouchEvent();
    }

    /// <summary>
    /// ボタン処理
    /// </summary>
    /// <returns></returns>
    public override bool HandleTouchEvent()
    {
        // The base popup gets the touch first; if it consumes it, this popup does nothing.
        if (base.HandleTouchEvent()) return true;

        if (Input.GetMouseButtonDown(0))
        {
            // Press only raycasts to record the hit button; the action runs on release, using
            // ButtonManager.hitButton.
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
        }

        // webviewが起動中は何もしない
        if (WebViewPopup.isOpen)
        {
            // While a web view is open, it receives all touches and the buttons here are ignored.
            Singleton<WebViewPopup>.I.HandleTouchEvent();
            return true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            Button button = Singleton<ButtonManager>.I.hitButton;
            if (button != null)
            {
                // Button names are prefix_suffix and only the prefix is matched, e.g.
                // "BtnChipExtensionBreakthrough_12" selects the breakthrough case.
                string[] values = button.btnName.Split('_');
                switch (values[0])
                {
                    case "BtnClose":
                        Close();
                        break;
                    case "BtnChipExtensionBreakthrough":
                        Singleton<SoundManager>.I.PlaySound(ConstValue.SEType.SE_T_04);

                        // Gold equal to the cost is enough; only the Yes path of the confirm
                        // dialog starts the purchase.
                        if (Singleton<CasinoApp>.I.gold >= m_casinoChipExtensionBreakThrough.cost)
                        {
                            // Gold消費量が足りている場合
                            Singleton<CommonUIManager>.I.ShowPopupYesNo(string.Format(
                                Util.GetString("CHIP_EXTENSION_BREAKTHROUGH_CONFIRM"), m_casinoChipExtensionBreakThrough.text),
                                false,
                                new System.Action(() =>
                                {
                                    // OKを選択
                                    OnTouchBreakthroughButton();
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
                                    // Closes this popup first, then opens the diamond shop through
                                    // the listener cast to the controller type that matches the
                                    // current controller name; under any other controller, only
                                    // the close happens.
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
                            "/help/exchipbreakthrough",
                            Util.GetString("GAME_HELP_VIEW_TITLE")
                        );
                        break;
                }
                // Any hit button counts as handled, including names that match no case.
                return true;
            }
        }
        // Reached when there is no release this frame or no button was hit.
        return false;
    }

    /// <summary>
    /// 突破ボタン押下
    /// </summary>
    public void OnTouchBreakthroughButton()
    {
        // Drops repeated confirmations while a request is in flight.
        if (isBuying) return;
        isBuying = true;

        // 突破リクエスト送信
        Singleton<NetworkManager>.I.Post("/ajax/casinochipextensionbreakthrough/create",
            new string[2] { "breakthroughId", m_casinoChipExtensionBreakThrough.casinoChipBreakThroughExtensionId },
            null,
            delegate (Dictionary<string, object> dic)
            {
                // Gold and user data are taken from the server response rather than computed
                // locally.
                Singleton<CasinoApp>.I.SetGold(Util.ParseInt(dic, "gold"));
                Singleton<ServerDataManager>.I.ParseUser(dic);

                //拡張情報の残り時間を設定
                int breakthroughRemainingSec = Util.ParseInt(dic, "breakthroughRemainingSec");
                // The server time is stored before the remaining seconds, so the refresh moment is
                // set relative to the current server time.
                Singleton<ServerDataManager>.I.casinoChipExtensionInfo.SetLastServerTime(Singleton<ServerDataManager>.I.serverNow);
                Singleton<ServerDataManager>.I.casinoChipExtensionInfo.SetRefreshingAt(breakthroughRemainingSec);



                // Uses the stored offer id; if no offer was ever parsed, that id is null rather
                // than empty, so the completion popup still shows.
                OnCompletedBreakthrough(m_casinoChipExtensionBreakThrough.casinoChipBreakThroughExtensionId);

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
        // When the base refuses to close, the close callback is not invoked.
        if (!base.Close()) return false;

        if (m_closeCallBack != null) m_closeCallBack();

        return true;
    }
    #endregion
}
