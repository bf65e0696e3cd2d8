/*
 * Runs a two-player online putting match: it builds the 3D course from asset bundles, receives
 * server messages over a WebSocket, queues them and replays each one as a coroutine, one at a
 * time. OnMessage filters and enqueues messages. OnLateUpdate places the camera, character and
 * arrow each frame and then calls ExecuteMessage, which dequeues the next message only while
 * m_isPlaying is false; each Parse coroutine clears that flag through EndOnMessage when it
 * finishes. The local shot goes out as a yaw and a power value and is replayed on both clients by
 * PlayShot. The shooter streams ball state as sync messages, which the watcher queues in
 * m_SyncBallQueue and applies to its own ball. ChangeState sets m_phase and the visible controls,
 * and that phase gates touch input, sync intake and result sending, while Continue restarts the
 * controller for another match when the chips allow it.
 */
using UnityEngine;
using BestHTTP.WebSocket;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class OnlinePutterGolfController : OnlineGameControllerAbstruct
{
	/// <summary>
	/// Keys that m_effectMapping maps to prefabs. Win is pinned to 5, so no member has the value 4
	/// and every member after Win counts on from 5.
	/// </summary>
	private enum EffectType
	{
		Start,
		Yakuwari,
		Cupin,
		Draw,

		Win = 5,
		Lose,

		Kamifubuki,
		Anatanoban,
		Score0,
		Score10,
		Score30,
		Score50,
		LiveRanking,
		TimeUp
	}

	[System.Serializable]
	private class EffectPrefab : GameObjectPrefab<EffectType> {}

	/// <summary>
	/// Cast from the integer "wintype" field of a finish message. 0 maps to None, which is also
	/// what a missing field yields.
	/// </summary>
	private enum WinType
	{
		None,       // 正常終了
		Disconnect, // ゲストのみ切断。ホストの場合はroom:outで切断
		Timeup      // ゲスト１人が時間になっても操作しない。ホストは止まっている状態でroom:out
	}

	/// <summary>
	/// Sent to the server as an int in the result message and cast back from "type" in ParseResult,
	/// so the member order is part of the message format.
	/// </summary>
	public enum ResultType
	{
		Cupin,
		Point,
		OB,
		TimeUp,
	}

	/// <summary>
	/// Score bands a shot can end with. m_point is reset to POINT_0 for each shot, written through
	/// SetPoint and sent with the result; ParseResult shows the POINT_0 effect for any other value.
	/// </summary>
	public const int POINT_0 =  0;
	public const int POINT_10 =  10;
	public const int POINT_30 =  30;
	public const int POINT_50 =  50;

	private const float GAUGE_WIDTH = 600;
	private const float POWER_GAUGE_MIN = 20.0f;
	private const float CHARA_ROT_VEC = 3.0f;

	// カメラ距離
	private const float CAMERA_DISTANCE = 9.0f;

	// スコア取得点までの距離
	private const float POINT_UPDATE_DISTANCE = 0.15f;

	// 3Dカメラ
	[SerializeField]
	private PutterGolfCamera m_putterGolfCamera;

	/// <summary>
	/// Root of the ball prefab instance; it stays hidden until the INIT phase completes.
	/// </summary>
	private GameObject m_ballObj;
	/// <summary>
	/// The child "ball" transform that carries the Rigidbody; all physics, sync and camera math
	/// read its position.
	/// </summary>
	private Transform m_ballChildTrans;

	// 3Dオブジェクト
	private PutterGolfCharaView[] m_charaObj = new PutterGolfCharaView[2];

	private GameObject m_mapObj;
	/// <summary>
	/// Instance of the StageData prefab; its children supply the start positions read by
	/// LoadStageData.
	/// </summary>
	private GameObject m_dataObj;
	/// <summary>
	/// Arrow mesh that OnLateUpdate moves onto the ball and turns to the camera yaw each frame.
	/// </summary>
	private Transform m_arrowChildTrans;
	/// <summary>
	/// Arrow root, shown only on the local player's turn and hidden once a shot is played.
	/// </summary>
	private Transform m_arrowParentObj;

	[SerializeField]
	private UnityEngine.Camera m_camera2dNGUI;
	[SerializeField]
	private Transform m_effectButtonParent;
	[SerializeField]
	private Transform m_effectChatParent;
	[SerializeField]
	private Transform m_effectCrapParent;
	[SerializeField]
	private Transform m_effectPresentParent;
	[SerializeField]
	private Transform m_effectHappyParent;
	[SerializeField]
	private GameObject m_trans2d;

	[SerializeField]
	private Transform m_transAnchorCenter;

	/// <summary>自動カメラ</summary>
	[SerializeField]
	private PutterGolfAutoCamera m_autoCamera;
	/// <summary>プレイ中のカメラ</summary>
	[SerializeField]
	private PutterGolfPlayCamera m_playCamera;
	/// <summary>
	/// Created lazily by ShowWaiting and destroyed by HideWaiting; IsActiveWaiting treats null as
	/// not waiting.
	/// </summary>
	private GameWaiting m_gameWaiting;

	[SerializeField]
	private List<EffectPrefab> m_EffectPrefabs;
	/// <summary>
	/// Built in OnInit from m_EffectPrefabs, and disposed in OnDestroy.
	/// </summary>
	[SerializeField]
	private GameObjectMapping<EffectType, EffectPrefab> m_effectMapping;

	[SerializeField]
	private PutterGolfTimer m_timer;

	[SerializeField]
	private PutterGolfPlayer m_PlayerPrefab;
	[SerializeField]
	private List<PutterGolfPlayer> m_PutterGolfPlayers;

	[SerializeField]
	private GameObject m_ShotButton;

	[SerializeField]
	private GameObject m_PowerButton;

	[SerializeField]
	private GameObject m_ImpactButton;

	[SerializeField]
	private GameObject m_ButtonEffect;

	[SerializeField]
	private PutterGolfMeter m_PutterGolfMeter;

	[SerializeField]
	private UILabel m_GameCountText;

	[SerializeField]
	private UI2DSprite m_GameCountSprite;

	[SerializeField]
	private List<Sprite> m_GameCountSprites;

	/// <summary>
	/// 1-based number of the player whose turn it is, read from "num" in start and prepare;
	/// currentCharaNo subtracts one to index m_charaObj.
	/// </summary>
	private int m_currentPlayerNum;
	[SerializeField]
	private PutterGolfScoreBoard m_putterGolfScoreBoard;
	/// <summary>
	/// Bet read from the start message. It is deducted from both seats and compared with the local
	/// chip count before a continue.
	/// </summary>
	private long m_betAmount;

	/// <summary>
	/// Current phase; only ChangeState writes it.
	/// </summary>
	private PHASE m_phase;

	/// <summary>カメラの水平値</summary>
	private float m_cameraAngleY = 270f;
	/// <summary>キャラクター位置を設定した親OBJ</summary>
	private GameObject[] m_charaParentObj = new GameObject[2];
	private GameObject m_bottom;
	/// <summary>
	/// Cup position derived in GenerateGameStage. Its x and z are swapped wherever it is compared
	/// with the ball, as in setCamera and the play camera target.
	/// </summary>
	private Vector3 m_bottomPos;
	// 物理
	[SerializeField]
	private PhysicMaterial[] m_physicMaterials;
	// 中心位置
	private Vector3 BALL_SCALE = new Vector3(3.0f , 3.0f , 3.0f);
	/// <summary>
	/// Character offset from the ball in the camera's frame; OnLateUpdate rotates its x and z by
	/// the camera yaw.
	/// </summary>
	private Vector3 CHARA_POS_BALL_DIFF = new Vector3(-0.1f , -0.05f , 0.45f);
	/// <summary>
	/// Ball start position the character is placed around; set in GenerateGameStage and again in
	/// Init3D.
	/// </summary>
	private Vector3 m_charaPos = new Vector3();

	[SerializeField]
	private GUISkin m_guiSkin;
	[SerializeField]
	private UILabel m_winChipLabel;



	/// <summary>
	/// Used as a list position in m_StageDataList, not matched against the parsed Id. The in and
	/// next messages overwrite it and fall back to 0 when "map" is absent.
	/// </summary>
	[SerializeField]
	private int m_mapId = int.MinValue;

	/// <summary>
	/// When true, OnLateUpdate keeps the play camera following the ball every frame.
	/// </summary>
	private bool m_playCameraEnable = false;

	/// <summary>
	/// Speed below which PlayShot's main loop ends; it is squared and compared with
	/// velocity.sqrMagnitude.
	/// </summary>
	[SerializeField]
	private float m_ShotFinishThreshold = 1f;
	/// <summary>
	/// Largest distance between a received moving sync position and the local ball that the watcher
	/// still applies after the main loop; larger jumps are skipped.
	/// </summary>
	[SerializeField]
	private float m_validSyncMagnitude = 1f;
	/// <summary>
	/// Seconds between ball syncs sent or applied. It is also the length of the watcher's aim tween
	/// and of the shooter's final wait before freezing the ball.
	/// </summary>
	[SerializeField]
	private float m_syncTimeSpan = 0.6f;
	/// <summary>
	/// Horizontal radius around the cup inside which PlayShot damps the ball on each physics step.
	/// </summary>
	[SerializeField]
	private float m_cupRevDirection = 0.2f;
	/// <summary>
	/// Factor applied to horizontal velocity, and to upward vertical velocity, on each physics step
	/// inside that radius; 0.025 keeps 2.5% per step.
	/// </summary>
	[SerializeField]
	private float m_cupRevVec = 0.025f;

	/// <summary>
	/// Force for a 100% shot. PlayShot scales the 0-100 power linearly, so 50 gives 12.
	/// </summary>
	private float m_shotPowerMax = 24f;
	/// <summary>
	/// Reward read from the in message and shown in m_rewardText.
	/// </summary>
	private long m_reward = 0;
	[SerializeField]
	private UILabel m_rewardText;
	/// <summary>
	/// Score the current shot would earn. SetPoint writes it from outside, OnLateUpdate zeroes it
	/// whenever the ball is 0.15 or more from the cup, and SendResult sends it.
	/// </summary>
	[SerializeField]
	private int m_point;
	[SerializeField]
	private GameObject m_flickDisp;
	/// <summary>
	/// Set the first time the flick hint appears on a local turn, so the hint animates in at most
	/// once per controller instance.
	/// </summary>
	private bool m_flickDispFlag;

	/// <summary>
	/// Ball states from the shooter. ParseSync fills it while in SHOT, each play message clears it,
	/// and PlayShot consumes it on the watching client.
	/// </summary>
	private Queue<SyncBallDataModel> m_SyncBallQueue = new Queue<SyncBallDataModel>();

	/// <summary>
	/// Hole objects under golf_BG whose names contain STAGE_; only the one matching the current
	/// stage name is kept active.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_StageList = new List<GameObject>();

	/// <summary>
	/// Start positions in StageData child order; m_mapId indexes this list.
	/// </summary>
	[SerializeField]
	private List<StageDataModel> m_StageDataList = new List<StageDataModel>();

	[SerializeField]
	private Transform m_parentOtherTurn;
	/// <summary>
	/// Cup position per hole object name, looked up with StageDataModel.StageName, so the name part
	/// of each StageData child must equal a hole's name.
	/// </summary>
	private Dictionary<string, Vector3> m_stageCupPos = new Dictionary<string, Vector3>();

	/// <summary>
	/// Set by CupIn during a shot and cleared when a play message starts one; it decides between
	/// Cupin and Point when the shooter sends the result.
	/// </summary>
	private bool m_isCupin = true;
	/// <summary>
	/// Banner shown while the opponent is taking a turn.
	/// </summary>
	private OtherTurn m_otherTurn;

	/// <summary>
	/// Current touch handler. HandleTouchEvent replaces it only when the handler returns a non-null
	/// state, and the default state returns null.
	/// </summary>
	private TouchEventState m_touchEventState;

	/// <summary>
	/// Bundles registered in OnInit for loading. GenerateGameStage later reads the Map, StageData
	/// and Ball prefabs from CasinoModels__PutterGolf.
	/// </summary>
	private static readonly List<AssetBundleLabel> loadingAssetBundleLabels = new List<AssetBundleLabel> {
		AssetBundleLabel.Animations__Character__OnlinePutterGolf,
		AssetBundleLabel.CasinoModels__PutterGolf,
		AssetBundleLabel.Sprites__OnlinePutterGolf,
		AssetBundleLabel.Sprites__OnlineCasino__GameRanking,
		AssetBundleLabel.Effects__Casino__OnlinePutterGolf,
		AssetBundleLabel.Fonts__RouletteNumber,
		AssetBundleLabel.Fonts__GolfNumber3,
	};

	public PutterGolfCamera putterGolfCamera
	{
		get
		{
			return this.m_putterGolfCamera;
		}
	}

	/// <summary>
	/// Server messages waiting to be replayed in arrival order; each carries its receive time so
	/// turn timers can subtract the time spent queued.
	/// </summary>
	private Queue<MessageData> m_messageQueue = new Queue<MessageData>();
	/// <summary>
	/// Set while the continue flow is running, so closing the exchange popup repeats the chip
	/// check.
	/// </summary>
	private bool m_isGameContinue;
	[SerializeField]
	private Transform m_parentWainting;

	/// <summary>
	/// Zero-based character index. It is -1 until start or prepare sets m_currentPlayerNum, and
	/// OnLateUpdate clamps that to 0.
	/// </summary>
	private int currentCharaNo
	{
		get
		{
			return m_currentPlayerNum - 1;
		}
	}

	/// <summary>
	/// Round number starting at 1, updated from "gc" in next. It picks the round sprite and label
	/// and speeds up the power meter.
	/// </summary>
	private int m_currentGameCount = 1;
	/// <summary>
	/// Guards SendShot so that one shot is sent per aim phase; ChangeState(PREPARED) clears it.
	/// </summary>
	private bool m_shot;
	/// <summary>
	/// True while a message coroutine runs. ExecuteMessage dequeues nothing else until EndOnMessage
	/// clears it, except sync messages while in SHOT.
	/// </summary>
	private bool m_isPlaying;

	protected override long CurrentChip
	{
		get
		{
			// GetPlayerFromNum maps myNumber to slot 0, so this is the local player's chip count.
			return GetPlayerFromNum(myNumber).Chip;
		}
	}

	protected override string GetCasinoHelpUrl()
	{
		return "/help/golf";
	}

	protected override NGUIGameResultPopup GetGameResultPopup()
	{
		NGUIGameResultPopup popup = base.GetGameResultPopup();
		// The touch camera is assigned through the m_gameResultPopup field only when the base call
		// returned a popup.
		if (popup != null)
			m_gameResultPopup.HandleTouchCamera = m_camera2dNGUI;
		return popup;
	}

	/// <summary>
	/// Chips bought through the exchange popup are credited to the local player's panel.
	/// </summary>
	protected override void OnExchangeChip(long exchangeChip)
	{
		PutterGolfPlayer player = GetPlayerFromNum(myNumber);
		player.AddChip(exchangeChip);
	}

	protected override void OnExchangeClose()
	{
		base.OnExchangeClose();

		// When the exchange was opened during the continue flow, closing it checks the balance
		// again: a shortfall asks again, and enough chips restart the match.
		if (m_isGameContinue)
		{
			long currentChip = GetPlayerFromNum(myNumber).Chip;

			if (currentChip < m_betAmount)
			{
				ConfirmContinue();
			}
			else
			{
				Continue();
			}
		}
	}

	/// <summary>
	/// Only INIT does work here: it waits for the intro camera to end and both characters to exist,
	/// then hands over to the aim or play camera and moves to PREPARED.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();

		switch (m_phase)
		{
		case PHASE.INIT:
			// Init3D creates the m_charaParentObj entries, so this stays false until the first
			// prepare has run.
			if ((m_autoCamera.IsEnd()) && (m_charaParentObj[0] != null) && (m_charaParentObj[1] != null))
			{
				// The shooter gets the aim camera; the watcher gets the play camera and keeps it
				// tracking the ball.
				m_putterGolfCamera.gameObject.SetActive(this.IsMyTurn());
				m_playCamera.gameObject.SetActive(!this.IsMyTurn());
				this.m_playCameraEnable = !this.IsMyTurn();
				m_playCamera.SetTargetPos(new Vector3(m_bottomPos.z , m_bottomPos.y + 1.0f , m_bottomPos.x));
				m_playCamera.SetTargetAndCamera(m_ballChildTrans.transform.position , m_bottomPos , m_ballChildTrans.rigidbody.velocity.magnitude);

				// Returns the characters from the y = -100 parking position used by
				// GenerateGameStage.
				m_charaParentObj[0].transform.localPosition = new Vector3(0.0f , 0.0f , 0.0f);
				m_charaParentObj[1].transform.localPosition = new Vector3(0.0f , 0.0f , 0.0f);

				// ボール表示
				m_ballObj.SetActive(true);

				m_autoCamera.gameObject.SetActive(false);

				m_arrowParentObj.gameObject.SetActive(IsMyTurn());

				ChangeState(PHASE.PREPARED);
			}
			break;
		}
	}

	/// <summary>
	/// Runs every frame after Update. It animates and places the current character around the ball,
	/// orbits the aim camera at CAMERA_DISTANCE around the stage start, lines the arrow up with the
	/// camera yaw, zeroes m_point away from the cup, and then replays the next queued message.
	/// </summary>
	protected override void OnLateUpdate()
	{
		// currentCharaNo is -1 until a turn number arrives; the clamp keeps the array index valid.
		int charaNo = Mathf.Max(currentCharaNo, 0);
		if (m_phase == PHASE.PREPARED)
		{
			if (m_currentPlayerNum == myNumber)
			{
				// On the local turn the character plays its move animation while the camera yaw
				// differs from last frame's value and waits otherwise, so turning the aim makes it
				// step round.
				if (m_cameraAngleY != m_putterGolfCamera.transform.localEulerAngles.y)
				{
					if (m_charaObj[charaNo] != null)
						m_charaObj[charaNo].Move();
				}
				else
				{
					if (m_charaObj[charaNo] != null)
						m_charaObj[charaNo].Wait();
				}
			}
			else
			{
				if (m_charaObj[charaNo] != null)
					m_charaObj[charaNo].Wait();
			}
		}

		// Stores this frame's yaw for the next frame's comparison.
		m_cameraAngleY = m_putterGolfCamera.transform.localEulerAngles.y;

		float cameraRadY = putterGolfCamera.transform.localEulerAngles.y * Mathf.Deg2Rad;

		if (m_charaObj[charaNo] != null)
		{
			// The character faces 90 degrees off the camera yaw, side-on to the shot line.
			m_charaObj[charaNo].transform.localEulerAngles = new Vector3(0.0f, (90.0f + putterGolfCamera.transform.localEulerAngles.y) , 0.0f);

			// Rotates the offset by the yaw. With yaw 0, diffX = -0.45 and diffZ = -0.1; with yaw
			// 90, diffX = -0.1 and diffZ = 0.45.
			float diffX = -Mathf.Cos(cameraRadY) * this.CHARA_POS_BALL_DIFF.z + Mathf.Sin(cameraRadY) * this.CHARA_POS_BALL_DIFF.x;
			float diffZ = Mathf.Sin(cameraRadY) * this.CHARA_POS_BALL_DIFF.z + Mathf.Cos(cameraRadY) * this.CHARA_POS_BALL_DIFF.x;
			m_charaObj[charaNo].transform.localPosition = new Vector3(this.m_charaPos.x + diffX, this.m_charaPos.y + this.CHARA_POS_BALL_DIFF.y , this.m_charaPos.z + diffZ);
		}

		float cameraRotY = m_cameraAngleY * Mathf.Deg2Rad;
		float cameraRotX = m_putterGolfCamera.transform.localEulerAngles.x * Mathf.Deg2Rad;
		// The camera orbits the stage start, not the ball. With pitch and yaw both 0 it sits at
		// the start x, 0.8 above it and 9 units toward -z.
		StageDataModel model = m_StageDataList[m_mapId];
		float x = model.LocalPosition.x + CAMERA_DISTANCE * -Mathf.Sin(cameraRotY) * Mathf.Cos(cameraRotX);
		float y = model.LocalPosition.y + CAMERA_DISTANCE * Mathf.Sin(cameraRotX) + 0.8f;
		float z = model.LocalPosition.z + CAMERA_DISTANCE * -Mathf.Cos(cameraRotY) * Mathf.Cos(cameraRotX);
		if (this.m_playCameraEnable)
			m_playCamera.SetTargetAndCamera(m_ballChildTrans.transform.position, m_bottomPos, m_ballChildTrans.rigidbody.velocity.magnitude);
		m_putterGolfCamera.transform.localPosition = new Vector3(x, y, z);

		m_arrowChildTrans.localEulerAngles = new Vector3(0.0f , m_cameraAngleY , 0.0f);
		m_arrowChildTrans.localPosition = new Vector3(m_ballChildTrans.transform.position.x, m_ballChildTrans.transform.position.y, m_ballChildTrans.transform.position.z);

		// ポイント距離チェック
		Vector3 cupPos = m_stageCupPos[model.StageName];
		Vector2 vec = new Vector2(cupPos.z - this.m_ballChildTrans.position.x, cupPos.x - this.m_ballChildTrans.position.z);
		if(vec.magnitude >= POINT_UPDATE_DISTANCE) {
			m_point = POINT_0;
		}

		// Message replay runs last, after this frame's positions are settled.
		ExecuteMessage();
	}

	protected override void OnDestroy()
	{
		// Releases the effect instances and the objects this controller instantiated before the
		// base teardown runs.
		if (m_effectMapping != null)
		{
			m_effectMapping.Dispose();
		}

		if (m_mapObj != null)
		{
			GameObject.Destroy(m_mapObj);
			m_mapObj = null;
		}

		if(m_dataObj != null) {
			GameObject.Destroy(m_dataObj);
			m_dataObj = null;
		}

		if(m_ballObj != null) {
			GameObject.Destroy(m_ballObj);
			m_ballObj = null;
		}

		if(m_GameCountSprites != null)
		{
			m_GameCountSprites.Clear();
		}


		if (m_charaObj[0] != null)
		{
			GameObject.Destroy(m_charaObj[0]);
			m_charaObj[0] = null;
		}
		if (m_charaObj[1] != null)
		{
			GameObject.Destroy(m_charaObj[1]);
			m_charaObj[1] = null;
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Resets the scene for a turn on m_mapId. It puts the ball at the stage start and freezes it,
	/// creates each character on the first call, shows only the current player's character, re-aims
	/// the camera from the stage's yaw and activates the matching hole. Avatars come from
	/// GetPlayer(1) and GetPlayer(2).
	/// </summary>
	private void Init3D(int avatar = 0) {
		StageDataModel model = m_StageDataList[m_mapId];

		m_ballChildTrans.localPosition = model.LocalPosition;

		// A kinematic stop keeps any velocity left from the last shot from moving the ball before
		// the next play message.
		ForceStopBall(true);

		Transform parent = transform.FindChild("3D/Chara");

		//--------------------------
		// CharctorObj0
		//--------------------------
		if (m_charaObj[0] == null)
		{
			// Character parents are created once and kept; OnUpdate waits for them in INIT.
			m_charaParentObj[0] = PutterGolfCharaView.Instantiate(ref m_charaObj[0], parent, Vector3.zero);
			m_charaObj[0].Init(GetPlayer(1).AvatarId);
		}

		if (m_charaObj[0] != null)
		{
			m_charaObj[0].Wait();
			// Player numbers are 1 and 2, so one character is active when m_currentPlayerNum holds
			// either of them.
			m_charaObj[0].gameObject.SetActive(m_currentPlayerNum == 1);
		}

		//--------------------------
		// CharctorObj1
		//--------------------------
		if (m_charaObj[1] == null)
		{
			m_charaParentObj[1] = PutterGolfCharaView.Instantiate(ref m_charaObj[1], parent, Vector3.zero);
			m_charaObj[1].Init(GetPlayer(2).AvatarId);
		}

		if (m_charaObj[1] != null)
		{
			m_charaObj[1].Wait();
			m_charaObj[1].gameObject.SetActive(m_currentPlayerNum == 2);
		}

		m_charaPos.Set(m_ballChildTrans.localPosition.x , m_ballChildTrans.localPosition.y , m_ballChildTrans.localPosition.z);

		// The stage yaw minus 90 is the starting aim; setCamera(true) uses this angle as it is
		// instead of aiming at the cup.
		m_cameraAngleY = model.LocalEulerAngles.y - 90.0f;

		setCamera(true);

		m_arrowParentObj.gameObject.SetActive(IsMyTurn());

		// Only the hole whose name equals the stage's StageName stays active.
		foreach(GameObject stage in m_StageList) {
			stage.SetActive(stage.name.CompareTo(model.StageName) == 0);
		}
	}

	/// <summary>
	/// Instantiates the map prefab and adds each direct child of golf_BG whose name contains STAGE_
	/// to m_StageList; other children are left as they are.
	/// </summary>
	private void LoadStage(Transform parent)
	{
		var obj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CasinoModels__PutterGolf, "Map");
		Util.InstantiateGameObject(ref m_mapObj, obj, parent, new Vector3(0.0f , 0.0f , 0.0f));
		m_mapObj.name = "Map";

		string name = "STAGE_";
		// ホール位置全体のTransform取得
		Transform holeAll = m_mapObj.transform.Find("golf_BG");
		for (int i = 0; i < holeAll.childCount; i++)
		{
			Transform holeParentTransform = holeAll.GetChild(i);

			if (holeParentTransform.name.Contains(name))
			{
				m_StageList.Add(holeParentTransform.gameObject);
			}
		}
	}

	/// <summary>
	/// Builds m_StageDataList from the StageData children in child order, so m_mapId selects a
	/// child by position. A child named StartPos3-X gives Id 3 and StageName X, plus that child's
	/// local position and rotation. Each name needs a '-' and an integer after StartPos, or the
	/// parse throws.
	/// </summary>
	private void LoadStageData(Transform parent)
	{
		var obj = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CasinoModels__PutterGolf, "StageData");
		Util.InstantiateGameObject(ref m_dataObj, obj, parent, new Vector3(0.0f , 0.0f , 0.0f));

		Transform stageData = m_dataObj.transform;


		//--------------------------
		// Stageの位置情報を取得
		//--------------------------
		for (int i = 0; i < stageData.childCount; i++)
		{
			Transform stagePos = stageData.GetChild(i);

			string[] strs = stagePos.name.Split(new char[]{'-'});
			StageDataModel model = new StageDataModel();
			model.Id = int.Parse(strs[0].Replace("StartPos", string.Empty));
			model.StageName = strs[1];
			model.LocalPosition = stagePos.localPosition;
			model.LocalEulerAngles = stagePos.localEulerAngles;
			m_StageDataList.Add(model);
		}
	}

	/// <summary>
	/// Runs once the bundles are loaded. It installs the default touch handler, builds the course,
	/// and hides the shot controls, flick hint, meter and score board until the first turn.
	/// </summary>
	protected override void OnLoaded(object param)
	{
		base.OnLoaded(param);

		this.m_touchEventState = SimpleSingleton<DefaultTouchEventState>.I;
		this.GenerateGameStage();
		m_ShotButton.SetActive(false);
		m_PowerButton.SetActive(false);
		m_ImpactButton.SetActive(false);
		m_ButtonEffect.SetActive(false);
		m_flickDisp.gameObject.SetActive( false );
		
		m_PutterGolfMeter.gameObject.SetActive(false);
		m_putterGolfScoreBoard.gameObject.SetActive(false);
	}

	protected override BgmId GetMainBgmId()
	{
		return BgmId.M07;
	}

	/// <summary>
	/// Restores the running totals passed in by Continue, registers the bundles to load, empties
	/// both player panels and builds the effect mapping.
	/// </summary>
	public override void OnInit(object param)
	{
		base.OnInit(param);

		Dictionary<string, object> setting = this.dicInitParam;
		if (setting != null)
		{
			m_TotalBetChip = Util.ParseLong(setting, "totalBetChip");
			m_TotalWinChip = Util.ParseLong(setting, "totalWinChip");
			this.ongoingPlayCount = Util.ParseInt(setting, "ongoingPlayCount", 0);
		}

		this.AddLoadingAssetBundleLabels(loadingAssetBundleLabels);

		foreach (PutterGolfPlayer player in m_PutterGolfPlayers)
		{
			player.SetUiCamera(m_camera2dNGUI);
			player.SetEmpty();
		}

		// The other-turn banner is created once and reused across rounds.
		if (m_otherTurn == null) {
			m_otherTurn = OtherTurn.CreateOtherTurn (m_parentOtherTurn);
			m_otherTurn.transform.localScale = Vector3.one * 1.6f;
		}

		m_otherTurn.Hide ();

		m_timer.Reset();

		this.SetGameCountText(this.m_currentGameCount);
		this.m_putterGolfScoreBoard.SetGameCount(this.m_currentGameCount);


		this.m_effectMapping = new GameObjectMapping<EffectType, EffectPrefab>(m_EffectPrefabs);
		this.m_effectMapping.AddDepthPriorityPanels(this.m_depthPriorityPanels);
	}

	/// <summary>
	/// Builds the course once. It loads the map and stage data, sets render queues and physics
	/// materials on the map meshes, finds the cup positions, and creates the ball with its hit
	/// handler and the arrow. Everything starts hidden; Init3D and the INIT phase reveal it for
	/// each turn.
	/// </summary>
	private void GenerateGameStage() {
		Transform tr = transform.FindChild("3D");

		Transform parent = tr.FindChild("Map");

		LoadStage(parent);
		LoadStageData(parent);

		// The start stage gives the initial aim yaw and character position.
		StageDataModel startModel = m_StageDataList[m_mapId];
		m_cameraAngleY = startModel.LocalEulerAngles.y - 90.0f;
		m_charaPos.Set(startModel.LocalPosition.x , startModel.LocalPosition.y , startModel.LocalPosition.z);


		// Mapの構成物にRenderqueueの変更、コリジョンの追加を行う
		MeshRenderer[] meshs = m_mapObj.GetComponentsInChildren<MeshRenderer>();
		// GetComponentsInParent includes the mesh itself, so a mesh named or placed under golf_GP
		// or green_all skips the floor branch; every other mesh is treated as floor.
		foreach(MeshRenderer mesh in meshs) {
			bool isFloor = true;
			Transform[] parentTrans = mesh.GetComponentsInParent<Transform>();
			foreach(Transform t in parentTrans) {
				// Wallは自動生成
				if (t.name.IndexOf("golf_GP") >= 0) {
					isFloor = false;
					break;
				}

				// Holeは自動生成
				if (t.name.IndexOf("green_all") >= 0) {
					isFloor = false;
					break;
				}
			}

			// 床処理
			if (isFloor) {
				// Floor meshes draw at queue 1002 and get a PutterGolfRenderQueueFloor linked to
				// this controller, except materials whose names contain light_col.
				if(mesh.material.name.Contains("light_col") == false && mesh.material.name.Contains("light_col_blue") == false) {
					mesh.material.renderQueue = 1002;
					var obj = mesh.gameObject.AddComponent<PutterGolfRenderQueueFloor>();
					obj.m_ctl = this;
				}

				continue;
			}

			// コリジョン処理
			string name = mesh.gameObject.name;
			if (string.IsNullOrEmpty(name) == false)
			{
				int idx = -1;
				// The index follows PHYSICS_TYPE order, so m_physicMaterials must hold the GREEN,
				// WALL and FLAG materials at 0, 1 and 2. The checks run in order, so a name
				// containing both green and flag gets GREEN.
				if (name.Contains("pCylinder57") || name.IndexOf("green") >= 0)
				{
					idx = (int)PHYSICS_TYPE.GREEN;
				}
				else if (name.Contains("polySurface752") ||	// 壁
					name.Contains("polySurface783") ||		// 壁
					name.Contains("polySurface784") ||		// 壁
					name.Contains("polySurface785"))		// 壁
				{
					idx = (int)PHYSICS_TYPE.WALL;
				}
				else if (name.IndexOf("flag") >= 0 ||		// フラグ
					name.Contains("golf_BG_oka_only:polySurface769"))
				{
					idx = (int)PHYSICS_TYPE.FLAG;
				}

				if (idx >= 0)
				{
					// The mesh must already carry a MeshCollider for this assignment.
					MeshCollider collider = mesh.gameObject.GetComponent<MeshCollider>();
					collider.material = m_physicMaterials[idx];
				}
			}

			// Renderqueueを1002に設定する場所はここに記述する
			if (mesh.gameObject.name.IndexOf("green_bottom") >= 0 ||
				mesh.gameObject.name.Contains("green_cylinder") ||
				mesh.gameObject.name.Contains("polySurface769"))
			{
				mesh.material.renderQueue = 1002;

				// For green_bottom, the existing collider becomes a trigger and a second solid
				// collider with the green material is added, so the ball can rest on the cup floor
				// while the trigger still fires.
				if (mesh.gameObject.name.IndexOf("green_bottom") >= 0)
				{
					// 元のコリジョン変更
					var current = mesh.gameObject.GetComponent<MeshCollider>();
					current.isTrigger = true;

					// 新しいコリジョンを追加
					var newMeshCollider = mesh.gameObject.AddComponent<MeshCollider>();
					newMeshCollider.material = m_physicMaterials[(int)PHYSICS_TYPE.GREEN];
				}
			}
			// Renderqueueを1003に設定する場所はここに記述する
			else if (mesh.gameObject.name.Contains("pCylinder57") ||
				mesh.gameObject.name.Contains("pCylinder59"))
			{
				mesh.material.renderQueue = 1003;
				var obj = mesh.gameObject.AddComponent<PutterGolfRenderQueueFloor>();
				obj.m_ctl = this;
			}  else if (mesh.gameObject.name.Contains("green"))
			{
				// Other green meshes draw at 1003, and all but those named base become triggers
				// the ball passes through.
				mesh.material.renderQueue = 1003;
				if(!mesh.gameObject.name.Contains("base")) {
					MeshCollider collider = mesh.gameObject.GetComponent<MeshCollider>();
					collider.isTrigger = true;
				}
			}
		}

		// The play camera target comes from an active object named green_bottom. Its bounds centre
		// and local position are both doubled and the centre's x is negated: centre (1,0,2) with
		// local position (3,0,4) gives (4,0,12).
		m_bottom = GameObject.Find("green_bottom");
		Vector3 center = m_bottom.GetComponent<MeshFilter>().mesh.bounds.center;
		m_bottomPos = new Vector3((-center.x * 2) + (m_bottom.transform.localPosition.x * 2), (center.y * 2) + (m_bottom.transform.localPosition.y * 2), (center.z * 2) + (m_bottom.transform.localPosition.z * 2));

		// ステージのカップ座標を取得
		foreach(GameObject stage in m_StageList) {
			MeshFilter[] meshfilters = stage.GetComponentsInChildren<MeshFilter>();
			foreach(MeshFilter meshfilter in meshfilters) {
				// カップ座標の取得
				if (meshfilter.gameObject.name.IndexOf("green_bottom") >= 0) {
					Vector3 center2 = meshfilter.mesh.bounds.center;
					Vector3 pos = new Vector3((center2.x * 2) + (meshfilter.transform.localPosition.x * 2), (center2.y * 2) + (meshfilter.transform.localPosition.y * 2), (center2.z * 2) + (meshfilter.transform.localPosition.z * 2));
					m_stageCupPos.Add(stage.name, pos);
					break;
				}
			}
		}

		// メインステージの表示を行うようにする
		// idを利用して、mapの場所を示す
		foreach(GameObject stage in m_StageList) {
			// The hole for the start stage stays active and the rest are hidden.
			stage.SetActive(stage.name.CompareTo(startModel.StageName) == 0);
		}

		//--------------------------
		// ボール
		//--------------------------
		Transform ballParent = tr.FindChild("Ball");
		Util.InstantiateGameObject(ref m_ballObj, Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CasinoModels__PutterGolf, "Ball"), ballParent, new Vector3(0.0f , 0.0f , 0.0f));
		m_ballObj.name = "Ball";

		// The ball is scaled to BALL_SCALE and given a PutterGolfBallHit that calls back into this
		// controller.
		m_ballChildTrans = m_ballObj.transform.FindChild("ball");
		m_ballChildTrans.localPosition = startModel.LocalPosition;
		m_ballChildTrans.localScale = this.BALL_SCALE;

		var component = m_ballChildTrans.gameObject.AddComponent<PutterGolfBallHit>();
		component.m_ctl = this;

		// Renderqueue変更
		m_ballChildTrans.GetComponent<MeshRenderer>().material.renderQueue = 1002;


		//--------------------------
		// 矢印
		//--------------------------
		m_arrowParentObj = tr.FindChild("Arrow");
		m_arrowChildTrans = m_arrowParentObj.FindChild("golf_arrow3");
		m_arrowParentObj.gameObject.SetActive(false);

		// setCamera(true) keeps the start stage's yaw rather than aiming at the cup.
		setCamera(true);
		m_putterGolfCamera.gameObject.SetActive(false);
		m_playCamera.gameObject.SetActive(false);
		m_playCameraEnable = false;

		// Any characters that already exist are parked 100 units below until INIT brings them back
		// to y = 0.
		if (m_charaParentObj[0] != null)
			m_charaParentObj[0].transform.localPosition = new Vector3(0.0f , -100.0f , 0.0f);
		if (m_charaParentObj[1] != null)
			m_charaParentObj[1].transform.localPosition = new Vector3(0.0f , -100.0f , 0.0f);

		m_ballObj.SetActive(false);
	}

	private void ParseSync(Dictionary<string, object> json)
	{
		// Rebuilds the nine floats sent by SendSyncBall; it is called only from ExecuteMessage
		// while in SHOT.
		var model = new SyncBallDataModel();
		model.LocalPosition = new Vector3(Util.ParseFloat(json, "px"), Util.ParseFloat(json, "py"), Util.ParseFloat(json, "pz"));
		model.Velocity = new Vector3(Util.ParseFloat(json, "vx"), Util.ParseFloat(json, "vy"), Util.ParseFloat(json, "vz"));
		model.AngularVelocity = new Vector3(Util.ParseFloat(json, "avx"), Util.ParseFloat(json, "avy"), Util.ParseFloat(json, "avz"));
		m_SyncBallQueue.Enqueue(model);
	}

	private void ConfirmContinue()
	{
		// Cleared first so that closing an exchange popup during the prompt does not restart the
		// match on its own. OK goes through Continue, and cancel leaves for the casino.
		m_isGameContinue = false;

		Action ok = () =>
		{
			Continue();
		};

		CommonUIManager mgr = Singleton<CommonUIManager>.I;
		mgr.ShowPopupUserButtonText(Util.GetString("PUTTER_GOLF_CONTINUE"), Util.GetString("CONTINUE_OK_TEXT"), Util.GetString("CONTINUE_CANCEL_TEXT"), false, ok,
			() =>
			{
				BackToCasino(true);
			}
		);
	}

	private void Continue()
	{
		// Restarts the controller for a new match when the local chips cover the bet; otherwise it
		// opens the exchange popup and OnExchangeClose calls back here.
		m_isGameContinue = true;

		long currentChip = GetPlayerFromNum(myNumber).Chip;

		if (currentChip < m_betAmount)
		{
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SHORT_CHIP"), () =>
			{
				this.simpleExchangePopup.Open(currentChip, true);
			});
		}
		else
		{
			// The same init dictionary is reused, with the running totals written into it for the
			// next OnInit.
			Dictionary<string, object> nextParam = dicInitParam;
			nextParam["totalBetChip"] = m_TotalBetChip;
			nextParam["totalWinChip"] = m_TotalWinChip;
			nextParam["ongoingPlayCount"] = this.ongoingPlayCount;

			// Random matching drops roomId so that a new room is joined. A friend room tells the
			// server to continue, keeps the room id and code, and switches after one second.
			if (isFriendRoom == false)
			{
				if (nextParam.ContainsKey("roomId") == true)
				{
					nextParam.Remove("roomId");
				}

				Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlinePutterGolf, nextParam, null, 0.6f);
			}
			else
			{
				Singleton<WebSocketManager>.I.Send("send", "continue");
				nextParam["roomId"] = m_roomId;
				nextParam["code"] = friendRoomCode.roomCode;

				this.SetTimeOut(1f, () =>
					Singleton<CasinoApp>.I.SwitchController(ControllerName.OnlinePutterGolf, nextParam, null, 0.6f)
				);

			}
		}
	}

	protected override void BackToCasino(bool isShowResult = true, OnlineGameControllerAbstruct.RoomOutType roomOutType = RoomOutType.NONE, string customMessage = null)
	{
		// Leaving while the phase is anything other than IDLE or FINISH forces CONFIRM_LOSE and
		// drops the custom message.
		if (m_phase == PHASE.IDLE || m_phase == PHASE.FINISH)
		{
			base.BackToCasino(isShowResult, roomOutType, customMessage);
		}
		else
		{
			base.BackToCasino(isShowResult, RoomOutType.CONFIRM_LOSE);
		}

		m_effectMapping.HideAll();
	}

	public override void HandleTouchEvent()
	{
		// Presses on Power stop the meter and send the shot, and releases handle the other
		// buttons. A touch that hit a button is not passed on; otherwise the current touch state
		// gets it for aiming.
		if (!CommonHandleTouchEvent()) return;

		if (Input.GetMouseButtonDown(0))
		{
			if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera2dNGUI) != null)
			{
				var button = Singleton<ButtonManager>.I.hitButton;
				if (button != null)
				{
					// Buttons are matched on the text before the first underscore of their name.
					string[] names = button.btnName.Split('_');

					switch (names[0])
					{
					case "Power":
					{
						m_PutterGolfMeter.StopPower();
						SendShot();
						// WAIT with meterDiactive false keeps the meter showing its stopped value
						// while the shot replays.
						ChangeState(PHASE.WAIT, false);
					}
					return;
					}
				}
			}
			else if (Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera2dNGUI) != null)
			{
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			var button = Singleton<ButtonManager>.I.hitButton;

			if (button != null)
			{
				string[] names = button.btnName.Split('_');

				switch (names[0])
				{
				case "GoToExchange":
					long currentChip = GetPlayerFromNum(myNumber).Chip;
					this.simpleExchangePopup.Open(currentChip, true);
					break;

				case "Shout":
					if (!IsActiveWaiting())
						OnlineChatListView.OpenOrClose(m_onlineGameType);
					break;

				case "Shot":
					m_flickDisp.gameObject.SetActive( false );
					ChangeState(PHASE.POWER);
					// Meter speed rises by half for each round: round 1 gives 1.0, round 2 gives
					// 1.5, round 3 gives 2.0.
					m_PutterGolfMeter.SetPowerSpeedRate((m_currentGameCount - 1) * 0.5f + 1f);
					m_PutterGolfMeter.PlayStart(() =>
					{
						// 不正: SHOTボタンからアングル調整モーションを遷移した場合にPOWERボタンが消えたまま
						this.ChangeState(PHASE.PREPARED);
					});
					break;
					
				case "BtnOtherPlayer":
					if (IsActiveWaiting ())
						return;

					// The communication view opens only for a filled seat that is not the local
					// player.
					NGUIGamePlayerBase player = button.GetComponentInParent<NGUIGamePlayerBase>();
					if (player != null && (player.IsEmpty() == false && player.OnlinePlayer.number != myNumber))
					{
						Singleton<SoundManager>.I.PlaySound(1, false);
						ShowOnlineCommuView(player.OnlinePlayer, player.avatar);
					}
					break;
				}
			}
		}

		// 上記のボタンでタッチイベントが消費されていたら次は何もしない
		if (Singleton<ButtonManager>.I.hitButton != null)
			return;

		// Reached only when no button was hit.
		if (m_touchEventState != null)
		{
			var instance = m_touchEventState.HandleTouchEvent(this);
			if (instance != null)
			{
				m_touchEventState = instance;
			}
		}
	}

	protected override OnlineChatView.Param GetOnlineChatViewParam()
	{
		return new OnlineChatView.Param(m_camera2dNGUI,
		                                       GetDepthPriorityPanel(DepthPriority.Normal),
		                                       m_effectButtonParent,
		                                       m_effectChatParent,
		                                       m_effectCrapParent,
		                                       m_effectPresentParent,
		                                       m_effectHappyParent);
	}

	/// <summary>
	/// Anchors the chat bubble at the player's avatar on screen, with the pivot on the right for
	/// the local player and on the left for the opponent.
	/// </summary>
	protected override OnlineChatPosition GetOnlineChatPosition(int number)
	{
		PutterGolfPlayer player = GetPlayerFromNum(number);
		if (player == null)
			return null;

		Vector3 worldPos = player.avatar.transform.position;
		Vector3 screenPos = m_camera2dNGUI.WorldToScreenPoint(worldPos);
		return new OnlineChatPosition(screenPos, (number == myNumber) ? OnlineChatView.Pivot.Right : OnlineChatView.Pivot.Left);
	}

	/// <summary>
	/// The pivot is Left for either player.
	/// </summary>
	protected override OnlineChatPosition GetOnlineCommuPosition(int number)
	{
		PutterGolfPlayer player = GetPlayerFromNum(number);
		if (player == null)
			return null;

		Vector3 worldPos = player.avatar.transform.position;
		Vector3 screenPos = m_camera2dNGUI.WorldToScreenPoint(worldPos);
		return new OnlineChatPosition(screenPos, (number == myNumber) ? OnlineChatView.Pivot.Left : OnlineChatView.Pivot.Left);
	}

	public override Vector3 GetOnlineCommuChipOffset()
	{
		return new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// The clap stamp sits 100 px right of the local avatar or 70 px left of the opponent's.
	/// </summary>
	public override Vector3 GetOnlineCommuClapStampOffset(int toNumber)
	{
		if (toNumber == myNumber)
		{
			return new Vector3(100f, 0f, 0f);
		}
		else
		{
			return new Vector3(-70f, 0f, 0f);
		}
	}

	protected override ModelThumbnailView GetModelThumbnailView(int number)
	{
		PutterGolfPlayer player = GetPlayerFromNum(number);
		if (player == null)
			return null;

		return player.avatar;
	}


	/// <summary>
	/// Slot 0 is the local player and any other number maps to slot 1, so this never returns null.
	/// </summary>
	private PutterGolfPlayer GetPlayerFromNum(int number)
	{
		return (number == myNumber) ? m_PutterGolfPlayers[0] : m_PutterGolfPlayers[1];
	}

	/// <summary>
	/// Returns null when no filled seat has that user id; OnSyncChip then ignores the update.
	/// </summary>
	private PutterGolfPlayer GetPlayerFromUid(int uid)
	{
		return m_PutterGolfPlayers.Find(x => x.IsEmpty() == false && x.OnlinePlayer.UserId == uid);
	}

	private bool IsActiveWaiting()
	{
		return m_gameWaiting != null && m_gameWaiting.gameObject.activeSelf;
	}

	private void ShowWaiting()
	{
		// Shown when the local player joins; the shout button stays off until the start message
		// hides the panel.
		Util.GetResourceObject<GameWaiting>(ref m_gameWaiting, "Prefabs/Casino/Waiting");
		m_gameWaiting.transform.Initialize(m_parentWainting);
		m_gameWaiting.SetMessageKey("PUTTER_GOLF_WAIT_START");
		m_gameWaiting.Show();
		DeactivateShoutButton(true);
	}

	private void HideWaiting()
	{
		// Destroys the panel; the next ShowWaiting loads it again.
		if (m_gameWaiting != null)
			GameObject.Destroy(m_gameWaiting.gameObject);
		ActivateShoutButton();
	}



	private IEnumerator changeCamera()
	{
		// 動画スムーズに移行するために0.5秒ずらす
		yield return new WaitForSeconds(0.5f);

		// Runs half a second after the ball is hit: hands over from the aim camera to the
		// ball-following play camera and closes the turn timer.
		m_putterGolfCamera.gameObject.SetActive(false);
		m_playCamera.gameObject.SetActive(true);
		m_playCameraEnable = true;

		m_timer.TriggerClose();
	}

	// カメラ制御の最終処理（カメラを制御したあとにこれを実行）
	private void setCamera(bool bInit = false)
	{
		// Without bInit, the yaw points from the ball to the cup. Atan2 of the cup-to-ball offset,
		// with the cup's x and z swapped, gives the direction away from the cup, and 180 degrees
		// turns it round. A ball 5 units toward -z of the cup gives 180, plus 180 makes 360,
		// facing +z.
		if (bInit == false)
		{
			// 角度を算出
			float angle = Mathf.Atan2(m_ballChildTrans.transform.position.x - m_bottomPos.z, m_ballChildTrans.transform.position.z - m_bottomPos.x);
			m_cameraAngleY = angle * Mathf.Rad2Deg;

			// 180度回転
			m_cameraAngleY += 180.0f;
		}

		// Pitch is fixed at 1.5 degrees, and m_startRot and m_startPos record the same pose for
		// the camera.
		m_putterGolfCamera.transform.localEulerAngles = new Vector3(1.5f , m_cameraAngleY , 0.0f);
		m_putterGolfCamera.m_startRot.Set(m_putterGolfCamera.m_startRot.x , m_cameraAngleY , m_putterGolfCamera.m_startRot.z);

		// The camera sits 9 units behind the ball along the yaw and 1 unit above it; yaw 0 puts it
		// at the ball's z minus 9.
		float diffX = -9.0f * Mathf.Sin(m_cameraAngleY * Mathf.Deg2Rad);
		float diffZ = -9.0f * Mathf.Cos(m_cameraAngleY * Mathf.Deg2Rad);
		m_putterGolfCamera.transform.localPosition = new Vector3(m_ballChildTrans.transform.position.x + diffX , m_ballChildTrans.transform.position.y + 1.0f , m_ballChildTrans.transform.position.z + diffZ);
		m_putterGolfCamera.m_startPos.Set(m_ballChildTrans.transform.position.x + diffX , m_ballChildTrans.transform.position.y + 1.0f , m_ballChildTrans.transform.position.z + diffZ);
	}

	private void ChangeState(PHASE phase, bool meterDiactive = true)
	{
		// Shows the controls for the new phase and records it in m_phase, which the touch state,
		// ExecuteMessage and SendResult check. Phases without a case here only change m_phase.
		switch (phase)
		{
		case PHASE.PREPARED:
		{
			// A new aim phase allows one more SendShot.
			m_shot = false;

			if (IsMyTurn())
			{
				m_ShotButton.SetActive(true);
				m_PowerButton.SetActive(false);
				m_ImpactButton.SetActive(false);
				m_ButtonEffect.SetActive(true);
				m_PutterGolfMeter.gameObject.SetActive(true);
				m_otherTurn.Hide();
			}
			else
			{
				// On the opponent's turn only the banner changes; the local controls keep their
				// state.
				m_otherTurn.Show();
			}
		}
		break;

		case PHASE.POWER:
		{
			if (IsMyTurn())
			{
				m_ShotButton.SetActive(false);
				m_PowerButton.SetActive(true);
				m_PowerButton.collider.enabled = true;
				m_ImpactButton.SetActive(false);
				m_ButtonEffect.SetActive(true);
			}
		}
		break;

		case PHASE.IMPACT:
		{
			if (IsMyTurn())
			{
				m_ShotButton.SetActive(false);
				m_PowerButton.SetActive(false);
				m_ImpactButton.SetActive(true);
				m_ButtonEffect.SetActive(true);
			}
		}
		break;

		case PHASE.WAIT:
		{
			m_ShotButton.SetActive(false);
			// The Power collider is disabled even when the meter stays visible, so a second press
			// cannot send another shot.
			m_PowerButton.collider.enabled = false;
			m_ImpactButton.SetActive(false);
			m_ButtonEffect.SetActive(true);

			if (meterDiactive)
			{
				m_PowerButton.SetActive(false);
				m_PutterGolfMeter.Reset();
				m_PutterGolfMeter.gameObject.SetActive(false);
			}

			m_otherTurn.Hide();
		}
		break;
		}

		m_phase = phase;
	}

	private string GetGameCountText(int gameCount)
	{
		string gameText = string.Empty;
		switch (gameCount)
		{
		case 1:
		{
			gameText = Util.GetString("PUTTER_SCORE_COLUMN_FIRST");
		}
		break;

		case 2:
		{
			gameText = Util.GetString("PUTTER_SCORE_COLUMN_SECOND");
		}
		break;

		case 3:
		{
			gameText = Util.GetString("PUTTER_SCORE_COLUMN_THIRD");
		}
		break;
		}

		return gameText;
	}


	private void SetGameCountText(int gameCount)
	{
		// Index 0 holds round 1's sprite, so the count must lie between 1 and the number of
		// sprites.
		this.m_GameCountSprite.sprite2D = this.m_GameCountSprites[gameCount - 1];
	}

	private void SendShot()
	{
		// Sends the aim yaw and the meter rate scaled to 0-100, with impact 0. Nothing moves
		// locally until the server's play message comes back through the queue. A PowerRate of 0.5
		// sends 50, which PlayShot turns into a force of 12.
		if(m_shot) return;

		// 打つ角度
		float angle = m_putterGolfCamera.transform.localEulerAngles.y;
		// 打つ強さ
		float pPower = m_PutterGolfMeter.PowerRate * 100f;
		// 変化量
		float pImpact = 0;

		Singleton<WebSocketManager>.I.Send("send", "shot", "y", angle, "power", pPower, "impact", pImpact);

		m_shot = true;
	}

	// 結果送信
	private void SendResult(ResultType type)
	{
		// The result is sent only in SHOT and the phase then becomes WAIT, so a second call during
		// the same shot sends nothing. An OB followed by the end of the shot therefore reports
		// once.
		if (m_phase == PHASE.SHOT)
		{
			Singleton<WebSocketManager>.I.Send("send", "result", "type", (int)type, "pt", m_point);
			this.ChangeState(PHASE.WAIT);
		}
	}

	/// <summary>
	/// ボールの状態をサーバーに送信.
	/// </summary>
	private void SendSyncBall()
	{
		// Local position, linear velocity and angular velocity go out as nine floats.
		Vector3 pos = m_ballChildTrans.localPosition;
		Vector3 velocity = m_ballChildTrans.rigidbody.velocity;
		Vector3 angularVelocity = m_ballChildTrans.rigidbody.angularVelocity;

		Singleton<WebSocketManager>.I.Send("send", "sync",
			"px", pos.x, "py", pos.y, "pz", pos.z,
			"vx", velocity.x, "vy", velocity.y, "vz", velocity.z,
			"avx", angularVelocity.x, "avy", angularVelocity.y, "avz", angularVelocity.z);
	}

	public override void OnPlayers()
	{
		// Seats everyone already in the room, without animation.
		foreach (var onlinePlayer in this.players)
		{
			this.AddPlayer(onlinePlayer, false);
		}
	}
	
	public override void OnInPlayer(OnlinePlayer onlinePlayer)
	{
		AddPlayer(onlinePlayer);
	}
	


	private void AddPlayer(OnlinePlayer onlinePlayer, bool useAnimation = true)
	{
		// The local player takes slot 0 and sees the waiting panel. Anyone else takes slot 1,
		// closes an open web view, forces WAIT and has their name put on the other-turn banner.
		if (onlinePlayer.number == myNumber)
		{
			PutterGolfPlayer myPlayer = m_PutterGolfPlayers[0];
			myPlayer.SetPlayer(onlinePlayer);
			ShowWaiting();
		}
		else
		{
			if (WebViewPopup.isOpen)
				Singleton<WebViewPopup>.I.Close();

			ChangeState(PHASE.WAIT);
			PutterGolfPlayer yourPlayer = m_PutterGolfPlayers[1];
			yourPlayer.SetPlayer(onlinePlayer);
			m_otherTurn.SetText(Util.GetStringFormat("PUTTER_GOLF_OTHER_TURN", onlinePlayer.name));
		}
	}

	public override void OnOutPlayer(OnlinePlayer onlinePlayer)
	{
		base.OnOutPlayer(onlinePlayer);

		// Empties the seat; the slot mapping is the same as in GetPlayerFromNum.
		PutterGolfPlayer player = GetPlayerFromNum(onlinePlayer.number);
		player.SetEmpty();
	}

	private IEnumerator changePutterGolfCamera()
	{
		// 1秒後にカメラを切り替える
		yield return new WaitForSeconds(1.0f);

		this.changePutterGolfCameraFunc();
	}

	private void changePutterGolfCameraFunc() 
	{
		// Returns to the aim camera and stops the play camera from following the ball; the play
		// camera is aimed at the cup again for its next use.
		m_playCameraEnable = false;

		m_putterGolfCamera.gameObject.SetActive(true);
		m_playCamera.gameObject.SetActive(false);
		m_playCamera.SetTargetPos(new Vector3(m_bottomPos.z , m_bottomPos.y + 1.0f , m_bottomPos.x));
		m_playCamera.SetTargetAndCamera(m_ballChildTrans.transform.position , m_bottomPos , m_ballChildTrans.rigidbody.velocity.magnitude);
	}

	private void ForceStopBall(bool isKinematic = true) {
		// Unity does not apply velocity changes to kinematic bodies, so kinematic is turned off
		// before clearing. true freezes the ball again; false leaves it free for the next
		// AddForce.
		if (m_ballChildTrans.rigidbody.isKinematic) m_ballChildTrans.rigidbody.isKinematic = false;
		m_ballChildTrans.rigidbody.velocity = Vector3.zero;
		m_ballChildTrans.rigidbody.angularVelocity = Vector3.zero;
		if (isKinematic) m_ballChildTrans.rigidbody.isKinematic = isKinematic;
	}

	// カップイン
	public void CupIn()
	{
		// SE
		Singleton<SoundManager>.I.PlaySound(508, false);

		// Only marks the cup-in; the shooter's PlayShot reads it after the ball stops and sends
		// Cupin instead of Point.
		m_isCupin = true;
	}

	// OBを送信
	public void SetOB()
	{
		// Only the shooter reports the OB, with zero points. SendResult's phase change ends the
		// shot loop, and the camera returns after a second. Both clients log the map, yaw and
		// meter power.
		if (IsMyTurn())
		{
			m_point = POINT_0;

			SendResult(ResultType.OB);

			this.StartCoroutine(changePutterGolfCamera());
		}

		// どの距離でOB判定になったか
		float angle = m_putterGolfCamera.transform.localEulerAngles.y;
		// 打つ強さ
		float pPower = m_PutterGolfMeter.PowerRate * 100f;
		Singleton<CasinoApp>.I.SendUnityLog(string.Format("OnlinePutterGolf SetOB : map = {0}, angle = {1}, power = {2}", m_mapId, angle, pPower), LogType.Log);
	}

	private bool IsMyTurn()
	{
		return m_currentPlayerNum == myNumber;
	}

	public void SetPoint( int point )
	{
		// Called from outside; OnLateUpdate resets it to zero whenever the ball is 0.15 or more
		// from the cup.
		m_point = point;
	}

	protected override IEnumerator ShowGameStartEffect()
	{
		yield return StartCoroutine(PlayGameStartEffect(m_gameStartEffect, m_camera2dNGUI.transform.parent, GetDepthPriorityPanel(DepthPriority.Higher)));
	}

	protected override void OnStartLiveRanking()
	{
		base.OnStartLiveRanking();

		ShowLiveRankingEffect(m_camera2dNGUI.transform.parent, GetDepthPriorityPanel(DepthPriority.Higher));
	}

	public override void OnSyncChip(int userId, long chip) {
		// Chip updates for a user id without a seat are ignored.
		PutterGolfPlayer player = GetPlayerFromUid(userId);
		if (player != null) {
			player.SetChip(chip);
		}
	}

	public override bool OnMessage(WebSocket web, Dictionary<string, object> json)
	{
		// in is applied at once and the rest are queued for ExecuteMessage; after FINISH nothing
		// more is queued. Returns false only when the base rejects the message.
		if (base.OnMessage(web, json) == false) return false;

		if (json.ContainsKey("msg") == false || m_phase == PHASE.FINISH) return true;

		string msg = json["msg"] as string;

		switch (msg)
		{
		case "in":
			m_mapId = Util.ParseInt(json, "map", 0);
			m_reward = Util.ParseLong(json , "reward");
			m_rewardText.text = m_reward.ToString();
			break;

		case "start":
			// Records the ongoing game locally before the start is replayed.
			Singleton<LocalDataManager>.I.SetOnlineGameState(gameId, this.m_onlineGameType, this.m_roomLevel);
			EnqueueMessage(msg, json);
			break;

		case "finish":
			// ゲスト切断の場合は処理破棄してメッセージ削除
			WinType winType = (WinType)Util.ParseInt(json, "wintype", 0);
			if (winType == WinType.Disconnect)
			{
				EndOnMessage();
				m_messageQueue.Clear();
			}

			EnqueueMessage(msg, json);
			break;

		case "result":
			// A result clears the busy flag the same way, and WAIT also ends PlayShot's loop on a
			// watcher still replaying the shot.
			EndOnMessage();
			this.ChangeState(PHASE.WAIT);
			EnqueueMessage(msg, json);
			break;

		case "prepare":
		// sync is queued as well; ExecuteMessage takes it ahead of the busy check while in SHOT.
		case "play":
		case "next":
		case "sync":
			EnqueueMessage(msg, json);
			break;
		}

		return true;
	}
	private void EnqueueMessage(string msg, Dictionary<string,object> json)
	{
		// The arrival time lets ParsePrepare subtract the time a prepare spent queued from the
		// turn limit.
		m_messageQueue.Enqueue(new MessageData()
		{
			msg = msg,
			json = json,
			receiveTime = Util.launchElapsedTime,
		});
	}

	#region process Message
	/// <summary>
	/// 受け取ったメッセージを処理
	/// </summary>
	private void ExecuteMessage() {
		// Handles at most one message per frame. In SHOT, a sync at the head is consumed even
		// while a coroutine is busy so the replay gets positions; any other message waits for
		// m_isPlaying to clear. A sync at the head outside SHOT falls to the default case and is
		// dropped.
		if (!IsLoaded()|| m_messageQueue.Count == 0) return;

		if (m_phase == PHASE.SHOT) {
			switch (m_messageQueue.Peek().msg) {
			case "sync":
				ParseSync (m_messageQueue.Dequeue ().json);
				return;
			}
		}

		if (m_isPlaying) {
			return;
		}

		MessageData data = m_messageQueue.Dequeue();

		switch (data.msg)
		{
		case "start":
			this.PlayOnMessage(this.ParseStart(data.json));
			break;

		case "prepare":
			this.PlayOnMessage(this.ParsePrepare(data));
			break;

		case "play":
			this.PlayOnMessage(this.ParsePlay(data.json));
			break;

		case "result":
			this.PlayOnMessage(this.ParseResult(data.json));
			break;

		case "next":
			this.PlayOnMessage(this.ParseNext(data.json));
			break;

		case "finish":
			this.PlayOnMessage(this.ParseFinish(data.json));
			break;

		default:
			break;
		}
	}

	private void PlayOnMessage(IEnumerator coroutine)
	{
		// The flag is set before the coroutine starts, because the coroutine may run its first
		// step immediately.
		m_isPlaying = true;
		this.StartCoroutine(coroutine);
	}

	private void EndOnMessage()
	{
		m_isPlaying = false;
	}

	/// <summary>
	/// gameStartメッセージ処理
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	private IEnumerator ParseStart(Dictionary<string, object> json)
	{
		// Start hides the waiting panel, takes the bet from both seats and adds it to the total,
		// puts the first player on the upper row of the score board for 4 seconds, runs the intro
		// camera, shows the round and turn banners, and picks the aim or play camera.
		this.HideWaiting();

		this.SetGameCountText(1);
		this.m_betAmount = Util.ParseLong(json, "bet");
		this.m_TotalBetChip += m_betAmount;
		this.m_currentPlayerNum = Util.ParseInt(json, "num", 0);
		this.DisableExchange();

		foreach (PutterGolfPlayer player in m_PutterGolfPlayers)
		{
			player.ReduceChip(m_betAmount);

			if (m_currentPlayerNum == player.playerNumber)
			{
				this.m_putterGolfScoreBoard.SetUpperPlayer(player);
			}
			else
			{
				this.m_putterGolfScoreBoard.SetUnderPlayer(player);
			}
		}
		m_putterGolfScoreBoard.gameObject.SetActive(true);

		yield return new WaitForSeconds(4f);

		m_autoCamera.StartAutoCamera();
		m_putterGolfScoreBoard.gameObject.SetActive(false);
		m_flickDisp.gameObject.SetActive( false );
		while (m_autoCamera.IsEnd() == false) yield return null;

		// 手番
		string gameText = GetGameCountText(1);
		string text = Util.GetStringFormat("PUTTER_GOLF_COLOR_ROUND_TEXT", gameText);

		yield return StartCoroutine(_ShowYakuwari(text));

		foreach (PutterGolfPlayer player in m_PutterGolfPlayers)
		{
			player.SetTurnImage(m_currentPlayerNum == player.playerNumber);
		}
		yield return StartCoroutine(_ShowYakuwari(Util.GetString(m_currentPlayerNum == myNumber ? "PUTTER_GOLF_FIRST_TURN_TEXT" : "PUTTER_GOLF_SECOND_TURN_TEXT")));

		m_putterGolfCamera.gameObject.SetActive(IsMyTurn());
		m_playCameraEnable = !IsMyTurn();
		m_playCamera.gameObject.SetActive(!IsMyTurn());
		m_playCamera.SetTargetPos(new Vector3(m_bottomPos.z, m_bottomPos.y + 1.0f, m_bottomPos.x));
		m_playCamera.SetTargetAndCamera(m_ballChildTrans.transform.position, m_bottomPos, m_ballChildTrans.rigidbody.velocity.magnitude);
		m_autoCamera.gameObject.SetActive(false);

		this.EndOnMessage();
	}

	private IEnumerator _ShowYakuwari(string message)
	{
		// Shows the Yakuwari banner with the message for 3 seconds and then destroys it; callers
		// yield on it so that banners play one after another.
		var yakuwariGo = m_effectMapping.Get(EffectType.Yakuwari, 
			parent: m_camera2dNGUI.transform.parent, 
			localPosition: Vector3.back * 200);
		var yakuwari = yakuwariGo.GetComponent<Yakuwari>();
		yakuwari.SetMessage(message);
		yakuwariGo.SetActive(true);
		Singleton<SoundManager>.I.PlaySound(600, false);
		yield return new WaitForSeconds(3f);
		m_effectMapping.Destroy(EffectType.Yakuwari);
	}

	/// <summary>
	/// 手番メッセージ処理
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	private IEnumerator ParsePrepare(MessageData message)
	{
		// Prepare takes the turn number and resets the scene with Init3D. It shows the turn effect
		// or the other-turn banner for 1.2 seconds, starts the turn timer, and enters INIT so
		// OnUpdate can finish the camera handover.
		Dictionary<string, object> json = message.json;
		m_putterGolfScoreBoard.gameObject.SetActive(false);
		m_flickDisp.gameObject.SetActive( false );
		this.m_currentPlayerNum = Util.ParseInt(json, "num", 0);
		PutterGolfPlayer currentGolfPlayer = this.GetPlayerFromNum(m_currentPlayerNum);
		this.Init3D(currentGolfPlayer.OnlinePlayer.AvatarId);

		if (m_currentPlayerNum == myNumber)
		{
			Vibrate.Play();
			m_effectMapping.Show(EffectType.Anatanoban, 
				parent: m_camera2dNGUI.transform.parent, 
				localPosition: Vector3.back * 200);
			yield return new WaitForSeconds(1.2f);
			m_effectMapping.Hide(EffectType.Anatanoban);

			// The hint grows from zero width to full over a third of a second.
			if( !m_flickDispFlag ) {
				m_flickDispFlag = true;

				m_flickDisp.transform.localScale = new Vector3( 0 , 1 , 1 );
				m_flickDisp.gameObject.SetActive( true );
				iTween.ScaleTo(m_flickDisp , iTween.Hash("x" , 1f , "time" , 0.333f , "easetype" , iTween.EaseType.easeOutCubic , "islocal" , true));
			}
		}
		else
		{
			m_otherTurn.Show();
			yield return new WaitForSeconds(1.2f);
		}

		//---------------------------------------
		// カメラ更新
		//---------------------------------------

		m_timer.TriggerOpen();
		// rt is the turn time in milliseconds, counted from receipt. rt 20000 received at 100 s
		// and replayed at 103 s starts the timer at 17 s.
		float endTime = message.receiveTime + Util.ConvertMiliSecondsToSeconds(Util.ParseInt(json, "rt", 0));
		m_timer.StartTimer(endTime - Util.launchElapsedTime);

		this.ChangeState(PHASE.INIT);

		m_putterGolfCamera.gameObject.SetActive(IsMyTurn());
		m_playCamera.gameObject.SetActive(!IsMyTurn());
		this.m_playCameraEnable = !IsMyTurn();
		m_playCamera.SetTargetPos(new Vector3(m_bottomPos.z , m_bottomPos.y + 1.0f , m_bottomPos.x));
		m_playCamera.SetTargetAndCamera(m_ballChildTrans.transform.position , m_bottomPos , m_ballChildTrans.rigidbody.velocity.magnitude);

		m_putterGolfScoreBoard.gameObject.SetActive(false);

		this.EndOnMessage();
	}

	/// <summary>
	/// ショットメッセージ処理
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	private IEnumerator ParsePlay(Dictionary<string, object> json)
	{
		// Play stops the timer and clears cup-in, stale syncs and points, then replays the shot.
		// num is the shooter, so the shot counts as an enemy shot when it differs from myNumber.
		m_timer.Stop();

		m_isCupin = false;

		// キューに溜まったものを削除
		m_SyncBallQueue.Clear();

		m_point = POINT_0;

		int number = Util.ParseInt(json, "num", 0);
		float angle = Util.ParseFloat(json, "y");
		float power = Util.ParseFloat(json, "power");
		float impact = Util.ParseFloat(json, "impact");

		yield return StartCoroutine(PlayShot(angle, power, impact, number != myNumber));
		
		this.EndOnMessage();
	}

	/// <summary>
	/// ショットを再生する
	/// </summary>
	/// <param name="pAngle">打つ角度</param>
	/// <param name="pPower">打つ強さ</param>
	/// <param name="pImpact">変化量</param>
	/// <returns></returns>
	private IEnumerator PlayShot(float angle, float pPower, float pImpact, bool isEnemy = false)
	{
		// The watcher first goes to PREPARED and turns the aim camera to the shooter's yaw over
		// m_syncTimeSpan; the character and arrow follow that yaw in OnLateUpdate.
		if (isEnemy)
		{
			this.ChangeState(PHASE.PREPARED);

			Transform cameraTrans = putterGolfCamera.transform;
			Vector3 fromLocalEulerAngles = cameraTrans.localEulerAngles;
			Vector3 toLocalEulerAngles = new Vector3(fromLocalEulerAngles.x, angle, fromLocalEulerAngles.z);
			float span = m_syncTimeSpan;
			Action<float> action = (value) =>
			{
				cameraTrans.localEulerAngles = Vector3.Lerp(fromLocalEulerAngles, toLocalEulerAngles, value);
			};

			Util.TweenValueTo(gameObject, 0f, 1f, span, action);

			yield return new WaitForSeconds(m_syncTimeSpan);
		}

		// From SHOT on, a result or OB that moves the phase elsewhere ends the loops below.
		this.ChangeState(PHASE.SHOT);

		// The ball is hit 0.7 seconds after the swing starts.
		m_charaObj[currentCharaNo].Swing();

		yield return new WaitForSeconds(0.7f);

		m_PowerButton.SetActive(false);
		m_PutterGolfMeter.Reset();
		m_PutterGolfMeter.gameObject.SetActive(false);

		// SE
		Singleton<SoundManager>.I.PlaySound(509, false);

		// キャラクター触るな(全員)
		m_arrowParentObj.gameObject.SetActive(false);

		// Power 50 becomes a force of 12. SendShot sends impact 0, which gives curve 0, so rad is
		// just the yaw. Yaw 0 pushes along +z and yaw 90 along +x.
		float rad = angle * Mathf.Deg2Rad;
		float power = m_shotPowerMax * (pPower / 100f);	// 0-100を0-24に

		float curve = -pImpact;

		// altだと1度/1まで
		// 0.125度 / 1 
		rad = (curve * 0.125f * Mathf.Deg2Rad) + rad;

		// The body is left dynamic for the force, and rotation is unfrozen so the ball can roll.
		ForceStopBall(false);
		m_ballChildTrans.rigidbody.freezeRotation = false;
		m_ballChildTrans.rigidbody.AddForce(new Vector3(power * Mathf.Sin(rad) , 0.0f, power * Mathf.Cos(rad)));
		// Waiting one physics step lets the force act before the speed check, which would
		// otherwise see a ball at rest.
		yield return new WaitForFixedUpdate();

		// 打ったら0.5秒後にカメラを切り替える
		this.StartCoroutine(changeCamera());

		StageDataModel model = m_StageDataList[m_mapId];
		Vector3 cup = m_stageCupPos[model.StageName];

		// Squared so it can be compared with sqrMagnitude; with the default 1 the loop runs while
		// the speed is above 1.
		float shotFinishThreshold = Mathf.Pow(m_ShotFinishThreshold, 2);
		float lastSyncTime = Time.time;
		Rigidbody ballRigidbody = m_ballChildTrans.rigidbody;
		
		// 力を表現するカーブ処理
		// 抜け指の量に分けて加算する:
		int curveAddNum = (int)Mathf.Abs(curve) * 2;
		float addCurveRatio = 0.04f / curveAddNum;
		while (m_phase == PHASE.SHOT && shotFinishThreshold < ballRigidbody.velocity.sqrMagnitude)
		{
			// カップとの距離が一定以下ならば速度をゆっくりにして入りやすくする
			Vector2 vec = new Vector2(cup.z - m_ballChildTrans.position.x, cup.x - m_ballChildTrans.position.z);
			float direction = vec.magnitude;
			// Inside m_cupRevDirection, horizontal speed and any upward speed are scaled by
			// m_cupRevVec on every step while falling speed is kept; a horizontal speed of 2.0
			// drops to 0.05 after one step.
			if (direction <= m_cupRevDirection)
			{
				float velocityY = ballRigidbody.velocity.y;
				if (velocityY > 0f)
				{
					velocityY *= m_cupRevVec;
				}
				ballRigidbody.velocity = new Vector3(ballRigidbody.velocity.x * m_cupRevVec, velocityY, ballRigidbody.velocity.z * m_cupRevVec);
			}
			else
			{
				// カーブを徐々に加える
				if (curveAddNum > 8)
				{
					float add = (curve > 0f) ? -90f : 90f;
					ballRigidbody.AddForce(new Vector3(power * Mathf.Sin(rad + add) * addCurveRatio, 0.0f, power * Mathf.Cos(rad + add) * addCurveRatio));
					curveAddNum--;
				}
			}

			yield return new WaitForFixedUpdate();

			// 規定時間ごとに座標を同期する
			if (m_syncTimeSpan <= (Time.time - lastSyncTime))
			{
				if (isEnemy == false)
				{
					SendSyncBall();

					lastSyncTime = Time.time;
				}
				else if (0 < m_SyncBallQueue.Count)
				{
					SyncBallDataModel syncModel = m_SyncBallQueue.Dequeue();
					ballRigidbody.velocity = syncModel.Velocity;
					ballRigidbody.angularVelocity = syncModel.AngularVelocity;
					m_ballChildTrans.localPosition = syncModel.LocalPosition;
					lastSyncTime = Time.time;
				}
			}
		}

		// shotの終了処理
		if (m_phase == PHASE.SHOT)
		{
			// 敵での処理はここでとめる
			if (isEnemy == false)
			{
				// The shooter sends a sync every span until at least two have gone out and the
				// speed is under 0.01, stopping after six. It then waits one more span, freezes
				// the ball, and sends the resting state before the result.
				int count = 0;
				int breakCount = 6;

				while (count < 2 || Mathf.Pow(0.01f, 2) < ballRigidbody.velocity.sqrMagnitude)
				{
					float waitTime = m_syncTimeSpan - (Time.time - lastSyncTime);
					if (0 < waitTime)
					{
						yield return new WaitForSeconds(waitTime);
					}

					SendSyncBall();
					lastSyncTime = Time.time;

					if (breakCount <= ++count) break;
				}

				yield return new WaitForSeconds(m_syncTimeSpan);

				this.ForceStopBall(true);

				SendSyncBall();

				if (m_isCupin)
				{
					this.SendResult(ResultType.Cupin);
				}
				else
				{
					this.SendResult(ResultType.Point);
				}
			}
			else
			{
				// The watcher keeps applying queued states until its ball reads zero speed, which
				// happens when a state with zero velocity and zero angular velocity freezes it and
				// sets WAIT. Moving states farther than m_validSyncMagnitude from the local ball
				// are skipped and do not move it.
				while (ballRigidbody.velocity.sqrMagnitude != 0)
				{
					float span = m_syncTimeSpan - (Time.time - lastSyncTime);
					float min = Util.OneFrameTime;
					// Waits between one frame and one span, so an overdue sync is checked on the
					// next frame.
					float waitTime = Mathf.Clamp(span, min, m_syncTimeSpan);
					yield return new WaitForSeconds(waitTime);

					if (m_SyncBallQueue.Count == 0)
						continue;

					SyncBallDataModel syncModel = m_SyncBallQueue.Dequeue();

					if (syncModel.Velocity != Vector3.zero || syncModel.AngularVelocity != Vector3.zero)
					{
						float sqrMagnitude = (syncModel.LocalPosition - m_ballChildTrans.localPosition).sqrMagnitude;

						if (Mathf.Pow(m_validSyncMagnitude, 2) < sqrMagnitude) continue;

						ballRigidbody.velocity = syncModel.Velocity;
						ballRigidbody.angularVelocity = syncModel.AngularVelocity;
					}
					else
					{
						ForceStopBall(true);
						this.ChangeState(PHASE.WAIT);
					}

					m_ballChildTrans.localPosition = syncModel.LocalPosition;
					lastSyncTime = Time.time;
				}
			}
		}

		// 打ち終わったら1秒後にカメラを切り替える
		this.StartCoroutine(changePutterGolfCamera());
	}

	/// <summary>
	/// result:メッセージ処理
	/// プレイヤーのscore情報に加算すると共にpointで他コントローラー側で使う値を変える
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	private IEnumerator ParseResult(Dictionary<string, object> json)
	{
		// Result stops the turn timer, records the shot on the player's panel and plays the effect
		// for the type and points. It returns the watcher to the aim camera at once, and after 4
		// seconds shows the result on the score board.
		this.ChangeState(PHASE.WAIT);
		m_timer.Stop();
		m_timer.TriggerClose();
		m_flickDisp.gameObject.SetActive( false );

		int number = Util.ParseInt(json, "num", 0);
		ResultType type = (ResultType)Util.ParseInt(json, "type", 0);
		int point = Util.ParseInt(json, "pt", 0);

		PutterGolfPlayer player = GetPlayerFromNum(number);

		player.SetResult(type, point);

		// Every ResultType branch reassigns this; a type outside the enum keeps Cupin.
		EffectType effectType = EffectType.Cupin;
		switch (type)
		{
		case ResultType.Cupin:
			Singleton<SoundManager>.I.NormalizePlaySound(329, 0.2f, 1.8f);

			effectType = EffectType.Cupin;

			if (currentCharaNo < m_charaObj.Length)
				m_charaObj[currentCharaNo].Success();
			break;

		case ResultType.Point:
		case ResultType.OB:
			switch (point)
			{
			case POINT_50:
				Singleton<SoundManager>.I.NormalizePlaySound(300, 0.2f, 1.8f);
				effectType = EffectType.Score50;
				break;
			case POINT_30:
				Singleton<SoundManager>.I.NormalizePlaySound(300, 0.2f, 1.8f);
				effectType = EffectType.Score30;
				break;
			case POINT_10:
				Singleton<SoundManager>.I.NormalizePlaySound(300, 0.2f, 1.8f);
				effectType = EffectType.Score10;
				break;
			default:
			// default sits with POINT_0, so any point value not listed plays the zero effect.
			case POINT_0:
				Singleton<SoundManager>.I.NormalizePlaySound(326, 0.2f, 1.8f);
				effectType = EffectType.Score0;
				break;
			}

			if (currentCharaNo < m_charaObj.Length)
			{
				// 50 points plays Failure2 and every other value plays Failure, for both Point and
				// OB.
				if (point != POINT_50)
				{
					m_charaObj[currentCharaNo].Failure();
				}
				else
				{
					m_charaObj[currentCharaNo].Failure2();
				}
			}
			break;

		case ResultType.TimeUp:
			Singleton<SoundManager>.I.NormalizePlaySound(326, 0.2f, 1.8f);

			effectType = EffectType.TimeUp;

			if (currentCharaNo < m_charaObj.Length)
				m_charaObj[currentCharaNo].Failure();
			break;
		}

		m_effectMapping.Show(effectType, 
			parent: m_camera2dNGUI.transform.parent, 
			localPosition: Vector3.back * 200);

		if (IsMyTurn() == false)
			this.changePutterGolfCameraFunc();

		yield return new WaitForSeconds(4f);
		m_effectMapping.Destroy(effectType);

		m_putterGolfScoreBoard.gameObject.SetActive(true);
		m_putterGolfScoreBoard.SetResult(number, type, point);

		this.EndOnMessage();
	}

	/// <summary>
	/// next:メッセージ処理
	/// 次のゲームへの遷移
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	private IEnumerator ParseNext(Dictionary<string, object> json)
	{
		// Next switches to the stage and round count from the message and resets the scene. gc
		// must lie between 1 and 3 for the sprite and label lookups.
		m_mapId = Util.ParseInt(json, "map", 0);

		this.m_currentGameCount = Util.ParseInt(json, "gc", 0);
		SetGameCountText(m_currentGameCount);
		this.m_putterGolfScoreBoard.SetGameCount(this.m_currentGameCount);
		m_putterGolfScoreBoard.gameObject.SetActive(false);

		Init3D(0);
		// Both characters stay hidden until the next prepare's Init3D shows the current one.
		m_charaObj[0].gameObject.SetActive(false);
		m_charaObj[1].gameObject.SetActive(false);

		// 次のゲーム開始時のTimerと手番表示
		string gameText = GetGameCountText(this.m_currentGameCount);
		string text = Util.GetStringFormat("PUTTER_GOLF_COLOR_ROUND_TEXT", gameText);

		yield return StartCoroutine(_ShowYakuwari(text));
		m_putterGolfScoreBoard.gameObject.SetActive(false);

		this.EndOnMessage();
	}

	/// <summary>
	/// finish:メッセージの処理
	/// </summary>
	/// <param name="json"></param>
	/// <returns></returns>
	private IEnumerator ParseFinish(Dictionary<string, object> json)
	{
		// FINISH also makes OnMessage ignore every later message. The outcome is a draw, a win or
		// a loss depending on isDraw and on whether myNumber is a key of winPlayers. A draw or win
		// adds the reward to the total; the outcome is then shown, each winner's panel is paid,
		// rankings refresh and continuing is offered.
		this.ChangeState(PHASE.FINISH);

		bool isDraw = false;

		// Stays Draw when isDraw is true or winPlayers is absent.
		EffectType effectType = EffectType.Draw;

		if (json.ContainsKey("isDraw"))
		{
			isDraw = Convert.ToBoolean(json["isDraw"]);
		}

		Dictionary<string, object> winPlayers = new Dictionary<string, object>();
		if (json.ContainsKey("winPlayers"))
		{
			winPlayers = json["winPlayers"] as Dictionary<string, object>;

			if (isDraw == false)
			{
				string myNumberStr = myNumber.ToString();
				effectType = winPlayers.Keys.Any(x => x == myNumberStr) ? EffectType.Win : EffectType.Lose;
			}
		}

		long reward = Util.ParseLong(json , "reward");

		// A reward of 1000 on a draw adds 1000 to m_TotalWinChip, as a win does; a loss adds
		// nothing.
		switch (effectType)
		{
		case EffectType.Draw:
		case EffectType.Win:
			m_TotalWinChip += reward;
			break;
		}

		m_timer.Stop();

		yield return new WaitForSeconds(2f);
		m_putterGolfScoreBoard.gameObject.SetActive(false);
		
		m_winChipLabel.text = Util.FormatNumber(reward);

		WinType winType = (WinType)Util.ParseInt(json, "wintype" , 0);

		switch (winType)
		{
		case WinType.None:
			if (effectType == EffectType.Win)
			{
				// winStreak maps player numbers, as strings, to counts; a missing entry gives 0.
				int winStreakCount = 0;
				if(json.ContainsKey("winStreak"))
				{
					Dictionary<string, object> winStreakDic = json["winStreak"] as Dictionary<string, object>;

					winStreakCount = Util.ParseInt(winStreakDic, myNumber.ToString(), 0);
				}

				var winStreakEffect = m_effectMapping.Get(effectType, 
					parent: m_camera2dNGUI.transform.parent,
					localScale: Vector3.one,
					localPosition: Vector3.back * 200).GetComponent<WinStreakEffect>();

				winStreakEffect.Show(winStreakCount, true, true);

				this.SetTimeOut(0.5f, () =>
				{
					m_winChipLabel.gameObject.SetActive(true);
					Util.PlayAnimation(m_winChipLabel.animation);

					this.SetTimeOut(1.5f, () =>
						m_winChipLabel.gameObject.SetActive(false)
					);
				});
			}
			else
			{
				m_effectMapping.Show(effectType,
					parent: m_camera2dNGUI.transform.parent,
					localPosition: Vector3.back * 200);

				if (effectType == EffectType.Lose)
				{
					Singleton<SoundManager>.I.NormalizePlaySound(521, 0.2f, 1.8f);
				}
				else
				{
					Singleton<SoundManager>.I.NormalizePlaySound(73, 0.2f, 1.8f);

					// On a draw the win chip label appears half a second later and hides 0.95
					// seconds after that.
					this.SetTimeOut(0.5f, () =>
					{
						m_winChipLabel.gameObject.SetActive(true);
						Util.PlayAnimation(m_winChipLabel.animation);

						this.SetTimeOut(0.95f, () =>
							m_winChipLabel.gameObject.SetActive(false)
						);
					});
				}
			}

			yield return new WaitForSeconds(2f);

			// Every listed winner's panel is credited with the reward and shows a tooltip.
			foreach (string strNumber in winPlayers.Keys)
			{
				int number = Convert.ToInt32(strNumber);
				ShowToolTip(number, reward);
			}

			yield return new WaitForSeconds(2f);

			m_effectMapping.HideAll();
			break;

		case WinType.Disconnect:
			// After a disconnect the winners are paid at once, and the continue decision waits
			// until the popup is closed, so the shared check below is skipped.
			foreach (string strNumber in winPlayers.Keys)
			{
				int number = Convert.ToInt32(strNumber);
				ShowToolTip(number, reward);
			}

			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("PUTTER_TEXT_DISSCONNECT"),
				() =>
				{
					if (OneGameEnd(true, json) == false)
					{
						ConfirmContinue();
					}
				}
			);

			break;
		}

		// Exchange, disabled at the start, is enabled again, and rankings refresh before the
		// continue prompt.
		this.EnableExchange();

		gameRankingView.RefleshPanelRanking();
		gameRankingView.RefleshListViewRankingAfterGame();

		if (IsOpenOnlineChat() == true)
		{
			OnlineChatListView.Close();
		}

		if (winType != WinType.Disconnect && OneGameEnd(true, json) == false)
		{
			ConfirmContinue();
		}

		this.EndOnMessage();
	}

	private void ShowToolTip(int playerNumber, long reward)
	{
		// チップを付与
		PutterGolfPlayer player = GetPlayerFromNum(playerNumber);
		// Credits the reward to the player's panel and shows a chip tooltip 20 px below the
		// avatar, 50 px to the right for the local player and 50 px to the left for the opponent.
		// The tooltip destroys itself when its callback runs.
		if (player == null)
			return;

		player.AddChip(reward);

		// トゥールチップ表示
		NGUIToolTip toolTip = null;
		Util.GetResourceObject<NGUIToolTip>(ref toolTip, "prefabs/casino/ToolTip");
		toolTip.transform.Initialize(GetDepthPriorityPanel(DepthPriority.Normal).cachedTransform);
		Vector3 pos = m_camera2dNGUI.WorldToScreenPoint(player.avatar.transform.position);
		pos.x += (playerNumber == myNumber) ? 50 : -50;
		pos.y -= 20;
		toolTip.ShowChips(m_camera2dNGUI, pos, reward, () => GameObject.Destroy(toolTip.gameObject));
	}
	#endregion


	/// <summary>
	/// Turn phases held in m_phase. SHOT, PREPARED and FINISH gate sync intake, touch aiming and
	/// message intake.
	/// </summary>
	private enum PHASE
	{
		IDLE,
		INIT,
		WAIT,
		PREPARED,
		POWER,
		IMPACT,
		SHOT,
		CAMERA,
		RESULT,
		OB,
		FINISH,
	}

	/// <summary>
	/// Indexes m_physicMaterials, so the array order must match.
	/// </summary>
	private enum PHYSICS_TYPE
	{
		GREEN,
		WALL,
		FLAG,
	}

	[System.Serializable]
	private class SyncBallDataModel
	{
		public Vector3 LocalPosition;
		public Vector3 Velocity;
		public Vector3 AngularVelocity;
	}

	[System.Serializable]
	private class StageDataModel
	{
		public int Id;
		public string StageName = string.Empty;
		public Vector3 LocalPosition;
		public Vector3 LocalEulerAngles;
	}

	/// <summary>
	/// Touch handling state; a non-null return value replaces the current state.
	/// </summary>
	private interface TouchEventState
	{
		TouchEventState HandleTouchEvent(OnlinePutterGolfController ctrl);
	}
	/// <summary>
	/// Passes input to the camera only on the local turn in PREPARED and hides the flick hint once
	/// the camera moves. It returns null, so it stays installed.
	/// </summary>
	private class DefaultTouchEventState : SimpleSingleton<DefaultTouchEventState>, TouchEventState
	{
		public TouchEventState HandleTouchEvent(OnlinePutterGolfController ctrl)
		{
			if (ctrl.IsMyTurn() &&
				ctrl.m_phase == PHASE.PREPARED)
			{
				ctrl.putterGolfCamera.HandleEvent();

				if (ctrl.putterGolfCamera.cameraMoveFlag)
				{
					ctrl.m_flickDisp.gameObject.SetActive( false );
				}
			}

			return null;
		}
	}

	/// <summary>
	/// One queued server message, with its arrival time on the launchElapsedTime clock.
	/// </summary>
	private class MessageData
	{
		public string msg;
		public Dictionary<string, object> json;
		public float receiveTime;
	}

}
