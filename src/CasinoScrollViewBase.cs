/*
 * Generic base for NGUI scroll lists of T items built from U models. Subclasses create items with
 * CreateItem, which parents them under the UIGrid, and can animate them into their rows with
 * SlideInItems. They can also decide with EnableScroll whether scrolling is needed. Show resets
 * the panel position before activating, and Close stops pending slide-ins, clears and destroys the
 * items, then deactivates. ConstrainTargetToBounds nudges the panel so a given local position
 * lands inside the visible clip area.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CasinoScrollViewBase<T, U> : MonoBehaviour where T : CasinoScrollViewItemBase<U> where U : CasinoScrollViewItemModelBase
{
    [SerializeField]
    protected Camera m_camera;
    [SerializeField]
    protected UIScrollView m_uiScrollView;
    [SerializeField]
    protected UIGrid m_itemsParent;
    [SerializeField]
    protected T m_itemPrefab;

    protected bool m_isOpen = false;

    [SerializeField]
    protected List<T> m_items = new List<T>();

    public bool isOpen { get { return m_isOpen; } }

    protected virtual void Update()
    {
    }

    public virtual void Show()
    {
        m_isOpen = true;
        // The clip offset and panel position are reset before activation, so a reopened list
        // starts at the top.
        InitPosition();
        gameObject.SetActive(true);
    }

    protected virtual void Init(Transform parent)
    {
		transform.Initialize(parent);
    }

    /// <summary>
    /// 表示位置を初期位置に戻す
    /// </summary>
    protected virtual void InitPosition()
    {
        m_uiScrollView.panel.clipOffset = Vector2.zero;
		m_uiScrollView.panel.cachedTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 指定した数に応じてスクロールを可能にするかを判定する
    /// </summary>
    protected virtual void EnableScroll(int count, int addCount = 2)
    {
        float clipBaseHeight = m_uiScrollView.panel.baseClipRegion.w;
        // Scrolling is enabled only when count plus addCount rows are taller than the clip region.
        // With a clip height of 600 and cells 100 high, 3 items need 500 and stay fixed, while 5
        // items need 700 and scroll.
        float needHeight = m_itemsParent.cellHeight * (count + addCount);
        m_uiScrollView.enabled = clipBaseHeight < needHeight;
    }

    protected virtual T CreateItem(U model)
    {
        var item = Util.GetInstantiateObject<T>(m_itemPrefab);
		// The item is parented under the grid and receives its model before it is tracked in
		// m_items.
		item.transform.Initialize(m_itemsParent.transform);
        item.Set(model);
        m_items.Add(item);
        return item;
    }

    /// <summary>
    /// アイテムのローカルポジションを算出して返す
    /// </summary>
    protected virtual Vector3 CalcItemLocalPosition(int index)
    {
        // Rows stack downward by the cell height; index 2 with cells 100 high sits at y = -200.
        return Vector3.down * m_itemsParent.cellHeight * index;
    }

    /// <summary>
    /// アイテムを出現させる
    /// </summary>
    protected void SlideInItem(GameObject go, int index, bool isAnimation)
    {
        SlideInItem(go, CalcItemLocalPosition(index), isAnimation);
    }
    protected void SlideInItem(GameObject go, Vector3 toPosition, bool isAnimation)
    {
        // Animated items start 1000 units to the right of their row and slide in over 0.6 seconds;
        // without animation they are placed directly.
        float slideInOffset = isAnimation ? 1000f : 0f;
        go.transform.localPosition = new Vector3(toPosition.x + slideInOffset, toPosition.y, toPosition.z);
        if (isAnimation)
        {
            iTween.MoveTo(
				go,
				iTween.Hash(
				"position", toPosition,
				"time", 0.6f,
				"easeType", iTween.EaseType.easeOutCubic,
				"isLocal", true));
        }
    }

    protected IEnumerator SlideInItems(bool isAnimation)
    {
        int index = 0;
        while (index < m_items.Count)
        {
            var item = m_items[index];
            SlideInItem(item.gameObject, index, isAnimation);
            // Items start their slide 0.1 seconds apart, one after another in list order.
            yield return StartCoroutine(WaitSlideInItem());
            ++index;
        }
    }

    protected IEnumerator WaitSlideInItem()
    {
        yield return new WaitForSeconds(0.1f);
    }

    public virtual void Close()
    {
        m_isOpen = false;
        // Coroutines are stopped first so that SlideInItems does not touch items that ClearItems
        // destroys.
        StopAllCoroutines();
        ClearItems();
        gameObject.SetActive(false);
    }

    protected virtual void ClearItems()
    {
        foreach (var item in m_items)
        {
            // Each item's Clear runs before its GameObject is destroyed.
            item.Clear();
            Destroy(item.gameObject);
        }
        m_items.Clear();
    }

    protected virtual void OnDestroy()
    {
        m_itemPrefab = null;
        m_items.Clear();
    }

    public virtual bool HandleTouchEvent()
    {
        return true;
    }

    /// <summary>
    /// スクロールする範囲を超えないように移動する
    /// </summary>
    protected virtual void ConstrainTargetToBounds(Vector3 localPosition, float scale = 1f)
    {
        // Bounds
        UIPanel panel = m_uiScrollView.panel;
        Vector4 finalClampRect = panel.baseClipRegion;
        // pos is the top-left corner of the clip region and pos2 is the bottom-right. For region
        // (0, 0, 400, 600), these are (-200, 300) and (200, -300).
        Vector3 pos = new Vector3((float)(finalClampRect.x - finalClampRect.z / 2f), (float)(finalClampRect.y + finalClampRect.w / 2f), 0f);
        Vector3 pos2 = new Vector3((float)(finalClampRect.x + finalClampRect.z / 2f), (float)(finalClampRect.y - finalClampRect.w / 2f), 0f);
        Vector3 value = localPosition * scale;
        Vector3 value2 = Vector3.zero;
        if (m_uiScrollView.canMoveHorizontally)
        {
            //　はみ出した分の座標差を取得 + 余白の調整用に半マス分移動させる
            float margin = (m_itemsParent.cellWidth / 2) * scale;
            if (value.x < pos.x)
            {
                // Each branch measures from the edge that was crossed, and then adds or
                // subtracts half a cell as margin.
                value2.x = pos.x - value.x;
                value2.x += margin;
            }
            else if (pos2.x < value.x)
            {
                value2.x = pos2.x - value.x;
                value2.x -= margin;
            }
        }
        if (m_uiScrollView.canMoveVertically)
        {
            // はみ出した分の座標差を取得 + 余白の調整用に半マス分移動させる
            float margin = (m_itemsParent.cellHeight / 2) * scale;
            if (value.y < pos2.y)
            {
                // With the region above and cells 100 high, a target at y = -350 gives -300+350=50
                // plus a margin of 50, so the panel moves up by 100.
                value2.y = pos2.y - value.y;
                value2.y += margin;
            }
            else if (pos.y < value.y)
            {
                value2.y = pos.y - value.y;
                value2.y -= margin;
            }
        }

        // Move the panel back within the bounds
        if (value2 != Vector3.zero)
        {
            // The panel moves only when the target lies outside the region on an axis the scroll
            // view can move along.
            m_uiScrollView.MoveRelative(value2);
        }
    }
}
