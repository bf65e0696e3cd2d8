/*
 * Slide list item that switches the colliders and fades the sprite, text mesh and exSprite
 * renderers found on itself and its children at Init, up to a set maximum alpha, optionally
 * sliding 40 units as it does so. Init gathers those components once and hides the item. Show and
 * Hide then run iTween fades, update Visible and CompleteHideEnd, call the completion hooks and
 * then an optional callback. When created with autoObjectActive, the item also turns its
 * GameObject on at Show and off when a hide completes. HideForce raises a flag that keeps the next
 * show transparent until that show finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Casino.Common {

/////////////////////////////////////////////////////////////////////////////
/// <summary>
/// スライド用アイテムの基底
/// </summary>
public class SlideListItemBaseNonCollider : MonoBehaviour
{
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
    protected List<Collider> m_ColliderList;

    /// <summary>
    /// アイテムを識別するID
    /// </summary>
    protected int m_ItemId;

    /// <summary>
    /// アルファ値(表示演出します時のみ)
    /// </summary>
    protected float m_alphaMax;

    /// <summary>
    /// 表示しているかどうか
    /// </summary>
    protected bool m_Visible;

    /// <summary>
    /// 非表示完了状態
    /// </summary>
    protected bool m_CompleteHideEnd;

    /// <summary>
    /// オブジェクトの責任を持つか
    /// </summary>
    protected bool m_AutoObjectActive;

    /// <summary>
    /// スライド演出をするか
    /// </summary>
    protected bool m_SlideAnimEnable;

    /// <summary>
    /// 強制非表示フラグ(表示演出完了時/非表示演出完了時にoffに切り替える)
    /// </summary>
    protected bool m_ForceHideSet;

    /// <summary>
    /// 描画オブジェクト群
    /// </summary>
    private List<SpriteRenderer> m_SpriteRendererList;
    /// <summary>
    /// Like the SpriteRenderer list, these lists stay null from Awake until Init fills them, so
    /// SetAlphaColor and SetCollider need Init first; components added after Init are never faded.
    /// </summary>
    private List<TextMesh> m_TextMeshList;
    private List<exSpriteBorder> m_ExSpriteBorderList;
    private List<exSpriteFont> m_ExSpriteFontList;

    /// <summary>
    /// 透過するかどうか
    /// </summary>
    [SerializeField]
    private bool isFade;

    /// <summary>
    /// カメラを指定するかどうか
    /// </summary>
    private bool isCamera;

    /// <summary>
    /// カメラ
    /// </summary>
    private Camera m_camera = new Camera();

    #region //***************************************************
    /// <summary>
    /// Visible turns true at the start of Show and false at the start of Hide, before any animation
    /// ends; SetAlphaColor reads it.
    /// </summary>
    public bool Visible {
        get {
            return m_Visible;
        }
        set {
            m_Visible = value;
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// CompleteHideEnd is false from the start of a Show and turns true only when a hide has
    /// finished, either at once or when its tween completes.
    /// </summary>
    public bool CompleteHideEnd {
        get {
            return m_CompleteHideEnd;
        }
        set {
            m_CompleteHideEnd = value;
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// ForceHideSet is raised by HideForce and lowered by the next OnCompleteShow or
    /// OnCompleteHide.
    /// </summary>
    public bool ForceHideSet {
        get {
            return m_ForceHideSet;
        }
        set {
            m_ForceHideSet = value;
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// Awake resets every field, with slide animation on by default; Show and Hide need Init to
    /// have built the lists afterwards.
    /// </summary>
    private void Awake(){
        m_ListView = null;
        m_Origin = Vector3.zero;
        m_ColliderList = null;
        m_ItemId = 0;
        m_Visible = false;
        m_CompleteHideEnd = false;
        m_AutoObjectActive = false;
        m_SlideAnimEnable = true;
        m_ForceHideSet = false;
        m_SpriteRendererList = null;
        m_TextMeshList = null;
        m_ExSpriteBorderList = null;
        m_ExSpriteFontList = null;
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init( SlideListViewBase view, Vector3 origin, int itemId, bool autoObjectActive, bool slideAnimEnable, float alphaMax,Camera camera)
    {
        // The camera is stored before delegating because the six-argument Init reads isCamera
        // while collecting exSprite components; a null camera leaves any earlier setting as it
        // was.
        if (camera != null) {
            isCamera = true;
            m_camera = camera;
        }
        Init(view, origin, itemId, autoObjectActive, slideAnimEnable, alphaMax);
    }
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init( SlideListViewBase view, Vector3 origin, int itemId, bool autoObjectActive, bool slideAnimEnable, float alphaMax )
    {
        m_ListView  = view;
        m_Origin    = origin;
        transform.localPosition = m_Origin;
        
        m_ItemId    = itemId;
        m_AutoObjectActive = autoObjectActive;
        m_SlideAnimEnable  = slideAnimEnable;
        m_alphaMax = alphaMax;

        // Colliders are gathered only here, so SetCollider switches just the ones present at this
        // moment.
        m_ColliderList = new List<Collider>();
        var subCollider = GetComponent<Collider>();
        if(subCollider) {
            m_ColliderList.Add(subCollider);
        }
        var childrenCollider = GetComponentsInChildren< Collider >();
        if( childrenCollider != null ){
            for( int i=0; i<childrenCollider.Length; i++ ){
                m_ColliderList.Add( childrenCollider[i] );
            }
        }

        // 描画オブジェクト群
        m_SpriteRendererList = new List<SpriteRenderer>();
        m_TextMeshList = new List<TextMesh>();
        m_ExSpriteBorderList = new List<exSpriteBorder>();
        m_ExSpriteFontList = new List<exSpriteFont>();

        var spriteRenCom = GetComponent<SpriteRenderer>();
        if (spriteRenCom) {
            m_SpriteRendererList.Add(spriteRenCom);
        }
        var childSpriteRenders = GetComponentsInChildren<SpriteRenderer>();
        if ( childSpriteRenders != null) {
            for( int i=0; i< childSpriteRenders.Length; i++){
                m_SpriteRendererList.Add(childSpriteRenders[i]);
            }
        }

        var textMeshCom = GetComponent<TextMesh>();
        if (textMeshCom) {
            m_TextMeshList.Add(textMeshCom);
        }
        var childTextMeshes = GetComponentsInChildren<TextMesh>();
        if(childTextMeshes != null){
            for(int i=0; i< childTextMeshes.Length; i++){
                m_TextMeshList.Add(childTextMeshes[i]);
            }
        }

        var exSpriteBorderCom = GetComponent<exSpriteBorder>();
        if (exSpriteBorderCom) {
            // With a camera given, each exSpriteBorder and exSpriteFont found is given it as its
            // render camera.
            if( isCamera ){ exSpriteBorderCom.renderCamera = m_camera;}
            m_ExSpriteBorderList.Add(exSpriteBorderCom);
        }
        var childExSpriteBorders = GetComponentsInChildren<exSpriteBorder>();
        if (childExSpriteBorders != null ) {
            for (int i = 0; i < childExSpriteBorders.Length; i++) {
                if (isCamera) { childExSpriteBorders[i].renderCamera = m_camera; }
                m_ExSpriteBorderList.Add(childExSpriteBorders[i] );
            }
        }

        var exSpriteFontCom = GetComponent<exSpriteFont>();
        if (exSpriteFontCom) {
          if( isCamera ){ exSpriteFontCom.renderCamera = m_camera;}
            m_ExSpriteFontList.Add(exSpriteFontCom);
        }
        var childSpriteFonts = GetComponentsInChildren<exSpriteFont>();
        if (childSpriteFonts != null) {
            for (int i = 0; i < childSpriteFonts.Length; i++) {
                if( isCamera ){ childSpriteFonts[i].renderCamera = m_camera;}
                m_ExSpriteFontList.Add(childSpriteFonts[i]);
            }
        }

        // Hiding without animation leaves the collected renderers at alpha 0 and the colliders
        // off, and with autoObjectActive it also deactivates the GameObject.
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
        Show( isAnim, null );
    }
    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="isAnim">演出するかどうか</param>
    /// <param name="callback">完了時処理</param>
    public void Show( bool isAnim, Action callback )
    {
    	// this == null uses Unity's overloaded comparison, so a call on a destroyed item returns
    	// quietly.
    	if( this == null || gameObject == null ){
            return;
        }
        // The object is activated before anything else, since an earlier OnCompleteHide may have
        // deactivated it.
        if( m_AutoObjectActive ) {
            gameObject.SetActive( true ); 
        }

        m_Visible = true;
        m_CompleteHideEnd = false;

        // With isFade set, colliders turn on as soon as the show begins; otherwise an animated
        // show enables them only on completion.
        if (isFade) {
            SetCollider(true);
        }

        iTween.Stop( this.gameObject );
		if ( !isAnim ) {
			transform.localPosition = m_Origin;
            SetCollider(true);
            // The immediate show goes straight to m_alphaMax rather than to 1.
            SetAlphaColor(m_alphaMax);
            OnCompleteShow();
            if (callback != null) {
                callback();
            }
            return;
		}

        // With sliding disabled, the item fades in place and keeps its current position.
        var tmpPos = m_Origin + Vector3.down * 40f;
        if( m_SlideAnimEnable ) {
            transform.localPosition = tmpPos;
        }

        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", 0.25f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", (Action<float>)((nowValue) => {
                // Alpha rises from 0 to m_alphaMax; with m_alphaMax 0.8 and an eased value of 0.5,
                // the alpha is 0.4.
                SetAlphaColor(m_alphaMax * nowValue);
                if( m_SlideAnimEnable ) {
                    transform.localPosition = tmpPos * (1.0f - nowValue) + m_Origin * nowValue;
                }
                }),
            "oncomplete", (Action)(() => {
                SetCollider( true );
                OnCompleteShow();
                // The callback runs after OnCompleteShow, so it sees ForceHideSet already cleared.
                if (callback != null) {
                    callback();
                }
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
        Hide( isAnim, null );
    }
    /// <summary>
    /// 非表示
    /// </summary>
    /// <param name="isAnim">演出するかどうか</param>
    /// <param name="callback">完了時処理</param>
    public void Hide( bool isAnim, Action callback )
    {
        m_Visible = false;
        // Colliders go off and any running show tween stops before the fade, so the item cannot be
        // selected while it disappears.
        SetCollider( false );
        iTween.Stop( this.gameObject );
        
        if ( !isAnim ) {
            SetAlphaColor(0f);
            SetCollider( false );
            // CompleteHideEnd is set before OnCompleteHide, which may deactivate the object, and
            // before the callback runs.
            m_CompleteHideEnd = true;
            OnCompleteHide();
            if (callback != null) {
                callback();
            }
            return;
        }

        var tmpPos = transform.localPosition;
        var ToPos = m_Origin + Vector3.down * 40f;

        // Here the tween value runs from 0 to m_alphaMax, not from 0 to 1.
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0.0f,
            "to", m_alphaMax,
            "time", 0.25f,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", (Action<float>)((nowValue) => {
                // Alpha falls from m_alphaMax to 0; with m_alphaMax 0.8 and a value of 0.2, it is
                // 0.6.
                SetAlphaColor(m_alphaMax - nowValue);
                if( m_SlideAnimEnable ) {
                    transform.localPosition = tmpPos * (m_alphaMax - nowValue) + ToPos * nowValue;
                }
                }),
            "oncomplete", (Action)(() => {
                SetCollider( false );
                m_CompleteHideEnd = true;
                OnCompleteHide();
                if (callback != null) {
                    callback();
                }
                })
        ));
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 触り始めた時の処理
    /// </summary>
    public void OnTouchItemStart(){
        // Touches are ignored when no view was given to Init.
        if( m_ListView ) {
            m_ListView.OnTouchItemStart( m_ItemId );
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 触り終わった時の処理
    /// </summary>
    public void OnTouchItemEnd()
    {
        if( m_ListView ) {
            m_ListView.OnTouchItemEnd( m_ItemId );
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// コライダー切り替え
    /// </summary>
    /// <param name="enable">有効化するかどうか</param>
    public void SetCollider( bool enable ) {
        // Switches each collider gathered by Init, including those on children.
        for( int i = 0; i < m_ColliderList.Count; ++i ) {
            m_ColliderList[ i ].enabled = enable;
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 選択された時の処理
    /// </summary>
    public virtual void OnSelect()
    {
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// Alpha値設定(あらかじめ登録されているSprite/TextMesh/Exsprite系の場合に有効)
    /// </summary>
    /// <param name="alpha"></param>
    protected virtual void SetAlphaColor(float alpha) {
        // While a force hide is pending and the item is visible, every alpha is replaced by 0;
        // during a hide Visible is already false, so the requested alpha is used.
        if (Visible && ForceHideSet) {
            alpha = 0.0f;
        }
        // Only alpha changes; each renderer keeps its own RGB.
        for (int i = 0; i < m_SpriteRendererList.Count; i++) {
            var item = m_SpriteRendererList[i];
            item.color = new Color(item.color.r, item.color.g, item.color.b, alpha);
        }
        for (int i = 0; i < m_TextMeshList.Count; i++) {
            var item = m_TextMeshList[i];
            item.color = new Color(item.color.r, item.color.g, item.color.b, alpha);
        }
        for (int i = 0; i < m_ExSpriteBorderList.Count; i++) {
            var item = m_ExSpriteBorderList[i];
            item.color = new Color(item.color.r, item.color.g, item.color.b, alpha);
        }
        for (int i = 0; i < m_ExSpriteFontList.Count; i++) {
            var item = m_ExSpriteFontList[i];
            // exSpriteFont has a top and a bottom colour, and both get the alpha.
            item.topColor = new Color(item.topColor.r, item.topColor.g, item.topColor.b, alpha);
            item.botColor = new Color(item.botColor.r, item.botColor.g, item.botColor.b, alpha);
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 表示完了時の処理
    /// </summary>
    protected virtual void OnCompleteShow() {
        // Clearing the flag here makes a force hide last through one completed show: that show
        // ends transparent even though Visible is true.
        if( ForceHideSet ) {
            SetAlphaColor(0.0f);
            ForceHideSet = false;
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 非表示完了時の処理
    /// </summary>
    protected virtual void OnCompleteHide() {
        if( ForceHideSet ) {
            SetAlphaColor(0.0f);
            ForceHideSet = false;
        }
        // Deactivation happens only when the hide is complete, so an animated hide fades fully
        // first.
        if( m_AutoObjectActive ) {
            gameObject.SetActive( false );
        }
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// 強制非表示
    /// </summary>
    public void HideForce() {
        // Hide(false) finishes at once and runs OnCompleteHide while the flag is still false, and
        // raising the flag afterwards is what lets it survive to the next Show. Trace: HideForce,
        // then Show(true), keeps alpha 0 through the tween, and OnCompleteShow sets 0 again and
        // clears the flag.
        Hide( false );
        ForceHideSet = true;
    }
    #endregion
}

}
