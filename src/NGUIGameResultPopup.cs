/*
 * Shows a game's chip result as a popup. Show resets the view through Init and starts the _Show
 * coroutine, which scales the popup in and counts up the bet, return and difference labels one
 * after another, each count-up starting from the previous one's completion callback. A tap routed
 * to OnSkip sets a flag that the next count-up tick reads, writing every final value at once.
 * After the hold time the sequence either ends through the completion callback or moves to
 * secretary messages, advanced by HandleTouchEvent, and then to one avatar-get popup per newly
 * earned avatar. When action is true, the player's avatar model appears beside the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ゲーム結果ポップアップ処理
public class NGUIGameResultPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel m_titleLabel = null; // タイトル：ラベル
	[SerializeField]
	private UILabel m_betLabel = null; // 掛けチップ：ラベル
	[SerializeField]
	private UILabel m_returnLabel = null; // 返却チップ：ラベル
	[SerializeField]
	private UILabel m_resultPlusLabel = null; // 差分（増減分）：ラベル（Plus）
	[SerializeField]
	private UILabel m_resultMinusLabel = null; // 差分（増減分）：ラベル（Minus）
	[SerializeField]
	protected GameObject m_Background = null;
	[SerializeField]
	protected GameObject m_popup = null;
	[SerializeField]
	protected GameObject m_winStreak = null;
	[SerializeField]
	protected SpriteRenderer m_winStreakNumberRenderer = null;
	[SerializeField]
	Sprite[] m_winStreakNumberSprites = null;
	[SerializeField]
	protected ParticleSystem[] m_winStreakParticles;

	// メッセージ
	[SerializeField]
	private TypingText m_typingText = null;
	/// <summary>
	/// Not serialized; createSecretaryChara assigns it each time the message sequence starts, and
	/// the fade and next-message steps use it afterwards.
	/// </summary>
	private SecretaryCharaView m_secretaryCharaView = null;
	[SerializeField]
	private GameObject m_charaRoot = null;
	[SerializeField]
	private GameObject m_content = null;
	[SerializeField]
	private GameObject m_objFukidashi = null;
	/// <summary>
	/// Index into m_messageKeys of the message being typed; reset to 0 when messages start and
	/// advanced by each completed BtnNext tap.
	/// </summary>
	private int m_messageIndex = 0;

	/// <summary>
	/// Index into m_getAvatarIds of the avatar popup currently open.
	/// </summary>
	private int m_avatarGetIndex = 0;
	private string[] m_messageKeys = null;
	/// <summary>
	/// Avatar ids taken from the values of Show's getAvatars dictionary; null means the messages
	/// end without any avatar popup.
	/// </summary>
	private int[] m_getAvatarIds = null;
	/// <summary>
	/// Derived from the getAvatars keys and formatted into the first message only.
	/// </summary>
	private long m_getAvatarChip = 0;

	/// <summary>
	/// Camera for the button raycast in HandleTouchEvent; without it touches are ignored, and its
	/// depth plus 0.1 is passed to each avatar-get popup.
	/// </summary>
	public Camera HandleTouchCamera;

	private UICharaView m_charaView = null;
	private AvatarGetPopup m_gameResultAvatarGetPopup = null;

	// スキップフラグ
	private bool m_skiped = false;

	// 終了時コールバック
	private System.Action m_onComplete = default(System.Action);

	/// <summary>
	/// Show assigns this before calling Init, so the item creation and the animation trigger see
	/// the current result.
	/// </summary>
	private bool m_win = false;
	public bool IsOpen
	{
		// activeInHierarchy is false whenever a parent is inactive, even if this object itself is
		// active.
		get { return gameObject.activeInHierarchy; }
	}
	/// <summary>
	/// Start scale of the popup's scale-in and end scale of Hide; z stays 1.
	/// </summary>
	private static readonly Vector3 m_scaleMinVector = new Vector3( 0.01f, 0.01f, 1.0f );

	/// <summary>
	/// NGUIGameResultPopupの生成
	/// </summary>
	public static NGUIGameResultPopup CreateNGUIGameResultPopup(Transform parent, bool action = false)
	{
		NGUIGameResultPopup result = null;
		// GetResourceObject loads the prefab under parent and assigns the component to result;
		// Init then runs, so the avatar model exists from creation when action is true.
		Util.GetResourceObject(ref result, "Prefabs/View/Casino/GameResultPopup", parent);
		result.transform.Initialize();
		result.Init(action);
		return result;
	}

	/// <summary>
	/// UIPanel on this object, or on the nearest parent when this object has none; set by Init and
	/// given to the depth helper on every character view.
	/// </summary>
	public UIPanel cachedPanel
	{
		get;
		private set;
	}
	
	public void ResetPosition() 
	{
		if (m_popup != null)
		{
			m_popup.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Moves the popup right and forward, leaving room for the avatar model that Init places at x
	/// -270.
	/// </summary>
	public void RepositionForAction() 
	{
		if (m_popup != null)
		{
			// アクション時の位置調整
			m_popup.transform.localPosition = new Vector3(110.0f, 0.0f, -20.0f);
		}
	}

	public void ShowBackground()
	{
		// The collider is switched on as well, since Show may have left it disabled when
		// useCollider was false.
		m_Background.collider.enabled = true;
		m_Background.SetActive(true);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init(bool action)
	{
		// Every result label and the popup start hidden; Show turns the popup back on and _Show
		// reveals each label as its count-up begins.
		m_titleLabel.text = Util.GetString("ONLINE_GAME_RESULT_TITLE");
		m_betLabel.text = string.Empty;
		m_betLabel.gameObject.SetActive(false);
		m_returnLabel.text = string.Empty;
		m_returnLabel.gameObject.SetActive(false);
		m_resultPlusLabel.gameObject.SetActive(false);
		m_resultMinusLabel.gameObject.SetActive(false);
		m_popup.SetActive(false);
		cachedPanel = GetComponent<UIPanel>();
		if (cachedPanel == null){
			cachedPanel = GetComponentInParent<UIPanel>();
		}

		// The previous avatar model is destroyed, so repeated Init calls never stack models.
		if (null != m_charaView)
		{
			GameObject.Destroy(m_charaView.gameObject);
			m_charaView = null;
		}
		if(action)
		{
            RepositionForAction();
			// Model id of the current user's avatar, used for both the view and its attached
			// items.
			int charaResourceId = Singleton<ServerDataManager>.I.GetAvatarModelId(Singleton<ServerDataManager>.I.user.avatarId);
			UICharaView charaView = UICharaView.Create(transform, new Vector3(-270.0f,-190.0f, -200.0f));
			m_charaView = charaView;
			charaView.InitAsync(charaResourceId, 
				(UICharaView instantiatedView) => {
					instantiatedView.SetAnimator<UICharaAnimator>();
					// The model starts at scale zero, rotated 180 degrees around Y, and grows to
					// 2.5 times over 0.4 seconds.
					instantiatedView.transform.localScale = Vector3.zero;
					instantiatedView.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
					
					iTween.ScaleTo(instantiatedView.gameObject, iTween.Hash("scale", Vector3.one * 2.5f, "time", 0.4f, "easetype", iTween.EaseType.easeOutBack));
					
					createCharaItem(charaResourceId, instantiatedView.Model);
					
					// Puts the model and all its children, inactive ones included, on the UI
					// layer.
					foreach (Transform t in charaView.transform.GetComponentsInChildren<Transform>(true))
					{
						t.gameObject.layer = GameObjectLayer.UI;
					}
					SyncNGUIDepthHelper helper = charaView.gameObject.GetOrAddComponent<SyncNGUIDepthHelper>();
					helper.SetTarget(cachedPanel);
				});
		}

		// 連勝演出用パーティクルの描画順を調整
		foreach (var particle in m_winStreakParticles)
		{
			// 4000 is Unity's Overlay queue, so the streak particles draw after anything in the
			// lower queues.
			particle.renderer.material.renderQueue = 4000;
		}
	}

	//モデルにキャラクターのパーツを追加
	private void createCharaItem(int charaResourceId, CharaModelView view){
		// Items can attach after Init has relayered the model, so once any exist the layer pass
		// runs again over the whole view; m_win carries the result of the current Show.
		Singleton<CharaItemManager>.I.CreateCharaItem(view, charaResourceId, true, () => {
			//アイテムが付いた場合はレイヤーをUIに揃える
			if (m_charaView.Model.m_charaItems != null && m_charaView.Model.m_charaItems.Count > 0) {
				foreach (Transform t in m_charaView.transform.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.layer = GameObjectLayer.UI;
				}
			}
		}, m_win, true);
	}

	/// <summary>
	/// ゲーム結果表示
	/// </summary>
	public UnityEngine.Coroutine Show(long betAmount, long winAmount, float duration,
	                                  bool useBackground = false, bool useCollider = false, System.Action onComplete = default(System.Action),
	                                  bool action = false, int winCount = 0, string[] messageKeys = null, System.Collections.Generic.Dictionary<int, int> getAvatars = null
	                                 )
	{
		// Example: bet 1000 and win 1500 give diff 500 and m_win true; win 800 gives -200; equal
		// amounts give 0, which does not count as a win.
		long diffAmount = winAmount - betAmount;
		m_win = diffAmount > 0;

		// Init runs on every Show, so the labels are hidden again and the avatar model is rebuilt
		// for this result.
		Init(action);
		m_onComplete = onComplete;
		
		// メッセージに表示する金額の準備
		m_messageKeys = messageKeys;

		// 新規獲得のアバターIDを取得して、また金額を取得する
		m_getAvatarIds = null;
		m_getAvatarChip = 0;
		// Values become the avatar ids in the dictionary's enumeration order, and each int key is
		// widened to long and passed with the running value, starting at 0, to Util.Max; e.g.
		// {500:3, 1200:7} gives ids 3 and 7.
		if (getAvatars != null && 0 < getAvatars.Count) {
			m_getAvatarIds = new int[getAvatars.Count];
			getAvatars.Values.CopyTo(m_getAvatarIds, 0);

			foreach (long chip in getAvatars.Keys) {
				m_getAvatarChip = Util.Max(chip, m_getAvatarChip);
			}
		}

		// Visibility and collider are set independently, so a visible background can have its
		// collider off.
		m_Background.SetActive(useBackground);
		m_Background.collider.enabled = useCollider;
		m_popup.SetActive(true);
		gameObject.SetActive(true);
        // ActionItem plays on a positive difference, Action5 on a loss or a tie.
        if (m_charaView != null) m_charaView.SetTrigger(m_win ? "ActionItem" : "Action5");

		m_winStreak.SetActive(false);
		// A streak shows from 2 wins, 1.1 seconds after Show; the sprite index is capped at 9, so
		// 12 wins uses sprite 9 and the array needs entries up to index 9.
		if (winCount >= 2)
		{
			m_winStreakNumberRenderer.sprite = m_winStreakNumberSprites[Mathf.Min(winCount, 9)];

			Util.SetTimeOut(this, 1.1f, () =>
			{
				m_winStreak.SetActive(true);
			});
		}

		// The returned Coroutine finishes once onComplete has run or the message view has faded
		// in.
		return StartCoroutine(_Show(betAmount, winAmount, duration, useBackground, useCollider, 0));
	}

	/// <summary>
	/// 結果の情報を表示
	/// </summary>
	IEnumerator _Show(long betAmount, long winAmount, float duration,
	                               bool useBackground = false, bool useCollider = false, int winRankingPoint = 0)
	{
		// Cleared at the start, so earlier taps do not skip; the flag is only read inside count-up
		// ticks.
		m_skiped = false;

		// 表示アニメ
		m_popup.transform.localScale = m_scaleMinVector;
		// The popup grows from m_scaleMinVector to full size, and the wait matches the 0.3 second
		// tween.
		iTween.ScaleTo( m_popup, iTween.Hash( "scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack ) );
		yield return new WaitForSeconds( 0.3f );

		long diffAmount = winAmount - betAmount;
		// Zero and positive differences use the plus label with a '+' prefix; negative ones use
		// the minus label with no prefix added.
		var diffFormat = diffAmount >= 0 ? "+{0}" : "{0}";
		var diffLabel = diffAmount >= 0 ? m_resultPlusLabel : m_resultMinusLabel;
		bool isComplete = false;

		// Called on every count-up tick. After a skip request it writes the final bet, return and
		// difference text, shows the matching labels, plays the result sound and marks completion,
		// then returns true so the caller stops that label's tween.
		System.Func<bool> skipFunc = () =>
		{
			if (m_skiped)
			{
				m_betLabel.text = string.Format(Util.GetString("ONLINE_GAME_RESULT_BET_CHIP"), Util.FormatNumber(betAmount));
				m_betLabel.gameObject.SetActive(true);

				m_returnLabel.text = string.Format(Util.GetString("ONLINE_GAME_RESULT_RETURN_CHIP"), Util.FormatNumber(winAmount));
				m_returnLabel.gameObject.SetActive(true);
				
				diffLabel.text = string.Format(diffFormat, Util.FormatNumber(diffAmount));
				m_resultPlusLabel.gameObject.SetActive((diffAmount >= 0));
				m_resultMinusLabel.gameObject.SetActive((diffAmount < 0));
				
				if (diffAmount > 0)
				{
					Singleton<SoundManager>.I.PlaySound( AssetName.audio_plus );
				}
				else if (diffAmount < 0)
				{
					Singleton<SoundManager>.I.PlaySound( AssetName.audio_minus );
				}
				isComplete = true;
                return true;
			}
            return false;
        };

		// Each of the three count-ups lasts 0.4 seconds and starts from the previous one's
		// completion callback.
		float countUpTime = 0.4f;
		m_betLabel.gameObject.SetActive(true);
		Util.CountUpNumber(m_betLabel.gameObject, 0L, betAmount, countUpTime,
		                   (long value) => 
		{
			m_betLabel.text = string.Format(Util.GetString("ONLINE_GAME_RESULT_BET_CHIP"), Util.FormatNumber(value));

			if (skipFunc())
			{
				iTween.Stop(m_betLabel.gameObject);
			}
		},
		                   () => 
		{
			m_returnLabel.gameObject.SetActive(true);
			Singleton<SoundManager>.I.PlaySound( AssetName.se_decision_02 );
			Util.CountUpNumber(m_returnLabel.gameObject, 0L, winAmount, countUpTime,
			                   (long value) => 
			{
				m_returnLabel.text = string.Format(Util.GetString("ONLINE_GAME_RESULT_RETURN_CHIP"), Util.FormatNumber(value));

				if (skipFunc())
				{
					iTween.Stop(m_returnLabel.gameObject);
				}
			},
			                   () => 
			{
				// The difference label shows zero with its prefix first, then counts from 0 toward
				// diffAmount, e.g. toward -200 for a loss of 200.
				diffLabel.text = string.Format(diffFormat, Util.FormatNumber(0L));
				m_resultPlusLabel.gameObject.SetActive((diffAmount >= 0));
				m_resultMinusLabel.gameObject.SetActive((diffAmount < 0));
				Singleton<SoundManager>.I.PlaySound( AssetName.se_decision_02 );
				
				Util.CountUpNumber(diffLabel.gameObject, 0L, diffAmount, countUpTime,
				                   (long value) => 
				{
					diffLabel.text = string.Format(diffFormat, Util.FormatNumber(value));

					if (skipFunc())
					{
						iTween.Stop(diffLabel.gameObject);
					}
				},
				                   () => 
				{
					if (diffAmount > 0)
					{
						Singleton<SoundManager>.I.PlaySound( AssetName.audio_plus );
					}
					else if (diffAmount < 0)
					{
						Singleton<SoundManager>.I.PlaySound( AssetName.audio_minus );
					}
					// isComplete becomes true only here or in skipFunc; the loop below polls it
					// once per frame.
					isComplete = true;
				});
			});
		});

		while (!isComplete)
		{
			yield return null;
		}

		// Results stay on screen for duration seconds before the next step.
		yield return new WaitForSeconds(duration);

		// メッセージが指定されていたらメッセージ表示へ、されていなかったら終了
		if (m_messageKeys != null)
		{
			// ポップアップとキャラを隠してメッセージを表示する
			m_popup.SetActive( false );
			if (m_charaView != null) m_charaView.gameObject.SetActive( false );
			m_messageIndex = 0;
			// The first message is formatted with the avatar chip value; later messages get no
			// arguments.
			m_typingText.SetText( GetMessageString( m_messageIndex, Util.FormatNumber( m_getAvatarChip ) ) );
			yield return StartCoroutine( FadeInMessageView() );
		}
		else if (m_onComplete != null)
		{
			m_onComplete();
		}
	}

	private string GetMessageString( int index, params object[] args )
	{
		// Formats the tutorial string for the key at index with args; index must lie within
		// m_messageKeys.
		return string.Format( Util.GetTutorialString( m_messageKeys[index] ), args );
	}

	public void Hide()
	{
		StartCoroutine( _Hide() );
	}

	private IEnumerator _Hide()
	{
		// Shrinks the whole popup over 0.3 seconds and deactivates it, then restores the saved
		// scale so the next Show starts at normal size.
		Vector3 scale = transform.localScale;
		iTween.ScaleTo( gameObject, iTween.Hash( "scale", m_scaleMinVector, "time", 0.3f, "easetype", iTween.EaseType.easeInBack ) );
		yield return new WaitForSeconds( 0.3f );
		iTween.Stop( gameObject );
		gameObject.SetActive( false );
		transform.localScale = scale;
	}
	
	/// <summary>
	/// タッチスキップ
	/// </summary>
	public void OnSkip()
	{
		// Only sets the flag; the running count-up applies it on its next tick.
		m_skiped = true;
	}

	public void SetActivePopUp( bool active )
	{
		// Shows or hides the popup and the avatar model together.
		m_popup.SetActive( active );
		m_charaView.gameObject.SetActive( active );
	}

	// メッセージのポップアップアニメーション
	private IEnumerator FadeInMessageView()
	{
		// createSecretaryChara only assigns m_secretaryCharaView once the animation bundle is
		// loaded, so this waits for it before the next lines use the view.
		yield return StartCoroutine( createSecretaryChara() );
		// The secretary grows from zero over 0.333 seconds, and the balloon starts after 0.2
		// seconds, overlapping the end of that tween.
		m_secretaryCharaView.gameObject.transform.localScale = Vector3.zero;
		m_secretaryCharaView.gameObject.SetActive( true );
		m_content.SetActive( true );
		// Text stays hidden until the balloon tween has started, then appears so typing runs
		// inside the balloon.
		m_typingText.gameObject.SetActive( false );

		iTween.ScaleTo( m_secretaryCharaView.gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.333f, "islocal", true, "easetype", iTween.EaseType.easeOutBack ) );
		yield return new WaitForSeconds( 0.2f );

		m_objFukidashi.transform.localScale = Vector3.zero;
		m_objFukidashi.SetActive( true );
		iTween.ScaleTo( m_objFukidashi, iTween.Hash( "scale", Vector3.one, "time", 0.333f, "islocal", true, "easetype", iTween.EaseType.easeOutBack ) );

		m_typingText.gameObject.SetActive( true );
	}
	
	// メッセージのポップアウトアニメーション
	private IEnumerator FadeOutMessageView()
	{
		// Full scale is forced first, so the shrink always starts from full size.
		m_secretaryCharaView.gameObject.transform.localScale = Vector3.one;
		m_objFukidashi.transform.localScale = Vector3.one;
		m_typingText.gameObject.SetActive( false );
		
		iTween.ScaleTo( m_objFukidashi, iTween.Hash( "scale", Vector3.zero, "time", 0.333f, "islocal", true, "easetype", iTween.EaseType.easeInBack ) );
		yield return new WaitForSeconds( 0.333f );
		// The secretary disappears as soon as the balloon has shrunk; the balloon and content root
		// follow 0.1 seconds later.
		m_secretaryCharaView.gameObject.SetActive( false );

		yield return new WaitForSeconds( 0.1f );
		m_objFukidashi.SetActive( false );
		m_content.SetActive( false );
	}
	
	// メッセージ用のキャラを生成する
	private IEnumerator createSecretaryChara()
	{
		// アニメーションファイルのロードが終わってから開始
		while (!Singleton<AssetBundleManager>.I.IsLoaded(AssetBundleLabel.Animations__Character__CommonV42))
		{
			yield return null;
		}

		// The view is created under m_charaRoot only after the bundle wait; its InitAsync callback
		// chooses the animation from the message at m_messageIndex.
		m_secretaryCharaView = SecretaryCharaView.Create(m_charaRoot.transform);
		m_secretaryCharaView.InitAsync(instantiatedObj =>
		{
			// アニメーターを付加して、レイヤーを設定
			instantiatedObj.SetAnimator<SecretaryCharaAnimator>();
			instantiatedObj.SetAnimationKind(Util.GetTutorialAnimationKind(m_messageKeys[m_messageIndex]));

			foreach (Transform t in m_secretaryCharaView.transform.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = GameObjectLayer.UI;
			}

			SyncNGUIDepthHelper helper = m_secretaryCharaView.gameObject.GetOrAddComponent<SyncNGUIDepthHelper>();
			helper.SetTarget(cachedPanel);
		});
	}

	// メッセージクリックを検知する（全画面キャプチャ）
	public void HandleTouchEvent()
	{
		// While an avatar popup is open, every touch goes to it, so the message logic below cannot
		// advance underneath it.
		if (m_gameResultAvatarGetPopup != null && m_gameResultAvatarGetPopup.isOpen)
		{
			// アバターゲットポップが出てるときは、そちらのHandleTouchEventに飛ばす
			m_gameResultAvatarGetPopup.HandleTouchEvent();
			return;
		}

		// 外部のカメラから飛ばしてもらってるのでカメラがなかったら帰る
		if (HandleTouchCamera == null)
		{
			return;
		}
		
		// Multi-touch is ignored.
		if (Input.touchCount > 1)
		{
			return;
		}
		
		// Press raycasts for a button and release reads ButtonManager's hitButton, so a tap needs
		// both the down and the up event.
		if (Input.GetMouseButtonDown(0) == true)
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, HandleTouchCamera);
		}
		
		if (Input.GetMouseButtonUp(0) == true)
		{
			Button btn = Singleton<ButtonManager>.I.hitButton;
			
			if (btn != null)
			{
				switch (btn.btnName)
				{
				case "BtnNext":
					Singleton<SoundManager>.I.PlaySound( AssetName.se_decision_01 );
					
					// typingが完了していたら
					if (m_typingText.IsFinishTyping() == true)
					{
						// With keys [a, b], index 0 to 1 shows b; index 1 to 2 goes to completion
						// or to the avatar popups.
						++m_messageIndex;
						
						if (m_messageIndex < m_messageKeys.Length)
						{
							// チュートリアルテキストは一旦デフォルトの喋り方
							m_typingText.SetText( GetMessageString( m_messageIndex ) );
							m_secretaryCharaView.SetAnimationKind(Util.GetTutorialAnimationKind(m_messageKeys[m_messageIndex]));
						}
						else if (m_getAvatarIds == null)
						{
							if (m_onComplete != null)
							{
								m_onComplete();
								// Cleared after the call, so a further tap cannot fire the
								// callback again.
								m_onComplete = null;
							}
						}
						else
						{
							// 最後だったら、アバター獲得ポップアップに移る
							ShowAvatarGetPopUp();
						}
					}
					else
					{
						// 終わってなかったらスキップ
						m_typingText.Skip();
					}
					break;
				}
			}
		}
	}

	// アバター獲得ポップアップを表示
	private void ShowAvatarGetPopUp()
	{
		StartCoroutine(_ShowAvatarGetPopUp());
	}

	private IEnumerator _ShowAvatarGetPopUp()
	{
		// メッセージを取る
		yield return StartCoroutine( FadeOutMessageView() );

		// A single popup is loaded under this object's parent at the origin and reused for every
		// avatar.
		Util.GetResourceObject( ref m_gameResultAvatarGetPopup, "prefabs/View/Resort/AvatarGetPopup", transform.parent, Vector3.zero );
		m_avatarGetIndex = 0;
		// Each close advances to the next id and reopens after 0.5 seconds; e.g. ids [3, 7] open
		// 3, then 7, then call onComplete once.
		m_gameResultAvatarGetPopup.OnClose = () =>
		{
			++m_avatarGetIndex;
			
			// とったアバターすべてにたいしてポップアップを表示する
			if (m_avatarGetIndex < m_getAvatarIds.Length)
			{
				// 次のポップアップ表示までに余韻を残す
				Util.SetTimeOut(this, 0.5f, () =>
				{
					// Open receives a depth just above HandleTouchCamera's.
					m_gameResultAvatarGetPopup.Open(m_getAvatarIds[m_avatarGetIndex], HandleTouchCamera.depth + 0.1f);
				});
			}
			else if (m_onComplete != null)
			{
				m_onComplete();
				m_onComplete = null;
			}
		};
		m_gameResultAvatarGetPopup.Open(m_getAvatarIds[m_avatarGetIndex], HandleTouchCamera.depth + 0.1f);
	}
	
	protected virtual void OnDestroy()
	{
		// Spriteの情報はリソースマネージャが掌握し、カウント等をしているので、
		// ローカルで参照している場合はnullで開放
		m_winStreakNumberSprites = null;
		if (m_winStreakNumberRenderer != null)
		{
			m_winStreakNumberRenderer.sprite = null;
		}
	}
}
