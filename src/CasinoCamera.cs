/*
 * Camera component for the casino hall. Awake places it at the configured start pose. HandleEvent
 * lets a pinch change the main camera's field of view: either two touches, or the Fire2 button
 * with the mouse measured against the screen centre. Each move compares the distance between the
 * two points with the previous frame's distance and passes the ratio to UpdateCameraView, which
 * clamps the result between m_viewSizeMin and m_viewSizeMax. UpdateCameraAngle turns drag deltas
 * into yaw and pitch limited to bands around zero.
 */
using UnityEngine;

/// <summary>
/// カジノ内のカメラ管理コンポーネント.
/// </summary>
public class CasinoCamera : MonoBehaviour
{
    /// <summary>
    /// 状態.
    /// </summary>
    public enum State
    {
        Ready,
        Began,
        Slide,
    }

    /// <summary>
    /// mainカメラ.
    /// </summary>
    [SerializeField] private Camera m_camera;
    /// <summary>
    /// RayCast用カメラ.
    /// </summary>
    [SerializeField] private Camera m_rayCamera;
    /// <summary>
    /// スクロールスピード.
    /// </summary>
#pragma warning disable 0169
    [SerializeField]
    private float m_speed = 0.02f;
#pragma warning restore 0169
    /// <summary>
    /// ホールのサイズ.
    /// </summary>
    [SerializeField]
    private float m_hallSize = 10.0f;
    /// <summary>
    /// 開始座標.
    /// </summary>
    [SerializeField]
    private Vector3 m_startPos = Vector3.zero;
    /// <summary>
    /// 開始角度.
    /// </summary>
    [SerializeField]
    public Vector3 m_startRot = Vector3.zero;
    /// <summary>
    /// 状態.
    /// </summary>
    private State m_state;
    /// <summary>
    /// 背景オブジェクト.
    /// </summary>
    [SerializeField]
    private Transform m_bgView;
#pragma warning disable 414
    /// <summary>
    /// 歩くフラグ.
    /// </summary>
    private bool m_walkFlag;
#pragma warning restore 414
    /// <summary>
    /// 一つ前のスクリーン位置.
    /// </summary>
    private Vector3 m_beforePos;
    /// <summary>
    /// タッチタイマー.
    /// </summary>
    private float m_touchTimer;
    /// <summary>
    /// 前回のピンチ状態での２点スクリーン間の距離.
    /// </summary>
    private float m_beforeDist;
    /// <summary>
    /// ピンチフラグ.
    /// </summary>
    private bool m_pinchFlag;
    /// <summary>
    /// カメラ最大視野角.
    /// </summary>
    [SerializeField]
    private float m_viewSizeMax;
    /// <summary>
    /// カメラ最小視野角.
    /// </summary>
    [SerializeField]
    private float m_viewSizeMin;
    /// <summary>
    /// カメラ移動中フラグ.
    /// </summary>
    private bool m_cameraMoveFlag;

    /// <summary>
    /// mainカメラ.
    /// </summary>
    public Camera mainCamera { get { return m_camera; } }

    /// <summary>
    /// rayカメラ.
    /// </summary>
    public Camera rayCamera { get { return m_rayCamera; } }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Awake()
    {
        m_walkFlag = false;
        m_cameraMoveFlag = false;
        
        // The start pose comes from serialized values, so the camera begins at the same place on
        // every load.
        transform.position = m_startPos;
        transform.rotation = Quaternion.Euler( m_startRot );

        m_touchTimer = 0.0f;
    }

    /// <summary>
    /// カメラ操作をする.
    /// </summary>
    public void HandleEvent()
    {
        // ピンチチェック
        if (CheckPinch())
        {
            return;

        }
    }

    /// <summary>
    /// 停止.
    /// </summary>
    public void Stop()
    {
        m_walkFlag = false;
        m_pinchFlag = false;
    }

