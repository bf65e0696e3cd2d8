/*
 * Plays scripted talks. Play creates a TalkCharaView per TalkChara under the character origin,
 * stores the action list and activates this object. Update waits until every view is ready, starts
 * the first action, and advances while the current action reports IsNext and no tween is running.
 * After the last action, Hide fades out and runs the after-action. One character is shown at a
 * time, tracked by m_showingCharaId. Balloon and character tweens set m_isTween, which also blocks
 * touch handling. The state moves from Playing to Closing to Closed, and Play refuses to start
 * unless the state is Closed or forceInit is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/**
 * セリフとキャラクターを表示させる。
 */
public class TalkPlayer : MonoBehaviour {
  [SerializeField]
  private Transform m_transEffectBack = null;
  public Transform transEffectBack {
    get {
      return this.m_transEffectBack;
    }
  }

  [SerializeField]
  private Transform m_transNGUI = null;
  public Transform transNGUI {
    get {
      return this.m_transNGUI;
    }
  }

  [SerializeField]
  private Transform m_transEffectFront = null;
  public Transform transEffectFront {
    get {
      return this.m_transEffectFront;
    }
  }

  /**
   * 永続化させておいて、後で削除するGameObjectを登録する。
   */
  public void PersistGameObject(string name, GameObject obj) {
    // Dictionary.Add throws when the name is already registered. Play destroys any objects still
    // registered.
    this.m_persistGameObjectMap.Add(name, obj);
  }

  /**
   * PersistGameObjectで登録したGameObjectをnameで指定して削除する。
   */
  public void DeleteGameObject(string name) {
    // The indexer throws for an unregistered name.
    GameObject.Destroy(this.m_persistGameObjectMap[name]);
    this.m_persistGameObjectMap.Remove(name);
  }
  private Dictionary<string, GameObject> m_persistGameObjectMap = new Dictionary<string, GameObject>();

  [SerializeField]
  private Camera m_cameraNGUI = null;
  public Camera camNGUI {
    get {
      return this.m_cameraNGUI;
    }
  }

  /// <summary>
  /// Invoked at the end of a successful Play.
  /// </summary>
  private Action m_onPlay = null;
  public Action OnPlay {
    set {
      this.m_onPlay = value;
    }
  }

  /// <summary>
  /// Invoked when Hide begins and from HideImmediate.
  /// </summary>
  private Action m_onHide = null;
  public Action OnHide {
    set {
      this.m_onHide = value;
    }
  }

  private ResortController.EditMapViewFactory m_editMapViewFactory = null;
  public ResortController.EditMapViewFactory editMapViewFactory {
    get {
      return this.m_editMapViewFactory;
    }
  }

  /**
   * 再生状態。
   */
  private enum State {
    Playing,
    Closing,
    Closed,
  }
  [SerializeField]
  private State m_state = State.Closed;

  private ResortCarManager m_carManager = null;

  /// <summary>
  /// False until every view is ready and the first action has started; each Play resets it.
  /// </summary>
  private bool m_ready = false;
  private TalkAction[] m_talkActions = null;
  private int m_talkActionIndex = 0;
  private Action m_afterAction = null;

  private void Awake() {
    this.m_casinoQuestCharaPopup.SetCamera(this.m_cameraNGUI);
  }

  /**
   * 初期化。
   */
  public void Init(ResortCarManager carManager = null, ResortController.EditMapViewFactory editMapViewFactory = null) {
    this.m_editMapViewFactory = editMapViewFactory;

    this.m_carManager = carManager;

    // 初期化。
    this.m_casinoQuestCharaPopup.gameObject.SetActive(false);
    this.m_tranFukidashi.localScale = Vector3.zero;
    this.m_tranFukidashi.gameObject.SetActive(false);
    this.m_2dEffect.SetActive(false);
  }

