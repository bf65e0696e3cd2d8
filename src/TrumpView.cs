/*
 * Builds the on-screen look of one playing card from asset bundle sprites. InstantiateTrumpView
 * loads the prefab and calls Init, which fixes the design and sets the back sprite. Init then
 * either sizes the collider for a named button or turns the button and collider off. SetTrump
 * later stores a card and rebuilds the front as child sprites under m_transFront, choosing sprite
 * names and bundles by design and suit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// トランプの表示機能
/// </summary>
public class TrumpView : TrumpViewBase {

  // トランプのデザイン
  [SerializeField]
  private Design      m_design;
  [SerializeField]
  private Transform   m_transFront;
  [SerializeField]
  private Transform   m_transBack;
  [SerializeField]
  private SpriteRenderer m_imageBack;
  [SerializeField]
  private Button      m_button;
  [SerializeField]
  private BoxCollider m_collider;

  public Button button {
    get {
      return this.m_button;
    }
  }

  public override void SetTrump(Trump trump) {
    // Unknown cards are ignored, leaving the previous card and its front unchanged.
    if (trump.suit != Trump.Suit.Unknown) {
      m_Trump = trump;

      SetFrontImage();
    }
  }

  public enum Design {
    Pop = 0,
    Slash = 1,

    PopKaiji = 101,
  }

  public void Init(Design design, string btnName = null) {
    m_design = design;

    // The back sprite's bounds give the card size used for the collider below.
    Vector3 size = SetBackImage();

    if (btnName == null) {
      m_button.enabled   = false;
      m_collider.enabled = false;
    } else {
      this.m_button.SetBtnName(btnName);

      // Width and height follow the back sprite, and depth is fixed at 1.
      m_collider.size = new Vector3(size.x, size.y, 1);
    }
  }

  /// <summary>
  /// SetTrump時にコールされる
  /// 表面を生成する
  /// </summary>
  private void SetFrontImage () {
    // Old face sprites are destroyed before new ones are added, so repeated SetTrump calls do not
    // stack faces. Destroy takes effect at the end of the frame.
    foreach (Transform trans in m_transFront) {
      Destroy (trans.gameObject);
    }

    // リソースファイル
    switch (m_design) {
    // Pop、PopKaiji共通
    case Design.Pop:
    case Design.PopKaiji:
      string         bgResource = null;
      List<string> numResources = new List <string> ();

      switch (Trump.suit) {
      case Trump.Suit.Club:
      case Trump.Suit.Diamond:
      case Trump.Suit.Heart:
      case Trump.Suit.Spade:
        // For a Heart numbered 12, this gives bg_Heart, number_12, suit_Heart and suit_Heart_s.
        bgResource = "bg_" + this.Trump.suit;
        numResources.Add ("number_" + this.Trump.number);
        numResources.Add ("suit_" + this.Trump.suit);
        numResources.Add ("suit_" + this.Trump.suit + "_s");
        break;
      case Trump.Suit.Joker:
        bgResource = "bg_" + this.Trump.suit;
        // The Joker uses its suit name in place of a number and has no small suit sprite.
        numResources.Add ("number_" + this.Trump.suit);
        numResources.Add ("suit_" + this.Trump.suit);
        break;
      }
      // This stays null for any suit not listed above, so nothing is built.
      if (bgResource != null) {
        var Obj = Util.InstantiateSpriteRendererAssetBundle (AssetBundleLabel.Sprites__OnlineGame__Trumps, bgResource);
        Obj.transform.parent = this.m_transFront;
        Obj.transform.localPosition = Vector3.zero;
        Obj.transform.localScale = Vector3.one;
        Obj.transform.localRotation = Quaternion.identity;
      }
      foreach (string resource in numResources) {
        var Obj = Util.InstantiateSpriteRendererAssetBundle (AssetBundleLabel.Sprites__OnlineGame__Trumps, resource);
        Obj.transform.parent = this.m_transFront;
        // Each overlay sits 0.01 along -z from the background, so it does not share the
        // background's depth.
        Obj.transform.localPosition = Vector3.back * 0.01f;
        Obj.transform.localScale = Vector3.one;
        Obj.transform.localRotation = Quaternion.identity;
      }
      break;

    // Slash shows only the background and the number, with no suit sprites.
    case Design.Slash:
      string         bgResource2 = null;
      AssetBundleLabel bgAB = AssetBundleLabel.None;
      List<string> numResources2 = new List <string> ();

      switch (Trump.suit) {
      case Trump.Suit.Club:
      case Trump.Suit.Diamond:
      case Trump.Suit.Heart:
      case Trump.Suit.Spade:
        bgResource2 = "bg_" + this.Trump.suit;
        bgAB = AssetBundleLabel.Sprites__OnlineGame__Trumps;
        numResources2.Add ("number_" + this.Trump.number);
        break;
      case Trump.Suit.Joker:
        bgResource2 = "bg_" + this.Trump.suit;
        // Only the Joker's number sprite comes from this bundle; every background is loaded from
        // the Trumps bundle below.
        bgAB = AssetBundleLabel.Sprites__OnlineGame__TrumpSlash;
        numResources2.Add ("number_" + this.Trump.suit);
        break;
      }
      if (bgResource2 != null) {
        var Obj = Util.InstantiateSpriteRendererAssetBundle (AssetBundleLabel.Sprites__OnlineGame__Trumps, bgResource2);
        Obj.transform.parent = this.m_transFront;
        Obj.transform.localPosition = Vector3.zero;
        Obj.transform.localScale = Vector3.one;
        Obj.transform.localRotation = Quaternion.identity;
      }
      foreach (string resource in numResources2) {
        // bgAB is still None only when the list is empty, so it is not used while unset.
        var Obj = Util.InstantiateSpriteRendererAssetBundle (bgAB, resource);
        Obj.transform.parent = this.m_transFront;
        Obj.transform.localPosition = Vector3.back * 0.01f;
        Obj.transform.localScale = Vector3.one;
        Obj.transform.localRotation = Quaternion.identity;
      }
      break;
    }
  }

  /// <summary>
  /// 裏を生成する
  /// </summary>
  private Vector3 SetBackImage () {
    // Pop and Slash share one back sprite, and PopKaiji has its own. Any other design value keeps
    // the prefab's sprite.
    switch (m_design) {
    case Design.Pop:
      this.m_imageBack.sprite = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineGame__Trumps, "bg_Reverse");
      break;
    case Design.Slash:
      this.m_imageBack.sprite = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineGame__Trumps, "bg_Reverse");
      break;
    case Design.PopKaiji:
      this.m_imageBack.sprite = Singleton<AssetBundleManager>.I.Get<Sprite> (AssetBundleLabel.Sprites__OnlineGame__Trumps, "card_kaiji");
      break;
    }

    // The size comes from the renderer's world-space bounds, so it reflects the object's scale.
    return this.m_imageBack.bounds.size;
  }

  public static TrumpView InstantiateTrumpView(Design design, string btnName = null) {
    var prefabObj = (GameObject)Resources.Load("Prefabs/Common/TrumpView");
    var obj       = (GameObject)Object.Instantiate(prefabObj);
    var view      = obj.GetComponent<TrumpView>();

    view.Init(design, btnName);

    return view;
  }
}
