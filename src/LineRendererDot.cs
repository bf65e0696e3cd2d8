/*
 * Draws a two-point UI line from a target character to a cursor-driven marker and scrolls the
 * line's texture so its pattern moves. SetTarget has to run first: it stores both cameras, raises
 * the target point 0.7 above the character, puts the marker 2 units ahead of it, and turns on
 * per-frame positioning. SetArrowPosition moves the marker to wherever a ray from the world camera
 * under the mouse hits the masked physics layer. Each Update then projects both world points
 * through the world camera to the screen and back out through the UI camera, sets them as the
 * line's vertices, stores their distance and turns the arrow. The texture scrolls every frame,
 * even before activation, and its horizontal scale grows with the stored distance so the pattern
 * repeats at a fixed spacing.
 */
using UnityEngine;

/// <summary>
/// UI用の線。
/// </summary>
public class LineRendererDot : MonoBehaviour
{
    /// <summary>
    /// 矢印をカーソルに追従させるオブジェクト。
    /// </summary>
    [SerializeField] GameObject m_mapperObj = null;
    /// <summary>
    /// Read-only access to the marker; the line's end point follows this object's world position.
    /// </summary>
    public GameObject mapperObj { get { return m_mapperObj; } }

    /// <summary>
    /// 線の模様を動かすスピード。
    /// </summary>
    [SerializeField] float m_moveSpeed = 0.001f;

    /// <summary>
    /// 水平方向にかける倍率。
    /// </summary>
    [SerializeField] float m_tilingScale = 20f;

    /// <summary>
    /// 矢印画像。
    /// </summary>
    [SerializeField] GameObject m_arrowObj = null;

    /// <summary>
    /// テクスチャのUオフセット。
    /// </summary>
    float m_offsetU0 = 0f;

    /// <summary>
    /// 線の距離。
    /// </summary>
    float m_distance = 0f;

    /// <summary>
    /// 線を描く用のコンポーネント。
    /// </summary>
    LineRenderer m_lineRenderer;

    /// <summary>
    /// UI用のカメラ。
    /// </summary>
    Camera m_uiCam;

    /// <summary>
    /// 3D用のカメラ。
    /// </summary>
    Camera m_worldCam;

    /// <summary>
    /// ターゲットになるキャラクターのポジション。
    /// </summary>
    Vector3 m_targetCharaPosition;

    /// <summary>
    /// 線をアクティブにするかを判定する為のフィルタ。
    /// </summary>
    bool m_isActive = false;


    void Awake()
    {
        // The LineRenderer has to be on this same object, because SetVertexCount and SetPosition
        // call it directly.
        m_lineRenderer = this.transform.GetComponent<LineRenderer>();
    }

    /// <summary>
    /// 線の距離を反映する。
    /// </summary>
    /// <param name="distance">線の距離。</param>
    public void SetDistance(float distance)
    {
        // MoveRendererDot reads this for the texture scale, and while active MoveRendererPosition
        // overwrites it every frame.
        m_distance = distance;
    }

    /// <summary>
    /// 矢印の向きを線の距離方向に向けて回転させたり、反転させたりする。
    /// </summary>
    /// <param name="vec"></param>
    private void SetArrowVector(Vector3 vec)
    {
        // Atan of y/x only gives angles from -90 to 90, so the sign flips below pick the quadrant.
        // For example, vec (-0.7, 0.7) gives -45°, then x ≤ 0 mirrors the x scale and y > 0 leaves
        // the y scale alone.
        var rotate = Mathf.Atan(vec.y / vec.x) * Mathf.Rad2Deg;
        m_arrowObj.transform.localEulerAngles = new Vector3(0f, 0f, rotate);

        // Taking absolute values first keeps a flip from the previous frame from stacking; the
        // signs are worked out again from the current direction each time.
        var scale = new Vector3(Mathf.Abs(m_arrowObj.transform.localScale.x), Mathf.Abs(m_arrowObj.transform.localScale.y), Mathf.Abs(m_arrowObj.transform.localScale.z));
        // A zero component counts as negative and also flips.
        if (vec.x <= 0f) { scale.x *= -1f; }
        if (vec.y <= 0f) { scale.y *= -1f; }
        m_arrowObj.transform.localScale = scale;
    }

    /// <summary>
    /// マウスの画面座標を線の向き、距離用の矢印オブジェクトに写し、Raycast でboard と当たっているところにマッピングする。
    /// </summary>
    /// <param name="mousePosition">マウスポインターの座標。</param>
    public void SetArrowPosition(Vector3 mousePosition)
    {
        Ray r = m_worldCam.ScreenPointToRay(mousePosition);    //画面のマウスポインタ位置からまっすぐに伸びるrayを出す
        RaycastHit hit;
        // On a miss the marker keeps its last position, so the line still points at the last hit.
        if(Physics.Raycast(r.origin, r.direction, out hit, Mathf.Infinity, 1<<16)) //Rayを投射して当たったかどうかを判定。1<<レイヤー番号 で特定のレイヤーだけを判定出来ます。
        {
            m_mapperObj.transform.position = hit.point;
        }
    }