  /**
   * キャラの準備を待ってから、トークアクションを順に進める。
   */
  private void Update() {
    if (!this.gameObject.activeSelf) {
      return;
    }

    if (this.m_talkActions != null) {
      if (!this.m_ready) {
        // 全キャラの準備が終わるまで待つ。
        foreach (TalkCharaView view in this.m_talkCharaViewMap.Values) {
          if (!view.ready) {
            return;
          }
        }
        // With an empty action array, nothing starts and the loop is skipped, so the talk closes
        // through Hide at once.
        if (this.m_talkActions.Length > 0) {
          this.m_ready = true;
          this.m_talkActions[0].Start(this);
        }
      }

      // Actions that finish immediately chain within one frame. For example, a callback followed
      // by a show-character step both advance until a wait or a tween stops the loop.
      while (this.m_talkActionIndex < this.m_talkActions.Length) {
        // Checked inside the loop, so an action that starts a tween stops the chain in the same
        // frame.
        if (this.m_isTween) {
          return;
        }
        if (!this.m_talkActions[this.m_talkActionIndex].IsNext()) {
          return;
        }
        this.m_talkActions[this.m_talkActionIndex].End(this);
        this.m_talkActionIndex++;
        if (this.m_talkActionIndex < this.m_talkActions.Length) {
          this.m_talkActions[this.m_talkActionIndex].Start(this);
        }
      }
    }

    // Reached when no actions are set or all have finished. Hide does nothing unless the state is
    // Playing, so repeated calls while closing are ignored.
    this.Hide();
  }

  /**
   * 再生中ならtrueを返す。
   */
  public bool isPlaying {
    get {
      return this.m_state != State.Closed;
    }
  }

  /**
   * フキダシのタイピング完了してるか。
   */
  public bool IsFinishTyping() {
    return this.m_text.IsFinishTyping();
  }

  [SerializeField]
  private Transform m_tranFukidashi = null;

  [SerializeField]
  private UISprite m_fukidashiBg = null;

  [SerializeField]
  private Transform m_btnNextParent = null;

  [SerializeField]
  private TypingText m_text = null;

  /**
   * トークをスキップする。
   */
  public void SkipText() {
    m_text.Skip();
  }

  [SerializeField]
  private CasinoQuestCharaPopup m_casinoQuestCharaPopup = null;
  public CasinoQuestCharaPopup casinoQuestCharaPopup {
    get {
      return this.m_casinoQuestCharaPopup;
    }
  }

  /***********************************************************/
  // 正式なメソッド。
  /***********************************************************/

  private int m_showingCharaId = 0;
  private bool m_isTween = false;

  public void ShowCharacterAndText(int charaId, string text, bool flip) {
    // The balloon appears 0.2 seconds after the character's pop-in begins.
    StartCoroutine(CoroutineShowCharacterAndText(charaId, text, flip));
  }

  private IEnumerator CoroutineShowCharacterAndText(int charaId, string text, bool flip) {
    ShowCharacter(charaId, SecretaryCharaView.AnimationKind.None, flip);

    yield return new WaitForSeconds (0.2f);

    ShowFukidashi(text, flip);
  }

  /// <summary>
  /// Read by each view's init callback in Play when that callback runs, so SetPos affects views
  /// whose initialization has not finished yet.
  /// </summary>
  Vector3 m_pos = new Vector3(-280, 0, 0);
  /// <summary>
  /// Used for skit entries whose avatar id is not above SECRETARY_AVATAR_ID.
  /// </summary>
  int SECRETARY_MODEL_ID = 3010101;
  int SECRETARY_AVATAR_ID = 0;

