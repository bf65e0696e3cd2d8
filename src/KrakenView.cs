/*
 * Drives a tappable sea-creature enemy in the resort scene. Awake builds its model from an asset
 * bundle, but only once the user has tutorial 2 recorded, and caches its animators, path
 * transforms and effect objects. SetKrakenInfo then loads HP thresholds, speeds and scales from a
 * server dictionary, and StartSwim begins a state machine: PlayAnimation keeps one coroutine
 * running that sets animator flags and timed sounds, while Update moves or turns the model for
 * each state. Each BeatKraken hit subtracts damage and compares the HP before and after with the
 * escape and rage thresholds to pick a damage, rage, escape or down reaction, posting to the
 * server and awarding coins at the rage stages and on defeat. A lazily built HP bar is eased
 * toward the new rate every frame and placed over the model by projecting through the ray camera
 * into the 2D camera, so SetCamera must be called before HPView, Update's HP positioning or
 * GetMoney run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KrakenView : MonoBehaviour {
	/// <summary>
	/// Update picks its per-frame branch from this value and PlayAnimationInternal sets the
	/// animator flags from it. It stays None until StartSwim; Outrun is assigned directly by
	/// UpdateEscape, not through PlayAnimation.
	/// </summary>
	public enum State {
		None,
		Swim,       // 泳ぐ
		Damage,     // ダメージ
		Escape,     // 逃走開始
		Rage1,      // 怒りパターン1
		Rage2,      // 怒りパターン2
		Down,       // 撃破
		Outrun,     // 逃走完了
	}

	/// <summary>
	/// BeatKraken returns Escape for any hit that lands while the HP is at or below the escape
	/// stage and no rage animation is playing, Down for the defeating hit, and None otherwise.
	/// </summary>
	public enum BeatenState {
		None,					// まだ何もなし
		Escape,                 // 逃げた
		Down,					// 倒した
	}
	
	/// <summary>
	/// SendBeatKraken posts these as integers starting at 1, so reordering the members changes the
	/// values sent.
	/// </summary>
	public enum SendType {
		Rage1 = 1,              // 怒り1段階
		Rage2,                  // 怒り2段階
		Down,					// 倒す
		Escape,					// にげる
	}
	
	/// <summary>
	/// When set from the inspector, the next Update applies one BeatKraken hit and then clears the
	/// flag.
	/// </summary>
	[SerializeField] private bool m_forceEscape = false;
	
	[SerializeField] private float m_currentScale;                  // 現在の大きさ
	[SerializeField] private float m_defaultScale;                  // 通常状態の大きさ
	[SerializeField] private float m_escapeScale;                   // 逃走状態の大きさ
	[SerializeField] private float m_rageScale;                     // 興奮状態の大きさ
	
	/// <summary>
	/// The shown rate; Update lowers it by 0.02 per frame until it reaches m_newKrakenHpRate, which
	/// BeatKraken sets to HP divided by max HP.
	/// </summary>
	[SerializeField] private float m_krakenHpRate = 1f;				// エフェクト用のHPレート
	[SerializeField] private float m_newKrakenHpRate = 1f;			// 相手に通知する値
	
	[SerializeField] private float m_swimSpeed;                     // 通常状態の速度
	[SerializeField] private float m_escapeSpeed;                   // 逃走状態の速度
	[SerializeField] private float m_rageSpeed;                     // 興奮状態の速度
	
	/// <summary>
	/// Each hit in the matching phase adds these to the swim, escape or rage speed, so the creature
	/// speeds up with every hit.
	/// </summary>
	[SerializeField] private float m_addSwimSpeed;                  // 通常速度の加算値
	[SerializeField] private float m_addEscapeSpeed;                // 逃走速度の加算値
	[SerializeField] private float m_addRageSpeed;                  // 興奮速度の加算値
	
	/// <summary>
	/// Signed x step added to the path root on every Escape frame; the sign sets the direction and
	/// the magnitude is the current escape or rage speed.
	/// </summary>
	[SerializeField] private float m_acceleration = 1f;				// 加速度
	
	[SerializeField] private int m_krakenHp = 0;                    // 相手のHP
	[SerializeField] private int m_krakenHpMax = 0;                 // 相手の最大HP
	/// <summary>
	/// BeatKraken tests the escape, rage and dying thresholds in that order, so they are expected
	/// to be descending and below defaultHp.
	/// </summary>
	[SerializeField] private int m_escapeHp = 0;                    // 逃走開始のHP
	[SerializeField] private int m_rageHp = 0;                      // 興奮状態のHP
	[SerializeField] private int m_dyingHp = 0;                     // 撃破状態のHP
	
	[SerializeField] private int m_damage = 0;                      // 与えるダメージ
	[SerializeField] private int m_rageDamage = 0;                  // 興奮状態のダメージ
	
	[SerializeField] private Animator m_pathAnimator = null;        // 相手の通常用アニメーター
	[SerializeField] private Animator m_swimAnimator = null;        // 相手用アニメーター
	[SerializeField] private Transform m_pathRoot = null;           // 相手の通常用ルート
	[SerializeField] private Transform m_pathRotate = null;         // 相手の通常用回転ルート
	[SerializeField] private Transform m_escapeRoot = null;         // 相手の逃げ用ルート
	[SerializeField] private Transform m_krakenRoot = null;         // レイキャスト用ルート
	[SerializeField] private Button m_button = null;				// 相手のボタン
	
	/// <summary>
	/// The difference between this and the current path position gives m_direction; a negative x is
	/// treated as "right" throughout the class.
	/// </summary>
	private Vector3 m_preLocalPos = Vector3.zero;                   // 相手の前回の位置
	
	private BarView m_barView = null;                               // ゲージ首
	private BarView m_barView2 = null;                              // 怒りゲージ首
	
	[SerializeField] private int m_krakenLevel = 0;                 // 相手のレベル
	[SerializeField] private int m_textureId = 0;                   // テクスチャのID
	[SerializeField] private State m_state = State.None;            // 相手の状態
	/// <summary>
	/// Holds the frame-to-frame movement delta of the path root, not an angle; only the sign of its
	/// x is read.
	/// </summary>
	[SerializeField] private Vector3 m_direction;					// 相手のy軸回転

	/// <summary>
	/// Compared with the server's current time in IsEndKrakenEvent.
	/// </summary>
	[SerializeField] private int m_termEnd;                         // 怒りモードの終了時間
	[SerializeField] private int m_rageMoney1;                      // 怒り1段階で貰えるコイン
	[SerializeField] private int m_rageMoney2;                      // 怒り2段階で貰えるコイン
	[SerializeField] private int m_downMoney;                       // 倒して貰えるコイン
	[SerializeField] private Reward m_masterPresent;                // マスタープレゼント
	
	/// <summary>
	/// The single running animation coroutine; replacing it drops the callback of the one that was
	/// stopped.
	/// </summary>
	private IEnumerator m_animationEnumerator;                      // アニメーションのコルーチン
	
	[SerializeField] private GameObject m_inkEffect = null;			// インクのエフェクト
	[SerializeField] private GameObject m_inkEffect2 = null;		// 怒り2段階用インクのエフェクト
	[SerializeField] private GameObject m_inkEffectAnchor = null;   // インクエフェクトのアンカー
	[SerializeField] private GameObject m_inkEffectAnchor2 = null;  // 怒り2段階用インクエフェクトのアンカー
	[SerializeField] private GameObject m_bubbleEffect = null;      // 泡のエフェクト
	[SerializeField] private GameObject m_coinAnchor = null;        // コインのアンカー
	[SerializeField] private GameObject m_rageEffectR = null;	    // 怒りエフェクト右
	[SerializeField] private GameObject m_rageEffectL = null;       // 怒りエフェクト左

	// カメラ
	private Camera m_rayCamera = null;                              // レイキャストカメラ
	private Camera m_camera2d = null;                               // 2Dカメラ
	
	// HP表示
	private bool m_bActive = false;
	private bool m_bPause = false;
	private GameObject m_hpView = null;
	[SerializeField] private GameObject m_krakenObject=null;
	/// <summary>
	/// Created on first access from a Resources prefab and parented beside the 2D camera; it
	/// returns null when the prefab is missing, and it starts at a fixed local position until
	/// UpdateHpView moves it.
	/// </summary>
	public GameObject HPView {
		get {
			if (m_hpView == null) {
				// 読み込み
				GameObject prefab = (GameObject)Resources.Load("Prefabs/View/Resort/KrakenHpView");
				if (prefab == null) {
					return null;
				}

				Vector3 pos = new Vector3(-5000f, 1000f, -10f);
				Vector3 angles = prefab.transform.localEulerAngles;
				m_hpView = (GameObject)GameObject.Instantiate(prefab);
				m_hpView.transform.parent = m_camera2d.transform.parent;
				m_hpView.transform.localPosition = pos;
				m_hpView.transform.localEulerAngles = angles;
				m_hpView.transform.localScale = new Vector3(0.6f, 0.6f, 0.4f);

				// The first BarView is the normal gauge and the second is the rage gauge, which
				// stays hidden until the rate falls to the escape stage; passing true also finds
				// inactive children.
				BarView[] barViews = m_hpView.GetComponentsInChildren<BarView>(true);
				if (barViews.Length > 0) {
					m_barView = barViews[0];
					m_barView.SetRate(1f);

					m_barView2 = barViews[1];
					m_barView2.SetRate(1f);
					m_barView2.gameObject.SetActive(false);
				}
			}
			return m_hpView;
		}
	}
	
	// 状態
	public bool IsState(State state)
	{
		return (state == m_state);
	}
	
	#region MonoBehaviour
	private void Awake()
	{
		// Without tutorial 2, no model is built and the object stays active with its serialized
		// field values.
		if (!Singleton<ServerDataManager>.I.ExistUserTutorial(2))
		{
			return;
		}
		var prefab = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__Kraken, "KrakenPrefab");
		m_krakenObject = Util.GetInstantiateGameObject(prefab, transform);

		if (m_krakenObject != null) {
			// アニメーター
			m_pathAnimator = m_krakenObject.transform.Find("path").GetComponent<Animator>();
			m_pathAnimator.Rebind();
			m_swimAnimator = m_krakenObject.transform.Find("path/craken/path/path_rotate/swim").GetComponent<Animator>();
			m_swimAnimator.Rebind();
			
			// ルート
			m_pathRoot = m_krakenObject.transform.Find("path/craken/path");
			m_pathRotate = m_krakenObject.transform.Find("path/craken/path/path_rotate");
			m_escapeRoot = m_krakenObject.transform.Find("path/craken/path/path_rotate/swim/escape");
			m_krakenRoot = m_krakenObject.transform.Find("path/craken/path/path_rotate/swim/escape/ctrl/rotate_ctrl/root");
			
			// ボタン
			m_button = m_krakenRoot.gameObject.AddComponent<Button>();
			// インク
			m_inkEffect = m_krakenObject.transform.Find("ika_sumi").gameObject;
			m_inkEffect2 = m_krakenObject.transform.Find("ika_sumi2").gameObject;
			m_inkEffectAnchor = m_krakenObject.transform.Find("path/craken/path/path_rotate/swim/escape/Anchor").gameObject;
			m_inkEffectAnchor2 = m_krakenObject.transform.Find("ika_sumi/Anchor").gameObject;
			
			// 泡
			m_bubbleEffect = m_krakenObject.transform.Find("path/craken/path/bukubuku_touch").gameObject;
			m_coinAnchor = m_krakenObject.transform.Find("path/craken/path/CoinAnchor").gameObject;
			
			// 怒り
			m_rageEffectR = m_krakenObject.transform.Find("path/craken/path/path_rotate/ika_rage_r").gameObject;
			m_rageEffectL = m_krakenObject.transform.Find("path/craken/path/path_rotate/ika_rage_l").gameObject;
			
			// Every effect starts hidden; the rage, defeat and escape code turns them on and off
			// later.
			if (m_inkEffect != null) {
				m_inkEffect.SetActive(false);
			}
			if (m_inkEffect2 != null) {
				m_inkEffect2.SetActive(false);
			}
			if (m_bubbleEffect != null) {
				m_bubbleEffect.SetActive(false);
			}
			if (m_rageEffectR != null) {
				m_rageEffectR.SetActive(false);
			}
			if (m_rageEffectL != null) {
				m_rageEffectL.SetActive(false);
			}

			// 逃走時の方向ベクトル
			m_direction = new Vector3(0f, 0f, -1f);
			// クラーケンの初期化
			gameObject.SetActive(false);
		}
	}
	
	
	// レイキャストと2Dを取得
	public void SetCamera(Camera rayCamera, Camera camera2d) {
		m_rayCamera = rayCamera;
		m_camera2d = camera2d;
	}
	#endregion
	
	#region クラーケンの情報をセット
	/// <summary>
	/// Needs Awake to have built the model. Every call resets HP to its maximum, and parsing must
	/// run before SetTexture because the texture ID is parsed.
	/// </summary>
	public void SetKrakenInfo(Dictionary<string, object> obj) {
		ParseKrakenInfo(obj);  // 相手のHP・速度等の情報を取得
		
		SetTexture(m_textureId);	// テクスチャをセット
		
		// ボタンの名前をセット
		m_button.SetBtnName("BtnKraken_" + m_krakenLevel);
		
		// 位置をリセット
		transform.localPosition = Vector3.zero;
	}
	#endregion
	
	#region ステータスの取得
	// 相手のHP・速度等の情報を取得
	private void ParseKrakenInfo(Dictionary<string, object> obj) {
		// Indexing obj throws if a required key is absent, whereas rage1, rage2, money and
		// masterPresent are optional and keep their previous values when missing.
		m_krakenLevel = Util.ParseInt(obj, "level");
		m_textureId = Util.ParseInt(obj, "texId");
		
		m_defaultScale = (float)System.Convert.ToDouble(obj["defaultScale"]);
		m_escapeScale = (float)System.Convert.ToDouble(obj["escapeScale"]);
		m_rageScale = (float)System.Convert.ToDouble(obj["rageScale"]);
		
		m_swimSpeed = (float)System.Convert.ToDouble(obj["swimSpeed"]);
		m_escapeSpeed = (float)System.Convert.ToDouble(obj["escapeSpeed"]);
		m_rageSpeed = (float)System.Convert.ToDouble(obj["rageSpeed"]);
		
		m_addSwimSpeed = (float)System.Convert.ToDouble(obj["addSwimSpeed"]);
		m_addEscapeSpeed = (float)System.Convert.ToDouble(obj["addEscapeSpeed"]);
		m_addRageSpeed = (float)System.Convert.ToDouble(obj["addRageSpeed"]);
		
		// m_krakenHpMax is the divisor for the HP rate, so a defaultHp of zero gives a non-finite
		// rate.
		m_krakenHp = m_krakenHpMax = Util.ParseInt(obj, "defaultHp");
		m_escapeHp = Util.ParseInt(obj, "escapeHp");
		m_rageHp = Util.ParseInt(obj, "rageHp");
		m_dyingHp = Util.ParseInt(obj, "dyingHp");
		
		m_damage = Util.ParseInt(obj, "damage");
		m_rageDamage = Util.ParseInt(obj, "rageDamage");
		
		m_termEnd = Util.ParseInt(obj, "termEnd");
		if (obj.ContainsKey("rage1")) {
			m_rageMoney1 = Util.ParseInt(obj, "rage1");
		}
		if (obj.ContainsKey("rage2")) {
			m_rageMoney2 = Util.ParseInt(obj, "rage2");
		}
		if (obj.ContainsKey("money")) {
			m_downMoney = Util.ParseInt(obj, "money");
		}

		if (obj.ContainsKey("masterPresent")) {
			Dictionary<string, object> present = obj["masterPresent"] as Dictionary<string, object>;
			int type = Util.ParseInt(present, "type");
			int amount = Util.ParseInt(present, "amount");
			// itemId is optional and defaults to 0.
			int itemId = present.ContainsKey("itemId") ? Util.ParseInt(present, "itemId") : 0;
			m_masterPresent = new Reward((Reward.Type)type, itemId, amount);
		}

		// LateUpdate applies this scale to the raycast root every frame.
		m_currentScale = m_defaultScale;
	}

	// 期間イベントが終了したか
	private bool IsEndKrakenEvent()
	{
		// Equal times still count as running; only a later server time ends the event.
		return (Singleton<ServerDataManager>.I.serverNow > m_termEnd);
	}
	#endregion

	#region テクスチャの変更
	// Model全体のテクスチャを入れかえる。
	private void SetTexture(int textureId) {
		// IDs below 1 are raised to 1, and D2 pads the ID, so 3 becomes kraken_03. The rage stages
		// pass texId + 1 and texId + 2, so texId 1 shows kraken_02 and then kraken_03, and a
		// missing texture falls back to kraken_01.
		if (textureId < 1) {
			textureId = 1;
		}
		
		Util.RefreshShader(m_krakenObject);
		
		// アンドロイドでエラーが起こるので、0埋めにした。
		var texture = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.ResortModels__Kraken, string.Format("kraken_{0}", textureId.ToString("D2")));
		if (texture == null)
		{
			texture = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.ResortModels__Kraken, "kraken_01");
		}	
		
		// Accessing material gives each renderer its own material instance, so the texture swap
		// only affects this model.
		SkinnedMeshRenderer[] meshes = transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (SkinnedMeshRenderer sr in meshes) {
			sr.material.mainTexture = texture;
		}
	}
	#endregion
	
	#region 泳ぐ
	// 泳ぐ
	private void UpdateSwim() {
		// In Swim the animator moves the path, so the direction comes from how far the path root
		// moved since the last frame.
		m_direction = m_pathRoot.transform.localPosition - m_preLocalPos;
		m_preLocalPos = m_pathRoot.transform.localPosition;
		
		// 通常状態になる
		if (!m_bPause) {
			m_bActive = true;
			HPView.SetActive(m_bActive);
		}
		
		// 強制的に逃走開始
		if (IsEndKrakenEvent()) {
			m_acceleration = m_escapeSpeed;
			if (m_direction.x < 0f) {
				m_acceleration = -m_escapeSpeed;
			}
			PlayAnimation(State.Escape);
		}
	}
	#endregion
	
	#region 逃走
	private void UpdateEscape() {
		// Moves the path root by m_acceleration each frame, so the distance depends on the frame
		// rate; at a step of 0.5 from x = 0, |x| first passes 120 on frame 241.
		m_direction = m_pathRoot.transform.localPosition - m_preLocalPos;
		m_preLocalPos = m_pathRoot.transform.localPosition;
		
		Vector3 pos = m_pathRoot.transform.localPosition;
		pos.x += m_acceleration;
		m_pathRoot.transform.localPosition = pos;
		
		// Outrun has no Update branch, so movement stops; BeatKraken ignores it, and the escape
		// message is sent only once because the state changes here.
		if (Mathf.Abs(pos.x) > 120f) {
			m_state = State.Outrun;
			
			// 逃走した通信を送信する
			SendBeatKraken(m_krakenLevel, SendType.Escape);
			// インクエフェクトを消す
			FadeOutInkEffect(0.2f);
		}

		UpdateEulerAngles();
	}
	
	/// <summary>
	/// Yaw is eased toward ±90 and the rotate node's roll toward ±50 by 10% per frame, which turns
	/// the model toward its direction of travel.
	/// </summary>
	private void UpdateEulerAngles() {
		bool isRight = (m_direction.x < 0f);
		Vector3 toAngles = new Vector3(0f, isRight ? 90f : -90f, 0f);
		m_pathRoot.localEulerAngles = LeapEulerAngles(m_pathRoot.localEulerAngles, toAngles, 0.1f);
		
		Vector3 toAngles2 = new Vector3(0f, 0f, isRight ? 50f : -50f);
		m_pathRotate.localEulerAngles = LeapEulerAngles(m_pathRotate.localEulerAngles, toAngles2, 0.1f);
	}
	
	/// <summary>
	/// Euler angles come back in 0–360, so values above 180 are shifted to negative before lerping
	/// toward targets in ±180. For example, a y of 350 becomes -10, and a lerp to 90 by 0.1 gives 0
	/// instead of swinging the long way.
	/// </summary>
	private Vector3 LeapEulerAngles(Vector3 angles, Vector3 target, float amount) {
		if (angles.x > 180f) {
			angles.x -= 360f;
		}
		if (angles.y > 180f) {
			angles.y -= 360f;
		}
		if (angles.z > 180f) {
			angles.z -= 360f;
		}
		
		return Vector3.Lerp(angles, target, amount);
	}
	#endregion
	
	#region スタート
	/// <summary>
	/// Nothing here sets m_state back to None, so each instance starts swimming at most once.
	/// </summary>
	public void StartSwim() {
		if (m_state != State.None) {
			return;
		}
		gameObject.SetActive(true);
		PlayAnimation(State.Swim);
	}
	#endregion
	
	#region 逃走準備
	/// <summary>
	/// The step's sign is opposite to the side of centre the path root is on, so x = 30 gives
	/// -m_escapeSpeed.
	/// </summary>
	private void StandbyEscape() {
		m_acceleration = m_escapeSpeed;
		if (m_pathRoot.localPosition.x > 0f) {
			m_acceleration = -m_escapeSpeed;
		}
	}
	#endregion
	
	#region アニメーション
	/// <summary>
	/// Stopping the previous coroutine means its callback never runs.
	/// </summary>
	private void PlayAnimation(State state, Action callback = null) {
		if (m_animationEnumerator != null) {
			StopCoroutine(m_animationEnumerator);
		}
		m_animationEnumerator = PlayAnimationInternal(state, callback);
		StartCoroutine(m_animationEnumerator);
	}
	
	/// <summary>
	/// m_state is set before the first yield, so the new state takes effect while PlayAnimation is
	/// still running; BeatKraken's HP clamping depends on this.
	/// </summary>
	private IEnumerator PlayAnimationInternal(State state, Action callback) {
		// ch is always true, so the _R flags follow isRight and the _L flags follow its negation.
		bool ch = true;
		m_state = state;
		
		// アニメーター
		m_pathAnimator.SetBool("Swim", (state == State.Swim));
		m_pathAnimator.enabled = (state == State.Swim);
		m_swimAnimator.SetBool("Damage", (state == State.Damage));
		m_swimAnimator.SetBool("Escape", (state == State.Escape));
		bool isRight = (m_direction.x < 0f);
		m_swimAnimator.SetBool("Rage_1_R", (state == State.Rage1 && isRight == ch));
		m_swimAnimator.SetBool("Rage_1_L", (state == State.Rage1 && isRight != ch));
		m_swimAnimator.SetBool("Rage_2_R", (state == State.Rage2 && isRight == ch));
		m_swimAnimator.SetBool("Rage_2_L", (state == State.Rage2 && isRight != ch));
		m_swimAnimator.SetBool("Down_R", (state == State.Down && isRight == ch));
		m_swimAnimator.SetBool("Down_L", (state == State.Down && isRight != ch));
		// スピード
		m_pathAnimator.speed = (state == State.Swim) ? m_swimSpeed : 1f;
		m_swimAnimator.speed = (state == State.Swim) ? m_swimSpeed : 1f;
		
		switch (state) {
			case State.Damage:
				m_swimAnimator.Play("Damage", 0, 0f);
				// Each wait sets how long the state lasts before the callback runs: 1.3 s for
				// Damage, 4.7 s for Rage1, 7.63 s for Rage2 and 10 s for Down.
				yield return new WaitForSeconds(1.3f);
				break;
			case State.Rage1:
				if (isRight) {
					m_swimAnimator.Play("Rage_1_R", 0, 0f);
				}else {
					m_swimAnimator.Play("Rage_1_L", 0, 0f);
				}
				// 怒っている効果音
                Singleton<SoundManager>.I.PlaySound(184, false, false, 1f);
				Util.SetTimeOut(3f, delegate() {
					Singleton<SoundManager>.I.PlaySound(176, false, false, 1f);
				});
				yield return new WaitForSeconds(4.7f);
				break;
			case State.Rage2:
				if (isRight) {
					m_swimAnimator.Play("Rage_2_R", 0, 0f);
					m_rageEffectR.SetActive(true);
				}else {
					m_swimAnimator.Play("Rage_2_L", 0, 0f);
					m_rageEffectL.SetActive(true);
				}

				// 怒っている効果音
                Singleton<SoundManager>.I.PlaySound(185, false, false, 1f);
				Util.SetTimeOut(3f, delegate() {
					Singleton<SoundManager>.I.PlaySound(177, false, false, 1f);
				});

				// At 5.5 s the first ink effect is moved to its anchor, then lowered by 4.5 and
				// set to local z 30, while the second ink effect is aligned with its anchor on x
				// only.
				Util.SetTimeOut(5.5f, delegate() {
                    Singleton<SoundManager>.I.PlaySound(178, false, false, 1f);
					
					// 怒り時のインク演出
					if (m_inkEffect != null) {
						m_inkEffect.transform.position = m_inkEffectAnchor.transform.position;
						m_inkEffect.transform.localPosition = new Vector3(m_inkEffect.transform.localPosition.x, m_inkEffect.transform.localPosition.y - 4.5f, 30f);
						m_inkEffect.transform.rotation = m_inkEffectAnchor.transform.rotation;
						m_inkEffect.SetActive(true);
					}
					if (m_inkEffect2 != null) {
						// X方向の位置合わせ
						Vector3 pos = m_inkEffect2.transform.position;
						pos.x = m_inkEffectAnchor2.transform.position.x;
						m_inkEffect2.transform.position = pos;
						m_inkEffect2.SetActive(true);
						
						if (m_krakenObject != null) {
							SkinnedMeshRenderer[] meshes = m_krakenObject.transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
							foreach (SkinnedMeshRenderer mesh in meshes) {
								//Z書き込みを禁止しないとShadow側の演出がおかしくなる
								if (mesh.material.HasProperty("_ZWrite")) {
									mesh.material.SetInt("_ZWrite", 0);
								}
							}
						}
					}
				});
				yield return new WaitForSeconds(7.63f);
				// The rage side effects are hidden once the Rage2 wait has finished.
				m_rageEffectR.SetActive(false);
				m_rageEffectL.SetActive(false);
				break;
			case State.Escape:
				m_swimAnimator.CrossFade("Escape", 0.2f);
				// A zero wait still yields for one frame before the callback runs.
				yield return new WaitForSeconds(0f);
				break;
			case State.Down:
				if (isRight) {
					m_swimAnimator.Play("Down_R", 0, 0f);
				}else {
					m_swimAnimator.Play("Down_L", 0, 0f);
				}
				// 撃破の効果音
				Util.SetTimeOut(2.5f, delegate() {
					Singleton<SoundManager>.I.PlaySound(179, false, false, 1f);
				});
				yield return new WaitForSeconds(10f);
				break;
			default:
				// 最初のスイム処理のみ
				float time = m_pathAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;		
				m_swimAnimator.Play("Swim", 0, time);
				yield return new WaitForSeconds(0f);
				break;
		}
		
		// Cleared before the callback so that a PlayAnimation call made from the callback does not
		// stop the coroutine that is still running it.
		m_animationEnumerator = null;
		if (callback != null) {
			callback();
		}
	}
	#endregion
	
	#region コインGET
	public BeatenState BeatKraken()
	{
		// 倒した後、逃走完了後は居ない
		if (IsState(State.Down) || IsState(State.Outrun))
		{
			return BeatenState.None;
		}
		
		Singleton<SoundManager>.I.PlaySound(175, false, false, 1f);
		PlayImpactEffect();

		// While a rage animation plays, the hit uses rage damage and then only the HP clamp below;
		// no branch runs and None is returned.
		bool bRage = IsState(State.Rage1) || IsState(State.Rage2);
		int damage = bRage ? m_rageDamage : m_damage;
		
		// Example with max 100, escape 60, rage 30, damage 15: 100→85 plays Damage, 70→55 crosses
		// into Rage1, 50→35 speeds the escape, 35→20 crosses into Rage2, 20→5 speeds up rage, and
		// 5→-10 defeats it. A hit landing exactly on 60 passes neither of the first two tests and
		// takes the escape-speed branch.
		int tempKrakenHp = m_krakenHp;
		int nextKrakenHp = tempKrakenHp - damage;
		
		BeatenState ret = BeatenState.None;
		if (!bRage)
		{
			if (nextKrakenHp > 0)
			{
				if (nextKrakenHp > m_escapeHp)
				{
					// ダメージ
					PlayAnimation(State.Damage, () => {
						// 通常速度が上がる
						m_swimSpeed += m_addSwimSpeed;
						// The ended-event check is made after the damage animation, so a hit late
						// in the event still turns swimming into fleeing.
						if (IsEndKrakenEvent())
						{
							// 逃走準備
							StandbyEscape();
							// 逃走
							PlayAnimation(State.Escape);
						}
						else
						{
							// 泳ぐ
							PlayAnimation(State.Swim);
						}
					});
					
					ret = BeatenState.None;
				}
				else if ((tempKrakenHp >= m_escapeHp)
					&& (nextKrakenHp < m_escapeHp))
				{
					// 怒り1段階
					m_currentScale = m_escapeScale; // 逃走状態の大きさ
					SetTexture(m_textureId + 1);
					PlayAnimation(State.Rage1, () => {
						// 逃走
						StandbyEscape();
						PlayAnimation(State.Escape);
					});
					
					// 怒り1段階通信
					SendBeatKraken(m_krakenLevel, SendType.Rage1);
					// コインGET
					GetMoney(m_rageMoney1, 10);
					
					ret = BeatenState.Escape;
				}
				else if (nextKrakenHp > m_rageHp)
				{
					// 逃げ速度が上がる
					m_escapeSpeed += m_addEscapeSpeed;
					// Keeps the current direction and applies the new speed; a zero step counts as
					// negative.
					m_acceleration = (m_acceleration > 0f) ? m_escapeSpeed : -m_escapeSpeed;
					PlayAnimation(State.Damage, () => {
						PlayAnimation(State.Escape);
					});
					
					ret = BeatenState.Escape;
				}
				else if ((tempKrakenHp >= m_rageHp)
					&& (nextKrakenHp < m_rageHp))
				{
					// 怒り2段階
					m_currentScale = m_rageScale; // 興奮状態の大きさ
					SetTexture(m_textureId + 2);
					PlayAnimation(State.Rage2, () => {
						// RageSpeedで逃走
						m_acceleration = (m_acceleration > 0f) ? m_rageSpeed : -m_rageSpeed;
						PlayAnimation(State.Escape);
						
						Util.SetTimeOut(2.5f, delegate() {
							if (m_inkEffect != null) {
								m_inkEffect.SetActive(false);
							}
						});
					});
					
					// 怒り2段階通信
					SendBeatKraken(m_krakenLevel, SendType.Rage2);
					// コインGET
					GetMoney(m_rageMoney2, 10);
					
					ret = BeatenState.Escape;
				}
				else
				{
					// 逃げ速度が上がる
					m_rageSpeed += m_addRageSpeed;
					m_acceleration = (m_acceleration > 0f) ? m_rageSpeed : -m_rageSpeed;

					ret = BeatenState.Escape;
				}
			}
			else
			{
				// チュートリアル体験済みかチェック
				// 体験済みならSE再生
				if (Singleton<ServerDataManager>.I.ExistUserTutorial((int)Singleton<TutorialManager>.I.GetEndTutorialId()))
				{
					// 撃破
					Singleton<SoundManager>.I.PlaySound(98, false, false, 1f);
				}

				// インク演出の削除
				FadeOutInkEffect(0f);
				// 泡演出の出現
				Util.SetTimeOut(2f, delegate() {
					// HP表示を消す
					if (m_hpView != null) {
						m_bActive = false;
						m_hpView.SetActive(m_bActive);
					}
					
					// 泡演出の出現
					if (m_bubbleEffect != null) {
						bool isRight = (m_direction.x < 0f);
						m_bubbleEffect.transform.localPosition = new Vector3(isRight ? -12f : 12f, -6f, 0f);
						m_bubbleEffect.SetActive(true);
					}
				});
				
				// 撃破
				PlayAnimation(State.Down, delegate() {
					// HP表示を消す
					if (m_hpView != null) {
						m_bActive = false;
						m_hpView.SetActive(m_bActive);
					}
					gameObject.SetActive(false);
				});
				Util.SetTimeOut(4f, delegate() {
					// コインGET
					GetMoney(m_downMoney, 20);
				});
				
				ret = BeatenState.Down;
			}
		}
		
		// 死なないようにする
		m_krakenHp = nextKrakenHp;
		if (IsState(State.Rage1) && (m_krakenHp < m_rageHp)) {
			m_krakenHp = m_rageHp;
		}else if (IsState(State.Rage2) && (m_krakenHp < m_dyingHp)) {
			m_krakenHp = m_dyingHp;
		}
		
		// 攻撃した後のHP
		m_newKrakenHpRate = (float)m_krakenHp / (float)m_krakenHpMax;
		
		return ret;
	}
	
	// 攻撃した時のエフェクト
	private void PlayImpactEffect() {
		var effectObj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.ResortModels__Kraken, "KrakenImpact");
		// The impact is spawned under the rotate node, pushed 3 units along world z, moved to
		// layer 19 and destroyed after 3 s.
		GameObject effect = Util.GetInstantiateGameObject(effectObj, m_pathRotate);
		
		bool isRight = (m_pathRotate.localEulerAngles.z > 0f);
		Vector3 pos = effect.transform.position;
		pos.z -= 3f;
		effect.transform.position = pos;
		effect.SetLayer(19, true);
		
		Util.SetTimeOut(3f, delegate() {
			if (effect != null) {
				GameObject.DestroyObject(effect);
			}
			effect = null;
		});
	}
	
	// インク演出の削除
	private void FadeOutInkEffect(float toValue, Action onComplete = null)
	{
		// Works only if the second ink effect has a ParticleSystem child. The particle start alpha
		// becomes twice toValue, so 0.2 gives 0.4, and each tweened value is written into the
		// alpha of the _TintColor material colour.
		ParticleSystem effect = m_inkEffect2.GetComponentInChildren<ParticleSystem>();
		if (effect != null) {
			Color particleColor = effect.startColor;
			particleColor.a = toValue * 2f;
			effect.startColor = particleColor;

			Util.TweenValueTo(m_inkEffect2, 0.5f, toValue, 2f, delegate(float value) {
				Color color = effect.renderer.material.GetColor("_TintColor");
				color.a = value;
				effect.renderer.material.SetColor("_TintColor", color);
			}, onComplete);
		}
	}
	
	#endregion
	
	#region UPDATE
	private void Update() {
		// 強制的に逃走
		if (m_forceEscape) {
			BeatKraken();
			m_forceEscape = false;
		}
		
		switch (m_state) {
		case State.Swim:
			UpdateSwim();
			break;
		case State.Escape:
			UpdateEscape();
			break;
		case State.Rage1:
		case State.Rage2: 
			UpdateEulerAngles();
			break;
		default:
			break;
		}
		
		// HP減少演出
		if (m_krakenHpRate > m_newKrakenHpRate) {
			m_krakenHpRate -= 0.02f;
			if (m_krakenHpRate <= m_newKrakenHpRate) {
				m_krakenHpRate = m_newKrakenHpRate;
			}
			if ((m_barView != null) && (m_barView2 != null)) {
				m_barView.SetRate(m_krakenHpRate);
				m_barView2.SetRate(m_krakenHpRate);
				// The normal gauge shows while the rate is above escapeHp / max clamped to 0–1
				// (0.6 for 60 of 100); below that, the rage gauge takes its place.
				bool isActive = (m_krakenHpRate > Mathf.Clamp01((float)m_escapeHp / (float)m_krakenHpMax));
				m_barView.gameObject.SetActive(isActive);
				m_barView2.gameObject.SetActive(!isActive);
			}
		}

		// HP表示更新
		if (m_hpView != null) {
			// The escape node is the world anchor the HP view follows.
			this.UpdateHpView(m_escapeRoot.position);
		}
	}

	private void LateUpdate() {
		// 拡縮
		if (m_krakenRoot != null) {
			// Applied in LateUpdate, after the animators have updated, so the animation does not
			// overwrite the scale.
			m_krakenRoot.localScale = Vector3.one * m_currentScale;
		}
	}

	// HP表示更新
	private void UpdateHpView(Vector3 pos) {
		// Raises the anchor by two units times the current scale, then projects it through the ray
		// camera to the screen and back out through the 2D camera at z = -1.
		pos.y += 2f * m_currentScale;
		pos.x = pos.x;
		Vector3 temp = m_rayCamera.WorldToScreenPoint(pos);
		Vector3 newPos = m_camera2d.ScreenToWorldPoint(temp);
		newPos.z = -1f;
		if (m_hpView != null) {
			m_hpView.transform.position = newPos;
		}
	}

	private void OnDestroy()
	{
		// Only the references to model parts are dropped here; the HP view is left as it is.
		if (m_krakenObject !=null)
		{
			m_krakenObject = null;
		}
		if (m_pathAnimator != null)
		{
			m_pathAnimator = null;
		}
		if (m_swimAnimator != null)
		{
			m_swimAnimator = null;
		}
		if (m_pathRoot != null)
		{
			m_pathRoot = null;
		}
		if (m_pathRotate != null)
		{
			m_pathRotate = null;
		}
		if (m_escapeRoot != null)
		{
			m_escapeRoot = null;
		}
		if (m_krakenRoot != null)
		{
			m_krakenRoot = null;
		}
		if (m_inkEffect != null)
		{
			m_inkEffect = null;
		}
		if (m_inkEffect2 != null)
		{
			m_inkEffect2 = null;
		}
		if (m_inkEffectAnchor != null)
		{
			m_inkEffectAnchor = null;
		}
		if (m_inkEffectAnchor2 != null)
		{
			m_inkEffectAnchor2 = null;
		}
		if (m_bubbleEffect != null)
		{
			m_bubbleEffect = null;
		}
		if (m_coinAnchor != null)
		{
			m_coinAnchor = null;
		}
		if (m_rageEffectR != null)
		{
			m_rageEffectR = null;
		}
		if (m_rageEffectL != null)
		{
			m_rageEffectL = null;
		}
	}
	#endregion

	// 逃走通信
	public void SendBeatKraken(int level, SendType type)
	{
		// Posts the numeric type and the level; the response is read only for the notification
		// count, and for Down it also parses user presents and asks the resort controller to check
		// them.
		Singleton<NetworkManager>.I.Post(
				"/ajax/communication/beatkraken",
				new string[] {"type", ((int)type).ToString(),
									"level", level.ToString()},
				null, (Dictionary<string, object> dic) => {
					if (dic.ContainsKey("reactionCounts")) {	// 通知の数
						Dictionary<string, object> reactionCount = (dic["reactionCounts"] as Dictionary<string, object>);
						if (reactionCount != null) {
							string NotificationAllCount = ((int)NotificationType.NotificationAllCount).ToString();
							if (reactionCount.ContainsKey(NotificationAllCount)) {
								ResortController resortController = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController>();
								if (resortController != null) {
									if (type == SendType.Down) {
										Singleton<ServerDataManager>.I.ParseUserPresent(dic);
										resortController.CheckUserPresent();
									}
									int notificationCount = Util.ParseInt(reactionCount, NotificationAllCount);
								}
							}
						}
					}
				}, null
		);
	}

	// コイン演出
	private void GetMoney(int money, int effectCount)
	{
		// Money is added and synced before the visuals; effectCount is 10 for rage rewards and 20
		// for defeat, and the coins fly from the path root as projected through the ray camera.
		Singleton<ServerDataManager>.I.user.AddMoney(money);
		Singleton<ServerDataManager>.I.SyncUserBuildings();
		
		ResortController resortController = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController>();
		if (resortController != null) {
			resortController.ShowCollectEffect(UserBuildingCollectEffect.EffectType.Coin, money, m_coinAnchor, 2f);
			resortController.userStatusView.CollectCoin(money, m_pathRoot.position, m_rayCamera, effectCount, false);
			resortController.userStatusView.AddMoney(money);
		}
	}

	#region クラーケンのポーズ・再生
	// ポーズ
	public void Pause()
	{
		// Accessing HPView here creates it if needed; Pause hides it regardless of m_bActive.
		HPView.SetActive(false);
		m_bPause = true;
	}

	// 再生
	public void Resume()
	{
		// Resume restores whatever visibility m_bActive last recorded.
		HPView.SetActive(m_bActive);
		m_bPause = false;
	}
	#endregion
}
