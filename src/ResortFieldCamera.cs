/*
 * Drives a field camera rig from touch or mouse input. A small state machine (Began, slide, pinch,
 * disabled) advances when HandleEvent and LateUpdate run: one-finger drags become XZ panning, and
 * two-finger or Fire2 gestures become field-of-view zoom or X tilt. Positions passed through
 * RoundCameraPosition are clamped in Z and X, and Y is always derived from Z along a quadratic
 * Bezier curve. After release, Update keeps decaying slide and tilt speeds frame by frame, and
 * optional smoothing spreads drag movement over several frames. iTween-based focus and move
 * helpers animate position, tilt and field of view toward a world point, while Update keeps the
 * cloud aligned with the main camera through the background camera.
 */
using UnityEngine;
using System;
using System.Collections;

public class ResortFieldCamera : MonoBehaviour
{
	// カメラ
	[SerializeField]
	private Camera m_camera;
	// レイ用カメラ
	[SerializeField]
	private Camera m_rayCamera;
	// バックグラウンドカメラ
	[SerializeField]
	private Camera m_backgroundCamera;
	// 登場カメラ
	[SerializeField]
	private AnimatorHelper m_startFieldCameraAnimator;
	// 遠景バックグラウンドのルートオブジェクト
	[SerializeField]
	private Transform	m_bgFarRoot;
	// バックグラウンドスクロール調整
	[SerializeField]
	private float		m_backgroundPosOffsetY = 0.0f;
	// ピンチカメラのトランスフォーム
	[SerializeField]
	private Transform	m_pinchCameraTransform;

	// 登場演出を再生済みかどうか
	private static bool s_playedStartFieldCameraAnimation = false;

	// バックグラウンドスタートポジション
	private Vector3		m_bgResortFarStartPosition;	
	// カメラスタートポジション
	private Vector3		m_cameraStartPosition;

	// ピンチ有効かどうか
	[SerializeField]
	private bool m_pinchEnabled = true;

	// カメラ移動制限X最小値
	[SerializeField]
	private float 		m_moveLimitMinX;
	// カメラ移動制限X最大値
	[SerializeField]
	private float 		m_moveLimitMaxX;
	// カメラ移動制限Y最大値
	[SerializeField]
	private float		m_moveLimitMaxY;
	// カメラ移動制限Y最小値
	[SerializeField]
	private float		m_moveLimitMinY;
	// カメラ移動制限Z最大値
	[SerializeField]
	private float 		m_moveLimitMaxZ;
	// カメラ移動制限Z最小値
	[SerializeField]
	private float 		m_moveLimitMinZ;

	// カメラ移動値のベジェ補正をするラインのZ値
	[SerializeField]
	private float 		m_moveLimitRelayZ;

	// ベジェ調整係数
	[SerializeField]
	private float 		m_bezierY1 = 10.65f;
	/// <summary>
	/// Middle control value of the height curve in RoundCameraPosition; it enters the formula
	/// squared, so its sign has no effect.
	/// </summary>
	[SerializeField]
	private float 		m_bezierY2 = 1.0f;
	/// <summary>
	/// End control value of the height curve, used cubed; at its default of zero the curve reaches
	/// height zero when the Bezier parameter is 1.
	/// </summary>
	[SerializeField]
	private float 		m_bezierY3;
	
	// カメラ角度制限X最小値
	[SerializeField]
	private float		m_moveRotateMinX;
	// カメラ角度制限X最大値
	[SerializeField]
	private float		m_moveRotateMaxX;
	
	// カメラ視野角制限値計算係数
	[SerializeField]
	private float		m_fieldOfViewMin = 12.5f;
	/// <summary>
	/// Upper field-of-view bound, and also the value that ResetFieldOfView and FocusResortPosition
	/// return to. With both bounds left at 12.5, pinch zoom cannot change the field of view.
	/// </summary>
	[SerializeField]
	private float		m_fieldOfViewMax = 12.5f;
	
	// カメラ視野角制限の変化率
	[SerializeField]
	private float		m_fieldOfViewAddValueRate = 1.0f;

	// レイが地面に当たらないときのスクリーンZ値
	[SerializeField]
	private float		m_cameraScreenZ = 30.0f;

	// ピンチによる位置移動のブレンド係数
	[SerializeField]
	private float		m_pinchPower = 30.0f;
	// タッチによるカメラ移動の速度
	[SerializeField]
	private float		m_movePower;
	
	// カメラ角度とタッチスピードの係数
	[SerializeField]
	private float		m_moveRotatePower;

	// カメラ移動と視野角の割合ライン
	[SerializeField]
	private float		m_zoomLimit;

	// カメラ移動するかどうか
	[SerializeField]
	private bool 		m_cameraSlideFlag;
	// カメラ角度を変更するかどうか
	[SerializeField]
	private bool 		m_cameraRotateFlag;
	
	// 移動前ベクトル
	[SerializeField]
	private Vector2 m_beforeVec = new Vector2(0, 0);
	// 移動前回転速度
	[SerializeField]
	private float m_beforeRotateXSpeed = 0;

	// ※カメラの移動制限値をバックグラウンドとクラウドにも連動させる処理
	// バックグラウンドとクラウドの移動制限値
	[SerializeField]
	private float m_moveLimitBackgroundX;
	[SerializeField]
	private float m_moveLimitBackgroundY;
	
	// クラウドオブジェクト
	[SerializeField]
	private GameObject m_cloud;
	[SerializeField]
	private float m_moveLimitCloudY;
	
	// 太陽と月の移動制限
	[SerializeField]
	private float m_moveLimitSunY;

	// ピンチインアウト発動するカメラの調整値
	[SerializeField]
	private float m_startCameraUpDownValue = 0.01f;
	/// <summary>
	/// Pinch tilt starts once vertical finger movement reaches m_startCameraUpDownValue. It ends
	/// only when movement is at or below this value and the distance change is also within its end
	/// value in the same frame.
	/// </summary>
	[SerializeField]
	private float m_endCameraUpDownValue = 0.01f;

	// ピンチインアウトによるカメラ移動
	[SerializeField]
	private float m_startPinchInOutDistValue = 0.01f;
	/// <summary>
	/// Zoom begins once the frame's change in finger distance reaches the start value; the same
	/// start/end pairing as the tilt thresholds keeps small jitter from toggling the gesture.
	/// </summary>
	[SerializeField]
	private float m_endPinchInOutDistValue = 0.01f;