    /// <summary>
    /// ピンチチェック
    /// </summary>
    /// <returns></returns>
    private bool CheckPinch()
    {
        // Continues only with exactly two touches or while Fire2 is held; otherwise HandleEvent
        // gets false.
        if (Input.touchCount != 2&&( Input.GetButton("Fire2") == false))
        {
            return false;
        }

        // 実行
        TouchPhase phase = TouchPhase.Moved;

        Vector3 a = Vector3.zero;
        Vector3 b = Vector3.zero;
        // タッチが存在
        if (Input.touchCount > 0)
        {
            // Began takes priority over Ended, and Ended over Moved, when the two touches are in
            // different phases.
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
            {
                phase = TouchPhase.Began;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
            {
                phase = TouchPhase.Ended;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                phase = TouchPhase.Moved;
            }

            a = Input.GetTouch(0).position;
            b = Input.GetTouch(1).position;
        }
        else
        {
            // With no mouse button pressed the phase stays Moved, so the zoom keeps following the
            // mouse while Fire2 is held.
            if (Input.GetMouseButtonDown(0))
            {
                phase = TouchPhase.Began;
            }
            else if (Input.GetMouseButton(0))
            {
                phase = TouchPhase.Moved;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                phase = TouchPhase.Ended;
            }

            // The screen centre is the fixed second point, so moving the mouse away from the
            // centre acts like spreading two fingers.
            a = new Vector3(Screen.width / 2f, Screen.height / 2f);
            b = Input.mousePosition;
        }

        switch (phase)
        {
            //タッチ開始
            case TouchPhase.Began:
                {
                    //前回の距離を格納
                    m_beforeDist = Vector3.Distance(a, b);

                    // 距離０対策
                    if (m_beforeDist < 1.0f)
                    {
                        // The floor of 1 keeps the later division m_beforeDist / dist away from
                        // zero.
                        m_beforeDist = 1.0f;
                    }
                }
                break;
            //ピンチ中
            case TouchPhase.Moved:
                {
                    //現在の距離を計算
                    //前回との差分をとって移動レート計算
                    float dist = Vector3.Distance(a, b);

                    // 距離０対策
                    if (dist < 1.0f)
                    {
                        dist = 1.0f;
                    }

                    // Spreading from 100 to 200 pixels gives rate 0.5 (zoom in); pinching from 200
                    // to 100 gives 2 (zoom out).
                    float rate = m_beforeDist / dist;

                    //レートを元にズーム処理
                    UpdateCameraView(rate);

                    //前回位置を更新
                    m_beforeDist = dist;
                }
                break;
            //タッチ終了
            case TouchPhase.Ended:
                {
                    //待機状態へ
                    m_state = State.Ready;
                }
                break;
        }

        // Set on every pinch frame, including Began and Ended, and cleared again only by Stop.
        m_pinchFlag = true;

        return true;
    }

    /// <summary>
    /// カメラ移動をする.
    /// </summary>
    /// <param name="angle">移動角度.</param>
    private void UpdateCameraAngle( Vector3 angle )
    {
        // 視野角を元に倍率を算出
        float mag = m_viewSizeMax / m_camera.fieldOfView;

        // mag grows as the view narrows: with a max of 60 and a field of view of 30, mag is 2, so
        // an angle.x of 40 turns the yaw by 40 / 20 = 2 degrees.
        Vector3 pos = transform.eulerAngles;

        // 座標移動
        pos.y -= ( angle.x  / ( 10.0f * mag ) );
        pos.x += ( angle.y  / ( 10.0f * mag ) );

        // A result exactly at or beyond 0 or 360 degrees is applied without the band limits below.
        if( pos.y <= 0.0f || pos.y  >= 360.0f || pos.x <= 0.0f || pos.x  >= 360.0f )
        {
            transform.rotation = Quaternion.Euler( pos );
            return;
        }

        // The yaw is held within 320 to 360 or 0 to 40 degrees, i.e. 40 degrees either side of
        // zero; the side being approached is clamped to its edge.
        if( angle.x > 0.0f )
        {
            if( pos.y > 0.0f && pos.y < 40.0f )
            {

            }
            else if( pos.y <= 320.0f )
            {
                pos.y = 320.0f;
            }
        }
        else if( angle.x < 0.0f )
        {
            if( pos.y > 320.0f && pos.y < 360.0f )
            {

            }
            else if( pos.y >= 40.0f )
            {
                pos.y = 40.0f;
            }
        }

        // The pitch is limited in the same way to 30 degrees either side of zero (330 to 360 or 0
        // to 30).
        if( angle.y > 0.0f )
        {
            if( pos.x > 330.0f && pos.x < 360.0f )
            {

            }
            else if( pos.x >= 30.0f )
            {
                pos.x = 30.0f;
            }
        }
        else if( angle.y < 0.0f )
        {
            if( pos.x > 0.0f && pos.x < 30.0f )
            {
            }
            else if( pos.x <= 330.0f )
            {
                pos.x = 330.0f;
            }
        }

        transform.rotation = Quaternion.Euler( pos );
    }

    /// <summary>
    /// カメラ視野角をアップデートする
    /// </summary>
    /// <param name="rate"></param>
    private void UpdateCameraView(float rate)
    {
        // A ratio of exactly 1 means the distance did not change, so the view is left as it is.
        if(rate == 1)
        {
            return;
        }

        // The step scales with the screen width and the ratio: on a 1600-pixel screen a rate of
        // 0.5 narrows the view by 2 × 0.5 = 1 degree, and a rate of 2 widens it by 4.
        float fieldOfView = rate < 1
            ? m_camera.fieldOfView - Screen.width / 800.0f * rate
            : m_camera.fieldOfView + Screen.width / 800.0f * rate;
        // The clamp keeps the field of view within the serialized minimum and maximum, however
        // fast the pinch moves.
        if(fieldOfView < m_viewSizeMin)
        {
            fieldOfView = m_viewSizeMin;
        }
        else if(fieldOfView > m_viewSizeMax)
        {
            fieldOfView = m_viewSizeMax;
        }

        m_camera.fieldOfView = fieldOfView;
    }

}
