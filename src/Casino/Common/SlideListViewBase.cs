/*
 * Base for a scrolling list. It creates a SlideFrame from a prefab and passes vertical drag
 * movement to it. A touch that starts and ends on the same item without much movement becomes a
 * selection. Items are registered in m_ListItemDict by ID; Show and Hide act on the frame and on
 * each registered item, then call the OnShow or OnHide hook. Subclasses set the scroll range
 * through GetSlideRange and react to selection through OnSelectItem. Init must be called before
 * the other members, since it creates the frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Casino.Common {

/////////////////////////////////////////////////////////////////////////////
/// <summary>
/// スライドリスト
/// </summary>
public class SlideListViewBase : MonoBehaviour, ISlideEventReceiver
{
    /// <summary>
    /// スライド枠のプレハブ
    /// </summary>
    [SerializeField]
    private GameObject m_SlideFramePrefab    = null;

    /// <summary>
    /// スライド枠
    /// </summary>
    protected SlideFrame    m_SlideFrame;

    /// <summary>
    /// スライド枠の初期位置
    /// </summary>
    protected float         m_SlideOrigin;

    /// <summary>
    /// スライド枠の現在位置
    /// </summary>
    protected float         m_SlidePos;

    /// <summary>
    /// 触っているアイテム
    /// </summary>
    protected int           m_TouchItemId;

    /// <summary>
    /// 何も触っていない場合のアイテム識別ID
    /// </summary>
    protected readonly int  DEFAULT_TOUCH_ID = -1;

    /// <summary>
    /// 動いた量
    /// </summary>
    protected Vector2   m_TouchMove = Vector2.zero;

    /// <summary>
    /// UIに設置されているアイテムのリスト
    /// </summary>
    protected Dictionary<int, SlideListItemBase> m_ListItemDict = new Dictionary<int, SlideListItemBase>();

    #region //***************************************************
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init( float origin )
    {
        m_SlideOrigin   = origin;

        // The prefab must carry a SlideFrame component; the frame is parented here at local zero
        // and kept disabled until Show.
        var framePrefab = Instantiate( m_SlideFramePrefab ) as GameObject;
        framePrefab.transform.parent  = transform;
        framePrefab.transform.localPosition = Vector3.zero; 

        m_SlideFrame    = framePrefab.GetComponent<SlideFrame>();
        m_SlideFrame.Init( m_SlideOrigin );
        m_SlideFrame.SetEnable( false );

        // The remembered scroll position starts at the origin.
        ResetSlidePos();

        m_TouchItemId = DEFAULT_TOUCH_ID;
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 破棄時処理
    /// </summary>
    private void OnDestroy()
    {
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// スライド枠の移動
    /// </summary>
    /// <param name="move">移動量</param>
    public virtual void OnMove( Vector2 move )
    {
        // Only the vertical part scrolls the frame; both parts count toward the touch's movement
        // while an item is held.
        m_SlideFrame.Move( move.y );

        if( m_TouchItemId != DEFAULT_TOUCH_ID ){
            // Absolute values are summed so that dragging back and forth still adds up: moves of
            // +20 and -20 in y give 40, not 0.
            m_TouchMove += new Vector2( Mathf.Abs( move.x ), Mathf.Abs( move.y ) );
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// オブジェクトの獲得
    /// </summary>
    /// <returns></returns>
    public Object GetObject(){
        // Object resolves to UnityEngine.Object here, since System is not imported; the view
        // returns itself.
        return this;
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// スライド枠に触り始めた時の処理
    /// </summary>
    /// <param name="itemId">触った場所から取得したアイテムを識別するID</param>
    public void OnTouchItemStart( int itemId ){
        // A new touch restarts the movement total from zero.
        m_TouchItemId   = itemId;
        m_TouchMove     = Vector2.zero;     
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// アイテムを選択した時の処理
    /// </summary>
    /// <param name="itemId">アイテムを識別するID</param>
    public void OnTouchItemEnd( int itemId )
    {
        // Releasing on a different item than the one touched cancels the touch without selecting
        // anything.
        if( m_TouchItemId != itemId ){
            m_TouchItemId   = DEFAULT_TOUCH_ID;
            m_TouchMove     = Vector2.zero;     
            return;
        }

        // The limit applies to the sum of both axes: a touch that moved 30 across and 25 down
        // totals 55, which is above 50, so it is dropped.
        m_TouchItemId = DEFAULT_TOUCH_ID;
    
        // 動いた量が50より多いとき(触った位置が50もずれるとき)は無効にする
        if( m_TouchMove.x + m_TouchMove.y > 50.0f ) {
            m_TouchMove     = Vector2.zero;     
            return; 
        }

        m_TouchMove = Vector2.zero;
        // Saving the frame position here lets the next Show restore the list to where the
        // selection was made.
        m_SlidePos = m_SlideFrame.GetPosition();
        // itemId must be a key of m_ListItemDict, or the lookup throws KeyNotFoundException; the
        // item's OnSelect runs before the view's OnSelectItem.
        m_ListItemDict[itemId].OnSelect();
        OnSelectItem( itemId );
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// スライド枠の位置リセット
    /// </summary>
    public void ResetSlidePos(){
        m_SlidePos = m_SlideOrigin;
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="isAnim">演出するかどうか</param>
    public void Show( bool isAnim )
    {
        // スライド枠の設定
        m_SlideFrame.SetSlideRange( GetSlideRange() );
        // m_SlidePos is the origin after Init or ResetSlidePos, or else the position saved at the
        // last selection.
        m_SlideFrame.SetPosition( m_SlidePos );
        m_SlideFrame.SetEnable( true );

        foreach( var item in m_ListItemDict.Values ) {
            item.Show( isAnim );
        }

        OnShow();
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 非表示
    /// </summary>
    /// <param name="isAnim">演出するかどうか</param>
    public void Hide( bool isAnim )
    {
        // Items are hidden before the frame is disabled; with animation they keep fading after
        // this returns.
        foreach( var item in m_ListItemDict.Values ) {
            item.Hide( isAnim );
        }

        // スライド枠の設定
        m_SlideFrame.SetEnable( false );

        OnHide();
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// スライド範囲を取得
    /// </summary>
    /// <returns></returns>
    public virtual float GetSlideRange() {
        // The base range is 0; subclasses return the range their content needs.
        return 0.0f;
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 表示した時の処理
    /// </summary>
    public virtual void OnShow(){
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 非表示にした時の処理
    /// </summary>
    public virtual void OnHide(){
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// アイテムを選択した時の処理
    /// </summary>
    /// <param name="itemId">アイテムを識別するID</param>
    public virtual void OnSelectItem( int itemId ){
    }
    #endregion

}

}