    /// <summary>
    /// 線を描画する２点を求める。
    /// </summary>
    /// <param name="uiCam">UI用カメラ。</param>
    /// <param name="worldCam">3Dオブジェクト用のカメラ。</param>
    /// <param name="targetChara">ターゲットキャラクター。</param>
    public void SetTarget(Camera uiCam, Camera worldCam, Transform targetChara)
    {
        // MoveRendererPosition needs both cameras, and it only runs after m_isActive is set below.
        m_uiCam = uiCam;
        m_worldCam = worldCam;

        // キャラの一番いい感じの位置を算出
        m_targetCharaPosition = new Vector3(targetChara.position.x, targetChara.position.y + 0.7f, targetChara.position.z);

        // 線描画の始点となる矢印をキャラの位置とズラして配置
        m_mapperObj.transform.position = m_targetCharaPosition + targetChara.forward * 2f;

        // Enables the positioning path in Update; nothing here turns it off again.
        m_isActive = true;
    }

    /// <summary>
    /// 線の位置を移動させる。
    /// </summary>
    private void MoveRendererPosition()
    {
        // キャラクター位置のスクリーン座標
        Vector3 targetWorld = m_worldCam.WorldToScreenPoint(m_targetCharaPosition);
        // キャラ位置座標からユーザーが3Dオブジェクト用カメラと見ているUIレイヤーの描画座標を求める
        var uiTargetWorld = m_uiCam.ScreenToWorldPoint(new Vector3(targetWorld.x, targetWorld.y, 380f));

        // UIレイヤーの座標で線の始点を配置
        SetPosition(0, uiTargetWorld);

        // マウスポインターの位置をマッピングした矢印の座標
        Vector3 mapperWorld = m_worldCam.WorldToScreenPoint(m_mapperObj.transform.position);
        // 矢印オブジェクトの座標からユーザーが3Dオブジェクト用カメラと見ているUIレイヤーの描画座標を求める
        Vector3 uiMapperWorld = m_uiCam.ScreenToWorldPoint(new Vector3(mapperWorld.x, mapperWorld.y, 380f));

        // UIレイヤーの座標で線の終点を配置
        SetPosition(1, uiMapperWorld);

        // 線の距離を求める
        SetDistance(Vector3.Distance(uiTargetWorld, uiMapperWorld));

        // 矢印の向きを線の距離方向に向けて回転させたり、反転させたりする
        Vector3 dir = uiMapperWorld - uiTargetWorld;
        // Only the direction matters for the arrow, so the vector is normalized; its length is
        // already taken care of by SetDistance.
        SetArrowVector(dir.normalized);
    }

    /// <summary>
    /// 線の頂点数を設定する。
    /// </summary>
    /// <param name="count">頂点数。</param>
    public void SetVertexCount(int count)
    {
        // MoveRendererPosition writes indices 0 and 1, so the count has to be at least 2 while the
        // line is active.
        m_lineRenderer.SetVertexCount(count);
    }

    /// <summary>
    ///  頂点を設定する。
    /// </summary>
    /// <param name="index">配列のインデックス。</param>
    /// <param name="position">座標。</param>
    public void SetPosition(int index, Vector3 position)
    {
        // The index has to be below the current vertex count.
        m_lineRenderer.SetPosition(index, position);
    }

    /// <summary>
    /// 線を動かす。
    /// </summary>
    private void MoveRendererDot()
    {
        // オフセットを減算
        m_offsetU0 -= m_moveSpeed;

        // 閾値を超えたら初期化
        if (m_offsetU0 <= -1f)
        {
            // The offset sweeps from +1 down to -1 and then jumps back; at the default 0.001 per
            // frame, one sweep takes 2000 frames.
            m_offsetU0 = 1f;
        }

        // 移動と伸縮を反映
        renderer.material.mainTextureOffset = new Vector2(m_offsetU0, 1f);
        // Scale is distance divided by tiling. For example, distance 100 with tiling 20 gives 5,
        // so the texture repeats five times along the line.
        renderer.material.mainTextureScale = new Vector2(m_distance / m_tilingScale, 1f);
    }

    void Update()
    {
        // Scrolling runs before the activity check, so the pattern moves even before SetTarget.
        MoveRendererDot();
        if (!m_isActive) { return; }
        MoveRendererPosition();
    }
}