	// カメラの最少移動量
	[SerializeField]
	private float m_pinchAdjustMin = 0.01f;
	// カメラの最大移動量
	[SerializeField]
	private float m_pinchAdjustMax = 0.2f;

	// カメラのスライドの割合
	[SerializeField]
	private float m_slideAdjustRateMinX = 0.01f;
	/// <summary>
	/// The X slide rates are blended by GetPosLerpRate of the camera Z, so the inertial X step per
	/// unit of beforeVec lies between the Min and Max values.
	/// </summary>
	[SerializeField]
	private float m_slideAdjustRateMaxX = 0.1f;

	/// <summary>
	/// Z counterparts of the X slide rates, applied to beforeVec.y, which holds the world Z of the
	/// last drag step.
	/// </summary>
	[SerializeField]
	private float m_slideAdjustRateMinZ = 0.02f;
	[SerializeField]
	private float m_slideAdjustRateMaxZ = 0.1f;

	// 方向指定の割合調整
	[SerializeField]
	private Vector3 m_pinchCameraDirection;
	/// <summary>
	/// Filled in Awake with x 0, z 1 and y equal to the sine of the negated camera pitch; a pitch
	/// of 30 degrees gives y = -0.5.
	/// </summary>
	[SerializeField]
	private Vector3 m_cameraDirection;

	// フォーカス調整
	[SerializeField]
	private float m_focusCameraAdjustZRate = 1.5f;
	/// <summary>
	/// FocusResortPosition pulls its target back in Z by (height * m_focusCameraAdjustZRate) raised
	/// to this power; with the defaults, a height of 2 gives 3 cubed, which is 27 units.
	/// </summary>
	[SerializeField]
	private float m_focusCameraAdjustZPow = 3.0f;

	// タッチステートインターフェース
	public interface TouchEventStateInterface
	{
		/// <summary>
		/// Returns the next state, or null to keep the current one; HandleEvent and LateUpdate
		/// replace the state only on a non-null result.
		/// </summary>
		TouchEventStateInterface HandleTouchEvent(ResortFieldCamera fieldCamera);
		/// <summary>
		/// Read by isMoving, which treats every state except Began as moving.
		/// </summary>
		TouchEventState GetState();
		// 遅延処理制御用
		TouchEventStateInterface LateHandleTouchEvent(ResortFieldCamera fieldCamera);
	}
	// タッチステート
	[SerializeField]
	protected TouchEventStateInterface m_touchEventState;
	// タッチステート列挙
	public enum TouchEventState
	{
		/// <summary>
		/// Idle, waiting for a press.
		/// </summary>
		Began,
		/// <summary>
		/// Two fingers or Fire2 held, used for zoom or tilt.
		/// </summary>
		MovedPinch,
		/// <summary>
		/// One finger or a mouse drag, used for panning.
		/// </summary>
		MovedSlide,
		/// <summary>
		/// Input is ignored until SetDisable(false) is called.
		/// </summary>
		Disable
	}

	// ベジェ制御実行数値
	[SerializeField]
	private float m_bezierTime;

	// フォーカス位置調整
	public enum FocusPoint
	{
		Low,	// 地面
		High,	// チャンネル開始の構図
		Sky,	// スキル使用時の空
		Middle	// 中間
	}

	// 強制制御
	private bool m_forceMove = false;

	// フォーカス完了時のデリゲート
	private Action m_completeFocusResortPositionDelegate;
	
	// 移動ポイントを遅らせる値
	private Vector3 m_activeMoveDistance = Vector3.zero;
	/// <summary>
	/// Fraction of the remaining smoothed distance that Update applies per frame when m_seemCam is
	/// on. At 0.1 the camera moves 10% of what remains and keeps 90% for later frames.
	/// </summary>
	private float m_cameraMotionWeight = 0.1f;
	private float m_cameraMotionWeightForCoin = 16.0f;

	// カメラ移動を滑らかにするかどうか
	public bool m_seemCam = true;

	// カメラが3Dのカメラ
	public Camera camera3d
	{
		get { return m_camera;	}
	}

	public Camera rayCamera
	{
		get { return m_rayCamera; }
	}

	// バックグラウンドカメラ
	public Camera backgroundCamera
	{
		get { return m_backgroundCamera; }
	}
	
	public float MoveLimitMinZ
	{
		get { return m_moveLimitMinZ; }
	}
	
	public float movePower
	{
		get { return m_movePower; }
	}

	public bool pinchEnabled
	{
		get { return m_pinchEnabled; }
		set { m_pinchEnabled = value; }
	}

	/// <summary>
	/// Zeroing the pinch transform also removes its effect on the Z limits, which
	/// RoundCameraPosition shifts by that transform's local z and y.
	/// </summary>
	public void DeactivePinchCamera()
	{
		m_pinchEnabled = false;
		m_pinchCameraTransform.transform.localPosition = Vector3.zero;
	}

	public bool cameraSlideFlag
	{
		get { return m_cameraSlideFlag; }
		set { m_cameraSlideFlag = value; }
	}

	public Vector2 beforeVec
	{
		get { return m_beforeVec; }
		set { m_beforeVec = value; }
	}
	
	public GameObject cloud
	{
		set { m_cloud = value; }
	}

	/// <summary>
	/// A null state counts as not moving, and Disable counts as moving, because only Began yields
	/// false.
	/// </summary>
	public bool isMoving {
		get {
			// タップしている最中では移動中と判断
			if( null == m_touchEventState ) {
				return false;
			}
			return false == (m_touchEventState.GetState() == TouchEventState.Began);
		}
	}

	public bool IsPlayingStartFieldCameraAnimation()
	{
		return m_startFieldCameraAnimator.IsAnimatorActive();
	}
	
	// Use this for initialization
	void Awake()
	{
		m_beforeRotateXSpeed = 0;
		m_cameraSlideFlag = false;
		m_cameraRotateFlag = false;

		// スタートポジション
		m_cameraStartPosition = m_camera.transform.position;
		
		// カメラ方向
		m_pinchCameraDirection = m_camera.transform.TransformDirection( Vector3.forward );

		// カメラ制御
		m_cameraDirection.x = 0;
		m_cameraDirection.y = (float)System.Math.Sin( -m_camera.transform.eulerAngles.x * Mathf.PI / 180 );
		m_cameraDirection.z = 1f;
		
		// カメラ制限処理を通してカメラ位置コントロール
		UpdateCameraPosition( transform.localPosition );
		
		// タッチ開始状態
		m_touchEventState = SimpleSingleton<BeganTouchEventState>.I;
	}

