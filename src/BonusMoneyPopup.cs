/*
 * Shows a bonus-money popup with the reward and the counts of good, great, bad and shark-bad
 * results. Open fills the labels and scales the popup in while the background fades to half alpha,
 * and Close reverses both. The OK collider is disabled during each 0.3 second animation, so it
 * cannot be hit mid-transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusMoneyPopup : MonoBehaviour {
  [SerializeField] GameObject m_objPopup;
  [SerializeField] UISprite m_spriteBg;
  [SerializeField] UILabel m_textTitle;
  [SerializeField] UILabel m_textReward;
  [SerializeField] UILabel m_textButtonOK;
  [SerializeField] BoxCollider m_colliderButtonOK;

  [SerializeField] UILabel m_goodLabel;
  [SerializeField] UILabel m_greatLabel;
  [SerializeField] UILabel m_badLabel;
  [SerializeField] UILabel m_sharkBadLabel;

  /// <summary>
  /// Cleared at the start of Close rather than after the animation, so Open can start again while
  /// the popup is still scaling out.
  /// </summary>
  bool m_isOpen;
  public bool isOpen { get { return m_isOpen; } }

  public void Open( int money, int goodCount, int greatCount, int badCount, int sharkBadCount )
  {
    if( m_isOpen ) {
      return;
    }
    m_isOpen = true;

    StartCoroutine( CoroutineOpen( money, goodCount, greatCount, badCount, sharkBadCount ) );
  }

  IEnumerator CoroutineOpen( int money, int goodCount, int greatCount, int badCount, int sharkBadCount )
  {
    SetButtonText( money );
    EnabledButton( false );

    m_goodLabel.text = goodCount.ToString();
    m_greatLabel.text = greatCount.ToString();
    m_badLabel.text = badCount.ToString();
    m_sharkBadLabel.text = sharkBadCount.ToString();

    m_objPopup.transform.localScale = Vector3.zero;
    m_objPopup.SetActive( true );
    iTween.ScaleTo( m_objPopup, iTween.Hash(
      "scale", Vector3.one,
      "time", 0.3f,
      "easetype", iTween.EaseType.easeOutBack,
      "islocal", true
    ));

    m_spriteBg.alpha = 0.0f;
    // ValueTo calls ChangeColorBg by name with each tweened value, so that method must keep its
    // name and float parameter.
    iTween.ValueTo( gameObject, iTween.Hash(
      "from", 0.0f,
      "to", 0.5f,
      "time", 0.3f,
      "onupdate", "ChangeColorBg"
    ));

    // The button stays disabled until the 0.3 s scale-in ends.
    yield return new WaitForSeconds( 0.3f );

    EnabledButton( true );
  }

  public void Close()
  {
    if( !m_isOpen ) {
      return;
    }
    m_isOpen = false;

    StartCoroutine( CoroutineClose() );
  }

  IEnumerator CoroutineClose()
  {
    EnabledButton( false );

    iTween.ScaleTo( m_objPopup, iTween.Hash(
      "scale", Vector3.zero,
      "time", 0.3f,
      "easetype", iTween.EaseType.easeInBack,
      "islocal", true
    ));
    iTween.ValueTo( gameObject, iTween.Hash(
      "from", 0.5f,
      "to", 0.0f,
      "time", 0.3f,
      "onupdate", "ChangeColorBg"
    ));

    yield return new WaitForSeconds( 0.3f );

    // Only m_objPopup is deactivated; the fade has already left the background sprite at alpha 0.
    m_objPopup.SetActive( false );
  }

  void SetButtonText( int money )
  {
    m_textTitle.text = Util.GetString( "BONUS_MONEY_POPUP_TITLE" );
    // The amount is followed by the localized unit string, so 500 gives "500" plus that unit.
    m_textReward.text = money.ToString() + Util.GetString( "UNIT_MONEY" );
    m_textButtonOK.text = Util.GetString( "BUTTON_TEXT_OK" );
  }

  void EnabledButton( bool enabled )
  {
    m_colliderButtonOK.enabled = enabled;
  }

  void ChangeColorBg( float value )
  {
    m_spriteBg.alpha = value;
  }

  public void HandleTouchEvent( ResortController resort )
	{
    // A press records the hit button through the resort's NGUI camera, and the release acts on it,
    // so only a tap on BtnOK closes the popup.
    if( Input.GetMouseButtonDown( 0 ) ) {
      Singleton< ButtonManager >.I.Raycast( Input.mousePosition, resort.cam2dNGUI );
    }
    if( Input.GetMouseButtonUp( 0 ) ) {
      if( Singleton< ButtonManager >.I.hitButton != null ) {
        switch( Singleton< ButtonManager >.I.hitButton.btnName ) {
        case "BtnOK":
          Close();
          break;
        }
      }
    }
	}
}
