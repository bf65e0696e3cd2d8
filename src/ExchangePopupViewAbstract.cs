/*
 * Runs a popup where the player drags a slider knob to choose how much money to exchange for
 * chips. The choice is mirrored in labels and in the submit button's name, and a matching number
 * of 3D chip objects is spawned, scaled down to a display cap. The usable amount is a fraction of
 * the smaller of two values: the player's money, or the gold needed to fill the remaining chip
 * cap. That amount is rounded down to whole chips. Init must run first, because it fixes the knob
 * range, bar origin and exchange rate that the slider methods read. Update then recomputes labels
 * and the slider lock every frame, while knob moves also add or remove chip objects, keeping
 * m_exchangeCount and m_exchangeItems in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ExchangePopupViewAbstract : MonoBehaviour
{
    [SerializeField] private Camera m_camera3d;
    [SerializeField] private Camera m_camera2d;
    [SerializeField] private Camera m_camera2dFront;
    /// <summary>
    /// Set by Open and cleared by Close; the server reply handled in UpdateChipExtensionLimited is
    /// applied only while this is true.
    /// </summary>
    private bool m_isOpen;
    [SerializeField] private GameObject m_objTsumami;
    /// <summary>
    /// Left end of knob travel: 10 units left of the knob's scene position when Init runs, and the
    /// zero point from which length is measured.
    /// </summary>
    float m_firstTsumamiPosX;
    /// <summary>
    /// Right end of knob travel: 392 units right of the same position, so the full travel
    /// m_maxLength is 402.
    /// </summary>
    float m_maxTsumamiPosX;
    [SerializeField] private exSpriteFont m_objHasMoneyCountText;
    [SerializeField] private exSpriteFont m_objUseMoneyCountText;
    [SerializeField] private exSpriteFont m_objChangeChipCountText;
    [SerializeField] private Button m_btnExchangeSubmit;
    [SerializeField] private exSpriteFont m_exchangeChipLimitText;
    [SerializeField] private exSpriteFont m_exchangeChipUnitText;
    [SerializeField] private exSpriteFont m_exchangeChipLimitCount;
    [SerializeField] private Transform m_transExchangeBreakthroughTime;
    [SerializeField] private GameObject m_breakThroughButton;
    [SerializeField] private SpriteRenderer m_spriteBreakThroughButton;
    [SerializeField] private GameObject m_breakThroughButtonEffect;
    [SerializeField] private Transform m_spriteBlinkBtn;
    /// <summary>
    /// Update shows the blink sprite while this is true; reaching the right end of the slider or
    /// the chip cap sets it.
    /// </summary>
    bool m_btnBlinkFlag = true;
    [SerializeField] private exSpriteFont m_exchangeChipLimitTimeCount;
    [SerializeField] private exSpriteFont m_MaxExchangeChipInfoText;
    [SerializeField] private GameObject m_ObjMaxExchangeChipInfo;
    [SerializeField] private GameObject m_bar;
    float m_firstBarPosX;
    float m_maxLength;
    /// <summary>
    /// Knob distance from the left end, shared by the slider methods. It is also the bar's x scale,
    /// and the bar's centre is placed at half of it so the bar grows rightward from its origin.
    /// </summary>
    float length;
    [SerializeField] private CreateExchangeItemEffect m_prefabExchangeItem;
    [SerializeField] private Transform m_objExchangeTitle;
    [SerializeField] private exSpriteFont m_submitText;
    [SerializeField] private exSpriteFont m_blinkText;
    /// <summary>
    /// Spawned chip objects in creation order; index m_exchangeCount - 1 is the newest, so removal
    /// and the submit animation walk down from there.
    /// </summary>
    [SerializeField] List<CreateExchangeItemEffect> m_exchangeItems = new List<CreateExchangeItemEffect>();
    /// <summary>
    /// Working spawn position: CalcCreateItemPos writes it, then the spawners replace its y.
    /// </summary>
    Vector3 m_createItemPos;
    float m_createItemPosX;
    /// <summary>
    /// Gold per chip, 100 until Init reads the real rate; every gold amount the slider yields is a
    /// multiple of it.
    /// </summary>
    int firstViewExchangeRate = 100;
    /// <summary>
    /// While false, both knob-moving methods do nothing; CheckExchangeLimit and
    /// UpdateExchangeChipLabel decide it.
    /// </summary>
    public bool m_canMoveTsumamiFlag = true;
    public bool m_finishedExchangeFlag;
    public OnlineCasinoControllerAbstract m_ctrl;
    /// <summary>
    /// True when the last server reply had no positive chipExtensionLimit; picks the limit text and
    /// greys out m_btnPlus.
    /// </summary>
    private bool m_chipExtensionLimited;
    [SerializeField]
    private GameObject m_btnPlus;

    [SerializeField] protected SpriteRenderer m_sakuL; // 花咲くふたりのサクラ 
    [SerializeField] protected SpriteRenderer m_sakuR; // 花咲くふたりのサクラ
    [SerializeField] protected SpriteRenderer m_dairisekiR; // 大理石 

    /// <summary>
    /// Bundle labels loaded in Open, polled by _Load and released in OnDestroy.
    /// </summary>
    readonly List<string> m_loadAssetBundle = new List<string>() {
		AssetBundleLabel.Sprites__OnlineCasino__TokenExchange.ToString(),
	};

    public Camera cam3d
    {
        get { return m_camera3d; }
    }

    public Camera cam2d
    {
        get { return m_camera2d; }
    }

    public Camera cam2dFront
    {
        get { return m_camera2dFront; }
    }

    public bool isOpen
    {
        get { return m_isOpen; }
    }

    /// <summary>
    /// Gold cost of a chip count, e.g. 300 chips at rate 100 costs 30000.
    /// </summary>
    public long ExchangeFromChipToGold(long chip)
    {
        return chip * firstViewExchangeRate;
    }

    /// <summary>
    /// Remaining breakthrough time, read from server data on each access; 0 or less means none is
    /// running.
    /// </summary>
    public int chipExtensionBreakThroughTimer { get { return ServerDataManager.I.casinoChipExtensionInfo.limitTime; } }
    /// <summary>
    /// Update calls this only while the countdown object is active, so once the timer runs out and
    /// the object is hidden here, the per-frame refresh stops.
    /// </summary>
    public void ShowTimerExchangeBreakThrough()
    {
        if (chipExtensionBreakThroughTimer > 0)
        {
            m_exchangeChipLimitTimeCount.text = Util.FormatTime(chipExtensionBreakThroughTimer);
            ChangeChipExtensionBreakThroughBtnView(true);
        }
        else
        {
            m_transExchangeBreakthroughTime.gameObject.SetActive(false);

            ChangeChipExtensionBreakThroughBtnView(false);
        }
    }


    /// <summary>
    /// Order matters: the rate must be read before any text uses it, and the knob range and bar
    /// origin must be captured from scene positions before InitUserFirstCount moves the knob.
    /// UpdateChipExtensionLimited only sends a request; its reply is dropped unless the popup is
    /// open when it arrives.
    /// </summary>
    public void Init(Camera cam, FlexibleScreen screen, OnlineCasinoControllerAbstract ctrl)
    {
        firstViewExchangeRate = Util.GetCasinoExchangeRate();
        UpdateChipExtensionLimited();
        m_camera2d = cam;
        m_ctrl = ctrl;
        m_firstTsumamiPosX = m_objTsumami.transform.position.x - 10.0f;
        m_maxTsumamiPosX = m_objTsumami.transform.position.x + 392.0f;
        m_maxLength = m_maxTsumamiPosX - m_firstTsumamiPosX;
        m_firstBarPosX = m_bar.transform.position.x;
        m_createItemPosX = m_effectParent.transform.position.x;

        ShowTimerExchangeBreakThrough();
        InitUserFirstCount();
        m_submitText.text = Util.GetString("EXCHANGE_CHIP_SUBMIT_TEXT");
        m_blinkText.text = Util.GetString("EXCHANGE_CHIP_BLINK_TEXT") + "\n" + string.Format(Util.GetString("SHORT_CHIP_CAUTION"), firstViewExchangeRate);
        m_blinkText.gameObject.SetActive(true);
        StartCoroutine(StopBlinkText());
        CheckExchangeLimit();
    }

    /// <summary>
    /// Does nothing when no breakthrough button is assigned. While running, the button is tinted
    /// grey (150) and its collider turned off so taps do not reach it; otherwise it returns to
    /// white and becomes tappable.
    /// </summary>
    void ChangeChipExtensionBreakThroughBtnView(bool isRun)
    {
        if (m_breakThroughButton == null) return;

        if (isRun)
        {
            m_transExchangeBreakthroughTime.gameObject.SetActive(true);
            m_spriteBreakThroughButton.color = new Color32(150, 150, 150, 255);
            m_breakThroughButton.collider.enabled = false;
            m_breakThroughButtonEffect.SetActive(false);
        }
        else
        {
            m_transExchangeBreakthroughTime.gameObject.SetActive(false);
            m_spriteBreakThroughButton.color = new Color32(255, 255, 255, 255);
            m_breakThroughButton.collider.enabled = true;
            m_breakThroughButtonEffect.SetActive(true);
        }
    }

    protected virtual void setSprite() { }
    /// <summary>
    /// The font is shrunk for balances of ten digits or more. Below the cap, it proposes half of
    /// what can be exchanged: with cap 500, chip 200, rate 100 and money 20000, filling the cap
    /// costs 30000, which is more than the money, so 20000 / 100 = 200 chips, halved to 100.
    /// </summary>
    public void InitUserFirstCount()
    {
        m_objHasMoneyCountText.renderCamera = m_camera2d;
        m_objHasMoneyCountText.text = "/" + Util.FormatNumber(ServerDataManager.I.user.money);
        if (ServerDataManager.I.user.money >= 1000000000)
        {
            m_objHasMoneyCountText.scale = new Vector2(0.4f, 0.5f);
        }
        User user = ServerDataManager.I.user;
        if (user.chip < user.exchangeChip)
        {
            long tmp_objUseMoneyCountText = 0;
            long allMoney = (user.exchangeChip - user.chip) * firstViewExchangeRate;
            if (user.money >= allMoney)
            {
                tmp_objUseMoneyCountText = user.exchangeChip - user.chip;
            }
            else
            {
                tmp_objUseMoneyCountText = (int)System.Math.Floor((float)user.money / firstViewExchangeRate);
            }
            // Half the exchangeable chips, matching the half-travel knob position that
            // CreateFirstObjChip sets.
            tmp_objUseMoneyCountText /= 2;
            m_btnExchangeSubmit.SetBtnName("BtnExchangeSubmit_"+ tmp_objUseMoneyCountText + "_"+ firstViewExchangeRate);
            m_objUseMoneyCountText.renderCamera = m_camera2d;
            m_objUseMoneyCountText.text = Util.FormatNumber((int)System.Math.Floor((float)tmp_objUseMoneyCountText * Util.GetCasinoExchangeRate()));
            m_objChangeChipCountText.renderCamera = m_camera2d;
            m_objChangeChipCountText.text = Util.FormatNumber(tmp_objUseMoneyCountText);
            // These placements use whatever length holds now; CreateFirstObjChip, started below,
            // runs up to its first yield inside StartCoroutine and moves knob and bar to the
            // midpoint before this method returns.
            m_objTsumami.transform.position = new Vector3(m_firstTsumamiPosX + length / 2.0f, m_objTsumami.transform.position.y, m_objTsumami.transform.position.z);
            m_bar.transform.localScale = new Vector3(length, 1, 1);
            m_bar.transform.position = new Vector3(m_firstBarPosX + length / 2.0f, m_bar.transform.position.y, m_bar.transform.position.z);
            //アイテム作成
            float makingItemRate = (float)GetShow3DChipLimit() / ServerDataManager.I.user.exchangeChip;
            // Scales the chip count to the display cap, e.g. 100 * 60 / 500 = 12 objects; any
            // nonzero exchange shows at least one.
            m_makingItemCount = (int)System.Math.Floor(tmp_objUseMoneyCountText * makingItemRate);
            if (m_makingItemCount == 0) {
                if(tmp_objUseMoneyCountText >= 1){
                    m_makingItemCount = 1;
                }
            }
            StartCoroutine(CreateFirstObjChip());
        }
    }

    /// <summary>
    /// Sets length to half travel, then spawns m_makingItemCount chips, one per wait, skipping any
    /// once the list reaches the cap, and finally clears the pending count.
    /// </summary>
    private IEnumerator CreateFirstObjChip() {
        length = m_maxLength / 2.0f;
        m_objTsumami.transform.position = new Vector3(m_firstTsumamiPosX + length, m_objTsumami.transform.position.y, m_objTsumami.transform.position.z);
        m_bar.transform.localScale = new Vector3(length, 1, 1);
        m_bar.transform.position = new Vector3(m_firstBarPosX + length / 2.0f, m_bar.transform.position.y, m_bar.transform.position.z);
        for(int i = 0 ; i < m_makingItemCount ; i++){
            if(m_exchangeItems.Count < GetShow3DChipLimit()){
                CalcCreateItemPos();
                // Chips stack in tens: the 10th is at y 3.0 (9 * 0.3 + 0.3), and the 11th starts
                // over at 0.3.
                m_makingItemPosY = m_exchangeCount % 10 * 0.3f + 0.3f;
                m_exchangeCount++;
                m_createItemPos = new Vector3(m_createItemPos.x, m_makingItemPosY, m_createItemPos.z);
                CreateExchangeItemEffect exchangeItem = Instantiate(m_prefabExchangeItem) as CreateExchangeItemEffect;
                exchangeItem.transform.position = m_createItemPos;
                exchangeItem.transform.parent = m_effectParent.transform;
                exchangeItem.transform.localEulerAngles = new Vector3(90.0f, Random.Range(0, 360), 0);
                exchangeItem.SetWorldCamera(m_camera3d);
                exchangeItem.SetGuiCamera(m_camera3d);
                exchangeItem.SetGoalPos(m_chipGoalPos);
                // Resting height by place in the stack of ten: the first is at -0.07 and the tenth
                // at 0.74.
                exchangeItem.SetLastPosY(0.09f * ((m_exchangeCount - 1) % 10) - 0.07f);
                m_exchangeItems.Add(exchangeItem);
            }
            // A wait this short still resumes no earlier than the next frame, so this spawns at
            // most about one chip per frame.
            yield return new WaitForSeconds(0.00025f);
        }
        m_makingItemCount = 0;
    }

    /// <summary>
    /// Resets the slider to zero: labels read 0, the button name carries count 0, the knob sits at
    /// the left end and the bar has no width. Existing chip objects are left in place.
    /// </summary>
    public void InitUserSecondCount()
    {
        m_objHasMoneyCountText.renderCamera = m_camera2d;
        m_objHasMoneyCountText.text = "/" + Util.FormatNumber(ServerDataManager.I.user.money);
        m_btnExchangeSubmit.SetBtnName("BtnExchangeSubmit_0_"+firstViewExchangeRate);
        m_objUseMoneyCountText.renderCamera = m_camera2d;
        m_objUseMoneyCountText.text = "0";
        m_objChangeChipCountText.renderCamera = m_camera2d;
        m_objChangeChipCountText.text = "0";
        m_objTsumami.transform.position = new Vector3(m_firstTsumamiPosX, m_objTsumami.transform.position.y, m_objTsumami.transform.position.z);
        m_bar.transform.localScale = new Vector3(0, 1, 1);
        m_bar.transform.position = new Vector3(m_firstBarPosX, m_bar.transform.position.y, m_bar.transform.position.z);
    }

    /// <summary>
    /// Unlocks the slider, then locks it again in two cases. The full-range amount shows whether
    /// any exchange is possible at all: with rate 100 and money 99, floor(0.99) * 100 gives 0.
    /// </summary>
    public void CheckExchangeLimit()
    {
        m_canMoveTsumamiFlag = true;
        long usemoney = CalcObjUseCountText(m_maxLength);
        User user = ServerDataManager.I.user;
        m_exchangeChipLimitText.renderCamera = m_camera2d;
        m_exchangeChipLimitCount.renderCamera = m_camera2d;
        m_exchangeChipUnitText.renderCamera = m_camera2d;
        m_exchangeChipLimitText.text = Util.GetString("EXCHANGE_POPUP_CHIP_UPPER");
        m_exchangeChipUnitText.text = Util.GetString("UNIT_CHIP");
        m_exchangeChipLimitCount.text = Util.FormatNumber(ServerDataManager.I.user.exchangeChip);
        m_ObjMaxExchangeChipInfo.gameObject.SetActive(false);

        System.Action func = () =>
        {
            m_ctrl.CloseExchangePopupView();
        };

        // Chip cap already reached: the text depends on whether extension is limited.
        if(user.chip >= user.exchangeChip)
        {
            m_canMoveTsumamiFlag = false;
            m_btnBlinkFlag = true;
            m_MaxExchangeChipInfoText.renderCamera = m_camera2d;
            if (m_chipExtensionLimited)
            {
                m_MaxExchangeChipInfoText.text = Util.GetString("EXCHANGE_CHIP_LIMIT_INFO_LIMITED");
            }
            else
            {
                m_MaxExchangeChipInfoText.text = Util.GetString("EXCHANGE_CHIP_LIMIT_INFO");
            }
            m_ObjMaxExchangeChipInfo.gameObject.SetActive(true);
        }
        else if(usemoney == 0){
            m_canMoveTsumamiFlag = false;
            m_MaxExchangeChipInfoText.renderCamera = m_camera2d;
            m_MaxExchangeChipInfoText.text = string.Format(Util.GetString("SHORT_CHIP_CAUTION"), firstViewExchangeRate);
            m_ObjMaxExchangeChipInfo.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Child objects named "Blink" and "BtnText" must exist under m_btnPlus, since their results
    /// are dereferenced directly. Limited: the collider (if any) is turned off, the blink animation
    /// stopped and both sprites tinted black at 0.6 alpha. Otherwise all of these are restored to
    /// white.
    /// </summary>
    public void CheckExtentionLimited()
    {
        Collider col = m_btnPlus.collider;
        if(m_chipExtensionLimited)
        {
            if (col != null) col.enabled = false;
            var blinkObj = m_btnPlus.transform.FindChild("Blink").gameObject;
            var textObj = m_btnPlus.transform.FindChild("BtnText").gameObject;
            blinkObj.GetComponent<Animation>().enabled = false;
            blinkObj.GetComponent<SpriteRenderer>().color = new Vector4(0, 0, 0, 0.6f);
            textObj.GetComponent<SpriteRenderer>().color = new Vector4(0, 0, 0, 0.6f);
        }
        else
        {
            if (col != null) col.enabled = true;

            var blinkObj = m_btnPlus.transform.FindChild("Blink").gameObject;
            var textObj = m_btnPlus.transform.FindChild("BtnText").gameObject;
            blinkObj.GetComponent<Animation>().enabled = true;
            blinkObj.GetComponent<SpriteRenderer>().color = Color.white;
            textObj.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    /// <summary>
    /// Refreshes the extension state (asynchronously), applies the lock check, resets the knob to
    /// zero and then plays the submit text sequence.
    /// </summary>
    public void SetStartPosition()
    {
        UpdateChipExtensionLimited();
        CheckExchangeLimit();
        InitUserSecondCount();
        StartCoroutine(ShowSubmitText());
    }
    /// <summary>
    /// The breakthrough button is shown only when the reply contains chipExtensionBreakthrough. A
    /// chipExtensionLimit above 0 (0 if missing) clears the limited state, and the plus button is
    /// then restyled.
    /// </summary>
    public void UpdateChipExtensionLimited()
    {
        Singleton<NetworkManager>.I.Post("/ajax/casinochipextension/list", null, null, (Dictionary<string, object> dic) =>
        {
            if(m_isOpen)
            {
                if (dic.ContainsKey("chipExtensionBreakthrough"))
                {
                    m_breakThroughButton.SetActive(true);
                    m_breakThroughButton.collider.enabled = true;
                    m_breakThroughButtonEffect.SetActive(true);
                }
                else
                {
                    m_breakThroughButton.SetActive(false);
                    m_breakThroughButton.collider.enabled = false;
                    m_breakThroughButtonEffect.SetActive(false);
                }

                if (Util.ParseInt(dic, "chipExtensionLimit", 0) > 0)
                {
                    m_chipExtensionLimited = false;
                }
                else
                {
                    m_chipExtensionLimited = true;
                }
                CheckExtentionLimited();
            }
        }, null, NetworkManager.RequestOptions.NONE, 1.0f);
    }

    /// <summary>
    /// Knob positions within 3 units of the right end snap to full length, and within 1 unit of the
    /// left end to zero, so the ends give exactly 100% and 0%. Example: at half travel (201 of 402)
    /// with a 20000 gold ceiling and rate 100, this shows 10000 gold and 100 chips.
    /// </summary>
    void MoveExchangeTsumami() {
        length = -m_firstTsumamiPosX + m_objTsumami.transform.position.x;
        if (m_objTsumami.transform.position.x >= m_maxTsumamiPosX - 3.0f)
        {
            m_btnBlinkFlag = true;
            length = m_maxLength;
        }
        else if (m_objTsumami.transform.position.x <= m_firstTsumamiPosX + 1.0f)
        {
            length = 0;
        }
        m_bar.transform.localScale = new Vector3(length, 1, 1);
        m_bar.transform.position = new Vector3(m_firstBarPosX + length / 2.0f, m_bar.transform.position.y, m_bar.transform.position.z);

        long allCount = CalcObjUseCountText(length);

        m_objUseMoneyCountText.text = Util.FormatNumber(allCount);
        m_objUseMoneyCountText.renderCamera = m_camera2d;

        long exchangeChipCount = 0;
        if (allCount > 0)
        {
            exchangeChipCount = allCount / firstViewExchangeRate;
        }

        m_btnExchangeSubmit.SetBtnName("BtnExchangeSubmit_"+ exchangeChipCount + "_"+firstViewExchangeRate);
        m_objChangeChipCountText.text = Util.FormatNumber(exchangeChipCount);
        m_objChangeChipCountText.renderCamera = m_camera2d;

        //アイテム作成
        float makingItemRate = (float)GetShow3DChipLimit() / ServerDataManager.I.user.exchangeChip;
        // Target number of chip objects for the current slider value, using the same scaling as
        // InitUserFirstCount.
        m_checkExchangeCount = (int)System.Math.Floor(exchangeChipCount * makingItemRate);
        if (m_checkExchangeCount == 0) {
            if(exchangeChipCount >= 1){
                m_checkExchangeCount = 1;
            }
        }

        //増えた時だけインスタンスを作る
        if (m_checkExchangeCount > m_exchangeCount)
        {
            // Only adds chips while fewer than the cap are shown.
            if (m_exchangeCount < GetShow3DChipLimit() )
            {
                //ここでアイテムを生成
                StopCoroutine("CreateExchangeItem");
                // Spawns only the shortfall: with 5 shown and a target of 12, 7 more are made. The
                // named coroutine is stopped first (stopping by name reaches coroutines started by
                // name, as below), so a single spawner works from the new pending count.
                int tmp_makingItemCount = m_checkExchangeCount - this.m_exchangeCount;
                m_makingItemCount = tmp_makingItemCount;
                if (m_makingItemCount > GetShow3DChipLimit()) {
                    m_makingItemCount = GetShow3DChipLimit();
                }

                StartCoroutine("CreateExchangeItem");
            }
        }
        else if (m_checkExchangeCount < m_exchangeCount)
        {
            // Shrinking removes the newest surplus: with 20 shown and a target of 12, 8 are
            // destroyed and the count becomes 12.
            int free = m_exchangeCount - m_checkExchangeCount;
            if (free < 0)
            {
                free = m_exchangeCount;
                DestroyExchangeItems(free);
                m_exchangeCount = 0;
            }
            else
            {
                DestroyExchangeItems(free);
                m_exchangeCount = m_checkExchangeCount;
            }
        }
    }

	/// <summary>
	/// Follows the pointer in world space through m_camera2d, clamped to the knob range; sound 19
	/// plays only on rightward moves that stop short of the right end. MoveExchangeTsumami runs
	/// even when the knob did not move.
	/// </summary>
	public void ChangeTsumamiPos ()
    {
 		if (this.m_canMoveTsumamiFlag)
        {
            Vector3 tmp_mousePos = Input.mousePosition;

            Vector3 mousePos = this.m_camera2d.ScreenToWorldPoint(tmp_mousePos);
            if (this.m_objTsumami.transform.position.x != mousePos.x)
            {
                if(mousePos.x <= this.m_firstTsumamiPosX)
                {
                    mousePos.x = this.m_firstTsumamiPosX;
                }

                if (mousePos.x >= this.m_maxTsumamiPosX)
                {
                    mousePos.x = this.m_maxTsumamiPosX;
                }
                else if (mousePos.x > this.m_objTsumami.transform.position.x){
                    Singleton<SoundManager>.I.PlaySound(19, false);
                }

                this.m_objTsumami.transform.position = new Vector3(mousePos.x, this.m_objTsumami.transform.position.y, this.m_objTsumami.transform.position.z);
            }

            MoveExchangeTsumami();
        }
	}

    /// <summary>
    /// Same clamping and sound as ChangeTsumamiPos, but moves by a fixed step; a negative moveLen
    /// moves left.
    /// </summary>
    public void ChangeTsumamiPosByBtn (float moveLen)
    {
        if (this.m_canMoveTsumamiFlag)
        {
            Vector3 mousePos = new Vector3(this.m_objTsumami.transform.position.x + moveLen, this.m_objTsumami.transform.position.y, this.m_objTsumami.transform.position.z);
            if (this.m_objTsumami.transform.position.x != mousePos.x)
            {
                if(mousePos.x <= this.m_firstTsumamiPosX)
                {
                    mousePos.x = this.m_firstTsumamiPosX;
                }

                if(mousePos.x >= this.m_maxTsumamiPosX)
                {
                    mousePos.x = this.m_maxTsumamiPosX;
                }
                else if(mousePos.x > this.m_objTsumami.transform.position.x){
                    Singleton<SoundManager>.I.PlaySound(19, false);
                }

                this.m_objTsumami.transform.position = mousePos;
                
            }

            MoveExchangeTsumami();
        }
    }

    /// <summary>
    /// Example: cap 500, chip 200, rate 100 gives a 30000 ceiling, and money 20000 lowers it to
    /// 20000. Half length gives 10000, floored to a multiple of the rate. Chips already at or over
    /// the cap give 0.
    /// </summary>
    long CalcObjUseCountText(float length){
        float percent = length / m_maxLength;
        float allCount;
        long allChipCount;
        User user = ServerDataManager.I.user;
        long checkLimitChip = user.exchangeChip - user.chip;
        if(checkLimitChip < 0){
            checkLimitChip = 0;
        }
        long checkLimitGold = ExchangeFromChipToGold(checkLimitChip);
        if(user.money < checkLimitGold){
            checkLimitGold = user.money;
        }
        allCount = (float)checkLimitGold * percent;
        // Rounds down to whole chips, so the result is always a multiple of the rate.
        allChipCount = (long)System.Math.Floor(allCount / firstViewExchangeRate) * firstViewExchangeRate;
        if(allChipCount <= 0){
            allChipCount = 0;
        }

        return allChipCount;
    }

    /// <summary>
    /// Each ten chips form a column (count / 10 in integer division). Even columns sit behind (z -
    /// 0.2) with 0.23 x spacing, odd ones in front (z + 0.6) with 0.25 spacing. Count 13 is column
    /// 1: x + 0.25 and z + 0.6. The y computed here is replaced by the callers.
    /// </summary>
    void CalcCreateItemPos(){
        float yIndex = Mathf.Ceil ((float)(m_exchangeCount / 10));
        float ry = m_effectParent.transform.position.y + 0.7f + (float)(((int)m_exchangeCount % 10) * 0.1);
        if(yIndex % 2 == 0) {
            yIndex *= 0.23f;
            float rz = m_effectParent.transform.position.z - 0.2f;
            m_createItemPos = new Vector3(m_createItemPosX + yIndex, ry, rz);
        } else {
            yIndex *= 0.25f;
            float rz = m_effectParent.transform.position.z + 0.6f;
            m_createItemPos = new Vector3(m_createItemPosX + yIndex, ry, rz);
        }
    }

    /// <summary>
    /// Ignored if already open. The chip button is made non-interactive while the popup is open.
    /// The opening animation waits for the bundle in _Load. The breakthrough sprite loads
    /// separately, and a failed load keeps the current sprite.
    /// </summary>
    public void Open()
    {
        if (m_isOpen)
        {
            return;
        }

        m_isOpen = true;
        m_ctrl.userStatus.chipButton.SetInteractable(false, false);

        ShowTimerExchangeBreakThrough();

        Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle);
        StartCoroutine(_Load());

        Singleton<ResourceManager>.I.LoadAsync<Sprite>(
            PartialAssetBundleLabel.Sprites__BreakThrough.ToString(), "btn_big",
            (assetObject) =>
            {
                m_spriteBreakThroughButton.sprite = assetObject;
            },
            (errorCode) =>
            {
                // ロード失敗
            }
        );
    }

    /// <summary>
    /// Polls every frame until the bundles are loaded, so setSprite can assign sprites from them
    /// before the animation plays.
    /// </summary>
    IEnumerator _Load()
    {
        while (!Singleton<AssetBundleManager>.I.IsLoaded(m_loadAssetBundle))
        {
            yield return null;
        }

        setSprite();
        Util.PlayAnimation(this.animation);
    }

    /// <summary>
    /// Ignored if already closed; re-enables the chip button and plays the open animation
    /// backwards.
    /// </summary>
    public void Close()
    {
        if (!m_isOpen)
        {
            return;
        }

        m_isOpen = false;
        m_ctrl.userStatus.chipButton.SetInteractable(true, false);
        Util.PlayBackAnimation(this.animation);
    }

    /// <summary>
    /// Spawns one chip every 0.025 s while the shared pending count is positive, decrementing it
    /// each time; stopping the coroutine leaves the rest unspawned.
    /// </summary>
    IEnumerator CreateExchangeItem() { // チップを作る
        while(m_makingItemCount > 0){
            CalcCreateItemPos();
            m_makingItemPosY = m_exchangeCount % 10 * 0.3f + 0.3f;
            m_exchangeCount++;
            m_createItemPos = new Vector3(m_createItemPos.x, m_makingItemPosY, m_createItemPos.z);
            CreateExchangeItemEffect exchangeItem = Instantiate(m_prefabExchangeItem) as CreateExchangeItemEffect;
            exchangeItem.transform.position = m_createItemPos;
            exchangeItem.transform.parent = m_effectParent.transform;
            exchangeItem.transform.localEulerAngles = new Vector3(90.0f, Random.Range(0, 360), 0);
            exchangeItem.SetWorldCamera(m_camera3d);
            exchangeItem.SetGuiCamera(m_camera3d);
            exchangeItem.SetGoalPos(m_chipGoalPos);
            exchangeItem.SetLastPosY(0.09f * ((m_exchangeCount - 1) % 10) - 0.07f);
            m_exchangeItems.Add(exchangeItem);
            m_makingItemCount--;
            yield return new WaitForSeconds(0.025f);
        }
    }

    /// <summary>
    /// Thins the chips as it walks from newest to oldest: per = floor(count / 14) + 1, so with 30
    /// chips every 3rd (i % 3 == 0) plays its submit effect after a 0.025 s wait, and the rest are
    /// destroyed after 0.1 s.
    /// </summary>
    public System.Collections.IEnumerator SetAnimExchangeSubmit()
    {
        var tmp_time = Time.time;
        int per = Mathf.FloorToInt(m_exchangeCount / 14.0f) + 1;
        int index = 0;
        if(m_exchangeCount > 0)
        {
            for(int i = 1; i <= m_exchangeCount; i++) {
                index = m_exchangeCount - i;
                if(m_exchangeItems.Count <= index) {
                    continue;
                }
                CreateExchangeItemEffect setAnimItem = m_exchangeItems[index];
                if (setAnimItem) {
                    if(i % per == 0) {
                        setAnimItem.StartSubmitEffect();
                        yield return new WaitForSeconds(0.025f);
                    }
                    else {
                        StartCoroutine(DestroyExchangeItem(setAnimItem));
                    }
                }
                // Once 0.8 s have passed since the start, each further item triggers the chip
                // animation, and every 20th also plays sound 61.
                if(0.8f - (Time.time - tmp_time) < 0 && this.m_ctrl.userStatus != null) {
                    this.m_ctrl.userStatus.PlayChipAnimation();
                    if(i % 20 == 0){
                        Singleton<SoundManager>.I.PlaySound(61, false);
                    }
                }
            }
        }

        var tmp_time2 = Time.time;
        // If the walk took under 0.8 s, waits out the remainder and plays the chip animation once.
        if (Time.time - tmp_time < 0.8f)
        {
            yield return new WaitForSeconds(0.8f - (Time.time - tmp_time));
            this.m_ctrl.userStatus.PlayChipAnimation();
            Singleton<SoundManager>.I.PlaySound(61, false);
        }
        else
        {
            // tmp_time2 was just taken, so this runs about 0.8 s more, playing about four times at
            // 0.2 s intervals.
            while ((0.8f - (Time.time - tmp_time2)) > 0)
            {
                yield return new WaitForSeconds(0.2f);
                this.m_ctrl.userStatus.PlayChipAnimation();
                Singleton<SoundManager>.I.PlaySound(61, false);
            }
        }
        // Resets the bookkeeping, so the next spawn starts again from column 0.
        m_exchangeItems.Clear();
        m_exchangeCount = 0;
    }

    /// <summary>
    /// The Unity null check skips objects that were already destroyed during the delay.
    /// </summary>
    IEnumerator DestroyExchangeItem(CreateExchangeItemEffect obj)
    {
        yield return new WaitForSeconds(0.1f);
        if (obj)
        {
            Destroy(obj.gameObject);
        }
    }

    /// <summary>
    /// Destroys up to destroyCount of the newest items, from index m_exchangeCount - 1 downward,
    /// skipping indices past the list end. It does not change m_exchangeCount; callers set it.
    /// </summary>
    public void DestroyExchangeItems(int destroyCount){
        if(m_exchangeCount > 0){
            for(int i = 1; i <= destroyCount; i++) {
                int index = m_exchangeCount - i;
                if(m_exchangeItems.Count <= index) {
                    continue;
                }
                CreateExchangeItemEffect s = m_exchangeItems[index];
                if(s != null && s.gameObject != null){
                    Destroy(s.gameObject);
                    m_exchangeItems.Remove(m_exchangeItems[index]);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every tracked chip, then zeroes the count and empties the list.
    /// </summary>
    public void DestroyExchangeItemAll(){
        DestroyExchangeItems(m_exchangeCount);
        m_exchangeCount = 0;
        m_exchangeItems.Clear();
    }

    /// <summary>
    /// Timeline: submit text shown, sound 61 at 0.9 s, and at 4.0 s the blink text replaces it for
    /// another 4 s. The text is toggled only if an object named "ExchangePopupView(Clone)" existed
    /// at the start; the Unity null check covers its destruction during the waits.
    /// </summary>
    IEnumerator ShowSubmitText()
    {
        GameObject g = GameObject.Find("ExchangePopupView(Clone)");
        if(g)
        {
            m_submitText.gameObject.SetActive(true);
            m_submitText.renderCamera = m_camera2dFront;
        }
        yield return new WaitForSeconds(0.9f);
        Singleton<SoundManager>.I.PlaySound(61, false);
        yield return new WaitForSeconds(3.1f);
        if(g)
        {
            m_submitText.gameObject.SetActive(false);
            m_blinkText.gameObject.SetActive(true);
            StartCoroutine(StopBlinkText());
        }
    }

    /// <summary>
    /// Hides the blink text 4 s after start, but only if the popup object found at start still
    /// exists.
    /// </summary>
    IEnumerator StopBlinkText()
    {
        GameObject g = GameObject.Find("ExchangePopupView(Clone)");
        yield return new WaitForSeconds(4.0f);
        if(g)
        {
            m_blinkText.gameObject.SetActive(false);
        }
    }

    int GetShow3DChipLimit(){
        return m_show3DChipLimit;
    }

    /// <summary>
    /// Runs every frame from Update: repeats MoveExchangeTsumami's length and label math without
    /// spawning chips, and reassigns the slider lock from current server data.
    /// </summary>
    public void UpdateExchangeChipLabel()
    {
        m_exchangeChipLimitCount.text = Util.FormatNumber(ServerDataManager.I.user.exchangeChip);
        m_exchangeChipLimitCount.renderCamera = m_camera2d;
        length = -m_firstTsumamiPosX + m_objTsumami.transform.position.x;
        if (m_objTsumami.transform.position.x >= m_maxTsumamiPosX - 3.0f)
        {
            m_btnBlinkFlag = true;
            length = m_maxLength;
        }
        else if (m_objTsumami.transform.position.x <= m_firstTsumamiPosX + 1.0f)
        {
            length = 0;
        }

        long allCount = CalcObjUseCountText(length);
        m_objUseMoneyCountText.text = Util.FormatNumber(allCount);
        m_objUseMoneyCountText.renderCamera = m_camera2d;
        long exchangeChipCount = 0;
        if (allCount > 0) {
            exchangeChipCount = allCount / firstViewExchangeRate;
        }

        m_objChangeChipCountText.text = Util.FormatNumber(exchangeChipCount);
        m_objChangeChipCountText.renderCamera = m_camera2d;
        if(ServerDataManager.I.user.chip >= ServerDataManager.I.user.exchangeChip){
            m_canMoveTsumamiFlag = false;
            m_ObjMaxExchangeChipInfo.gameObject.SetActive(true);
        }else if(CalcObjUseCountText(m_maxLength) == 0){
            m_canMoveTsumamiFlag = false;
            m_ObjMaxExchangeChipInfo.gameObject.SetActive(true);
        }else{
            m_canMoveTsumamiFlag = true;
            m_ObjMaxExchangeChipInfo.gameObject.SetActive(false);
        }

        m_MaxExchangeChipInfoText.renderCamera = m_camera2d;
        // Locked while still under the cap means short of money, so the shortage text wins;
        // otherwise the cap text, in its limited or normal variant.
        if (!m_canMoveTsumamiFlag && ServerDataManager.I.user.chip < ServerDataManager.I.user.exchangeChip)
        {
            m_MaxExchangeChipInfoText.text = string.Format(Util.GetString("SHORT_CHIP_CAUTION"), firstViewExchangeRate);
        }
        else if (m_chipExtensionLimited)
        {
            m_MaxExchangeChipInfoText.text = Util.GetString("EXCHANGE_CHIP_LIMIT_INFO_LIMITED");
        }
        else
        {
            m_MaxExchangeChipInfoText.text = Util.GetString("EXCHANGE_CHIP_LIMIT_INFO");
        }
        m_btnExchangeSubmit.SetBtnName("BtnExchangeSubmit_"+ exchangeChipCount + "_"+firstViewExchangeRate);
    }

    /// <summary>
    /// Refreshes the breakthrough countdown only while it is shown, then the labels and lock state,
    /// then the blink sprite from m_btnBlinkFlag.
    /// </summary>
    void Update()
    {
        if(m_transExchangeBreakthroughTime.gameObject.activeSelf)
        {
            ShowTimerExchangeBreakThrough();
        }

        UpdateExchangeChipLabel();

        if (m_btnBlinkFlag)
        {
            m_spriteBlinkBtn.gameObject.SetActive(true);
        }
        else
        {
            m_spriteBlinkBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Greys out the breakthrough button, then reapplies the slider from the current pointer
    /// position.
    /// </summary>
    public void DrawChipExtensionBreakThrough()
    {
        ChangeChipExtensionBreakThroughBtnView(true);
        ChangeTsumamiPos();
    }

    /// <summary>
    /// Empties the item list, releases the bundle loaded in Open, and detaches the sprites from the
    /// three renderers.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(m_exchangeItems != null)
		{
			m_exchangeItems.Clear();
		}

		Singleton<AssetBundleManager>.I.Release(m_loadAssetBundle);

        if(m_sakuL != null)
        {
            m_sakuL.sprite = null;
        }
        m_sakuL = null;

        if(m_sakuR != null)
        {
            m_sakuR.sprite = null;
        }
        m_sakuR = null;

        if(m_dairisekiR != null)
        {
            m_dairisekiR.sprite = null;
        }
        m_dairisekiR = null;
    }

    [SerializeField] private Transform m_effectParent; // 生成の親オブジェクト
    /// <summary>
    /// Number of chip objects currently counted as shown; gives the stack position of the next
    /// spawn and the top index into m_exchangeItems.
    /// </summary>
    [SerializeField] public int m_exchangeCount;
    [SerializeField] public int m_checkExchangeCount;//スライダーで動かして取引できる枚数
    /// <summary>
    /// Pending chips to spawn, shared by both spawn coroutines.
    /// </summary>
    [SerializeField] private int m_makingItemCount;
    /// <summary>
    /// Y position of the most recent spawn, derived from m_exchangeCount % 10.
    /// </summary>
    [SerializeField] private float m_makingItemPosY;
    [SerializeField] private Transform m_chipGoalPos ; //chipのゴールスポット
    private int m_show3DChipLimit = 60;//実際出てくるチップの枚数
}
