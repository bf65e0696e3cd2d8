/*
 * Base behaviour for one entry of a slide list: it keeps its rest position, moves itself in and
 * out with iTween, and passes touch start and end to its SlideListViewBase together with its item
 * ID. Init must run first, since it caches the view and the collider, and it ends by hiding the
 * entry at once, so each entry starts hidden and cannot be touched. Show and Hide each cancel the
 * running tween before starting their own, and the collider comes on only when a show has
 * finished. Subclasses supply the real alpha handling and completion work through the empty
 * virtual hooks.
 */
using UnityEngine;
using System;

namespace Casino.Common {

/////////////////////////////////////////////////////////////////////////////
/// <summary>
/// スライド用アイテムの基底
/// </summary>
[RequireComponent(typeof(EventHandler))]
[RequireComponent(typeof(BoxCollider))]
public class SlideListItemBase : MonoBehaviour
{
    /// <summary>
    /// 表示・非表示のアニメーション切り替えに掛かる時間
    /// </summary>
	public const float INTERVAL_TIME = 0.1f;

    /// <summary>
    /// スライドリスト
    /// </summary>
    protected SlideListViewBase m_ListView;
    
    /// <summary>
    /// 位置情報
    /// </summary>
    protected Vector3 m_Origin;

    /// <summary>
    /// コライダー
    /// </summary>
    protected Collider m_Collider;

    /// <summary>
    /// アイテムを識別するID
    /// </summary>
    protected int m_ItemId;



    #region //***************************************************

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init( SlideListViewBase view, Vector3 origin, int itemId )
    {
        m_ListView = view;
        m_ItemId   = itemId;
        m_Origin   = origin;

        transform.localPosition = m_Origin;

        // The RequireComponent BoxCollider means GetComponent finds a collider here; it stays off
        // until a show completes.
        m_Collider = GetComponent<Collider>();
        m_Collider.enabled = false;

        Hide( false );

    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="isAnim">演出するかどうか</param>
    public void Show( bool isAnim )
    {
        // Stopping first keeps an unfinished Hide tween from writing its alpha and position over
        // this show.
        iTween.Stop( this.gameObject );
		if ( !isAnim ) {
			transform.localPosition = m_Origin;
            m_Collider.enabled = true;
            SetAlphaColor(1f);
            OnCompleteShow();
            return;
		}

        // The animated show starts 40 units below the origin; at an eased value of 0.5 the item is
        // 20 units below it, with alpha 0.5.
        var tmpPos = m_Origin + Vector3.down * 40f;
        transform.localPosition = tmpPos;

        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", 0.25f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", (Action<float>)((nowValue) => {
                SetAlphaColor(nowValue);
                transform.localPosition = tmpPos * (1.0f - nowValue) + m_Origin * nowValue;
                }),
            "oncomplete", (Action)(() => {
                m_Collider.enabled = true;
                OnCompleteShow();
                })
        ));

    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 非表示
    /// </summary>
    /// <param name="isAnim">演出するかどうか</param>
    public void Hide( bool isAnim )
    {
        iTween.Stop( this.gameObject );
        // Input is cut off before the fade starts, so a fading item cannot be touched.
        m_Collider.enabled = false;
        
        if ( !isAnim ) {
            SetAlphaColor(0f);
            m_Collider.enabled = false;
            OnCompleteHide();
            return;
        }

        // The slide starts from the current position, so a hide that interrupts a show continues
        // from wherever that show stopped and ends 40 units below the origin.
        var tmpPos = transform.localPosition;
        var ToPos = m_Origin + Vector3.down * 40f;

        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", 0.25f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", (Action<float>)((nowValue) => {
                SetAlphaColor(1.0f - nowValue);
                transform.localPosition = tmpPos * (1.0f - nowValue) + ToPos * nowValue;
                }),
            "oncomplete", (Action)(() => {
                m_Collider.enabled = false;
                OnCompleteHide();
                })
        ));

    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 触り始めた時の処理
    /// </summary>
    public void OnTouchItemStart(){
       // The view pairs this with OnTouchItemEnd for the same ID to decide whether the touch
       // counts as a selection.
       m_ListView.OnTouchItemStart( m_ItemId );
    }
    
    /// <summary>
    /// 触り終わった時の処理
    /// </summary>
    public void OnTouchItemEnd()
    {
        m_ListView.OnTouchItemEnd( m_ItemId );
    }

    /// <summary>
    /// 選択された時の処理
    /// </summary>
    public virtual void OnSelect()
    {
    }

    /// <summary>
    /// Alpha値設定
    /// </summary>
    /// <param name="alpha"></param>
    protected virtual void SetAlphaColor(float alpha) {

    }

    /// <summary>
    /// 表示完了時の処理
    /// </summary>
    protected virtual void OnCompleteShow() {

    }

    /// <summary>
    /// 表示消去時の処理
    /// </summary>
    protected virtual void OnCompleteHide() {

    }

    #endregion
}

}
