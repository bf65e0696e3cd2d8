using UnityEngine;

/// <summary>
/// カメラ制御.
/// </summary>
public class PutterGolfCamera : MonoBehaviour {
	//カメラ.
	[SerializeField]
	private Camera m_camera;
	/// <summary>
	/// カメラを取得.
	/// </summary>
	/// <value>The main camera.</value>
	public Camera mainCamera {
		get { return m_camera; }
	}
	//Rayカメラ.
	[SerializeField]
	private Camera m_rayCamera;
	/// <summary>
	/// Rayカメラを取得.
	/// </summary>
	public Camera rayCamera {
		get { return m_rayCamera; }
	}
	/// <summary>
	/// タッチ状態.
	/// </summary>
	public enum State
	{
		Ready,
		Began,
		Slide,
	}
	/// <summary>
	/// State値取得.
	/// </summary>
	private State m_state;
	/// <summary>
	/// 移動速度.
	/// </summary>
	[SerializeField]
	private float m_speed = 0.02f;
	/// <summary>
	/// 背景に合わせるための類似カメラ.
	/// </summary>
	[SerializeField]
	private Transform m_bgView;
	/// <summary>
	/// 最終カメラ位置を保持するための変数.
	/// </summary>
	private Vector3 m_beforePos;
	/// <summary>
	/// タッチ時間を保持.
	/// </summary>
	private float m_touchTimer;
	/// <summary>
	/// 二本指の判定で使用.
	/// </summary>
	private float m_beforeDist;
	/// <summary>
	/// カメラズームの最大値.
	/// </summary>
	[SerializeField]
	private float m_viewSizeMax;
	/// <summary>
	/// カメラズームの最小値.
	/// </summary>
	[SerializeField]
	private float m_viewSizeMin;
	/// <summary>
	/// 上下スクロール可能角度下を保持.
	/// </summary>
	[SerializeField]
	public float m_rotYMin;
	/// <summary>
	/// 上下スクロール可能角度上を保持.
	/// </summary>
	[SerializeField]
	public float m_rotYMax;
	/// <summary>
	/// 左右スクロール可能角度左を保持.
	/// </summary>
	[SerializeField]
	private float m_rotXMin;
	/// <summary>
	/// 左右スクロール可能角度右を保持.
	/// </summary>
	[SerializeField]
	private float m_rotXMax;
	/// <summary>
	/// カメラの座標を保持.
	/// </summary>
	[SerializeField]
	public Vector3 m_startPos = Vector3.zero;
	/// <summary>
	/// カメラの角度を保持.
	/// </summary>
	[SerializeField]
	public Vector3 m_startRot = new Vector3(0f, 270f, 0f);

	[SerializeField]
	private float m_hallSize = 10f;

	private bool m_cameraMoveFlag;

	/// <summary>
	/// cameraMoveFlagを取得.
	/// </summary>
	public bool cameraMoveFlag
	{
		get { return this.m_cameraMoveFlag; }
	}
	//--------------------------------------------------------------
	/// <summary>
	/// 起動処理.
	/// </summary>
	void Awake()
	{
		m_cameraMoveFlag = false;

		transform.position = m_startPos;
		transform.rotation = Quaternion.Euler(m_startRot);
		m_camera.transform.rotation = Quaternion.Euler(m_startRot);

		m_touchTimer = 0f;
	}