  /**
   * キャラクターを表示する。表示中のキャラクターからcharaIdが違った場合はHideを呼ぶ。
   */
  public bool ShowCharacter(int charaId, SecretaryCharaView.AnimationKind animationKind = SecretaryCharaView.AnimationKind.None, bool flip = false) {
    // 同じキャラクターの場合はHideメソッドを呼ばない。
    if (charaId == this.m_showingCharaId) {
      SetSecretaryAnimationKind(charaId, animationKind);
      return false;

    } else {
      // 一旦非表示にする。
      HideCharacter ();
      
      if (!this.m_talkCharaViewMap.ContainsKey(charaId)) {
        return false;
      }

      StartCoroutine(CoroutineShowCharacter(charaId, animationKind, flip));
      this.m_showingCharaId = charaId;

      return true;
    }
  }

  private IEnumerator CoroutineShowCharacter(int charaId, SecretaryCharaView.AnimationKind animationKind, bool flip) {
    // Flipping moves the whole character origin to x = 550; otherwise it goes to x = 0.
    float x = flip ? 550 : 0;
    m_transCharaViewOrigin.transform.localPosition = new Vector3(x, m_transCharaViewOrigin.transform.localPosition.y, m_transCharaViewOrigin.transform.localPosition.z);

    m_isTween = true;

    // Grows from 0.01 to the view's defaultScale over 0.333 seconds. The 0.4-second wait lets the
    // tween finish before the animation is applied and m_isTween is cleared.
    this.m_talkCharaViewMap[charaId].transform.localScale = new Vector3(0.01f,0.01f,0.01f);

    this.m_talkCharaViewMap[charaId].gameObject.SetActive(true);

    iTween.ScaleTo(this.m_talkCharaViewMap[charaId].gameObject, iTween.Hash("scale", this.m_talkCharaViewMap[charaId].defaultScale,
                                                                            "time", 0.333f,
                                                                            "islocal", true,
                                                                            "easetype", iTween.EaseType.easeOutBack));
    yield return new WaitForSeconds (0.4f);

    SetSecretaryAnimationKind(charaId, animationKind);

    m_isTween = false;
  }

  public void SetSecretaryAnimationKind(int charaId, SecretaryCharaView.AnimationKind animationKind) {
    if (!this.m_talkCharaViewMap.ContainsKey(charaId)) {
      return;
    }

    // None keeps whatever animation is currently set.
    if (animationKind !=  SecretaryCharaView.AnimationKind.None) {
      this.m_talkCharaViewMap[charaId].SetSecretaryAnimationKind(animationKind);
    }
  }

  public void HideCharacter() {
    // 0 means no character is shown.
    if (this.m_showingCharaId == 0) {
      return;
    }

    if (this.m_talkCharaViewMap.ContainsKey(this.m_showingCharaId)) {
      this.m_talkCharaViewMap[this.m_showingCharaId].gameObject.SetActive(false);
    }
    this.m_showingCharaId = 0;
  }

  public void ShowFukidashi(string text, bool flip) {
    // Checks for any bracketed word tag. For example, "Hello" becomes "[64321E]Hello", while
    // "[ff0000]Hi" is left unchanged.
    if(!Regex.IsMatch(text, @"\[\w+\]", RegexOptions.ECMAScript)){
      text = "[64321E]" + text;
    }
    
    m_fukidashiBg.flip = flip ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;

    // Fixed offsets move the balloon, text and next button to match the flipped or normal side.
    float x = flip ? -351 : -151;
    m_tranFukidashi.transform.localPosition = new Vector3(x, m_tranFukidashi.transform.localPosition.y, m_tranFukidashi.transform.localPosition.z);

    float x1 = !flip ? -185 : -205;
    m_text.transform.localPosition = new Vector3(x1, m_text.transform.localPosition.y, m_text.transform.localPosition.z);

    float x2 = flip ? -20 : 0;
    m_btnNextParent.transform.localPosition = new Vector3(x2, m_btnNextParent.transform.localPosition.y, m_btnNextParent.transform.localPosition.z);

    m_text.SetText(text);
    m_text.gameObject.SetActive(true);

    StartCoroutine(CoroutineShowFukidashi());
  }