	public void InitStartFieldCamera()
	{
		// The flag is static, so the entrance animation is armed at most once across all
		// instances; later calls return at once.
		if( true == s_playedStartFieldCameraAnimation ) {
			return;
		}

		// The trigger starts the animation, but speed 0 holds it still until PlayStartFieldCamera
		// sets speed 1. While the animator reports active, HandleEvent ignores input.
		m_startFieldCameraAnimator.SetTrigger( "Start" );
		m_startFieldCameraAnimator.SetSpeed( 0.0f );
		s_playedStartFieldCameraAnimation = true;
	}

	public void PlayStartFieldCamera()
	{
		if( m_startFieldCameraAnimator.IsAnimatorActive() ) {
			m_startFieldCameraAnimator.SetSpeed( 1.0f );
		}
	}

	/// <summary>
	/// Two or more touches, or the Fire2 button when testing with a mouse, select the pinch path;
	/// otherwise the slide path applies.
	/// </summary>
	private static bool IsPinchInTrigger()
	{
		// ピンチトリガー
		return 2 <= Input.touchCount || Input.GetButton( "Fire2" );
	}

	public void RefreshZoomInOut( float diffDist )
	{
		// Spreading fingers (positive diffDist) narrows the field of view. For example, fov 15
		// with rate 1 and diffDist 0.2 gives 14.8, which is then clamped into [m_fieldOfViewMin,
		// m_fieldOfViewMax].
		float fov = m_camera.fieldOfView;
		// 視野を変更させる
		fov += -diffDist * m_fieldOfViewAddValueRate;
		// 視野が範囲を超えないように制御
		fov = Mathf.Max( Mathf.Min( fov, m_fieldOfViewMax ), m_fieldOfViewMin );
		m_camera.fieldOfView = fov;
	}
	
	public void ResetFieldOfView()
	{
		m_camera.fieldOfView = m_fieldOfViewMax;
	}
	
	// タッチスクリーンの座標をワールド座標に変換
	public Vector3 ScreenToWorldPos( Vector3 screenPos )
	{
		// レイ用のカメラを使用してワールドポイントをレイキャストする
		Ray ray = m_rayCamera.ScreenPointToRay(screenPos);
		RaycastHit hit;
		// On a ground hit, the screen depth becomes the Z distance from the ray camera to the hit
		// point, so ScreenToWorldPoint lands at the hit's Z. With no hit, the fixed
		// m_cameraScreenZ depth is used.
		if( Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, 65536) ) {	// 65536は地面のレイヤー
			screenPos.z = hit.point.z - m_rayCamera.transform.position.z;
		} else {
			screenPos.z = m_cameraScreenZ;
		}
		
		Vector3 worldPos = m_rayCamera.ScreenToWorldPoint(screenPos);
		
