/*
 * Builds a scrollable row of bet chips from an array of amounts and treats whichever chip the
 * UICenterOnChild has centered as the current bet. Init must run before the other public methods,
 * because it creates m_selectBetList: it instantiates one NGUIBetUISelectBet per amount, starts
 * async loads of skin sprites for the chosen label, and lays out the grid. Selection moves only
 * through CenterOn; the OnCenter callback hooked in Start then restacks chip depths around the
 * mask and enables taps on the centered chip and its direct neighbours. The arrow buttons are
 * enabled or greyed by comparing the centered index with its clamped neighbours, and selectBet
 * reads the amount back from the centered object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NGUIBetUI : MonoBehaviour
{
    [SerializeField]
    private long[] m_selectBets;
    /// <summary>
    /// Created by Init in the same order as m_selectBets; navigation treats list index as neighbour
    /// order and finds the selection by matching list entries against the centered GameObject.
    /// </summary>
    private List<NGUIBetUISelectBet> m_selectBetList;
    [SerializeField]
    private UIScrollView m_selectBetsScrollView;
    [SerializeField]
    private UIGrid m_selectBetsGrid;
    [SerializeField]
    private UICenterOnChild m_selectBetsCenterOnChild;
    [SerializeField]
    private NGUIBetUISelectBet m_prefabSelectBet;
    [SerializeField]
    private Collider m_resetBtnCollider;
    [SerializeField]
    private Transform m_transResetMask;
    [SerializeField]
    private Collider m_rebetBtnCollider;
    [SerializeField]
    private Transform m_transRebetMask;
    [SerializeField]
    private UIWidget m_maskBackground;
    /// <summary>
    /// Cached in Start and moved every LateUpdate so the mask background keeps pace with the
    /// scrolled clip region.
    /// </summary>
    private Transform m_cachedMaskBackground;
    [SerializeField]
    private Collider m_leftBtnCollider;
    [SerializeField]
    private Collider m_rightBtnCollider;
    [SerializeField]
    private UI2DSprite m_leftBtnSprite;
    [SerializeField]
    private UI2DSprite m_rightBtnSprite;
    [SerializeField]
    private UI2DSprite m_rebetSprite;
    [SerializeField]
    private UI2DSprite m_resetSprite;
    [SerializeField]
    private UI2DSprite m_betFrameBackSprite;
    [SerializeField]
    private UI2DSprite m_betFrameFrontSprite;
    [SerializeField]
    private UI2DSprite m_selectFrameSprite;

    private void Start()
    {
        this.m_selectBetsCenterOnChild.onCenter = new UICenterOnChild.OnCenterCallback(this.OnCenter);
        this.m_cachedMaskBackground = this.m_maskBackground.transform;
    }

    private void LateUpdate()
    {
        // X comes from the panel's clipOffset, so the background slides with the scroll; y and z
        // are copied from the scroll view's own transform.
        Transform transform = this.m_selectBetsScrollView.transform;
        this.m_cachedMaskBackground.transform.localPosition = new Vector3(this.m_selectBetsScrollView.panel.clipOffset.x, transform.localPosition.y, transform.localPosition.z);
    }

    /// <summary>
    /// Only the centered chip and one chip on each side get colliders. With 5 chips and index 0 the
    /// range is -1..1, so chips 0 and 1 are enabled and chips 2 to 4 are not.
    /// </summary>
    public void Active()
    {
        int selectedIndex = this.GetSelectedIndex();
        for (int i = 0; i < this.m_selectBetList.Count; i++)
        {
            if (selectedIndex - 1 <= i && i <= selectedIndex + 1)
            {
                this.m_selectBetList[i].Active();
            }
            else
            {
                this.m_selectBetList[i].Deactive();
            }
        }
        // Clamping a neighbour index to the list bounds makes it equal to the current index at an
        // end. At index 0, Clamp(-1, 0, 4) is 0, so the left arrow is greyed; Clamp(1, 0, 4) is 1,
        // so the right arrow stays enabled.
        int num = Mathf.Clamp(selectedIndex - 1, 0, this.m_selectBetList.Count - 1);
        int num2 = Mathf.Clamp(selectedIndex + 1, 0, this.m_selectBetList.Count - 1);
        this.setActiveLeftBtn(num != selectedIndex);
        this.setActiveRightBtn(num2 != selectedIndex);
    }

    public void Deactive()
    {
        for (var i = 0; i < m_selectBetList.Count; i++)
        {
            m_selectBetList[i].Deactive();
        }
        setActiveLeftBtn(false);
        setActiveRightBtn(false);
    }

    /// <summary>
    /// Every chip is first pushed below the mask with UnSelect, then only the centered chip is
    /// raised above it. With mask depth 10, unselected chips draw at 8 (background) and 9 (text),
    /// and the selected chip at 11 and 12.
    /// </summary>
    private void OnCenter(GameObject centeredObject)
    {
        int selectedIndex = this.GetSelectedIndex();
        for (int i = 0; i < m_selectBetList.Count; i++)
        {
            this.m_selectBetList[i].UnSelect(this.m_maskBackground.depth);

            if (selectedIndex - 1 <= i && i <= selectedIndex + 1)
            {
                this.m_selectBetList[i].Active();
            }
            else
            {
                this.m_selectBetList[i].Deactive();
            }
        }
        // The centered object may lack the chip component, in which case no chip is highlighted.
        var nguiBetUISelectBed = centeredObject.GetComponent<NGUIBetUISelectBet>();
        if (nguiBetUISelectBed != null)
        {
            nguiBetUISelectBed.Select(this.m_maskBackground.depth);
        }
    }

    /// <summary>
    /// The label picks the Normal or Vip sprite set; every other type falls back to Vip.
    /// </summary>
    public void Init(long[] selectBets, OnlineGameControllerAbstruct.UiType type, bool isUseSwitch = false)
    {
        var label = type == OnlineGameControllerAbstruct.UiType.Normal ? AssetBundleLabel.Sprites__OnlineGame__Normal.ToString() : AssetBundleLabel.Sprites__OnlineGame__Vip.ToString();
        Load(label);
        this.m_selectBets = selectBets;
        this.m_selectBetList = new List<NGUIBetUISelectBet>();
        foreach (int num in this.m_selectBets)
        {
            NGUIBetUISelectBet nguiBetUISelectBed = (NGUIBetUISelectBet)UnityEngine.Object.Instantiate(this.m_prefabSelectBet);
            nguiBetUISelectBed.Init(num, this.m_selectBetsScrollView);
            // Every new chip starts below the mask until OnCenter raises whichever one gets
            // centered.
            nguiBetUISelectBed.UnSelect(m_maskBackground.depth);
            this.m_selectBetsGrid.AddChild(nguiBetUISelectBed.transform);
            nguiBetUISelectBed.transform.Initialize();
            this.m_selectBetList.Add(nguiBetUISelectBed);
        }
        // The highlight sprite is shared by all chips, so one load is applied to the whole list.
        // The this != null test uses Unity's equality, which reports a destroyed component as
        // null, so a late callback does nothing once this UI is gone.
        Singleton<ResourceManager>.I.LoadAsync<Sprite>(label, "chip_serect", (Sprite sprite) =>
        {
            if (this != null)
            {
                foreach (var bet in m_selectBetList)
                {
                    bet.SetSelectSprite(sprite);
                }
            }
        }, null, null, true, PosType.TAIL, true);
        // Reposition runs once after all chips are parented, so the grid lays them out together.
        this.m_selectBetsGrid.Reposition();
    }

    /// <summary>
    /// Centers on the chip whose amount equals bet, or on the first chip when none matches. With
    /// force false, a matching chip whose widget the panel does not report as visible leaves both
    /// selection and arrows unchanged.
    /// </summary>
    public void Select(long bet, bool force = true)
    {
        NGUIBetUISelectBet nguiBetUISelectBed = m_selectBetList.Find((NGUIBetUISelectBet x) => x.bet == bet);
        if (!force && nguiBetUISelectBed != null)
        {
            UIWidget uiWidget = nguiBetUISelectBed.GetComponentInChildren<UIWidget>();
            if (!uiWidget.panel.IsVisible(uiWidget.transform.position))
            {
                return;
            }
        }
        if (nguiBetUISelectBed != null)
        {
            this.m_selectBetsCenterOnChild.CenterOn(nguiBetUISelectBed.transform);
        }
        else
        {
            this.m_selectBetsCenterOnChild.CenterOn(this.m_selectBetList[0].transform);
        }
        var leftIndex = this.GetSelectedIndex() - 1;
        int num = Mathf.Clamp(leftIndex, 0, this.m_selectBetList.Count - 1);
        var rightIndex = this.GetSelectedIndex() + 1;
        int num2 = Mathf.Clamp(rightIndex, 0, this.m_selectBetList.Count - 1);
        this.setActiveLeftBtn(num != this.GetSelectedIndex());
        this.setActiveRightBtn(num2 != this.GetSelectedIndex());
    }

    /// <summary>
    /// Returns 0 when nothing is centered and -1 from FindIndex when the centered object is not in
    /// the list.
    /// </summary>
    private int GetSelectedIndex()
    {
        GameObject centeredObject = this.m_selectBetsCenterOnChild.centeredObject;
        if (centeredObject != null)
        {
            return this.m_selectBetList.FindIndex((NGUIBetUISelectBet x) => x.gameObject == centeredObject);
        }
        return 0;
    }

    /// <summary>
    /// Does nothing when nothing is centered or the selection is already the first chip. The index
    /// minus two, clamped, tells whether the move lands on the first chip: from index 1, num is 0
    /// and Clamp(-1) is 0, so the left arrow greys; from index 3, num is 2 and num2 is 1, so it
    /// stays. A chip is always left on the right after moving left, so the right arrow is
    /// re-enabled.
    /// </summary>
    public void SelectLeft()
    {
        GameObject centeredObject = this.m_selectBetsCenterOnChild.centeredObject;
        if (centeredObject != null)
        {
            var leftIndex = this.GetSelectedIndex() - 1;
            int num = Mathf.Clamp(leftIndex, 0, this.m_selectBetList.Count - 1);
            if (num == this.GetSelectedIndex())
            {
                return;
            }
            int num2 = Mathf.Clamp(this.GetSelectedIndex() - 2, 0, this.m_selectBetList.Count - 1);
            if (num == num2)
            {
                this.setActiveLeftBtn(false);
            }
            this.setActiveRightBtn(true);
            this.m_selectBetsCenterOnChild.CenterOn(this.m_selectBetList[num].transform);
        }
    }

    /// <summary>
    /// Mirror of SelectLeft. With 5 chips at index 3, num is 4 and Clamp(5, 0, 4) is also 4, so the
    /// right arrow greys as the last chip is centered.
    /// </summary>
    public void SelectRight()
    {
        GameObject centeredObject = this.m_selectBetsCenterOnChild.centeredObject;
        if (centeredObject != null)
        {
            var rightIndex = this.GetSelectedIndex() + 1;
            int num = Mathf.Clamp(rightIndex, 0, this.m_selectBetList.Count - 1);
            if (num == this.GetSelectedIndex())
            {
                return;
            }
            int num2 = Mathf.Clamp(this.GetSelectedIndex() + 2, 0, this.m_selectBetList.Count - 1);
            if (num == num2)
            {
                this.setActiveRightBtn(false);
            }
            this.setActiveLeftBtn(true);
            this.m_selectBetsCenterOnChild.CenterOn(this.m_selectBetList[num].transform);
        }
    }

    /// <summary>
    /// The collider gates taps while the mask object, shown only when inactive, covers the button
    /// visually.
    /// </summary>
    public void SetResetActive(bool active)
    {
        this.m_resetBtnCollider.enabled = active;
        this.m_transResetMask.gameObject.SetActive(!active);
    }

    public void SetRebetActive(bool active)
    {
        this.m_rebetBtnCollider.enabled = active;
        this.m_transRebetMask.gameObject.SetActive(!active);
    }

    /// <summary>
    /// Yields 0 when nothing is centered or the centered object has no chip component.
    /// </summary>
    public long selectBet
    {
        get
        {
            GameObject centeredObject = this.m_selectBetsCenterOnChild.centeredObject;
            if (centeredObject == null)
            {
                return 0L;
            }
            var nguiBetUISelectBed = centeredObject.GetComponent<NGUIBetUISelectBet>();
            if (nguiBetUISelectBed == null)
            {
                return 0L;
            }
            return nguiBetUISelectBed.bet;
        }
    }

    /// <summary>
    /// The collider controls whether the arrow takes taps; the gray tint is the visible disabled
    /// state.
    /// </summary>
    protected void setActiveLeftBtn(bool active)
    {
        this.m_leftBtnCollider.enabled = active;
        if (active)
        {
            this.m_leftBtnSprite.color = Color.white;
        }
        else
        {
            this.m_leftBtnSprite.color = Color.gray;
        }
    }

    protected void setActiveRightBtn(bool active)
    {
        this.m_rightBtnCollider.enabled = active;
        if (active)
        {
            this.m_rightBtnSprite.color = Color.white;
        }
        else
        {
            this.m_rightBtnSprite.color = Color.gray;
        }
    }
    
    /// <summary>
    /// Empties the chip list and drops the prefab reference.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (m_selectBetList != null)
        {
            m_selectBetList.Clear();
        }
        m_prefabSelectBet = null;
    }
    
    /// <summary>
    /// One async load per asset name under the label; the arrow sprite is loaded once and shared by
    /// both arrow buttons.
    /// </summary>
    private void Load(string label)
    {
        LoadHelper(label, "btn_relocation", m_rebetSprite);
        LoadHelper(label, "btn_reset", m_resetSprite);
        LoadHelper(label, "chip_btn", m_leftBtnSprite, m_rightBtnSprite);
        LoadHelper(label, "footer_R_bet_back", m_betFrameBackSprite);
        LoadHelper(label, "footer_R_bet_front", m_betFrameFrontSprite);
        LoadHelper(label, "select_bet_frame", m_selectFrameSprite);
    }
    
    /// <summary>
    /// The params array lets one loaded sprite be assigned to several widgets; the this != null
    /// check skips assignment if this UI has been destroyed before the load finishes.
    /// </summary>
    private void LoadHelper(string label, string assetName, params UI2DSprite[] targets)
    {
        Singleton<ResourceManager>.I.LoadAsync<Sprite>(label, assetName, (Sprite sprite) =>
        {
            if (this != null)
            {
                for (int i = 0; i < targets.Length; ++i)
                {
                    targets[i].sprite2D = sprite;
                }
            }
        },
            null, null, true, PosType.TAIL, true);
    }
}