  private IEnumerator CoroutineShowFukidashi() {
    m_isTween = true;

    this.m_tranFukidashi.gameObject.SetActive(true);

    iTween.ScaleTo(this.m_tranFukidashi.gameObject, iTween.Hash("scale", Vector3.one,
                                                                            "time", 0.333f,
                                                                            "islocal", true,
                                                                            "easetype", iTween.EaseType.easeOutBack));
    // Waits longer than the 0.333-second tween, so the scale has settled before m_isTween allows
    // the talk to advance.
    yield return new WaitForSeconds (0.4f);

    m_isTween = false;
  }

  public void HideFukidashi() {
    StartCoroutine(CoroutineHideFukidashi());
  }

  private IEnumerator CoroutineHideFukidashi() {
    m_isTween = true;

    iTween.ScaleTo(this.m_tranFukidashi.gameObject, iTween.Hash("scale", Vector3.zero,
                                                                            "time", 0.333f,
                                                                            "islocal", true,
                                                                            "easetype", iTween.EaseType.easeInBack));
    // m_isTween is held for the shrink, so Update and HandleTouchEvent pause until it ends.
    yield return new WaitForSeconds (0.4f);

    m_isTween = false;
  }

  public void SetPos(Vector3 pos) {
    this.m_pos = pos;
  }

  // キャラのアイテムをセットする
  private void createCharaItem(int charaResourceId, CharaModelView view){
    Singleton<CharaItemManager>.I.CreateCharaItem(view, charaResourceId, false, null, true, false);
  }

  [SerializeField]
  private Transform m_transCharaViewOrigin = null;
  [SerializeField]
  private GameObject m_2dEffect = null;

  /// <summary>
  /// チャットを再生する
  /// <param name="charas">キャラ配列</param>
  /// <param name="actions">チャットアクション配列</param>
  /// <param name="b2DEffect">背景演出の表示フラグ（falseで非表示）</param>
  /// <param name="afterAction">終了後のアクション</param>
  /// <param name="forceInit">既に再生中でもトークを上書きするか</param>
  /// <returns>成否</returns>
  /// </summary>
  public bool Play(TalkChara[] charas, TalkAction[] actions, bool b2DEffect = true, bool routeEvent = false, Action afterAction = null, bool casinoQuest = false, bool forceInit = false) {
    // Returns false only when a talk is playing or closing and forceInit is not set.
    if (!forceInit && this.m_state != State.Closed) {
      return false;
    }
    // Destroys objects persisted by the previous talk.
    foreach (GameObject obj in this.m_persistGameObjectMap.Values) {
      GameObject.Destroy(obj);
    }
    this.m_persistGameObjectMap.Clear();

    // 初期化
    this.m_tranFukidashi.localScale = Vector3.zero;
    this.m_tranFukidashi.gameObject.SetActive(false);
    this.m_text.SetText(string.Empty);

    // 再生開始。
    this.gameObject.SetActive(true);
    this.m_casinoQuestCharaPopup.gameObject.SetActive(false);

    // Coroutines left from an earlier talk must not touch this one.
    this.StopAllCoroutines();
    // Reset here because any coroutine that would have cleared the flag was just stopped.
    this.m_isTween = false;
    this.m_state = State.Playing;
    this.m_2dEffect.SetActive(b2DEffect);
    this.m_talkActions = actions;
    this.m_talkActionIndex = 0;
    this.m_afterAction = afterAction;
    // Reset so the first ShowCharacter is never mistaken for the character already showing.
    this.m_showingCharaId = 0;

    // 古いキャラを殺す。
    if (this.m_talkCharaViewMap.Count > 0) {
      foreach (TalkCharaView view in this.m_talkCharaViewMap.Values) {
        GameObject.Destroy(view.gameObject);
      }
      this.m_talkCharaViewMap.Clear();
    }

    // キャラを生成する。
    foreach (TalkChara talkChara in charas) {
      // キャラ表示開始。
      TalkCharaView view = TalkCharaView.Create(transform);
      // Reparented under the character origin so that CoroutineShowCharacter's flip offset moves
      // it.
      view.transform.parent = m_transCharaViewOrigin;
      // charaの准備。
      view.InitAsync(talkChara.modelId, 0.1f, (obj)=>{
        obj.AddAnimator<TalkCharaAnimator>();

        switch (obj.charaId) {
        // This charaId is the same number as SECRETARY_MODEL_ID; it gets 1.5× scale and a model
        // offset, and every other charaId gets unit scale.
        case 3010101:
          obj.defaultScale = new Vector3(1.5f, 1.5f, 1.5f);
          obj.SetModelPos(new Vector3(-25, -88, 0));
          break;

        default:
          obj.defaultScale = Vector3.one;
          break;
        }
        obj.transform.localScale = obj.defaultScale;
        obj.SetPos(m_pos);

        // 起動時に非表示にする。
        obj.gameObject.SetActive(false);

        // コーネリア、グリム、リリスのキャラアイテムを生成する
        if(obj.charaId == 1100101 || obj.charaId == 5030101 || obj.charaId == 5030202){
          createCharaItem(talkChara.modelId, obj.Model);
        }
      });

      // Viewを保存。
      this.m_talkCharaViewMap.Add(talkChara.id, view);
    }

    // Cleared so Update waits again for the new views before starting the first action.
    this.m_ready = false;

    // 開始処理終了。
    if (this.m_onPlay != null) {
      this.m_onPlay.Invoke();
    }

    return true;
  }

