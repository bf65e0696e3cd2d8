/*
 * Runs a five-card draw poker screen whose deals and results come from server endpoints. OnInit
 * expires the cached user, requests info and sets the first bet, and HandleTouchEvent then drives
 * a state machine: Idle accepts Bet and Deal, Deal lets the player pick cards, Result waits for a
 * tap, and PayTable overlays an info view while m_beforeGameState remembers where to return. The
 * deal callback fills three maps keyed by slot 0–4 and puts every card in m_changeCard. Confirming
 * posts the slots still in that map, swaps in the new cards, shows the payout and hand, and
 * CheckCardList dims the cards that are not part of the hand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnlinePokerController : OnlineGameControllerAbstruct
{
    #region サーバーと通信に使用するスペルのstring定義文

    private static Dictionary<string, int> s_numberMap;
    private static Dictionary<string, int> s_suitMap;
    private static Dictionary<string, int> s_actionMap;
    private static Dictionary<string, int> s_handMap;

    private static HttpAuthSuccessCallback s_authSuccessCallback;

    #endregion

    #region ゲームのステートを表す列挙型
	/// <summary>
	/// Idle waits for Bet or Deal, Deal waits for card picks and ChangeEnter, Result restarts on
	/// any release, and PayTable pages the info view until it is closed.
	/// </summary>
	public enum GameState
    {
        Idle,
        Deal,
        Result,
        PayTable
    }
    #endregion

    #region 役を表す列挙型
    /// <summary>
    /// SendPokerChange casts the server's integer "hand" value straight to this enum, so each
    /// number here has to equal the server's code for that hand.
    /// </summary>
    public enum Hand
    {
        NoPair = 0,
        FiveCard = 1,
        RoyalStraightFlush = 2,
        StraightFlush = 3,
        FourCard = 4,
        FullHouse = 5,
        Flush = 6,
        Straight = 7,
        ThreeCard = 8,
        TwoPair = 9,
        OnePair = 10
    }
    #endregion

    #region インスペクタで公開するプロパティ変数

    [SerializeField]
    private GameState m_gameState;
    /// <summary>
    /// Holds the state to restore when the pay table closes. SendPokerDeal writes Deal here instead
    /// of into m_gameState if the deal response arrives while the pay table is open.
    /// </summary>
    private GameState m_beforeGameState;
    [SerializeField]
    private Camera m_camera2d;
    [SerializeField]
    private int m_coin;
    [SerializeField]
    private int m_coinWin;
    [SerializeField]
    private OnlinePokerCardView m_prefabCard;
    /// <summary>
    /// Five card slots indexed 0–4 by the deal loop. Only child 0 of a slot is ever destroyed, so
    /// each slot is expected to hold a single card view.
    /// </summary>
    [SerializeField]
    private List<Transform> m_cardParent;
    [SerializeField]
    private OnlinePokerButtonView m_prefabButton;
    [SerializeField]
    private List<Transform> m_buttonParent;
    [SerializeField]
    private exSpriteFont m_betText;
    [SerializeField]
    private GameObject m_btnDeal;
    [SerializeField]
    private GameObject m_btnChangeEnter;
    [SerializeField]
    private GameObject m_infoWindow;
    [SerializeField]
    private exSpriteFont m_infoText;
    [SerializeField]
    private UserChipView m_prefabUserChipView;
    [SerializeField]
    private Transform m_transUserChipView;
    private UserChipView m_objUserChipView;
    [SerializeField]
    private OnlinePokerInfoView m_prefabPokerInfoView;
    [SerializeField]
    private Transform m_transformPokerInfo;
    private OnlinePokerInfoView m_pokerInfoView;
    [SerializeField]
    private GameObject m_btnBet;
    /// <summary>
    /// Bet amounts that the Bet button cycles through. OnInit reads index 0, so the list must not
    /// be empty.
    /// </summary>
    [SerializeField]
    private List<int> m_betTable;
    private int m_betIndex;
    [SerializeField]
    private GameObject m_objWin;
    [SerializeField]
    private GameObject m_imageWin;
    [SerializeField]
    private exSpriteFont m_winText;
    [SerializeField]
    private exSpriteFont m_handText;
    //Dictionaryでデータを保持
    private Dictionary<Hand, int> m_payTable = new Dictionary<Hand, int>();
    [SerializeField]
    private int m_coinBet = 10;
    /// <summary>
    /// Current card per slot, rebuilt by ClearCardList and updated one slot at a time by
    /// ChangeCardImage.
    /// </summary>
    private Dictionary<int, OnlinePokerCardInfo> m_cardMap = new Dictionary<int, OnlinePokerCardInfo>();
    /// <summary>
    /// Slots that will be replaced when ChangeEnter is pressed. The deal callback adds all five,
    /// and tapping a card toggles its slot in or out.
    /// </summary>
    private Dictionary<int, OnlinePokerCardInfo> m_changeCard = new Dictionary<int, OnlinePokerCardInfo>();
    private Dictionary<int, OnlinePokerCardView> m_cardViewMap = new Dictionary<int, OnlinePokerCardView>();
    private Dictionary<int, OnlinePokerButtonView> m_buttonMap = new Dictionary<int, OnlinePokerButtonView>();

    #endregion

    #region プロパティ

    /// <summary>
    /// Creates the info view on first access under m_transformPokerInfo at z -100, calls InitInfo
    /// and caches it. Later reads return the cached view until Unity reports it destroyed.
    /// </summary>
    public OnlinePokerInfoView pokerInfoView
    {
        get
        {
            if(m_pokerInfoView != null)
            {
                return m_pokerInfoView;
            }
            m_pokerInfoView = (OnlinePokerInfoView)Instantiate(m_prefabPokerInfoView);
            m_pokerInfoView.transform.parent = m_transformPokerInfo;
            m_pokerInfoView.transform.localPosition = new Vector3(0f,0f,-100f);
            m_pokerInfoView.InitInfo();
            return m_pokerInfoView;
        }
    }

    #endregion

    #region パブリック メソッド
    /// <summary>
    /// The field is not cleared here. Later checks rely on Unity's overloaded null comparison,
    /// which treats the view as null once its deferred destruction has finished.
    /// </summary>
    public void DestroyPokerInfoView()
    {
        if (m_pokerInfoView != null)
        {
            Destroy(m_pokerInfoView.transform.gameObject);
        }
    }

    #endregion

    #region Help小窓対応

    /// <summary>
    /// Help path relative to the casino site, returned to the base controller.
    /// </summary>
    protected override string GetCasinoHelpUrl()
    {
        return "/help/poker";
    }

    #endregion

    #region BGM対応

    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }

    #endregion
    
    /// <summary>
    /// ExpireUser runs before GetPokerInfo and before the chip view reads the user's chip count.
    /// The bet resets to the first entry of m_betTable.
    /// </summary>
    public override void OnInit(object param)
    {
        param = 5;
        Singleton<ServerDataManager>.I.ExpireUser();
        GetPokerInfo();

        m_betIndex = 0;
        m_coinBet = m_betTable[m_betIndex];
        m_betText.text = m_coinBet.ToString();

        // InitGame has to run before the first touch because it sets the buttons and the Idle
        // state that HandleTouchEvent reads.
        InitGame();
        
        m_objUserChipView = (UserChipView)Instantiate(m_prefabUserChipView);
        m_objUserChipView.Init(Singleton<ServerDataManager>.I.user.chip, m_camera2d);
        m_objUserChipView.transform.parent = m_transUserChipView;
        m_objUserChipView.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Returns to Idle: removes the previous hand, shows Deal and Bet, hides the change, info and
    /// win UI, and puts one imageless card view in slot 0 until the next deal.
    /// </summary>
    private void InitGame()
    {
        m_gameState = GameState.Idle;
        ClearCardList();
        m_btnDeal.SetActive(true);
        m_btnChangeEnter.SetActive (false);
        m_btnBet.SetActive(true);
        m_infoWindow.SetActive(false);
        m_infoText.text = string.Empty;
        m_objWin.SetActive(false);
        m_imageWin.SetActive(true);
        m_winText.text = string.Empty;
        m_handText.text = string.Empty;

        OnlinePokerCardView card = (OnlinePokerCardView)Instantiate(m_prefabCard);
        card.CardInit();
        card.transform.parent = m_cardParent[0];
        card.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, but the maps are replaced at once. This lets
    /// the deal callback Add keys 0–4 again without duplicate-key errors.
    /// </summary>
    private void ClearCardList()
    {
        foreach(Transform parent in m_cardParent)
        {
            if(parent.childCount == 0)
                continue;
            Destroy(parent.GetChild(0).gameObject);
        }

        foreach(Transform parent in m_buttonParent)
        {
            if(parent.childCount == 0)
                continue;
            Destroy(parent.GetChild(0).gameObject);
        }

        m_cardMap = new Dictionary<int, OnlinePokerCardInfo>();
        m_changeCard = new Dictionary<int, OnlinePokerCardInfo>();
        m_cardViewMap = new Dictionary<int, OnlinePokerCardView>();
        m_buttonMap = new Dictionary<int, OnlinePokerButtonView>();
    }

    /// <summary>
    /// A press that lands on a button returns early, so actions fire only on release, using
    /// ButtonManager.hitButton. Home and PayTable are checked before the state switch and therefore
    /// work in every state.
    /// </summary>
    public override void HandleTouchEvent()
    {
        if(Input.GetMouseButtonDown(0) && Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera2d) != null)
            return;

        if (Input.GetMouseButtonUp(0))
        {
            Button btn = Singleton<ButtonManager>.I.hitButton;
            if (btn != null)
            {
                // Button names carry data after an underscore; for example "ChangeImage_3" splits
                // into "ChangeImage" and "3".
                string[] name = btn.btnName.Split('_');

                switch (name[0])
                {
                    case "Home":
                        Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlineCasino);
                        return;
                    case "PayTable":
                        // A second PayTable press while the view exists closes it and restores the
                        // saved state.
                        if (m_pokerInfoView != null)
                        {
                            m_gameState = m_beforeGameState;
                            DestroyPokerInfoView();
                            return;
                        }
                        // The current state is saved before switching. Reading pokerInfoView
                        // creates the view, and the getter has already run InitInfo once by the
                        // time it is called here.
                        m_beforeGameState = m_gameState;
                        m_gameState = GameState.PayTable;
                        pokerInfoView.InitInfo();
                        return;
                }
            }
        }

        switch(m_gameState)
        {
            case GameState.Idle: //ディールボタンが押された
                if(Input.GetMouseButtonUp(0))
                {
                    Button btn = Singleton<ButtonManager>.I.hitButton;
                    if(btn == null) return;
                    string[] name = btn.btnName.Split('_');
                    switch(name[0])
                    {
                        case "Bet":
                            BetAction();
                            return;
                        case "Deal":
                            m_btnBet.SetActive(false);
                            // The bet leaves the chip display before the request is sent; any
                            // winnings are added back in the SendPokerChange callback.
                            m_objUserChipView.AddChip(-m_coinBet);
                            // Removes the slot-0 placeholder from InitGame and empties the maps
                            // before the callback fills them.
                            ClearCardList();
                            SendPokerDeal(m_coinBet);
                            return;
                    }
                }
                break;
            case GameState.Deal: //カードが配られたので、交換するカードを選択する
                if (Input.GetMouseButtonUp(0))
                {
                    Button btn = Singleton<ButtonManager>.I.hitButton;
                    if (btn == null) return;
                    string[] name = btn.btnName.Split('_');
                    switch (name [0])
                    {
                        case "ChangeImage":
                            // For "ChangeImage_2", key is 2. Card views and exchange buttons share
                            // this name, so tapping either one toggles the same slot.
                            int key = int.Parse (name[1]);
                            AddChangeCardList (key, m_cardMap[key]);
                            return;
                        case "ChangeEnter":
                            //ボタンを削除
                            foreach(Transform parent in m_buttonParent)
                            {
                                if(parent.childCount == 0)
                                    continue;
                                Destroy(parent.GetChild(0).gameObject);
                            }
                            //Holdマークを消す
                            for (int i = 0; i < 5; i++)
                            {
                                // Assumes the deal callback has filled m_cardViewMap with all five
                                // keys, 0 through 4.
                                m_cardViewMap[i].ClearHold();
                            }
                            //決定ボタンのオフ
                            m_btnChangeEnter.SetActive (false);
                            //ゲームの状態の切り替え
                            m_gameState = GameState.Result;
                            //おくって、OKならリザルトへ
                            SendPokerChange();
                            // The state becomes Result before the request is sent, so further
                            // Deal-state input is ignored while the exchange is pending.
                            break;
                    }
                }
                break;
            // Any release in Result starts a fresh round via InitGame.
            case GameState.Result:
                if (Input.GetMouseButtonUp(0))
                {
                    //クリックしたら、初めからになる
                    InitGame ();
                    //ゲームの状態の切り替え
                    m_gameState = GameState.Idle;
                    return;
                }
                break;
            // Releasing on empty space, or on any button other than InfoNext or InfoPrev, closes
            // the view and restores the saved state.
            case GameState.PayTable:
                if (Input.GetMouseButtonUp(0))
                {
                    Button btn = Singleton<ButtonManager>.I.hitButton;
                    if (btn == null)
                    {
                        m_gameState = m_beforeGameState;
                        DestroyPokerInfoView();
                        return;
                    }
                    switch (btn.btnName)
                    {
                        case "InfoNext":
                            pokerInfoView.NextPage();
                            break;
                        case "InfoPrev":
                            pokerInfoView.PrevPage();
                            break;
                        default:
                            m_gameState = m_beforeGameState;
                            DestroyPokerInfoView();
                            break;
                    }
                }
                break;
        }
    }

    #region プライベート メソッド

    /// <summary>
    /// Advances cyclically through m_betTable; with [10, 50, 100] and index 2, the next press goes
    /// back to index 0 and a bet of 10.
    /// </summary>
    private void BetAction()
    {
        if (m_betIndex == m_betTable.Count - 1)
        {
            m_betIndex = 0;
        }
        else
        {
            m_betIndex++;
        }
        m_coinBet = m_betTable[m_betIndex];
        m_betText.text = m_coinBet.ToString();
    }

    //選択カードのリストに追加し、選択カードからH
    private void AddChangeCardList(int key, OnlinePokerCardInfo value)
    {
        // Toggles the slot's membership in m_changeCard. Both views are toggled either way, so
        // their look follows each change of membership.
        if (!m_changeCard.ContainsKey(key))
        {
            m_changeCard.Add (key, value);
        }
        else
        {
            m_changeCard.Remove (key);
        }
        m_cardViewMap [key].ChangeHold();
        m_buttonMap [key].ChangeButton();
    }
    
    /// <summary>
    /// Replaces one slot's data and card view with the server's new card. The exchange button in
    /// that slot is not recreated.
    /// </summary>
    private void ChangeCardImage(int key, string trump)
    {
        if(m_cardParent[key].childCount != 0)
        {
            // m_cardParent の一番上の子要素(古い仕様の名残らしいので、現在は子要素は1つしかないから一番上にあるものは一枚だけ）を削除する
            Destroy(m_cardParent[key].GetChild(0).gameObject);
        }
        // Removing first keeps the Add calls below from throwing on the existing key.
        m_cardMap.Remove(key);
        m_cardViewMap.Remove(key);
        OnlinePokerCardInfo objCard = new OnlinePokerCardInfo(trump);
        m_cardMap.Add(key, objCard);

        OnlinePokerCardView card = (OnlinePokerCardView)Instantiate(m_prefabCard);
        card.CardInit();
        card.SetCardImage(trump);
        card.transform.parent = m_cardParent[key];
        card.transform.localPosition = Vector3.zero;
        // The new card gets the same "ChangeImage_" name, so the slot can still be identified by
        // key.
        card.SetButtonName("ChangeImage_" + key);
        m_cardViewMap.Add(key, card);
    }

    /// <summary>
    /// The callback is empty, so the response is not used.
    /// </summary>
    private void GetPokerInfo()
    {
        Singleton<NetworkManager>.I.Get(
            "/ajax/poker/info",
            null,
            null,
            delegate(Dictionary<string,object> res) // 認証成功したときのコールバック
            {
            }
        );
    }

    /// <summary>
    /// Hides Deal and ChangeEnter while the request is pending. The callback shows ChangeEnter
    /// again once the five cards are in place.
    /// </summary>
    private void SendPokerDeal(int bet)
    {
        m_btnDeal.SetActive(false);
        m_btnChangeEnter.SetActive (false);

        Singleton<NetworkManager>.I.Post(
            "/ajax/poker/deal",
            new string[] { "bet", bet.ToString() },
            null,
            delegate(Dictionary<string,object> res) // 認証成功したときのコールバック
            {
                // "trumps" is read as a string of five two-character codes.
                string cardStr = res["trumps"] as string;
                for (int keyCount = 0; keyCount < 5; keyCount++) 
                {
                    // Slot k takes characters 2k and 2k+1; for example, slot 3 reads Substring(6,
                    // 2).
                    string strNumber = cardStr.Substring (keyCount * 2, 2);
                    OnlinePokerCardInfo card = new OnlinePokerCardInfo (strNumber);
                    m_cardMap.Add (keyCount, card);
                    //カード画像とボタンの生成
                    OnlinePokerCardView instantiateCard = (OnlinePokerCardView)Instantiate(m_prefabCard);
                    instantiateCard.CardInit();
                    instantiateCard.SetCardImage(strNumber);
                    instantiateCard.transform.parent = m_cardParent[keyCount];
                    instantiateCard.transform.localPosition = Vector3.zero;
                    instantiateCard.SetButtonName("ChangeImage_" + keyCount);
                    m_cardViewMap.Add(keyCount, instantiateCard);
                    //ボタンの生成
                    OnlinePokerButtonView instantiateButton = (OnlinePokerButtonView)Instantiate(m_prefabButton);
                    instantiateButton.ButtonInit();
                    instantiateButton.transform.parent = m_buttonParent[keyCount];
                    instantiateButton.transform.localPosition = Vector3.zero;
                    instantiateButton.SetButtonName("ChangeImage_" + keyCount);
                    m_buttonMap.Add(keyCount, instantiateButton);

                    // Every dealt card starts marked for exchange, so a card is replaced unless
                    // the player taps it to leave the list.
                    AddChangeCardList (keyCount, card);
                    // AddChangeCardList has already toggled these two views once, so this pair of
                    // calls toggles each of them a second time.
                    m_cardViewMap[keyCount].ChangeHold();
                    m_buttonMap[keyCount].ChangeButton();
                }
                // If the pay table is open, only the saved state changes, so closing the table
                // lands in Deal.
                if (m_gameState == GameState.PayTable)
                    m_beforeGameState = GameState.Deal;
                else
                    m_gameState = GameState.Deal;
                //カードが配られたので、交換するボタンを表示する
                m_btnChangeEnter.SetActive (true);
            }
        );
    }

    /// <summary>
    /// Joins the keys of m_changeCard with commas; slots {0, 2, 4} become "0,2,4". If the player
    /// kept every card, an empty string is sent.
    /// </summary>
    private void SendPokerChange()
    {
        string keyStr = string.Empty;
        foreach (KeyValuePair<int, OnlinePokerCardInfo> pair in m_changeCard)
        {
            if(keyStr.Length == 0) 
                keyStr = pair.Key.ToString();
            else
                keyStr = keyStr + "," + pair.Key.ToString();
        }

        Singleton<NetworkManager>.I.Post(
            "/ajax/poker/change",
            new string[] { "changeCards", keyStr },
            null,
            delegate(Dictionary<string,object> res) // 認証成功したときのコールバック
            {
                // The response again holds a full five-card string, and only the exchanged slots
                // are read, at offset 2 × key.
                string cardStr = res["trumps"] as string;
                foreach (KeyValuePair<int, OnlinePokerCardInfo> pair in m_changeCard) 
                {
                    string strNumber = cardStr.Substring (pair.Key * 2, 2);
                    // ChangeCardImage edits m_cardMap and m_cardViewMap but not m_changeCard, so
                    // the enumeration here is not disturbed.
                    ChangeCardImage (pair.Key, strNumber);
                }
                // A missing "winBet" parses as 0, so nothing is added to the chips.
                m_winText.text = Util.ParseInt (res, "winBet", 0).ToString();
                m_objUserChipView.AddChip(Util.ParseInt (res, "winBet", 0));
                //判定を精査し、リザルトなり、その他の役なりを表示
                Hand hand = (Hand)Util.ParseInt (res, "hand", 0);
                m_objWin.SetActive (true);
                switch (hand)
                {
                    // With no hand, the win image is hidden and the payout text is cleared.
                    case Hand.NoPair: //役なし
                        m_imageWin.SetActive(false);
                        m_handText.text = "No Pair";
                        m_winText.text = string.Empty;
                        break;
                    case Hand.RoyalStraightFlush: //ロイヤルストレートフラッシュ
                        m_handText.text = "Royal Straight Flush";
                        break;
                    case Hand.FiveCard: //ファイブカード
                        m_handText.text = "Five Card";
                        break;
                    case Hand.StraightFlush: //ストレートフラッシュ
                        m_handText.text = "Straight Flush";
                        break;
                    case Hand.FourCard: //フォーカード
                        m_handText.text = "Four Card";
                        break;
                    case Hand.FullHouse: //フルハウス
                        m_handText.text = "Full House";
                        break;
                    case Hand.Flush: //フラッシュ
                        m_handText.text = "Flush";
                        break;
                    case Hand.Straight: //ストレート
                        m_handText.text = "Straight";
                        break;
                    case Hand.ThreeCard: //スリーカード
                        m_handText.text = "Three Card";
                        break;
                    case Hand.TwoPair: //ツーペア
                        m_handText.text = "Two Pair";
                        break;
                    case Hand.OnePair: //ワンペア
                        m_handText.text = "One Pair";
                        break;
                }
                //役が存在した場合、残りのカードを暗くする
                CheckCardList(hand);
            }
        );
    }

    /// <summary>
    /// NoPair darkens every card, and hands that use all five cards light every card. Other hands
    /// count ranks so that only the matching cards are lit.
    /// </summary>
    private void CheckCardList(Hand hand)
    {
        switch (hand)
        {
            case Hand.NoPair: //役なし
                //すべての画像を暗くする
                foreach (KeyValuePair<int, OnlinePokerCardView> pair in m_cardViewMap)
                {
                    pair.Value.ShadowImage();
                }
                break;
            case Hand.FiveCard: //ファイブカード
            case Hand.RoyalStraightFlush: //ロイヤルストレートフラッシュ
            case Hand.StraightFlush: //ストレートフラッシュ
            case Hand.FullHouse: //フルハウス
            case Hand.Flush: //フラッシュ
            case Hand.Straight: //ストレート
                //これらはすべて役に関わっているので、すべて明るくする。
                foreach (KeyValuePair<int, OnlinePokerCardView> pair in m_cardViewMap)
                {
                    pair.Value.CheckImage();
                }
                break;
            default:
            //それ以外はワンペア、ツーペア、ワンペアなどなので、被るところだけをチェックしてそれ以外を明るくすれば良い。
                Dictionary<int, int> itDictionary = new Dictionary<int, int>();
                // Rank 0 is skipped, because the code treats it as a joker. A rank's first
                // occurrence stops at the continue, so maxValue and maxKey change only when a
                // count reaches 2 or more. The strict > keeps the first rank to reach a count; for
                // ranks 5, 5, 9, 9, the result is maxKey 5 with maxValue 2.
                int maxValue = 0;
                int maxKey = 0;
                foreach (OnlinePokerCardInfo pair in m_cardMap.Values)
                {
                    if (pair.cardNum == 0)
                            continue;
                    if (!itDictionary.ContainsKey(pair.cardNum))
                    {
                        itDictionary.Add(pair.cardNum, 1);
                        continue;
                    }
                    itDictionary[pair.cardNum] = itDictionary[pair.cardNum] + 1;
                    if(itDictionary[pair.cardNum] > maxValue)
                    {
                        maxValue = itDictionary[pair.cardNum];
                        maxKey = pair.cardNum;
                    }
                }
                    switch (hand)
                    {
                        // FourCard is not listed in the outer switch, so it reaches this branch
                        // through default. It lights jokers and every card whose rank equals
                        // maxKey, and darkens the rest.
                        case Hand.FourCard: //フォーカード
                        case Hand.ThreeCard: //スリーカード
                        case Hand.OnePair: //ワンペア
                            foreach (KeyValuePair<int, OnlinePokerCardInfo> pair in m_cardMap)
                            {
                                //JOKERなら明るくする
                                if (pair.Value.cardNum == 0)
                                {
                                    m_cardViewMap[pair.Key].CheckImage();
                                    continue;
                                }
                                //値明るくする
                                if (pair.Value.cardNum == maxKey)
                                {
                                    m_cardViewMap[pair.Key].CheckImage();
                                }
                                else //他は暗くする
                                {
                                    m_cardViewMap[pair.Key].ShadowImage();
                                }
                            }
                            break;
                        // Lights jokers and every rank whose count equals maxValue. For ranks 5,
                        // 5, 9, 9, 12, both pairs have count 2, so four cards are lit.
                        case Hand.TwoPair: //ツーペア
                            //2枚だけ明るくする
                            foreach(KeyValuePair<int, int> pair in itDictionary)
                            {
                                //多いほうを明るくするので、ちがうほうはスルーする
                                if (pair.Value != maxValue)
                                    continue;
                                foreach (KeyValuePair<int, OnlinePokerCardInfo> card in m_cardMap)
                                {
                                    //JOKERなら明るくする
                                    if (card.Value.cardNum == 0)
                                    {
                                        m_cardViewMap[card.Key].CheckImage();
                                        continue;
                                    }
                                    //値明るくする
                                    if (card.Value.cardNum == pair.Key)
                                    {
                                        m_cardViewMap[card.Key].CheckImage();
                                        continue;
                                    }
                                }
                            }
                            //光ってないものは暗くする
                            foreach (KeyValuePair<int, OnlinePokerCardView> card in m_cardViewMap)
                            {
                                if (card.Value.isCheck())
                                    continue;
                                card.Value.ShadowImage();
                            }
                            break;
                    }
                break;
        }
    }

    private static int compare(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
    {
        return string.Compare(x.Value, y.Value);
    }

    #endregion

    #region イベントハンドラ

    #endregion

    #region 継承 イベントハンドラ
	/// <summary>
	/// These player join and leave notifications are accepted and ignored.
	/// </summary>
	public override void OnPlayers()
    {
    }
    public override void OnInPlayer(OnlinePlayer player)
    {
    }
    public override void OnOutPlayer(OnlinePlayer player)
    {
    }
    #endregion

    #region オマケ要素対応

    /// <summary>
    /// Returning null supplies no chat position for any number.
    /// </summary>
    protected override OnlineChatPosition GetOnlineChatPosition(int number)
    {
        return null;
    }

    protected override OnlineChatPosition GetOnlineCommuPosition(int number)
    {
        return null;
    }

	/// <summary>
	/// Returns a zero offset for the communication chip display.
	/// </summary>
	public override Vector3 GetOnlineCommuChipOffset()
	{
        return new Vector3(0f, 0f, 0f);
	}

    /// <summary>
    /// No thumbnail view is supplied for any number.
    /// </summary>
    protected override ModelThumbnailView GetModelThumbnailView(int number)
    {
        return null;
    }

    #endregion
    /// <summary>
    /// Chip exchange notifications are ignored.
    /// </summary>
    protected override void OnExchangeChip(long exchangeChip)
    {
    }
}
