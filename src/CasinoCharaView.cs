/*
 * Drives one character in the casino scenes: a NavMesh-walking 3D model, with a 2D name board,
 * league rank icon, skill icon and quest speech bubble projected in front of it. Create loads the
 * prefab, and InitAsync then creates the rank icon and model container and calls
 * RefreshModelAsync. That method's load callback shows the UI, attaches held items and picks an
 * animator from the uid and the online game being played. Each frame, Update projects the name or
 * bubble from the 3D camera onto the 2D camera, lays out the rank icon, and animates wandering or
 * manual movement. The uid, move type and game type fields are shared by all these paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カジノ内部でのキャラクター
/// 
/// </summary>
public class CasinoCharaView : NavMeshCharaView
{
	/// <summary>
	/// Negative uids mark non-player roles. RefreshUID hides the name, friend button and rank icon
	/// for every one of them, and treats any other value as a player whose name and rank icon are
	/// shown.
	/// </summary>
	public const int UID_NPC = -1;
	public const int UID_DEALER = -2;
    public const int UID_QUEST = -3;
	public const int UID_SECURITY_POLICE = -4;
    public const int UID_RIVAL = -5;
    public const int UID_TOPRANK = -6;
	
	/// <summary>
	/// キャラ
	/// </summary>
	private CharaModelView	m_model;
	public CharaModelView model { get { return m_model; } }

	public int uid { get { return m_uid; } }
	
	//	キャラの前面にはUIがある
	//	キャラの後面には3Dモデルがある
	
	[SerializeField]
	private GameObject	m_root2d;		//	２Dの前面
	[SerializeField]
	private GameObject	m_root3d;		//	３Dの後面
	[SerializeField]
	private Camera		m_camera2d;		//	キャラ名などの描画カメラ
	[SerializeField]
	private Camera		m_camera3d;		//	３Dのキャラを写しているカメラ
	
	[SerializeField]
	private UILabel		m_nameLabel;	//	名前ラベル
	/// <summary>
	/// Anchor in the 3D scene whose projected screen position places both the name label and the
	/// speech bubble.
	/// </summary>
	[SerializeField]
	private Transform	m_nameTarget;
	[SerializeField]
	private GameObject	m_nameRoot;		//	名前UI全体
	/// <summary>
	/// Carries the name's click collider and Button. SetPlayerName sizes its BoxCollider to the
	/// label, and RefreshFriendButton gives it the same button name as the body.
	/// </summary>
	[SerializeField]
	private GameObject	m_nameButton;
	
	/// <summary>
	/// Placed by SetSkillIcon in RefreshModelAsync; while it is active, Update shifts the name
	/// label a further 10 units left.
	/// </summary>
	[SerializeField]
	private CasinoUI2DSprite m_skillIcon;
	
	/// <summary>
	/// 徘徊用のポジション一覧
	/// </summary>
	private List<Transform>	m_walkAutoTransforms;
	
	/// <summary>
	/// UIDを設定
	/// </summary>
	/// <param name="uid"></param>
	private void SetUID(int uid){
		// The field is written first because RefreshUID switches on m_uid.
		m_uid = uid;
		RefreshUID();
	}
	
	/// <summary>
	/// 徘徊用のポジションを設定
	/// </summary>
	/// <param name="walkAutoTransforms"></param>
	public void SetWalkAutTransforms(List<Transform> walkAutoTransforms){
		// The list is kept by reference. RestartWalkAuto picks a random entry each time the
		// character needs a new wander target, and does nothing while the list is null or empty.
		m_walkAutoTransforms = walkAutoTransforms;
	}
	
	
	
    protected override void Start()
    {
        base.Start();
        m_navMeshAgent.radius = 0.5f;
		
		//	オンラインゲーム中はNavmeshAgentで歩かせない
		m_navMeshAgent.enabled = (m_playingOnlineGameType == OnlineGame.Type.None);
		if(!m_navMeshAgent.enabled){
			transform.localPosition = Vector3.zero;
		}
    }
	
	/// <summary>
	/// キャラクターを作成
	/// 内部でプレハブロードする
	/// </summary>
    public static CasinoCharaView Create(Transform parent, Vector3? localPosition = null)
	{
        CasinoCharaView instance = null;
        // Loads the character prefab under parent, optionally at localPosition. The returned view
        // has no model until InitAsync is called.
        Util.GetResourceObject<CasinoCharaView>(ref instance, "Prefabs/View/Character/CasinoCharaView", parent, localPosition);
		return instance;
	}
	
	/// <summary>
	/// 現在遊んでいるオンラインゲームの種類
	/// </summary>
	public OnlineGame.Type playingOnlineGameType {get { return m_playingOnlineGameType; }}

    public CasinoCharaView.FukidashiState fukidashiState
    {
        get { return m_fukidashiState; }
    }
	public FukidashiIcon fukidashiIcon
    {
        get { return m_fukidashiIcon; }
    }
    public int FukidashiNo
    {
        get { return m_fukidashiNo; }
    }

    public UserCasinoQuestChara QuestChara
    {
        get { return m_questChara; }
    }

	protected override void Awake()
    {
        // The 2D root starts hidden and the uid starts as NPC; RefreshModelAsync's load callback
        // is what turns the 2D root on.
        m_root2d.SetActive(false);
		m_uid = UID_NPC;
		m_putterDisable = false;
	}
	
	protected override void InitWalkableMask() {
		// The NavMesh area mask depends on the active controller: 1 << 5 (mask 32) in the VIP
		// online room, 1 << 4 (mask 16) everywhere else.
		if(Singleton<CasinoApp>.I.currentController.controllerName == ControllerName.OnlineVipRoom){
            m_navMeshAgent.walkableMask = 1 << 5;
                //	VIPオンラインルーム
		}else{
            m_navMeshAgent.walkableMask = 1 << 4;
                //	オンラインルーム
		}
	}
    
    /// <summary>
    /// モデル読み込みの成功時の挙動が欲しければこれを使う
    /// </summary>
    public virtual void InitAsync (OnlineGame.Type playingOnlineGameType, Camera camera2d, Camera camera3d, int charaResourceId, int uid, string playerName, float speed, InstantiatedCallback instantiatedAction, bool haveItem = false, bool putterDisable = false)
    {
		// Order matters here. The game type is stored before RefreshModelAsync, which reads the
		// field rather than its own parameter for the shader and animator choice. The rank icon
		// must exist before RefreshUID toggles it.
		base.InitAsync(speed);
		
		m_playingOnlineGameType = playingOnlineGameType;
		
		m_camera2d = camera2d;
        m_camera3d = camera3d;
		
		m_fukidashiNo = -1;
        m_questChara = null;
		
		m_putterDisable = putterDisable;
		
		m_nameRoot.SetActive(false);


        // The rank icon is parented to the name label so it moves with it; Update later sets its x
        // offset from the label width.
        Util.GetResourceObject<LeagueRankIconView>(ref m_leagueRankIconView
			, "Prefabs/View/Casino/LeagueRankIconView"
			,m_nameLabel.transform
			, Vector3.zero);
        m_leagueRankIconView.transform.localEulerAngles = Vector3.zero;

		// Only putter golf keeps a putter prefab reference. A non-null m_itemObjRef also stops
		// RotItem from rotating items.
		if(playingOnlineGameType == OnlineGame.Type.PutterGolf){
			m_itemObjRef = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CharaItemModels__ItemV2, "PutterPrefab");
		} else{
			m_itemObjRef = null;
		}

		//	モデルを読み込む
        Util.GetResourceObject<CharaModelView>(ref m_model, "Prefabs/CharaModels/CasinoCharaModel", m_root3d.transform, Vector3.zero);
		RefreshModelAsync(m_playingOnlineGameType, charaResourceId, uid, playerName, instantiatedAction, haveItem);
	}
	
	private void createCharaItem(int charaResourceId, CharaModelView view){
		Singleton<CharaItemManager>.I.CreateCharaItem(view, charaResourceId);
	} 

	private void RotItem(bool zero){
		// Runs only for models that have items and no putter. For each item flagged rotY in server
		// data, it sets the renderers' Y angle to 0 when zero is true (standing) or -180 otherwise
		// (walking or running), keeping X and Z.
		if(m_model.m_charaItems != null && m_itemObjRef == null){
			Dictionary<int, CharaItem> charaitems = Singleton<ServerDataManager>.I.GetCharaItem(m_charaResourceId);
		
			foreach (KeyValuePair<int, CharaItem> kv in charaitems)
			{
				CharaItem charaitem = kv.Value;
				GameObject obj;
				if(charaitem != null && charaitem.rotY && m_model.m_charaItems.TryGetValue(kv.Key, out obj)){
					MeshRenderer[] renders = obj.transform.GetComponentsInChildren<MeshRenderer>();
					foreach(Renderer renderer in renders){
						renderer.transform.localEulerAngles = new Vector3(renderer.transform.localEulerAngles.x, (zero) ? 0f : -180f, renderer.transform.localEulerAngles.z);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// キャラクターに対応したUIの設定
	/// </summary>
	private void RefreshUID()
	{
		switch (m_uid)
		{
            case UID_QUEST:
			case UID_TOPRANK:
			case UID_RIVAL:
			case UID_SECURITY_POLICE:
			case UID_DEALER:
			case UID_NPC:
                {
                    SetPlayerNameActive(false);
                    SetPlayerName(string.Empty);
                    DisableFriendButton();

                    // Top-ranked characters also lose all the BoxColliders on their own object, so
                    // the body cannot be tapped.
                    if(m_uid == UID_TOPRANK){
                        BoxCollider[] colliders = this.gameObject.GetComponents<BoxCollider>();
                        foreach (BoxCollider coll in colliders)
                        {
                            coll.enabled = false;
                        }
                    }

                    BoxCollider nameCol = m_nameButton.GetComponent<BoxCollider>();
                    if (nameCol != null)
                    {
                        nameCol.enabled = false;
                    }
                    m_leagueRankIconView.gameObject.SetActive(false);
                }
                break;
			default:
                // playerName here is the property that reads the label's current text. This branch
                // therefore re-applies that text and resizes the name button, rather than taking a
                // new name.
                SetPlayerName(playerName);
                m_leagueRankIconView.gameObject.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// 表示中のモデルを変更する
	/// </summary>
	/// <param name="charaResourceId"></param>
	public void RefreshModelAsync (OnlineGame.Type playingOnlineGameType, int charaResourceId, int uid, string playerName, InstantiatedCallback instantiatedAction, bool haveItem)
	{
        // Needs InitAsync to have created m_model and the rank icon; without a model nothing is
        // reset.
        if (m_model == null)
        {
			return;
		}
		
        // Ready() here pairs with ReadyFinish() in the load callback. Until the callback runs, the
        // 2D root and name root stay hidden.
        Ready();
		m_charaResourceId = charaResourceId;
		m_root2d.SetActive(false);
        SetPlayerName(playerName);
        // SetPlayerName runs before SetUID, so for non-player uids RefreshUID clears the name that
        // was just set.
        SetUID(uid);
        RefreshUID();
		m_fukidashiNo = -1;
        m_questChara = null;
		ShowFukidashi(false);
		m_nameRoot.SetActive(false);
		
		
		// Resetting the move target to the current position means a MoveManual character measures
		// zero distance, and so gets speed 0, until MoveTo sets a target.
		m_moveToPos = transform.position;
		
		// Statue game types render the model with a gold, silver or bronze shader; every other
		// type uses the outline shader.
		CharaModelView.ShaderKind shaderType = CharaModelView.ShaderKind.Outline;
		if(m_playingOnlineGameType == OnlineGame.Type.StatueGold){
			shaderType = CharaModelView.ShaderKind.Gold;
		} else if(m_playingOnlineGameType == OnlineGame.Type.StatueSilver){
			shaderType = CharaModelView.ShaderKind.Silver;
		} else if(m_playingOnlineGameType == OnlineGame.Type.StatueBronze){
			shaderType = CharaModelView.ShaderKind.Bronze;
		}


		m_model.RefreshModelAsync( charaResourceId, (CharaModelView modelView) => 
        {
            m_root2d.SetActive(true);
            ReadyFinish();
            m_nameRoot.SetActive(true);

            RefreshFriendButton();
			modelView.transform.localEulerAngles = Vector3.zero;

			// For putter golf with the putter enabled, the model's items are replaced by a single
			// putter on the left-hand bone. The bone is found by name among all transforms,
			// inactive ones included, under the animator object or, when there is none, the whole
			// model.
			if(m_playingOnlineGameType == OnlineGame.Type.PutterGolf && m_putterDisable == false){
                Transform handTrans = null;

                Transform[] transforms;
				if(modelView.animatorAbstract!=null){
					transforms = modelView.animatorAbstract.gameObject.GetComponentsInChildren<Transform>(true);	
				} else {
					transforms = modelView.gameObject.GetComponentsInChildren<Transform>(true);	
				}
				
				foreach (Transform trans in transforms)
				{
                    if (trans.name.Contains("cmn_anim:cmn_rig:Hand_L"))
                    {
                        handTrans = trans;
                        break;
                    }
				}
				
				if(handTrans!=null){
                    foreach (KeyValuePair<int, GameObject> kv in m_model.m_charaItems)
                    {
                        if (kv.Value != null)
                        {
                            // Existing items are destroyed and the dictionary cleared, so the
                            // putter stored under key 1 becomes the only item.
                            GameObject.Destroy(kv.Value);
                        }
                    }
                    m_model.m_charaItems.Clear();
					
					m_charaItemTmp = null;

					Util.InstantiateGameObject(ref  m_charaItemTmp
						,m_itemObjRef
						,handTrans.transform
						,Vector3.zero
						,false
						);
					
					Util.RefreshShader(m_charaItemTmp);
					// Position, rotation and scale are reset after instantiation so the putter
					// sits exactly at the hand bone's origin.
					m_charaItemTmp.transform.localPosition = Vector3.zero;
					m_charaItemTmp.transform.localEulerAngles = Vector3.zero;
					m_charaItemTmp.transform.localScale = Vector3.one;
					m_model.m_charaItems.Add (1, m_charaItemTmp);
				}
			}else if(haveItem){
				// Outside the putter path, items are added only when the caller asked for them.
				createCharaItem(charaResourceId, modelView);
			}
                			
            // The animator is chosen only after the model exists. The caller's callback runs last,
            // once the animator and items are in place.
            RefreshAnimator(m_playingOnlineGameType);

			if (instantiatedAction != null)
            {
				instantiatedAction(this);
			}
		}, shaderType
		);

		// The skill icon and zawa effect are set up at once, without waiting for the model load.
		// The icon offset is 30% of the rank icon's sprite width, e.g. 0.3 × 40 = 12 for a 40-wide
		// sprite.
		Avatar avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(charaResourceId);
		if(avatar != null) {
			CasinoSkill skill = Singleton<ServerDataManager>.I.GetCasinoSkill(avatar.casinoSkillId);
			SetSkillIcon(skill, m_skillIcon, m_nameLabel, 0.3f * m_leagueRankIconView.spriteSize.x);
		}
		SetZawaEffect(charaResourceId, m_nameLabel.transform);
	}
	
	private void RefreshAnimator(OnlineGame.Type playingOnlineGameType)
	{
		// forDealer is set only for the dealer uid. It makes the game animation dispatch at the
		// end use the dealer animator instead of the sitting one.
		bool forDealer = false;
		switch (m_uid)
        {
		case UID_DEALER:	//	ディーラー
                // Inside the casino (None or Max) a dealer just stands like any other character;
                // in an online game it gets the dealer animator.
                if ((playingOnlineGameType == OnlineGame.Type.None) ||
                    (playingOnlineGameType == OnlineGame.Type.Max)
                    )
                {	//	カジノ内
                    AddAnimator<CasinoCharaAnimator>();
                    m_model.GetAnimator<CasinoCharaAnimator>().SetBool("Stand");
					RotItem(true);
                }
                else
                {
                    AddAnimator<CasinoDealerCharaAnimator>();
                }
				forDealer = true;
				m_moveType = MoveType.Stay;
				break;
            case UID_SECURITY_POLICE:
                //バウンサー
                AddAnimator<CasinoCharaAnimator>();
                m_model.GetAnimator<CasinoCharaAnimator>().SetBool("Stand");
				RotItem(true);
				m_moveType = MoveType.Stay;
				// Returning here skips the game animation dispatch below, so security police never
				// play a game animation.
				return;
            case UID_RIVAL:
                //対戦相手
                AddAnimator<CasinoCharaAnimator>();
                m_model.GetAnimator<CasinoCharaAnimator>().SetBool("Stand");
                m_moveType = MoveType.Stay;
                break;
            case UID_TOPRANK:
                AddAnimator<CasinoCharaAnimator>();
                m_model.GetAnimator<CasinoCharaAnimator>().SetBool("Stand");
                // Animator speed 0 freezes the top-ranked character in its standing pose.
                m_model.GetAnimator<CasinoCharaAnimator>().speed = 0;
                m_moveType = MoveType.Stay;
                break;
			default:
                switch (playingOnlineGameType) {
                case OnlineGame.Type.FiveReels:
                case OnlineGame.Type.Slot:
                case OnlineGame.Type.Baccarat:
                case OnlineGame.Type.Blackjack:
                case OnlineGame.Type.DrawPoker:
                case OnlineGame.Type.Reversi:
                case OnlineGame.Type.Roulette:
                case OnlineGame.Type.Daifugo:
                case OnlineGame.Type.TexasHoldEm:
                case OnlineGame.Type.SicBo:
                    // Seated games switch to the sitting animator and lift the model to a fixed
                    // height. The y value is written into a copy of this view's local position,
                    // which is then applied to the model.
                    AddAnimator<CasinoSittingCharaAnimator>();
                    Vector3 pos = transform.localPosition;
                    pos.y = 0.190644f;
                    m_model.transform.localPosition = pos;
                    m_moveType = MoveType.Stay;
                    break;
                case OnlineGame.Type.PutterGolf:
                    {
                        Vector3 pos1 = transform.localPosition;
                        pos1.y = 0.25f;
                        m_model.transform.localPosition = pos1;
                        // With the putter disabled, the character waits beside the game and plays
                        // win or lose reactions instead of swinging.
                        if (m_putterDisable == false)
                        {
                            AddAnimator<PutterGolfCharaAnimator>();
                        }
                        else
                        {
                            AddAnimator<CasinoPutterWaitCharaAnimator>();
                        }
                        m_moveType = MoveType.Stay;
                    }
                    break;
                case OnlineGame.Type.StatueGold:
                case OnlineGame.Type.StatueSilver:
                case OnlineGame.Type.StatueBronze:
                    // Statue types stand in pose without changing m_moveType.
                    AddAnimator<CasinoCharaAnimator>();
                    m_model.GetAnimator<CasinoCharaAnimator>().SetBool("Stand");
                    RotItem(true);
                    break;
                default:
                    {
                        // Every other game type wanders: the model is reset to the view's origin
                        // and walks toward a random waypoint. For NPC and quest characters, the
                        // early return skips the game dispatch below.
                        m_model.transform.localPosition = Vector3.zero;
                        AddAnimator<CasinoCharaAnimator>();
                        if ((uid == CasinoCharaView.UID_NPC) || (uid == CasinoCharaView.UID_QUEST))
                        {
                            m_moveType = MoveType.WalkAuto;
                            m_model.GetAnimator<CasinoCharaAnimator>().SetBool("Walk");
                            RotItem(false);
                            RestartWalkAuto();
                            return;
                        }
                        else
                        {
                            m_moveType = MoveType.WalkAuto;
                            m_model.GetAnimator<CasinoCharaAnimator>().SetBool("Walk");
                            RotItem(false);
                            RestartWalkAuto();
                        }
                    }
                    break;
                }
                break;
		}
		// This second pass starts the game-specific animation. Baccarat, daifugo, blackjack and
		// reversi reuse the poker animation, and SicBo plays nothing.
		switch (playingOnlineGameType) {
		case OnlineGame.Type.Roulette:
			PlayRoulette(forDealer);
			break;
		case OnlineGame.Type.DrawPoker:
		case OnlineGame.Type.TexasHoldEm:
			PlayPoker(forDealer);
			break;
		case OnlineGame.Type.Baccarat:
		case OnlineGame.Type.Daifugo:
			PlayBakara(forDealer);
			break;
		case OnlineGame.Type.Slot:
			PlaySlot();
			break;
		case OnlineGame.Type.Blackjack:
			PlayBlackjack(forDealer);
			break;
		case OnlineGame.Type.Reversi:
			PlayReversi();
			break;
		case OnlineGame.Type.PutterGolf:
			PlayGolf(m_putterDisable);
			break;
        case OnlineGame.Type.FiveReels:
            PlayFiveReels();
            break;
        case OnlineGame.Type.SicBo:
            break;
        default:
            break;
        }
	}
	
	
	
	/////////////////////////////////////////////////////////////////////////////////////////
	//
	//	AnimatorAbstractはプライベートでm_modelから呼ばれる前提だったけど
	//	おんなじファイル内なのでProtectedに変更
	//	
	
	/// <summary>
	/// 指定のAnimatorAbstractを作成
	/// 通常のキャラモデルを作る際に指定すること
	/// </summary>
	protected T AddAnimator<T>() where T : AnimatorAbstract
	{
		// Sets the animator on the model and returns it; the GetAnimator<T> calls elsewhere rely
		// on the type added here.
		return m_model.SetAnimator<T>();
	}
	
	/// <summary>
	/// ネームボードのプレイヤー名取得
	/// </summary>
	public string playerName { get{return m_nameLabel.text; } }
	
	/// <summary>
	/// ネームボードにプレイヤー名を設定する
	/// </summary>
    public void SetPlayerName(string playerName)
	{
        // Null or empty hides the label. Otherwise the name button's collider is resized to the
        // label's size with a fixed depth of 0.2, so a tap anywhere on the name hits it.
        if (string.IsNullOrEmpty(playerName))
        {
            m_nameLabel.text = string.Empty;
            SetPlayerNameActive(false);
        }
        else
        {
            m_nameLabel.text = playerName;
            SetPlayerNameActive(true);
            m_nameButton.GetComponent<BoxCollider>().size = new Vector3(m_nameLabel.localSize.x, m_nameLabel.localSize.y, 0.2f);
        }
	}

    public void SetPlayerNameActive(bool active)
    {
        m_nameLabel.gameObject.SetActive(active);
    }

    public void SetLeagueRank(string leagueRank)
    {
        // Only records the rank. Update applies it on the next frame in which the rank icon is
        // active, then clears the flag.
        m_leagueRank = leagueRank;
        m_leagueRankUpdate = true;
    }

	/// <summary>
	/// ＮＰＣかどうか
	/// </summary>
	public bool IsNpc(){
		return (m_uid == UID_NPC);
	}
    
	/// <summary>
	/// ＮＰＣの指定
	/// </summary>
	public void SetNpc(int modelId){
		//	名前をＵＩＤも消す
        RefreshModelAsync(OnlineGame.Type.None, modelId, CasinoCharaView.UID_NPC, null, null, true);
	}
	
	public void DisableFriendButton()
    {
        Button btn = this.gameObject.GetComponent<Button>();
        // Disables the Button on the character's own object; the name button is handled
        // separately, through its collider, in RefreshUID.
        btn.enabled = false;
	}
	
	public void RefreshFriendButton()
    {
		if (IsNpc())
        {
			return;
		}
        
		// The body button and the name button get the same name, e.g. "BtnFriend_123" for uid 123,
		// so either tap is routed the same way. Only NPCs are skipped, so the other special uids
		// get names like "BtnFriend_-2".
		string btnName = "BtnFriend_" + m_uid.ToString();
        Button btn= this.gameObject.GetComponent<Button>();
        btn.SetBtnName(btnName);

        Button nameBtn = m_nameButton.gameObject.GetComponent<Button>();
        nameBtn.SetBtnName(btnName);
	}

    /// <summary>
    /// Cleared by DispName(false); while false, Update hides the whole 2D root, name and bubble
    /// alike.
    /// </summary>
    private bool m_dispName = true;

    public void DispName(bool disp)
    {
        m_dispName = disp;
    }

    //名前のUI位置を更新するだけの処理
    //UIの実データは更新しない。
    private void updateNamePos()
    {
        // Projects the 3D anchor to screen coordinates with the 3D camera, maps it back into the
        // 2D camera's world, and flattens z so the label lies on the UI plane.
        Vector3 vpt = m_camera3d.WorldToScreenPoint(m_nameTarget.position);
        Vector3 target = m_camera2d.ScreenToWorldPoint(vpt);
        target.z = 0;
        m_nameLabel.transform.position = target;
        m_nameLabel.transform.eulerAngles = Vector3.zero;
        m_root2d.SetActive(true);
        m_nameLabel.gameObject.SetActive(true);

    }

	protected override void Update(){
		base.Update();
		
		// All per-frame work below, including movement checks and the m_beforePos update, is
		// skipped while the inherited ready flag is set.
		if(ready){
			return;
		}

        // The 2D UI shows only when names are enabled, a 2D camera exists and the character's z is
        // greater than the 3D camera's. A speech bubble takes priority and hides the name label.
        if (m_dispName && m_camera2d!=null && transform.position.z > m_camera3d.transform.position.z) {
            if (m_objfukidashi != null)
            {
                m_root2d.SetActive(true);
                m_nameLabel.gameObject.SetActive(false);
                UpdateFukidashiPosition(transform.position);
            }
            else if (m_nameLabel.gameObject.activeSelf)
            {
                updateNamePos();
            }
            else {
                m_root2d.SetActive(false);
            }
        }
        else {
            //名前非表示の時やカメラの背後にいたらエフェクトを表示しない。
            m_root2d.SetActive(false);
        }

            

        // Layout example: a label 100 wide and an icon 30 wide put the icon at x = -0.5 × (100 +
        // 30 + 6) = -68. The label goes to 0.5 × 30 = 15, or 5 when the skill icon is showing.
        if (m_leagueRankUpdate && m_leagueRankIconView != null && m_leagueRankIconView.gameObject.activeSelf)
        {
            m_leagueRankIconView.SetSmallLeagueRankIcon(m_leagueRank);
            Vector3 rankPos = m_leagueRankIconView.transform.localPosition;

            rankPos.x = -0.5f * (m_nameLabel.localSize.x + m_leagueRankIconView.spriteSize.x + 6f);
            m_leagueRankIconView.transform.localPosition = rankPos;


            Vector3 namePos = m_nameLabel.transform.localPosition;
            namePos.x = 0.5f * m_leagueRankIconView.spriteSize.x;

            // スキルアイコンを表示している場合は位置をずらす
            if (m_skillIcon.gameObject.activeSelf) {
                namePos.x -= 10f;
            }

            m_nameLabel.transform.localPosition = namePos;

            m_leagueRankUpdate = false;
        }

		Vector3 currentPos = transform.localPosition;
		//	移動終了したのに止まってないなら止める
		switch(m_moveType){
		case MoveType.WalkAuto:
			
			// In wander mode, a new random target is chosen whenever the path has ended or is
			// partial, or the character is standing.
			switch(m_state){
			case State.Standing:
			case State.PathPartial:
			case State.End:
				RestartWalkAuto();
				break;
					
			case State.Walking:
				// Squared displacement divided by dt twice is the squared speed, so this restarts
				// when speed drops below 1 unit per second. For example, moving 0.01 in a 0.02 s
				// frame gives 0.0001 / 0.0004 = 0.25.
				if((currentPos-m_beforePos).sqrMagnitude/Time.deltaTime/Time.deltaTime<1f){
					RestartWalkAuto();
				}
				break;
			}
			break;
		case MoveType.MoveManual:
            case MoveType.MoveManualRival:
                // speed rises by 5 units per second (0.1 per frame at dt 0.02) while the remaining
                // distance exceeds that step; otherwise it snaps to the full distance. Rival mode
                // then overrides it with a fixed 2.
                float dis = (m_moveToPos - transform.position).magnitude;
                float remaining = dis - speed;

                float speedAdd = 5f * Time.deltaTime;
                if (remaining > speedAdd)
                {
                    speed += speedAdd;
                }
                else
                {
                    speed = dis;
                }
                if (m_moveType == MoveType.MoveManualRival)
                {
                    speed = 2f;
                }

                // These early returns also skip the m_beforePos update at the end of Update.
                if (m_model == null)
                {
                    return;
                }

                CasinoCharaAnimator animatorObj = m_model.GetAnimator<CasinoCharaAnimator>();
                if (animatorObj == null)
                {
                    return;
                }

                Vector3 movePos = transform.localPosition - m_beforePos;
                // The animation value is 100 × the squared local displacement since the last
                // frame. With the default thresholds, a step of about 0.1414 or more runs (0.02 ×
                // 100 = 2), a step above about 0.0095 walks, and anything smaller stands.
                m_animationSpeed = movePos.sqrMagnitude * 100;


                if (m_animationSpeed >= m_animationSpeedRun)
                {
                    animatorObj.SetBool("Run");
                    RotItem(false);
                }
                else if (m_animationSpeed > m_animationSpeedWalk)
                {
                    animatorObj.SetBool("Walk");
                    RotItem(false);
                }
                else
                {
                    animatorObj.SetBool("Stand");
                    RotItem(true);
                }

				break;
		}

		// Stored at the end of each full frame, so the next Update can measure displacement for
		// stuck detection and the animation choice.
		m_beforePos = transform.localPosition;
	}
	
	private void RestartWalkAuto(){
		if(m_walkAutoTransforms==null||m_walkAutoTransforms.Count<=0){
			return;
		}
		// Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can be
		// chosen.
		Transform targetTrans = m_walkAutoTransforms[Random.Range(0,m_walkAutoTransforms.Count)];
		StartPath(targetTrans.position);
		return;
	}
	
	
	/// <summary>
	/// スロット演出
	/// </summary>
	public void PlaySlot(){
		((CasinoSittingCharaAnimator)m_model.GetAnimator<CasinoSittingCharaAnimator>()).PlaySlot();
	}
	
	//	バカラ演出
	public void PlayBakara(bool dealer = false)
	{
		PlayPoker(dealer);
	}
	
	public void PlayReversi()
	{
		PlayPoker(false);
	}

    public void PlayBlackjack(bool dealer = false)
	{
		PlayPoker(dealer);
	}

	
	/// <summary>
	/// Loops forever by starting a fresh copy of itself. The stored coroutine is updated to each
	/// new run, so stopping it stops the loop.
	/// </summary>
	private IEnumerator plaingGolf(){
		( (PutterGolfCharaAnimator) m_model.GetAnimator<PutterGolfCharaAnimator>()).SetBool("Wait");
		
		//	ウェイトがちゃんとしてないのでずれたら調整する
		yield return new WaitForSeconds(1.0f);
		
		((PutterGolfCharaAnimator)m_model.GetAnimator<PutterGolfCharaAnimator>()).SetBool("Swing");
		
		//	ウェイトがちゃんとしてないのでずれたら調整する
		yield return new WaitForSeconds(5.266f);
		
		// Random.Range(0, 2) yields 0 or 1 with equal chance. One full cycle lasts 1 + 5.266 + 3 =
		// 9.266 seconds.
		int rand = Random.Range(0,2);
		string anim = (rand == 0) ? "Success" : "Failure";
		
		((PutterGolfCharaAnimator)m_model.GetAnimator<PutterGolfCharaAnimator>()).SetBool(anim);
		
		
		//	ウェイトがちゃんとしてないのでずれたら調整する
		yield return new WaitForSeconds(3.0f);
		
		m_playGolfCoroutine = plaingGolf();
		StartCoroutine(m_playGolfCoroutine);
	}
	
	private IEnumerator plaingGolfWait(){
		
		((CasinoPutterWaitCharaAnimator) m_model.GetAnimator<CasinoPutterWaitCharaAnimator>()).SetBool("Wait");

		//	ウェイトがちゃんとしてないのでずれたら調整する
		yield return new WaitForSeconds(6.266f);
		
		// This waiting loop also lasts 6.266 + 3 = 9.266 seconds and picks Win or Lose with equal
		// chance. Like plaingGolf, it stores each new run in m_playGolfCoroutine.
		int rand = Random.Range(0,2);
		string anim = (rand == 0) ? "Win" : "Lose";
		
		((CasinoPutterWaitCharaAnimator)m_model.GetAnimator<CasinoPutterWaitCharaAnimator>()).SetBool(anim);
		
		
		//	ウェイトがちゃんとしてないのでずれたら調整する
		yield return new WaitForSeconds(3.0f);
		
		m_playGolfCoroutine = plaingGolfWait();
		StartCoroutine(m_playGolfCoroutine);
	}
	
	private IEnumerator m_playGolfCoroutine;
	public void PlayGolf(bool putterDisable = false){
		// Any running loop is stopped first so two loops never drive the same animator. On an
		// inactive object the new enumerator is only stored, and OnEnable starts it.
		if(m_playGolfCoroutine != null){
			StopCoroutine(m_playGolfCoroutine);
		}
		if(putterDisable == false){
			m_playGolfCoroutine = plaingGolf();
		}else{
			m_playGolfCoroutine = plaingGolfWait();
		}
		
		if(gameObject.GetActive()){
			StartCoroutine(m_playGolfCoroutine);
		}
	}
	
	/// <summary>
	/// BET演出、ポーカー演出
	/// </summary>
	public void PlayPoker(bool dealer = false){
		// The dealer flag picks which animator receives the poker animation. The cast relies on
		// RefreshAnimator having added that animator type.
		if(dealer == false){
			((CasinoSittingCharaAnimator)m_model.GetAnimator<CasinoSittingCharaAnimator>()).PlayPoker();
		}else{
			((CasinoDealerCharaAnimator)m_model.GetAnimator<CasinoDealerCharaAnimator>()).PlayPoker();
		}
		
	}
	
	
	/// <summary>
	/// ルーレットのBET演出
	/// </summary>
	public void PlayRoulette(bool dealer = false)
	{
		if(dealer == false){
			((CasinoSittingCharaAnimator)m_model.GetAnimator<CasinoSittingCharaAnimator>()).PlayRoulette();
		}else{
			((CasinoDealerCharaAnimator)m_model.GetAnimator<CasinoDealerCharaAnimator>()).PlayRoulette();
		}
		
	}


    /// <summary>
    /// 筐体演出
    /// </summary>
    public void PlayFiveReels()
    {
		((CasinoSittingCharaAnimator) m_model.GetAnimator<CasinoSittingCharaAnimator>()).PlayFiveReels();
    }

	
	/// <summary>
	/// 吹き出しの表示状態
	/// </summary>
	public enum FukidashiState
	{
		None,			//	表示していない
        ShowFukidashi,	//	吹き出しを表示している
	}
	
	/// <summary>
	/// 吹き出しを表示しているかどうか
	/// </summary>
	[SerializeField]
	private FukidashiState m_fukidashiState = FukidashiState.None;
	
	/// <summary>
	/// 吹き出しの番号
	/// </summary>
	private int m_fukidashiNo = -1;
	
	/// <summary>
	/// 吹き出しオブジェクト
	/// </summary>
	private Transform	m_objfukidashi;
	
	/// <summary>
	/// クエストを表すアイコン
	/// </summary>
	private FukidashiIcon	m_fukidashiIcon;
	
	/// <summary>
	/// クエストを発生させた相手の情報
	/// </summary>
	private UserCasinoQuestChara	m_questChara;
	
	/// <summary>
	/// 吹き出しの表示を変更
	/// </summary>
	/// <param name="visible"></param>
	private void ShowFukidashi (bool visible)
	{
		// Visibility is toggled only after SetFukidashi has set the ShowFukidashi state and
		// created the object; in the None state the call does nothing.
		switch (m_fukidashiState)
        {
        case (FukidashiState.None):
            break;
        case (FukidashiState.ShowFukidashi):
            if (m_objfukidashi != null) {
                m_objfukidashi.gameObject.SetActive (visible);
            }
            break;
        }
	}
	
	
	/// <summary>
	///	吹き出しを表示 
	/// </summary>
	/// <param name="icon"></param>
	/// <param name="fukidashiNo"></param>
    /// <param name="questChara"></param>
	public void SetFukidashi (FukidashiIcon icon, int fukidashiNo, UserCasinoQuestChara questChara)
	{
		// State, number, icon and quest are recorded before the prefab load, so they stay set even
		// when no prefab named after the icon exists.
		ShowFukidashi(false);
		m_fukidashiState = FukidashiState.ShowFukidashi;
		m_fukidashiNo = fukidashiNo;
        m_fukidashiIcon = icon;
        m_questChara = questChara;

		// The prefab path ends with the icon enum's name.
		GameObject prefab = (GameObject)Resources.Load("Prefabs/Effect/Fukidashi/" + icon);
		if(prefab == null){
			return;
		}
		
		if(m_objfukidashi!=null){
            Destroy(m_objfukidashi.gameObject);
		}
        // The bubble starts at a fixed local offset of (3000, 2000) under the name label's parent
        // until Update moves it onto the anchor.
        Vector3 pos = new Vector3(3000, 2000, 0);
        Vector3 euler = prefab.transform.localEulerAngles;

        m_objfukidashi = (GameObject.Instantiate(prefab) as GameObject).transform;
		
        m_objfukidashi.transform.parent = m_nameLabel.transform.parent;
        m_objfukidashi.transform.localPosition = pos;
        m_objfukidashi.transform.localEulerAngles = euler;

		// Gives a button name such as "CharaQuest_3" for bubble number 3.
		m_objfukidashi.GetComponent<Button>().SetBtnName("CharaQuest_"+m_fukidashiNo);
	}
	
	private void UpdateFukidashiPosition (Vector3 pos)
	{
        // Uses the same projection as updateNamePos, from the 3D anchor through screen space onto
        // the 2D plane.
        Vector3 vpt = m_camera3d.WorldToScreenPoint(m_nameTarget.position);
        Vector3 target = m_camera2d.ScreenToWorldPoint(vpt);
		target.z = 0;
        m_objfukidashi.transform.position = target;
        m_objfukidashi.transform.eulerAngles = Vector3.zero;
	}
	
	/// <summary>
	/// キャラクターのモデルIDを返します
	/// </summary>
	/// <returns>The chara I.</returns>
	public int GetCharaId(){
		return m_model.charaId;
	}
	
	
	
	
	/// <summary>
	/// 指定位置へ移動
	/// </summary>
	/// <param name="pos"></param>
	public void MoveTo(Vector3 pos)
	{
		// Ignored unless the character is in MoveManual mode. The target is also the point
		// Update's speed ramp measures against.
		if(m_moveType != MoveType.MoveManual){
			return;
		}
		
		m_moveToPos = pos;
		StartPath(pos);
	}
    public void MoveToRival(Vector3 pos)
    {
        // Switches to rival mode unconditionally, so Update uses its fixed speed of 2 instead of
        // the ramp.
        m_moveType = MoveType.MoveManualRival;
        m_moveToPos = pos;
        StartPath(pos);
    }

	/// <summary>
	/// Invoked at the end of the model load callback, after the animator and items are set up.
	/// </summary>
	public delegate void InstantiatedCallback(CasinoCharaView instantiatedCasinoCharaView);

	/// <summary>
	/// Update animates only WalkAuto and the two manual modes; Stay gets no movement handling
	/// there.
	/// </summary>
	public enum MoveType{
		WalkAuto,		//	自動徘徊中
		MoveManual,		//	自分で移動中
		Stay,			//	立ち止まり
        MoveManualRival,
	}
	[SerializeField]
	private MoveType	m_moveType = MoveType.Stay;
		
	[SerializeField]
	private int			m_uid = CasinoCharaView.UID_NPC;
	
	[SerializeField]
	private float		m_animationSpeed;
	/// <summary>
	/// Compared against m_animationSpeed in Update: a value at or above Run runs, and a value above
	/// Walk walks.
	/// </summary>
	[SerializeField]
	private float		m_animationSpeedRun = 2f;
	[SerializeField]
	private float		m_animationSpeedWalk = 0.009f;
	
	[SerializeField]
	private Vector3		m_moveToPos;
	
	private Vector3		m_beforePos;
	
	/// <summary>
	/// When true in putter golf, no putter is attached, and the waiting animator and loop are used
	/// instead.
	/// </summary>
	private bool		m_putterDisable = false;
	
	private int			m_charaResourceId;
	
	private GameObject 	m_itemObjRef;
	
	/// <summary> 現在遊んでいるオンラインゲームの種類
	/// </summary>
	private OnlineGame.Type		m_playingOnlineGameType;
	
    /// 所属リーグ帯識別子
    /// 本当は各キャラクターをカジノ、オンラインと現在実行中のゲームのモデルを管理するクラスにして
    /// その中で識別子とＵＩを持つのがいいけど纏まって処分を楽にするためにここに入れている
    private string	m_leagueRank;
    private LeagueRankIconView m_leagueRankIconView;

    /// <summary>
    /// Set by SetLeagueRank and cleared once Update has applied the rank.
    /// </summary>
    private bool	m_leagueRankUpdate;
	
	private GameObject	m_charaItemTmp;
	
	private IEnumerator m_createItemCoroutine;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Starting the stored enumerator again resumes the golf loop that OnDisable stopped,
            // or starts one that PlayGolf stored while the object was inactive.
            if (m_playGolfCoroutine != null)
            {
                StartCoroutine(m_playGolfCoroutine);
            }
			if (m_createItemCoroutine != null)
            {
				StartCoroutine(m_createItemCoroutine);
            }
        }
		
        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_playGolfCoroutine != null)
            {
                StopCoroutine(m_playGolfCoroutine);
            }
            if (m_createItemCoroutine != null)
            {
				StopCoroutine(m_createItemCoroutine);
            }
        }
}