  /**
   * 指定されているキャラを返す。
   */
  public Dictionary<int, TalkCharaView> talkCharaViewMap {
    get {
      return this.m_talkCharaViewMap;
    }
  }
  private Dictionary<int, TalkCharaView> m_talkCharaViewMap = new Dictionary<int, TalkCharaView>();

  /**
   * 終了開始処理。
   */
  public void Hide() {
    // Only a talk that is Playing can close. Setting Closing makes repeated calls from Update
    // no-ops until HideCoroutine finishes.
    if (this.m_state != State.Playing) {
      return;
    }

    this.m_state = State.Closing;

    // 終了開始処理。
    if (this.m_onHide != null) {
      this.m_onHide.Invoke();
    }
    
    StartCoroutine(this.HideCoroutine());
  }

  /**
   * 各キャラと背景のフェードアウト用のコルーチン。
   */
  private IEnumerator HideCoroutine() {
    this.m_text.gameObject.SetActive(false);
    this.m_2dEffect.gameObject.SetActive(false);

    this.HideFukidashi();

    // 0.5 seconds covers the 0.4-second balloon shrink. m_afterAction runs after the state is
    // Closed, so it may start a new Play.
    yield return new WaitForSeconds(0.5f);
    //終了。
    this.gameObject.SetActive(false);
    this.m_state = State.Closed;

    if (this.m_afterAction != null) {
      this.m_afterAction.Invoke();
    }
  }

  /// <summary>
  /// Closes without the fade and without m_afterAction but still invokes m_onHide. Deactivating the
  /// object stops this component's coroutines, including a pending HideCoroutine.
  /// </summary>
  public void HideImmediate() {
    this.m_text.gameObject.SetActive(false);
    this.m_2dEffect.gameObject.SetActive(false);

    //終了。
    this.gameObject.SetActive(false);
    this.m_state = State.Closed;

    // 終了開始処理。
    if (this.m_onHide != null) {
      this.m_onHide.Invoke();
    }
  }

  public void ShowCasinoQuestCharaPopup(UserCasinoQuestChara userCasinoQuestChara) {
    this.m_tranFukidashi.gameObject.SetActive(false);

    this.m_casinoQuestCharaPopup.Show(userCasinoQuestChara);
  }