	// 論理更新を行う.
	// 論理的な更新処理を行う.
	// 本体
	public void HandleEvent()
	{
		// カメラ状態.
		TouchPhase phase = TouchPhase.Stationary;
		// カメラポジション.
		Vector3 pos = Vector3.zero;
		// タッチされているか？
		if(Input.touchCount > 0 ){
			// Only the first finger drives the camera. With no touch the mouse stands in, and a
			// frame with no button pressed falls through as Stationary.
			phase = Input.GetTouch(0).phase;
			pos = Input.GetTouch(0).position;
		}else{
			if(Input.GetMouseButtonDown(0)){
				phase = TouchPhase.Began;
			} else if(Input.GetMouseButton(0)){
				phase =  TouchPhase.Moved;
			} else if(Input.GetMouseButtonUp(0)){
				phase = TouchPhase.Ended;
			}
			pos = Input.mousePosition;
		}
		// カメラ状態別の処理
		switch(phase){
		case TouchPhase.Began:
			m_beforePos = pos;
			m_touchTimer = 0f;
			m_state = State.Began;
			m_cameraMoveFlag = false;
			break;
		case TouchPhase.Stationary:
			// This also runs on every frame where nothing is pressed, so the timer keeps growing
			// between touches until the next Began resets it.
			m_touchTimer += Time.deltaTime;
			break;
		case TouchPhase.Moved:
			m_touchTimer += Time.deltaTime;
			// m_beforePos only moves once a drag is accepted, so small moves add up until one axis
			// passes 5 pixels. After that, every move turns the camera until the touch ends.
			var delta = pos - m_beforePos;
			// タッチフラグ時.
			if (Mathf.Abs (delta.x) > 5f || Mathf.Abs (delta.y) > 5f || m_cameraMoveFlag)
			{
				m_cameraMoveFlag = true;
				UpdateCameraAngle(delta);
				m_beforePos = pos;
				m_state = State.Slide;
			}
			break;
		case TouchPhase.Ended:
			m_cameraMoveFlag = false;
			break;
		}
	}

	public void Stop()
	{
	}

	/// <summary>
	/// カメラアングルを更新.
	/// </summary>
	/// <param name="angle">Angle.</param>
	void UpdateCameraAngle(Vector3 angle)
	{
		// A narrower field of view gives a larger scale and a slower turn. With m_viewSizeMax 60
		// and fov 30, a 20-pixel horizontal drag turns yaw by 1 degree. Vertical drag is ignored.
		float scale = m_viewSizeMax / m_camera.fieldOfView;
		// カメラ回転量と移動方向の向きを調整.
		var euler = transform.eulerAngles;
		euler.y -= angle.x / (10f * scale);
		// Yaw is clamped to m_rotYMin..m_rotYMax only while it stays strictly inside 0..360 and
		// pitch is not 0. Otherwise the new angle is applied as is.
		if (euler.y <= 0 || euler.y >= 360 || euler.x <= 0 || euler.x >= 360) {
			transform.rotation = Quaternion.Euler(euler);
			return;
		}
		euler.y = Mathf.Clamp (euler.y, m_rotYMin, m_rotYMax);
		transform.rotation = Quaternion.Euler(euler);
	}

	/// <summary>
	/// カメラの更新.
	/// カメラズーム処理メソッド
	/// </summary>
	/// <param name="rate">Rate.</param>
	void UpdateCameraView(float rate)
	{
		//二本指でスクロールしていないので何もしない.
		if (rate == 1f) {
			return;
		}
		//カメラのfov値にrateをかけて拡大・縮小を行う.
		float size = (rate < 1f
			? m_camera.fieldOfView - (Screen.width / 800f) * rate
			: m_camera.fieldOfView + (Screen.width / 800f) * rate);
		//拡大・縮小値の制御.
		if(size < m_viewSizeMin){
			// Each call moves the fov by Screen.width/800 times rate, down when rate is below 1
			// and up when it is above. At width 1600, rate 1.5 and fov 50 the result is 53. The
			// result is then kept within m_viewSizeMin..m_viewSizeMax.
			size = m_viewSizeMin;
		} else if(size > m_viewSizeMax){
			size = m_viewSizeMax;
		}
		//fov値の代入.
		m_camera.fieldOfView = size;
	}
	//--------------------------------------------------------------.
	/// <summary>
	/// フレーム更新.
	/// </summary>
	void Update ()
	{
	}
}
