/*
 * Plays the reveal popup for an avatar. Open shows the popup and loads the character model
 * asynchronously, then a coroutine plays a sound and effect, waits, scales the model in and shows
 * the OK button. Close fires its callback and scales the model out before hiding the popup.
 * HandleTouchEvent raycasts through m_cam and closes the popup on BtnYes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarGetPopup : MonoBehaviour {
  [SerializeField] Camera m_cam;
  [SerializeField] Camera m_cam3d;

  /// <summary>
  /// Set at the start of Open and cleared only at the end of CoroutineClose, so Open is refused
  /// while the close animation runs.
  /// </summary>
  bool m_isOpen;
  public bool isOpen { get { return m_isOpen; } }

  [SerializeField] Transform m_trans3dOrigin;
  UICharaView m_uiCharaView;

  [SerializeField] Transform m_btnOK;

  System.Action m_onOpen;
  public System.Action OnOpen { set { m_onOpen = value; } }

  System.Action m_onClose;
  public System.Action OnClose { set { m_onClose = value; } }

  [SerializeField] GameObject m_objEffectAnimation;
  [SerializeField] GameObject m_objEffectAnimationSkill;

  GameObject m_instantiatedView;

  void Awake()
  {
    m_objEffectAnimation.SetActive( false );
    m_objEffectAnimationSkill.SetActive( false );
  }

  public void Open( int avatarId, float? cameraDepth = null )
  {
    if( m_isOpen ) {
      return;
    }

    m_isOpen = true;

    if( cameraDepth.HasValue ) {
      m_cam3d.depth = cameraDepth.Value;
    }

    // A view left by an earlier Open is destroyed, so only one character sits under
    // m_trans3dOrigin.
    if( m_uiCharaView != null ) {
      Destroy( m_uiCharaView.gameObject );
      m_uiCharaView = null;
    }

    gameObject.SetActive( true );

    m_objEffectAnimation.SetActive( false );
    m_objEffectAnimationSkill.SetActive( false );

    m_btnOK.gameObject.SetActive( false );

    if( m_onOpen != null ) {
      m_onOpen( );
    }

    int modelId = Singleton< ServerDataManager >.I.GetAvatarModelId( avatarId );
    UICharaView uiCharaView = UICharaView.Create( m_trans3dOrigin, Vector3.zero );
    // The model starts at zero scale, turned 180 degrees and inactive. The coroutine starts only
    // after the load, so its wait is counted from the model's arrival.
    uiCharaView.InitAsync( modelId, ( UICharaView instantiatedView ) => {
      SelectCharaAnimator.SetMotionId( Util.GetSelectAnimNo( modelId ) );
      instantiatedView.SetAnimator< SelectCharaAnimator >();
      instantiatedView.transform.localScale = Vector3.zero;
      instantiatedView.transform.localEulerAngles = new Vector3( 0.0f, 180.0f, 0.0f );

      m_instantiatedView = instantiatedView.gameObject;
      m_instantiatedView.SetActive( false );
      StartCoroutine( CoroutineOpen( avatarId ) );
    } );
    m_uiCharaView = uiCharaView;
  }

  IEnumerator CoroutineOpen( int avatarId )
  {
    Avatar avatar = Singleton< ServerDataManager >.I.GetAvatar( avatarId );
    CasinoSkill casinoSkill = Singleton< ServerDataManager >.I.GetCasinoSkill( avatar.casinoSkillId );

    // A valid casino skill selects the skill effect and its sound; otherwise the plain effect
    // plays.
    if( ( casinoSkill != null ) && casinoSkill.IsValid )
    {
      Singleton< SoundManager >.I.PlaySound( 192 );
      m_objEffectAnimationSkill.SetActive( true );
    }
    else
    {
      Singleton< SoundManager >.I.PlaySound( 88 );
      m_objEffectAnimation.SetActive( true );
    }

    // The model stays hidden for 2.6 seconds while the effect plays, then scales to 1.8 over 0.4
    // seconds.
    yield return new WaitForSeconds( 2.6f );

    m_instantiatedView.SetActive( true );

    iTween.ScaleTo( m_instantiatedView, iTween.Hash(
      "scale", Vector3.one * 1.8f,
      "time", 0.4f,
      "easetype", iTween.EaseType.easeOutBack
    ));

    // iTween.ScaleTo returns at once, so the OK button appears as the scale-up starts.
    m_btnOK.gameObject.SetActive( true );
  }

  public void Close()
  {
    if( !m_isOpen ) {
      return;
    }

    if( m_onClose != null ) {
      m_onClose( );
    }

    StartCoroutine( CoroutineClose( ) );
  }

  IEnumerator CoroutineClose()
  {
    m_btnOK.gameObject.SetActive( false );

    iTween.ScaleTo( m_instantiatedView, iTween.Hash(
      "scale", Vector3.zero,
      "time", 0.3f,
      "easetype", iTween.EaseType.easeInBack
    ));

    // Waits 0.4 s, slightly longer than the 0.3 s scale-out, before hiding the popup.
    yield return new WaitForSeconds( 0.4f );

    gameObject.SetActive( false );

    m_isOpen = false;
  }

  public void HandleTouchEvent()
  {
    // Multi-touch is ignored. A press records the hit button with a raycast, and the release acts
    // on it.
    if( Input.touchCount > 1 ) {
      return;
    }

    if( Input.GetMouseButtonDown( 0 ) ) {
      Singleton< ButtonManager >.I.Raycast( Input.mousePosition, m_cam );
    }
    if( Input.GetMouseButtonUp( 0 ) ) {
      Button button = Singleton< ButtonManager >.I.hitButton;
      if( button != null ) {
        switch( button.btnName ) {
        case "BtnYes":
          Close();
          break;
        }
      }
    }
  }
}