  public void HideCasinoQuestCharaPopup() {
    this.m_casinoQuestCharaPopup.gameObject.SetActive(false);
  }

  public void HandleTouchEvent() {
    // Touches are ignored while a tween runs.
    if(this.m_isTween) {
      return;
    }

    if (this.m_casinoQuestCharaPopup.isShow) {
      // When the quest popup's handler returns false, the after-action is dropped, so closing will
      // not run it.
      if (!this.m_casinoQuestCharaPopup.HandleTouchEvent()) {
        this.m_afterAction = null;
      }

    } else if (this.m_talkActionIndex < this.m_talkActions.Length) {
      this.m_talkActions[this.m_talkActionIndex].HandleTouchEvent();

    } else if (Input.GetMouseButtonUp(0)) {
      this.Hide();   
    }
  }

  /**
   * 勝者用。スキットを再生する。
   */
  public void Play(List<WinRankingState.Skit> skitList, Transform parent, UserStatusView userStatusView, float waitTime = 0.75f) {
    // An empty list plays nothing. Each distinct model gets one TalkChara, numbered from 1 in
    // order of first appearance. For example, avatar ids 0, 12, 0 give the secretary model id 1
    // and avatar 12's model id 2.
    if (skitList.Count > 0) {
      List<TalkChara> talkCharas = new List<TalkChara>();
      List<TalkAction> talkActions = new List<TalkAction>();

      int id = 1;
      foreach (var skit in skitList) {
        int modelId = skit.avatarId > SECRETARY_AVATAR_ID ? Singleton<ServerDataManager>.I.GetAvatarModelId(skit.avatarId) : SECRETARY_MODEL_ID;
        if (talkCharas.Find(x => x.modelId == modelId) == null) {
          talkCharas.Add(new TalkChara(id, modelId));
          id++;
        }
      }

      SecretaryCharaView.AnimationKind prev = SecretaryCharaView.AnimationKind.None;
      // A leading wait of waitTime comes before the first line.
      talkActions.Add(new TalkActionWait(waitTime));

      foreach (var skit in skitList) {
        var modelId = skit.avatarId > SECRETARY_AVATAR_ID ? Singleton<ServerDataManager>.I.GetAvatarModelId(skit.avatarId) : SECRETARY_MODEL_ID;
        var talkChara = talkCharas.Find(x => x.modelId == modelId);
        if (talkChara != null) {
          id = talkChara.id;
          if (talkChara.modelId == SECRETARY_MODEL_ID) {
            // 秘書の場合の発言。
            SecretaryCharaView.AnimationKind kind = (SecretaryCharaView.AnimationKind)((skit.motionId > -1) ? skit.motionId : (int)prev);
            talkActions.Add(new TalkActionSecretaryFukidashi(id, kind, skit.message, skit.position == 2));
            prev = kind;
          } else {
            // 2D女
            talkActions.Add(new TalkActionFukidashi(id, skit.message, skit.position == 2));
          }
          // Each skit with presents adds a short wait, a hide step and one reward step per
          // present.
          if (skit.skitPresents != null) {
            talkActions.Add(new TalkActionWait(0.2f));
            talkActions.Add(new TalkActionHide());
            foreach (var present in skit.skitPresents) {
              // UserManagerが更新されていないのでここでお金とチップを追加する。
              if (present.type == Reward.Type.Chip) {
                Singleton<ServerDataManager>.I.user.AddChip(present.amount);

              } else if (present.type == Reward.Type.Money) {
                Singleton<ServerDataManager>.I.user.AddMoney(present.amount);
              }
              talkActions.Add(new TalkActionReward((Reward.Type)present.type, present.amount, present.itemId, parent, userStatusView));
            }
          }
        }
      }

      // キャラをモデルを表示させて会話。終わったら席に戻る。
      Play(talkCharas.ToArray(), talkActions.ToArray(), false, false, null, false, false);
    }
  }
}