		return worldPos;
	}
	
	// タッチスクリーンの座標をビューポイントに変換
	public Vector3 ScreenToViewportPos( Vector3 screenPos )
	{
		return m_rayCamera.ScreenToViewportPoint(screenPos);
	}

	// カメラ移動と回転をOFFにする
	public void SetDisable( bool disable )
	{
		// Both branches assign the new state directly, so a gesture in progress is dropped without
		// its release handling and no inertia is started.
		if( disable ){
			// 操作を無効
			m_touchEventState = SimpleSingleton<DisableTouchEventState>.I;
		} else {
			// 操作を可能に
			m_touchEventState = SimpleSingleton<BeganTouchEventState>.I;
		}
	}
	
	// ハンドリング
	public void HandleEvent()
	{
		// 開始演出中はスルー
		if( m_startFieldCameraAnimator.IsAnimatorActive() ) {
			return;
		}

		// カメラステータスを更新
		if( null != m_touchEventState ) {
			// Update does not call HandleEvent, so the owner must call it each frame; release
			// checks also run in LateUpdate.
			TouchEventStateInterface state = m_touchEventState.HandleTouchEvent(this);
			if( null != state ) m_touchEventState = state;
		}
		
	}

	private void RoundCameraPosition( ref Vector3 pos )
	{
		// The Z limits move with the pinch transform: its local z lowers the minimum by 20% of
		// that value, and its local y raises the maximum by seven times that value, so a local y
		// of 0.5 adds 3.5.
		float min_z = m_moveLimitMinZ - (m_pinchCameraTransform.localPosition.z * 0.2f);
		float max_z = m_moveLimitMaxZ + (m_pinchCameraTransform.localPosition.y * 7f);
		pos.z = Mathf.Max( min_z, Mathf.Min( max_z, pos.z ) );
		// ベジェ制御
		float dif1 = pos.z - m_moveLimitRelayZ;
		// The Bezier parameter is not clamped to 0..1. For example, with minZ 0, maxZ 100 and
		// relay 20, pos.z 70 gives dif1 50 and t 0.5.
		m_bezierTime = (dif1 - m_moveLimitMinZ) / (m_moveLimitMaxZ - m_moveLimitMinZ);
		// Quadratic Bezier in t with control values Y1, Y2 squared and Y3 cubed. With defaults
		// 10.65, 1 and 0 at t 0.5 it gives 0.25*10.65 + 0.5 + 0 = 3.1625; the incoming pos.y is
		// always overwritten.
		pos.y = (1 - m_bezierTime) * (1 - m_bezierTime) * m_bezierY1 + 2 * (1 - m_bezierTime) * m_bezierTime * (m_bezierY2 * m_bezierY2) + m_bezierTime * m_bezierTime * (m_bezierY3 * m_bezierY3 * m_bezierY3);
		
		// The X range narrows by twice the height on each side, so a higher camera pans less
		// sideways; limits of -10..10 at height 3 become -4..4.
		float MoveLimitMinX = m_moveLimitMinX + (pos.y * 2f);
		float MoveLimitMaxX = m_moveLimitMaxX - (pos.y * 2f);

		pos.x = Mathf.Max(MoveLimitMinX, Mathf.Min( MoveLimitMaxX, pos.x));
	}

	public void UpdateCameraPosition( Vector3 pos )
	{
		// Clamping comes before assignment, so this path never writes an out-of-range position to
		// the transform.
		RoundCameraPosition( ref pos );
		transform.localPosition = pos;
	}

	// 背景とクラウドの位置を更新
	private void UpdateExtObjPositions()
	{
		// スクリーン座標に補正してから背景があるポイントにカメラを表示させる
		Vector3 pos = m_bgFarRoot.position;
		// Taking the camera's X keeps the cloud horizontally in step with the camera, while Y and
		// Z come from the far background root.
		pos.x = m_camera.transform.position.x;
		
		// Projecting through the main camera and back through the background camera places the
		// cloud where the far root appears on screen. m_cloud must be assigned, because this runs
		// every Update.
		Vector3 bg_screen_pos = m_camera.WorldToScreenPoint( pos );
		Vector3 bg_world_pos = m_backgroundCamera.ScreenToWorldPoint( bg_screen_pos );
		
		bg_world_pos.y += m_backgroundPosOffsetY;
		m_cloud.transform.position = bg_world_pos;
	}

	private float GetPosLerpRate( float z )
	{
		// When z is at or past the relay line, the relay Z value itself is returned as the rate.
		// Below that line, the rate grows linearly toward the minimum Z and is capped at 1; for
		// example, relay 20, minZ 0 and z 10 give 0.5.
		float lerpRate = m_moveLimitRelayZ;
		if( z < m_moveLimitRelayZ ) {
			// 座標調整を行う割合を算出
			lerpRate = (z - m_moveLimitRelayZ) / (m_moveLimitMinZ - m_moveLimitRelayZ);
			lerpRate = Mathf.Min( lerpRate, 1.0f );
		}

		return lerpRate;
	}

	// カメラスライド
	private void UpdateCameraSlide()
	{
		// A zero vector means no drag step was recorded since the last slide Init.
		if (m_beforeVec == Vector2.zero) {
			m_cameraSlideFlag = false;
			return;
		}
		// 0.01以下になったらスローダウン終了
		if ( Mathf.Abs(m_beforeVec.x) <= 0.01f && Mathf.Abs(m_beforeVec.y) <= 0.01f ) {
			m_beforeVec = Vector2.zero;
			m_cameraSlideFlag = false;
			return;
		}
		
		// If the direction lies within about 11.5 degrees of an axis (dot product above 0.98), the
		// minor component is zeroed so the glide runs straight along that axis.
		Vector2 tmpBeforeVecAxis = m_beforeVec.normalized;
		float adjustVecx = Vector2.Dot( tmpBeforeVecAxis, Vector2.right );
		float adjustVecy = Vector2.Dot( tmpBeforeVecAxis, Vector2.up );
		// 内積調整
		if ( Mathf.Abs( adjustVecx ) > 0.98f ) {
			m_beforeVec.y = 0;
		}
		if ( Mathf.Abs( adjustVecy ) > 0.98f ) {
			m_beforeVec.x = 0;
		}
		
		// マイナスならプラス値にする
		float conf_adjustVecx = Mathf.Abs(m_beforeVec.x * 0.1f);
		float conf_adjustVecy = Mathf.Abs(m_beforeVec.y * 0.1f);
		// マイナスならマイナス足していく
		m_beforeVec.x += m_beforeVec.x > 0 ? -conf_adjustVecx : conf_adjustVecx;
		m_beforeVec.y += m_beforeVec.y > 0 ? -conf_adjustVecy : conf_adjustVecy;

		Vector3 diff = transform.localPosition;
			
		// Subtracting beforeVec continues the camera in the same direction as the last drag step,
		// which was also subtracted from the position.
		float lerpRate = GetPosLerpRate(diff.z);
		diff.x -= m_beforeVec.x * Mathf.Lerp(m_slideAdjustRateMinX, m_slideAdjustRateMaxX, lerpRate);
		diff.z -= m_beforeVec.y * Mathf.Lerp(m_slideAdjustRateMinZ, m_slideAdjustRateMaxZ, lerpRate);
		
		UpdateCameraPosition(diff);
	}
	
	// カメラ回転
	private void UpdateCameraRotate()
	{
		// Tilt inertia decays by the same factor of 0.9 per frame and stops, clearing its flag,
		// once the speed lies within float.Epsilon of zero.
		if (-float.Epsilon <= m_beforeRotateXSpeed && m_beforeRotateXSpeed <= float.Epsilon) {
			m_beforeRotateXSpeed = 0;
			m_cameraRotateFlag = false;
			return;
		}

		// マイナスならプラス値にする
		float conf_adjustVecRotateY = Mathf.Abs(m_beforeRotateXSpeed * 0.1f);
		// マイナスならマイナス足していく
		m_beforeRotateXSpeed += m_beforeRotateXSpeed > 0 ? -conf_adjustVecRotateY : conf_adjustVecRotateY;
		UpdateCameraRotate( m_beforeRotateXSpeed );
	}
	
	private float RoundRotateX( float rotateX )
	{
		return Mathf.Max( Mathf.Min( rotateX, m_moveRotateMaxX ), m_moveRotateMinX );
	}
	
	public void UpdateCameraRotate( float addRotateX )
	{
		// Tilt is applied to m_camera's transform, while position is applied to this object's
		// transform.
		Vector3 diff = m_camera.transform.localEulerAngles;
		diff.x = RoundRotateX( diff.x + addRotateX );
		m_camera.transform.localEulerAngles = diff;
	}
	
	void Update()
	{
		// 回転の減速処理
		if( m_cameraRotateFlag ) UpdateCameraRotate();

		// The cloud follows every frame, including during the entrance animation and iTween moves.
		UpdateExtObjPositions();

		// With smoothing on, drag deltas queued in m_activeMoveDistance are applied here, and
		// UpdateCameraSlide runs only when m_seemCam is off.
		if( m_seemCam ) {
			if( m_activeMoveDistance != Vector3.zero ) {
				// Each frame subtracts 10% of what remains, so a remaining 1.0 shrinks to 0.9,
				// then 0.81, and is dropped after 44 frames, once below 0.01.
				UpdateCameraPosition( transform.localPosition - m_activeMoveDistance * m_cameraMotionWeight);
				m_activeMoveDistance *= 1.0f - m_cameraMotionWeight;
				if( m_activeMoveDistance.magnitude < 0.01f ) {
					m_activeMoveDistance = Vector3.zero;
				}
			}
		} else {
			// スライド（引っ張る）操作が終了した段階でスライド処理が存在していたら反映
			if( m_cameraSlideFlag ) UpdateCameraSlide();
		}
	}

	void LateUpdate()
	{
		// カメラステータスを更新 遅延更新を見る
		if( null != m_touchEventState ) {
			// Late handling lets the pinch and slide states detect a release after all Update
			// calls in the same frame, return to Began and start inertia.
			TouchEventStateInterface state = m_touchEventState.LateHandleTouchEvent(this);
			if( null != state ) m_touchEventState = state;
		}
	}
	
	public bool IsForceMove()
	{
		return m_forceMove;
	}
	
	// 制限
	IEnumerator waitForceMove( float waitTime, float addTime )
	{
		// The force-move flag stays set for the tween time plus addTime; with the default addTime
		// and a 0.5 second move this is 2.5 seconds.
		yield return new WaitForSeconds(waitTime + addTime);
		m_forceMove = false;
	}
	
	// 地点をフォーカスさせる
	public float FocusResortPosition( Vector3 pos, float viewPointX = 0.5f, float viewPointY = 0.5f, Action completeDelegate = null, FocusPoint focusPoint = FocusPoint.Low, bool forceMove = false, float addTime = 2.0f, float focusTime = -1 )
	{
		// アニメーション発動中なら終息
		iTween.Stop( gameObject );
		
		// pos2water points from the camera through the viewport point. Scaling it by the height
		// difference over its own Y gives posMix, where that line meets the plane y = pos.y, and
		// posDiff is the shift that brings pos under that viewport point.
		Vector3 pos1water = m_camera.transform.position;
		Vector3 pos2water = m_camera.ViewportToWorldPoint(new Vector3( viewPointX, viewPointY, 1.0f )) - pos1water;
		Vector3 posMix = pos1water + (pos2water * (pos.y - pos1water.y) / pos2water.y);
		Vector3 posDiff = pos - posMix;

		Vector3 focusResortPos = transform.localPosition + posDiff;
		
		// 真ん中のZ位置に設定
		focusResortPos.z = pos.z;
		
		float rotateX = m_moveRotateMaxX;
		// A Low request for a raised point (y of 1 or more) is handled as Middle, so it uses the
		// minimum tilt.
		if( focusPoint == FocusPoint.Low && pos.y >= 1 ) {
			focusPoint = FocusPoint.Middle;
		}
		switch( focusPoint ) {
			case FocusPoint.Low: 
				rotateX = m_moveRotateMaxX;
				break;
			case FocusPoint.Middle: 
				rotateX = m_moveRotateMinX;
				break;
			case FocusPoint.High: 
				// High and Sky pull the target back 40 and 100 units in Z before the limits apply.
				focusResortPos.z -= 40;
				rotateX = m_moveRotateMinX;
				break;
			case FocusPoint.Sky: 
				focusResortPos.z -= 100;
				rotateX = m_moveRotateMinX;
				break;
		}
		
		// 移動制限
		RoundCameraPosition( ref focusResortPos );
		
		// The first rounding makes the pull-back use the curve height at the clamped Z. The second
		// rounding brings the result back inside the limits and recomputes the height for the new
		// Z.
		focusResortPos.z -= Mathf.Pow( focusResortPos.y * m_focusCameraAdjustZRate, m_focusCameraAdjustZPow );
		
		RoundCameraPosition( ref focusResortPos );

		// アニメーションの期間を制限
		// 移動量が小さければ移動待機時間も小さくなる
		float time = focusTime;
		if( focusTime < 0 ) {
			// The default duration is 0.05 seconds per unit of shift, capped at 0.5, so a shift of
			// 4 gives 0.2 seconds. The duration is returned so callers can wait for it.
			time = Mathf.Min( 0.5f, posDiff.magnitude * 0.05f );
		}
		// 完了デリゲート設定
		m_completeFocusResortPositionDelegate = completeDelegate;
		// iTween calls oncomplete and onupdate handlers by method name on this GameObject, so
		// CompleteFocusResortPosition, UpdateRotateXHandler and UpdateFieldOfViewHandler must keep
		// their names. All three tweens share one duration and ease.
		iTween.MoveTo( gameObject, iTween.Hash( "position", focusResortPos, "time", time, "islocal", true, "oncomplete", "CompleteFocusResortPosition", "easetype", iTween.EaseType.easeOutCirc ) );
		
		// X方向（角度戻し)
		iTween.ValueTo( gameObject, iTween.Hash( "from", m_camera.transform.localEulerAngles.x, "to", rotateX, "time", time, "onupdate", "UpdateRotateXHandler", "easetype", iTween.EaseType.easeOutCirc ) );

		// 視野角を戻す
		iTween.ValueTo( gameObject, iTween.Hash( "from", m_camera.fieldOfView, "to", m_fieldOfViewMax, "time", time, "onupdate", "UpdateFieldOfViewHandler", "easetype", iTween.EaseType.easeOutCirc ) );
		
		// Passing forceMove false clears at once any flag left set by an earlier focus.
		m_forceMove = forceMove;
		if( m_forceMove ) StartCoroutine(waitForceMove( time, addTime ));

		return time;
	}
	
	// 視野角更新
	private void UpdateFieldOfViewHandler( float fieldOfView )
	{
		m_camera.fieldOfView = fieldOfView;
	}
	
	// 角度更新
	private void UpdateRotateXHandler( float value )
	{
		SetDeirectLocalRotateX( value );
	}
	
	// ITween完了
	private void CompleteFocusResortPosition()
	{
		// The delegate is cleared after running, so it fires at most once per focus request; a
		// later FocusResortPosition replaces a delegate that has not fired.
		if( null != m_completeFocusResortPositionDelegate ) {
			m_completeFocusResortPositionDelegate();
			m_completeFocusResortPositionDelegate = null;
		}
	}
	
	// ITweenをストップするためのもの
	private void StopITween()
	{
		// Runs the pending completion first, then calls iTween.Stop() with no arguments, which
		// stops tweens on every object, not only this one.
		CompleteFocusResortPosition();
		iTween.Stop();
	}
	
	// 移動
	public void MoveResortPosition( Vector3 pos, float viewPointX = 0.5f, float viewPointY = 0.5f )
	{
		Vector3 pos1water = m_camera.transform.position;
		// Uses the same viewport projection as FocusResortPosition, but writes the position at
		// once without RoundCameraPosition and aims one unit short of pos.z.
		Vector3 pos2water = m_camera.ViewportToWorldPoint(new Vector3( viewPointX, viewPointY, 1 )) - pos1water;
		Vector3 posMix = pos1water + (pos2water * (pos.y - pos1water.y) / pos2water.y);
		Vector3 posDiff = pos - posMix;

		Vector3 nowLocalPos = transform.localPosition;

		Vector3 fposition = transform.localPosition + posDiff;
		// 寄る感じに移動させたい
		fposition.z = pos.z - 1;
		
		// 加算値制限
		Vector3 length = fposition - nowLocalPos;
		// The step per call is limited to length 2.
		if( length.sqrMagnitude > 4 ) {
			// For example, a wanted shift of (3, 0, 4), whose length is 5, becomes (1.2, 0, 1.6).
			fposition = nowLocalPos + length.normalized * 2;
		}
		
		transform.localPosition = fposition;
	}
	
	public void AddPosX( float addX )
	{
		// RoundCameraPosition also recomputes Y from Z and narrows X by height, so the final X can
		// differ from the requested value.
		Vector3 local_position = gameObject.transform.localPosition;
		local_position.x += addX;

		RoundCameraPosition( ref local_position );
		gameObject.transform.localPosition = local_position;
	}

	public void SetDeirectWorldPosXZ( float x, float z, float time = 0f )
	{
		Vector3 world_position = transform.position;

		world_position.x = x;
		world_position.z = z;
		// The world position becomes local by subtracting only the parent's world position. Y is
		// carried over from the current position but then replaced by the curve.
		world_position -= transform.parent.position;

		RoundCameraPosition( ref world_position );
		
		// A time of exactly 0 moves the camera at once; any other value tweens with ease-out to
		// the already clamped target.
		if( 0 == time ) {
			gameObject.transform.localPosition = world_position;
			return;
		}

		iTween.MoveTo( gameObject, iTween.Hash( "position", world_position, "time", time, "islocal", true, "easetype", iTween.EaseType.easeOutCirc ) );
	}
	
	public void SetDeirectLocalPosXZ( float x, float z, float time )
	{
		Vector3 pos = transform.localPosition;

		pos.x = x;
		pos.z = z;
		
		RoundCameraPosition( ref pos );
		
		if( 0 == time ) {
			gameObject.transform.localPosition = pos;
			return;
		}
		
		iTween.MoveTo( gameObject, iTween.Hash( "position", pos, "time", time, "islocal", true, "easetype", iTween.EaseType.easeOutCirc ) );
	}
	
	public void SetLocalRotateXMin()
	{
		SetDeirectLocalRotateX( m_moveRotateMinX );
	}
	
	public void SetLocalRotateXMax()
	{
		SetDeirectLocalRotateX( m_moveRotateMaxX );
	}
	
	public void MoveLocalRotateXMax( float time = 0.5f )
	{
		// Uses the same onupdate handler as the focus tweens, so the tilt is written through
		// SetDeirectLocalRotateX.
		iTween.ValueTo( gameObject, iTween.Hash( "from", m_camera.transform.localEulerAngles.x, "to", m_moveRotateMaxX, "time", time, "onupdate", "UpdateRotateXHandler", "easetype", iTween.EaseType.easeOutCirc ) );
	}

	public void SetDeirectLocalRotateX( float rotX )
	{
		// Writes the pitch unclamped; only UpdateCameraRotate applies RoundRotateX.
		Vector3 tmp = m_camera.transform.localEulerAngles;
		tmp.x = rotX;
		m_camera.transform.localEulerAngles = tmp;
	}
	
	// 指定したターゲットポイント方向へカメラを移動させる
	public void MoveCameraToTarget( Vector3 targetVec )
	{
		// Stored as current minus target because Update subtracts it, so the camera eases toward
		// targetVec. Any pending smoothed movement is replaced.
		m_activeMoveDistance = transform.localPosition - targetVec;
	}
	
	// 指定した値だけカメラを移動させる
	public void MoveCameraByValue( Vector3 valueVec )
	{
		// Update subtracts this value gradually, so the camera ends up moved by minus valueVec.
		m_activeMoveDistance = valueVec;
	}
	
	//
	// 以下状態クラス
	//
	private class BeganTouchEventState : SimpleSingleton<BeganTouchEventState>, TouchEventStateInterface
	{
		public TouchEventState GetState() { return TouchEventState.Began; }
		
		public TouchEventStateInterface HandleTouchEvent( ResortFieldCamera fieldCamera )
		{
			// On the single-touch path, a touch or mouse press starts panning and uses the press
			// point as the anchor.
			if( IsPinchInTrigger() == false ) {
				TouchPhase phase = TouchPhase.Canceled;
				Vector3 beforePos = Vector3.zero;
				if( 0 < Input.touchCount ) {
					phase = Input.GetTouch(0).phase;
					beforePos = Input.GetTouch(0).position;
				} else {
					// モバイルでもマウス操作確認ができるように
					if( Input.GetMouseButton( 0 ) || Input.GetMouseButtonDown( 0 ) ) {
						phase = TouchPhase.Began;
					}
					beforePos = Input.mousePosition;
				}
				
				// タッチの移動フェーズが発生する前にズームインアクションが発生すると後の移行処理が失敗する
				if( phase == TouchPhase.Began || phase == TouchPhase.Moved ) {
					return SimpleSingleton<MovedSlideTouchEventState>.I.Init(fieldCamera, beforePos);
				}
			} else {
				TouchPhase phase = TouchPhase.Canceled;
				Vector3 beforePos1 = Vector3.zero;
				Vector3 beforePos2 = Vector3.zero;
				// With a real second touch, a pinch starts if either finger began or moved. With
				// the mouse, the screen centre is used as the first finger position and the cursor
				// as the second.
				if(1 < Input.touchCount) {
					if( Input.GetTouch(0).phase == TouchPhase.Began ||
					    Input.GetTouch(1).phase == TouchPhase.Began ||
					    Input.GetTouch(0).phase == TouchPhase.Moved ||
					    Input.GetTouch(1).phase == TouchPhase.Moved ) {
						phase = TouchPhase.Began;
					}
					beforePos1 = Input.GetTouch(0).position;
					beforePos2 = Input.GetTouch(1).position;
				} else {
					// モバイルでもマウス操作確認ができるように
					if( Input.GetMouseButton( 0 ) || Input.GetMouseButtonDown( 0 ) ) {
						phase = TouchPhase.Began;
					}
					beforePos1 = new Vector3( (Screen.width / 2f), (Screen.height / 2f) );
					beforePos2 = Input.mousePosition;
				}
				if (phase == TouchPhase.Began) {
					return SimpleSingleton<MovedPinchTouchEventState>.I.Init(fieldCamera, beforePos1, beforePos2);
				}
			}
			return null;
		}
		
		public TouchEventStateInterface LateHandleTouchEvent( ResortFieldCamera fieldCamera )
		{
			return null;
		}
	}
	private class MovedPinchTouchEventState : SimpleSingleton<MovedPinchTouchEventState>, TouchEventStateInterface
	{
		/// <summary>
		/// Finger distance and the two vertical viewport positions from the previous frame; each
		/// frame's deltas are measured against them.
		/// </summary>
		private float m_beforeDist;
		private float m_beforePos1;
		private float m_beforePos2;
		/// <summary>
		/// The zoom and tilt flags lock each other out: whichever starts first blocks the other
		/// until both movements fall within their end thresholds.
		/// </summary>
		private bool m_cameraPinchInOutFlag;
		private bool m_cameraRotateFlag;
		
		public TouchEventState GetState() { return TouchEventState.MovedPinch; }
		
		public TouchEventStateInterface Init(ResortFieldCamera fieldCamera, Vector3 touchPos1, Vector3 touchPos2)
		{
			Vector3 viewPort1 = fieldCamera.ScreenToViewportPos (touchPos1);
			Vector3 viewPort2 = fieldCamera.ScreenToViewportPos (touchPos2);

			m_beforePos1 = viewPort1.y;
			m_beforePos2 = viewPort2.y;
			m_beforeDist = Vector3.Distance ( viewPort1, viewPort2 );
			m_cameraPinchInOutFlag = false;
			// Starting a pinch clears slide and tilt inertia, so the camera stops gliding.
			fieldCamera.beforeVec = new Vector2(0, 0);
			fieldCamera.m_beforeRotateXSpeed = 0;
			m_cameraRotateFlag = false;
			return this;
		}
		
		public TouchEventStateInterface TouchPhaseEnded( ResortFieldCamera fieldCamera )
		{
			// ピンチインアウト
			if( m_cameraRotateFlag ) {
				// Tilt inertia resumes only if this gesture actually tilted.
				fieldCamera.m_cameraRotateFlag = true;
			}
			
			// ムーブ中のタップはムーブスローダウン可
			fieldCamera.cameraSlideFlag = true;
			
			return SimpleSingleton<BeganTouchEventState>.I;
		}
		
		public TouchEventStateInterface HandleTouchEvent( ResortFieldCamera fieldCamera )
		{
			TouchPhase phase = TouchPhase.Canceled;
			Vector3 touchPos1 = Vector3.zero;
			Vector3 touchPos2 = Vector3.zero;
			
			// When fewer than two touches remain, the Began logic runs, so a remaining finger can
			// continue as a slide in the same frame; otherwise the state returns to Began.
			if( IsPinchInTrigger() == false ) {
				TouchEventStateInterface state = SimpleSingleton<BeganTouchEventState>.I.HandleTouchEvent(fieldCamera);
				if( null != state ) return state;
				
				// ムーブ中のタップはムーブスローダウン可
				fieldCamera.cameraSlideFlag = true;

				return SimpleSingleton<BeganTouchEventState>.I;
			}
		
			if ( 0 < Input.touchCount ) {
				if( Input.GetTouch(0).phase == TouchPhase.Ended ||
				   Input.GetTouch(1).phase == TouchPhase.Ended ) {
					phase = TouchPhase.Ended;
				} else if( Input.GetTouch(0).phase == TouchPhase.Moved ||
				          Input.GetTouch(1).phase == TouchPhase.Moved ) {
					phase = TouchPhase.Moved;
				}
				touchPos1 = Input.GetTouch(0).position;
				touchPos2 = Input.GetTouch(1).position;
			} else {
				// モバイルでもマウス操作確認ができるように
				if( Input.GetMouseButton( 0 ) ) {
					phase = TouchPhase.Moved;
				} else if( Input.GetMouseButtonUp( 0 ) ) {
					phase = TouchPhase.Ended;
				}
				touchPos1 = new Vector3( (Screen.width / 2f), (Screen.height / 2f) );
				touchPos2 = Input.mousePosition;
			}
			
			switch (phase) {
			case TouchPhase.Moved:
				// ピンチインアウト
				Vector3 currentVector1 = fieldCamera.ScreenToViewportPos(touchPos1);
				Vector3 currentVector2 = fieldCamera.ScreenToViewportPos(touchPos2);
				float currentDist = Vector3.Distance(currentVector1, currentVector2) ;
				// Positive when the fingers spread; RefreshZoomInOut turns that into a narrower
				// field of view.
				float diffDist = currentDist - m_beforeDist;
				
				// ピンチアウト（間の距離が遠くなると大きくズームアウト
				if( m_cameraPinchInOutFlag || Mathf.Abs(diffDist) >= fieldCamera.m_startPinchInOutDistValue ) {
					if( m_cameraRotateFlag == false ) {
						m_cameraPinchInOutFlag = true;
						
						fieldCamera.RefreshZoomInOut( diffDist );
						// 必ず実行
						m_beforeDist = Vector3.Distance(fieldCamera.ScreenToViewportPos(touchPos1), fieldCamera.ScreenToViewportPos(touchPos2));
						currentVector1 = fieldCamera.ScreenToViewportPos(touchPos1);
						currentVector2 = fieldCamera.ScreenToViewportPos(touchPos2);
					}
				}
				
				// ピンチアウト (縦方向移動)
				float afterPinchCurPos1 = currentVector1.y;
				float afterPinchCurPos2 = currentVector2.y;
				
				float upDownValue1 = afterPinchCurPos1 - m_beforePos1;
				float upDownValue2 = afterPinchCurPos2 - m_beforePos2;
				// The finger that moved more vertically sets the tilt; for example, deltas of 0.02
				// and -0.05 give -0.05.
				float upDownValue = upDownValue2;
				
				if (Mathf.Abs(upDownValue1) > Mathf.Abs(upDownValue2)) {
					upDownValue = upDownValue1;
				}
				
				float rotateX = 0;
				if( Mathf.Abs(upDownValue) >= fieldCamera.m_startCameraUpDownValue || m_cameraRotateFlag ) {
					if( m_cameraPinchInOutFlag == false ) {
						// The tilt per frame is the viewport delta divided by m_moveRotatePower,
						// and it is saved as the speed for inertia after release.
						rotateX = upDownValue / fieldCamera.m_moveRotatePower;
						m_cameraRotateFlag = true;
						
						fieldCamera.UpdateCameraRotate(rotateX);
						fieldCamera.m_beforeRotateXSpeed = rotateX;
						
						// 値更新
						currentDist = Vector3.Distance(currentVector1, currentVector2) ;
						diffDist = currentDist - m_beforeDist;
					}
				}
				
				// ピンチを止めるかどうかを決める処理
				if( Mathf.Abs(upDownValue) <= fieldCamera.m_endCameraUpDownValue && Mathf.Abs(diffDist) <= fieldCamera.m_endPinchInOutDistValue ) {
					m_cameraRotateFlag = false;
					m_cameraPinchInOutFlag = false;
				}
				
				// 再取得
				m_beforeDist = Vector3.Distance(fieldCamera.ScreenToViewportPos(touchPos1), fieldCamera.ScreenToViewportPos(touchPos2));
				m_beforePos1 = fieldCamera.ScreenToViewportPos(touchPos1).y;
				m_beforePos2 = fieldCamera.ScreenToViewportPos(touchPos2).y;
				break;
			case TouchPhase.Ended:
				return TouchPhaseEnded(fieldCamera);
			}
			
			return null;
		}

		public TouchEventStateInterface LateHandleTouchEvent( ResortFieldCamera fieldCamera )
		{
			// Ends the pinch on a mouse release, or when fewer than two touches remain and Fire2
			// is not held.
			if( Input.GetMouseButtonUp( 0 ) || IsPinchInTrigger() == false ) {
				return TouchPhaseEnded(fieldCamera);
			}
			return null;
		}
	}

	private class MovedSlideTouchEventState : SimpleSingleton<MovedSlideTouchEventState>, TouchEventStateInterface
	{
		private Vector3 m_beforePos;
		private bool m_cameraMoveFlag;
		private bool m_cameraRotateFlag;
		
		public TouchEventState GetState() { return TouchEventState.MovedSlide; }
		
		public TouchEventStateInterface Init(ResortFieldCamera fieldCamera, Vector3 beforeScreenPos)
		{
			// The anchor is a world point on the ground, so panning keeps that ground point under
			// the finger.
			m_beforePos = fieldCamera.ScreenToWorldPos (beforeScreenPos);
			m_cameraMoveFlag = false;
			m_cameraRotateFlag = false;
			
			fieldCamera.cameraSlideFlag = false;
			fieldCamera.beforeVec = new Vector2(0, 0);
			fieldCamera.m_beforeRotateXSpeed = 0;
			return this;
		}
		
		public TouchEventStateInterface HandleTouchEvent( ResortFieldCamera fieldCamera )
		{
			// A second finger or Fire2 reruns the Began logic, which switches to a pinch when the
			// pinch conditions hold.
			if (IsPinchInTrigger()) {
				TouchEventStateInterface state = SimpleSingleton<BeganTouchEventState>.I.HandleTouchEvent(fieldCamera);
				if( null != state ) return state;
				
				// ムーブ中のタップはムーブスローダウン可
				fieldCamera.cameraSlideFlag = true;
				return SimpleSingleton<BeganTouchEventState>.I;
			}
				
			TouchPhase phase = TouchPhase.Canceled;
			Vector3 touchPos = Vector3.zero;
			if( 0 < Input.touchCount ) {
				phase = Input.GetTouch(0).phase;
				touchPos = Input.GetTouch(0).position;
			} else {
				
				// モバイルでもマウス操作確認ができるように
				if( Input.GetMouseButton( 0 ) ) {
					phase = TouchPhase.Moved;
				}
				if( Input.GetMouseButtonUp( 0 ) ) {
					phase = TouchPhase.Ended;
				}
				touchPos = Input.mousePosition;
			}
			
			switch ( phase ) {
			case TouchPhase.Moved:
				Vector3 currentPos = fieldCamera.ScreenToWorldPos (touchPos);
				Vector3 moveVec = currentPos - m_beforePos;
				
				// Dragging starts only after the anchor moves more than 0.1 world units in X or Z;
				// once started, every movement is applied, however small.
				if (Mathf.Abs (moveVec.x) > 0.1f || Mathf.Abs (moveVec.z) > 0.1f || m_cameraMoveFlag) {
					m_cameraMoveFlag = true;
					
					Vector3 local = fieldCamera.transform.localPosition;
					
					// Subtracting the world delta moves the camera opposite to the drag.
					local.x -= moveVec.x;
					local.z -= moveVec.z;
					
					if( false == fieldCamera.m_seemCam ) {
						fieldCamera.UpdateCameraPosition( local );
					} else {
						// With smoothing, twice the delta is queued and Update subtracts it
						// gradually, so the camera ends up moving about twice the finger's world
						// distance.
						fieldCamera.m_activeMoveDistance += (moveVec * 2);
					}
					
					// The anchor is resampled each Moved frame, so moveVec is always a per-frame
					// delta.
					m_beforePos = fieldCamera.ScreenToWorldPos (touchPos);
					
					// The last per-frame delta in world X and Z becomes the inertia vector for
					// UpdateCameraSlide.
					fieldCamera.beforeVec = new Vector2(moveVec.x, moveVec.z);
				}
				break;
				
			case TouchPhase.Ended:
				return TouchPhaseEnded(fieldCamera);
				
			}
			return null;
		}
		
		public TouchEventStateInterface TouchPhaseEnded( ResortFieldCamera fieldCamera )
		{
			// The state is left only when a mouse-button-up occurs in that frame; otherwise null
			// keeps the slide active.
			if( Input.GetMouseButtonUp( 0 ) ) {
				// ムーブ中のタップはムーブスローダウン可
				if( m_cameraMoveFlag ) fieldCamera.cameraSlideFlag = true;
				if( m_cameraRotateFlag ) fieldCamera.m_cameraRotateFlag = true;
				
				return SimpleSingleton<BeganTouchEventState>.I;
			}
			return null;
		}

		public TouchEventStateInterface LateHandleTouchEvent( ResortFieldCamera fieldCamera )
		{
			if( Input.GetMouseButtonUp( 0 ) ) {
				return TouchPhaseEnded(fieldCamera);
			}
			return null;
		}
	}
	
	private class DisableTouchEventState : SimpleSingleton<DisableTouchEventState>, TouchEventStateInterface
	{
		public TouchEventState GetState() { return TouchEventState.Disable; }

		/// <summary>
		/// Both handlers return null, so input stays disabled until SetDisable(false) replaces the
		/// state.
		/// </summary>
		public TouchEventStateInterface HandleTouchEvent( ResortFieldCamera fieldCamera )
		{
			return null;
		}

		public TouchEventStateInterface LateHandleTouchEvent( ResortFieldCamera fieldCamera )
		{
			return null;
		}
	}
}
