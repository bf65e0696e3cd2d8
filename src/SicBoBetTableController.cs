/*
 * Builds and queries the Sic Bo betting layout on a 3D table. CreateBetPointMap turns pairs of
 * corner anchor transforms into named rectangular bet points, each area split into equal cells
 * with keys such as "ss_3" or "to_10". A screen position reaches a bet point through
 * GetNearestBetPoint, which raycasts onto this object's layer and picks the cell under the hit or
 * else the closest centre. Hover, multi-point and win effects come from a pool created in Start,
 * and each shown effect is stored on its bet point as a tag so that HideEffect can return it to
 * the pool by type. ResetOdds pushes an odds dictionary into every point by name, and
 * RepositionChips restacks the chip objects under chipsRoot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// SicBo台
/// </summary>
public class SicBoBetTableController : MonoBehaviour
{
    /// <summary>
    /// SicBo大
    /// </summary>
    public const int SICBO_BIG_MIN = 11;
    /// <summary>
    /// With SICBO_BIG_MIN this gives the inclusive big range 11 to 17, which SicBoNumberResult
    /// checks against the sum of the dice values.
    /// </summary>
    public const int SICBO_BIG_MAX = 17;
    /// <summary>
    /// Map key of the big bet point; names in the odds dictionary and in the win-symbol list are
    /// matched against keys like this one.
    /// </summary>
    public const string SICBO_BIG_POINT_NAME = "b";
    /// <summary>
    /// SicBo小
    /// </summary>
    public const int SICBO_SMALL_MIN = 4;
    /// <summary>
    /// Inclusive small range 4 to 10; it meets the big range at 10/11, so any sum from 4 to 17
    /// falls in exactly one of the two.
    /// </summary>
    public const int SICBO_SMALL_MAX = 10;
    public const string SICBO_SMALL_POINT_NAME = "s";

    /// <summary>
    /// Keys into the effect pool: every bet point built here uses HitNumber as its win effect,
    /// HighRight is the single hover mask and SicBoHighRight the multi-point highlight; None marks
    /// a point that holds no pooled object.
    /// </summary>
    public enum EffectType
    {
        None,
        HitNumber,
        HighRight = 7,
        SicBoHighRight,
    }

    /// <summary>
    /// A rectangular hit area on the table plane, centred at m_Position with size.x along world x
    /// and size.y along world z, together with its odds and the pooled effect currently attached to
    /// it.
    /// </summary>
    [System.Serializable]
    public class SicBoBetPoint : BetPoint
    {
        /// <summary>
        /// オッズ
        /// </summary>
        float m_odds = 0f;
        /// <summary>
        /// オッズテキスト
        /// </summary>
        string m_oddsText = null;

        /// <summary>
        /// World-space centre fixed at construction; GetPosition and GetWinPosition both return it
        /// whatever index is passed.
        /// </summary>
        Vector3 m_Position = Vector3.zero;

        /// <summary>
        /// Starts with no tag, so HideEffect skips this point until an effect is set on it.
        /// </summary>
        public SicBoBetPoint(string name, Vector3 pos, EffectType effectType, Vector2 size)
        {
            m_Name = name;
            m_Position = pos;
            this.HitNumberType = effectType;
            this.size = size;
            ClearTag();
        }

        /// <summary>
        /// The effect type that ShowWiningPoint requests from the pool for this point.
        /// </summary>
        public EffectType HitNumberType { get; private set; }

        /// <summary>
        /// Type of the pooled object held in Tag, needed to return it to the matching pool bucket.
        /// </summary>
        public EffectType CurrentTagType { get; private set; }
        public GameObject Tag { get; private set; }

        /// <summary>
        /// Width along x and depth along z; a zero size makes Contains always false, so the point
        /// can only be chosen as the nearest centre.
        /// </summary>
        public Vector2 size { get; set; }

        public override float Odds
        {
            get
            {
                return m_odds;
            }
        }

        public override string OddsText
        {
            get
            {
                return m_oddsText;
            }
        }

        /// <summary>
        /// Inclusive rectangle test on x and z only; y is ignored, so a hit on the table surface
        /// matches at any height. Example: centre (2,0,5) with size (2,1) accepts x from 1 to 3 and
        /// z from 4.5 to 5.5.
        /// </summary>
        public bool Contains(Vector3 position)
        {
            if (size == Vector2.zero) return false;

            var pos = GetPosition();
            float xLeft = pos.x - size.x / 2f;
            float xRight = pos.x + size.x / 2f;
            float zTop = pos.z - size.y / 2f;
            float zBottom = pos.z + size.y / 2f;

            if (position.x < xLeft || xRight < position.x || position.z < zTop || zBottom < position.z)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overwrites any earlier tag without releasing it; only HideEffect hands tagged objects
        /// back to the pool.
        /// </summary>
        public void SetTag(EffectType effectType, GameObject go)
        {
            Tag = go;
            this.CurrentTagType = effectType;
        }

        public void ClearTag()
        {
            Tag = null;
            CurrentTagType = EffectType.None;
        }

        public override Vector3 GetPosition(int index = 0)
        {
            return m_Position;
        }

        public override Vector3 GetWinPosition(int index = 0)
        {
            return m_Position;
        }

        /// <summary>
        /// オッズをリセット <br/>
        /// 対応したオッズを探し自分に当てはめるだけ
        /// </summary>
        /// <param name="odds">オッズ</param>
        /// <param name="oddsTextMap">オッズのテキスト</param>
        public void SetOdds(Dictionary<string, object> odds, Dictionary<string, object> oddsTextMap)
        {
            // Scans for the entry whose key equals this point's name; the first match sets the
            // odds and, when a text map is given, the text under the same key, then stops. A point
            // with no matching entry keeps its previous odds and text.
            foreach (var item in odds)
            {
                if (item.Key == m_Name)
                {
                    float odds_result = Util.ConvertFloat(item.Value);
                    m_odds = odds_result;

                    if (oddsTextMap != null)
                    {
                        string oddsText_result = oddsTextMap[item.Key].ToString();
                        m_oddsText = oddsText_result;
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Converts the cell's width and depth into the given transform's local axes by mapping two
        /// opposite corners, so a sprite lying in that transform's local x-y plane can be scaled to
        /// cover the cell.
        /// </summary>
        public Vector3 WorldToLocal(Transform trans)
        {
            var pos = GetPosition();
            var topLeft = new Vector3(pos.x - size.x / 2f, 0f, pos.z + size.y / 2f);
            var bottomRight = new Vector3(pos.x + size.x / 2f, 0f, pos.z - size.y / 2f);
            var local1 = trans.InverseTransformPoint(topLeft);
            var local2 = trans.InverseTransformPoint(bottomRight);

            // Local x receives the width and local y the depth. Example: centre (2,0,1), size
            // (4,2) gives corners (0,0,2) and (4,0,0); under a transform mapping world z to local
            // y at scale 1 the result is (4,2,0).
            return new Vector3(local2.x - local1.x, local1.y - local2.y, 0f);
        }
    }

    /// <summary>
    /// ベット
    /// </summary>
    [System.Serializable]
    public class Bet
    {
        /// <summary>
        /// ベットポイント
        /// </summary>
        public SicBoBetPoint betPoint;
        /// <summary>
        /// ベットチップ
        /// </summary>
        public Dictionary<int, int> playerChip = new Dictionary<int, int>();
        /// <summary>
        /// ベットチップオブジェクト
        /// </summary>
        public Dictionary<int, List<Transform>> playerObjChips = new Dictionary<int, List<Transform>>();

        public Bet(SicBoBetPoint betPoint)
        {
            this.betPoint = betPoint;
        }
    }

    /// <summary>
    /// With globalBottomRight this bounds the whole betting area checked in GetNearestBetPoint: the
    /// small area's top-left corner to the single area's bottom-right corner.
    /// </summary>
    public Transform globalTopLeft
    {
        get
        {
            return m_smallTopLeft;
        }
    }

    public Transform globalBottomRight
    {
        get
        {
            return m_singleBottomRight;
        }
    }

    public Vector3 mainBoardScale
    {
        get
        {
            return m_mainBoard.localScale;
        }
    }

    //--------------------------------

    /// <summary>
    /// カメラ
    /// </summary>
    [SerializeField]
    Camera m_3dCamera = null;

    /// <summary>
    /// 小点
    /// </summary>
    [SerializeField]
    Transform m_smallTopLeft;
    /// <summary>
    /// Paired with m_smallTopLeft to give the small cell's size, which CreateBigOrSmallBetPoint
    /// also applies to the big cell.
    /// </summary>
    [SerializeField]
    Transform m_smallBottomRight;

    /// <summary>
    /// グランド点
    /// </summary>
    [SerializeField]
    Transform m_bigTopLeft;
    /// <summary>
    /// Only its midpoint with m_bigTopLeft is used, as the big cell's centre.
    /// </summary>
    [SerializeField]
    Transform m_bigBottomLeft;

    /// <summary>
    /// 小ゾロ目
    /// </summary>
    [SerializeField]
    Transform m_smallDoubleTopLeft;
    /// <summary>
    /// The small double row is split into three equal cells; the big double row reuses this width,
    /// height and z and takes only its left x from m_bigDoubleTopLeft.
    /// </summary>
    [SerializeField]
    Transform m_smallDoubleBottomRight;

    /// <summary>
    /// 大ゾロ目
    /// </summary>
    [SerializeField]
    Transform m_bigDoubleTopLeft;
    [SerializeField]
    Transform m_bigDoubleBottomRight;

    /// <summary>
    /// 小トリプル
    /// </summary>
    [SerializeField]
    Transform m_smallTripleTopLeft;
    [SerializeField]
    Transform m_smallTripleBottomRight;

    /// <summary>
    /// 大トリプル
    /// </summary>
    [SerializeField]
    Transform m_bigTripleTopLeft;
    [SerializeField]
    Transform m_bigTripleBottomRight;

    /// <summary>
    /// 任意トリプル
    /// </summary>
    [SerializeField]
    Transform m_anyTripleTopLeft;
    [SerializeField]
    Transform m_anyTripleBottomRight;

    /// <summary>
    /// 合計
    /// </summary>
    [SerializeField]
    Transform m_totalTopLeft;
    /// <summary>
    /// The total area is divided into a 7-column, 2-row grid.
    /// </summary>
    [SerializeField]
    Transform m_totalBottomRight;

    /// <summary>
    /// ペア
    /// </summary>
    [SerializeField]
    Transform m_pairTopLeft;
    /// <summary>
    /// The pair area is divided into 15 equal columns in a single row.
    /// </summary>
    [SerializeField]
    Transform m_pairBottomRight;

    /// <summary>
    /// シングル
    /// </summary>
    [SerializeField]
    Transform m_singleTopLeft;
    /// <summary>
    /// Also serves as the bottom-right bound of the whole table in globalBottomRight.
    /// </summary>
    [SerializeField]
    Transform m_singleBottomRight;
    /// <summary>
    /// The specific-triple area is divided into a 3-column, 2-row grid.
    /// </summary>
    [SerializeField]
    Transform m_tripleTopLeft;
    [SerializeField]
    Transform m_tripleBottomRight;

    /// <summary>
    /// エフェクトの親
    /// </summary>
    [SerializeField]
    Transform m_EffectParent;

    /// <summary>
    /// エフェクトプレハブ
    /// </summary>
    [SerializeField]
    List<EffectPrefab> m_EffectPrefabs;

    /// <summary>
    /// Non-generic subclass of GameObjectPrefab keyed by EffectType, so the prefab list can be
    /// serialized in the inspector and passed to the pool.
    /// </summary>
    [System.Serializable]
    class EffectPrefab : GameObjectPrefab<EffectType>
    {
    }

    /// <summary>
    /// Created in Start, so the effect methods need Start to have run first; Close disposes it.
    /// </summary>
    GameObjectPooling<EffectType, EffectPrefab> m_EffectPooling;

    /// <summary>
    /// Point under the single hover mask; lets ShowHighlight ignore repeated calls for the same
    /// point and is cleared by HideEffect.
    /// </summary>
    SicBoBetPoint m_CurrentBetPoint;


    /// <summary>
    /// ベットポイントリスト
    /// </summary>
    Dictionary<string, SicBoBetPoint> m_BetPointMap = new Dictionary<string, SicBoBetPoint>();

    /// <summary>
    /// Parent for chip areas: each child is one area, and that area's children are the chips
    /// RepositionChips stacks.
    /// </summary>
    public Transform chipsRoot { get; private set; }

    /// <summary>
    /// メインボード
    /// </summary>
    [SerializeField]
    Transform m_mainBoard;

    /// <summary>
    /// 起動
    /// </summary>
    void Awake()
    {
        // Created once in Awake, so the root already exists when Start and other callers run.
        if (chipsRoot == null)
        {
            var go = new GameObject("ChipsRoot");
            go.transform.Initialize(transform);
            chipsRoot = go.transform;
        }
    }

    /// <summary>
    /// 始まり
    /// </summary>
    void Start()
    {
        // プール作成
        m_EffectPooling = new GameObjectPooling<EffectType, EffectPrefab>(m_EffectPrefabs);
    }

    /// <summary>
    /// カメラの取得
    /// </summary>
    /// <returns>カメラ</returns>
    public Camera Get3dCamera()
    {
        return m_3dCamera;
    }

    /// <summary>
    /// 3D座標を画面座標に変換
    /// </summary>
    /// <param name="position">3D座標</param>
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        return m_3dCamera.WorldToScreenPoint(position);
    }

    /// <summary>
    /// ポイント取得
    /// </summary>
    /// <returns>ポイント</returns>
    public SicBoBetPoint GetBetPoint(string name)
    {
        // TryGetValue leaves the result null for an unknown name, so callers get null rather than
        // an exception.
        SicBoBetPoint sicBetPoint;
        m_BetPointMap.TryGetValue(name, out sicBetPoint);

        return sicBetPoint;
    }

    /// <summary>
    /// Takes a screen position. Returns null when the ray misses colliders on this object's layer
    /// or lands outside the global rectangle; otherwise the first point whose rectangle contains
    /// the hit, or failing that the point whose centre is closest.
    /// </summary>
    public SicBoBetPoint GetNearestBetPoint(Vector3 position)
    {
        RaycastHit hit;
        var ray = m_3dCamera.ScreenPointToRay(position);
        // The mask holds only this GameObject's layer, so colliders on other layers neither block
        // nor count as a hit.
        if (!Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, 1 << gameObject.layer))
        {
            return null;
        }

        Vector3 topLeft = globalTopLeft.transform.position;
        Vector3 bottomRight = globalBottomRight.transform.position;

        // Top-left has the larger z, so the z tests run the other way from x: a hit is inside when
        // x lies between the corners and z between bottomRight.z and topLeft.z.
        if (hit.point.x < topLeft.x || topLeft.z < hit.point.z || bottomRight.x < hit.point.x || hit.point.z < bottomRight.z)
        {
            return null;
        }

        SicBoBetPoint nearestPoint = null;
        float distance = float.MaxValue;
        // If rectangles overlap, dictionary order decides the result, because the first containing
        // point is returned at once.
        foreach (SicBoBetPoint betPoint in m_BetPointMap.Values)
        {
            if (betPoint.Contains(hit.point))
            {
                return betPoint;
            }

            // Squared distance keeps the same ordering without a square root; unlike Contains it
            // also counts the y difference.
            var d = (hit.point - betPoint.GetPosition()).sqrMagnitude;
            if (d < distance)
            {
                nearestPoint = betPoint;
                distance = d;
            }
        }

        return nearestPoint;
    }

    /// <summary>
    /// ポイントにマスクをつける
    /// </summary>
    /// <param name="sicBetPoint">カーソルの下にある点</param>
    public void ShowHighlight(SicBoBetPoint sicBetPoint)
    {
        // Calling again with the same point, including null twice in a row, does nothing, so the
        // pooled mask is not fetched again on every call.
        if (sicBetPoint == m_CurrentBetPoint)
        {
            return;
        }

        // Clears every tagged effect, not only the previous hover mask, so win and multi-point
        // highlights disappear too.
        HideEffect();

        if (sicBetPoint != null)
        {
            // ポイントにマスクをつける
            var go = m_EffectPooling.Get(EffectType.HighRight, m_EffectParent, Vector3.one);

            var highlightMask = go.GetComponent<HighlightMask>();
            // When the pooled object has no HighlightMask, nothing is tagged, yet
            // m_CurrentBetPoint still changes below.
            if (highlightMask != null)
            {
                highlightMask.Show(sicBetPoint);
                highlightMask.gameObject.SetActive(true);
                sicBetPoint.SetTag(EffectType.HighRight, highlightMask.gameObject);
            }
        }

        m_CurrentBetPoint = sicBetPoint;
    }
    /// <summary>
    /// ポイントにマスクをつける　複数
    /// </summary>
    public void ShowSicBoHighlight(params SicBoBetPoint[] sicBetPoints)
    {
        // Unlike ShowHighlight this neither clears earlier effects nor touches m_CurrentBetPoint,
        // so several points can glow at once, each with its own pooled object.
        if (sicBetPoints != null)
        {
            foreach (var sicBetPoint in sicBetPoints)
            {
                // ポイントにマスクをつける
                var go = m_EffectPooling.Get(EffectType.SicBoHighRight, m_EffectParent, Vector3.one);

                var sicBoHighlight = go.GetComponent<SicBoHighlight>();
                if (sicBoHighlight != null)
                {
                    // Tagging before Show lets HideEffect reclaim the object; Show only records
                    // the point, and the highlight fits itself to the cell in its own next Update.
                    sicBetPoint.SetTag(EffectType.SicBoHighRight, sicBoHighlight.gameObject);
                    sicBoHighlight.gameObject.SetActive(true);
                    sicBoHighlight.Show(sicBetPoint);
                }

            }
        }
    }

    /// <summary>
    /// 勝利時の点数の表示
    /// </summary>
    /// <param name="winSymbols">点数</param>
    public void ShowWiningPoint(List<string> winSymbols)
    {
        // Played once per call, even when winSymbols is empty or none of its names match a point.
        Singleton<SoundManager>.I.PlaySound(323, false, false, 1f);

        foreach (var symbol in winSymbols)
        {
            // ポイントの取得
            SicBoBetPoint point = GetBetPoint(symbol);
            // Names with no registered bet point are skipped without an effect.
            if (point == null)
            {
                continue;
            }

            // エフェクトの生成
            var go = m_EffectPooling.Get(point.HitNumberType, m_EffectParent, Vector3.one);
            go.transform.position = point.GetPosition();

            SpriteRenderer[] spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>();
            if (spriteRenderers != null)
            {
                // Only the first renderer's sprite is measured; its scale is reset to one first so
                // WorldToLocal returns the cell size in that renderer's unscaled local units.
                var size = spriteRenderers[0].sprite.bounds.size;

                var targetTransform = spriteRenderers[0].transform;
                targetTransform.localScale = Vector3.one;
                var scale = point.WorldToLocal(targetTransform);
                // Cell size divided by sprite size gives the scale at which the sprite covers the
                // cell, then 10% larger. Example: a cell of 2 by 1 local units and a sprite of 0.5
                // by 0.5 give (4, 2) times 1.1, i.e. (4.4, 2.2).
                var scale2 = new Vector3(scale.x / size.x, scale.y / size.y, 0f) * 1.1f;

                // Every renderer gets the scale computed from the first one.
                foreach (var item in spriteRenderers)
                {
                    item.transform.localScale = scale2;
                }
            }

            // オブジェクトに当たったので表示
            go.gameObject.SetActive(true);

            // Tagging lets HideEffect deactivate and pool this effect later.
            point.SetTag(point.HitNumberType, go);
        }
    }
    
    

    /// <summary>
    /// エフェクトの非表示
    /// </summary>
    public void HideEffect()
    {
        // Walks every bet point, tagged or not, and also resets each point's Effected flag.
        foreach (SicBoBetPoint sicBoPoint in m_BetPointMap.Values)
        {
            // エフェクトの非表示
            if (sicBoPoint.Tag != null && sicBoPoint.CurrentTagType != EffectType.None)
            {
                sicBoPoint.Tag.SetActive(false);
                // The tag type selects the pool bucket, so it must be read before ClearTag resets
                // it to None.
                this.m_EffectPooling.Save(sicBoPoint.CurrentTagType, sicBoPoint.Tag);
                sicBoPoint.ClearTag();
            }

            sicBoPoint.Effected = false;
        }

        // Clearing this lets the next ShowHighlight draw again even for the point that was hovered
        // before.
        m_CurrentBetPoint = null;
    }

    public void Close()
    {
        // Nothing in this class recreates the pool after this except Start.
        m_EffectPooling.Dispose();
    }

    /// <summary>
    /// ベットポイントマップの作成
    /// </summary>
    public void CreateBetPointMap()
    {
        // The map is rebuilt from the anchor transforms, so call this after they have their final
        // positions.
        m_BetPointMap.Clear();

        // Each builder writes through the map's indexer, so a repeated name replaces the earlier
        // point instead of throwing.
        CreateBigOrSmallBetPoint();
        CreateDoubleBetPoint();
        CreateTripleBetPoint();
        CreateAnyTripleBetPoint();
        CreatePairBetPoint();
        CreateTotalBetPoint();
        CreateSingleBetPoint();
    }

    /// <summary>
    /// 大小ベットポイントの作成
    /// </summary>
    void CreateBigOrSmallBetPoint()
    {
        // Width is right minus left x and height is top minus bottom z, both positive when the
        // anchors sit where their names say.
        var w = m_smallBottomRight.position.x - m_smallTopLeft.position.x;
        var h = m_smallTopLeft.position.z - m_smallBottomRight.position.z;
        var size = new Vector2(w, h);
        // 小
        var pos = (m_smallTopLeft.position + m_smallBottomRight.position) / 2f;
        RegistBetPoint(SicBoBetTableController.SICBO_SMALL_POINT_NAME, pos, EffectType.HitNumber, size);

        // 大
        pos = (m_bigTopLeft.position + m_bigBottomLeft.position) / 2f;
        // The big cell takes the small cell's size; only its centre comes from its own anchors.
        RegistBetPoint(SicBoBetTableController.SICBO_BIG_POINT_NAME, pos, EffectType.HitNumber, size);
    }

    /// <summary>
    /// ゾロ目ベットポイントの作成
    /// </summary>
    void CreateDoubleBetPoint()
    {
        // 小
        float w = (m_smallDoubleBottomRight.position.x - m_smallDoubleTopLeft.position.x) / 3f;
        float h = m_smallDoubleTopLeft.position.z - m_smallDoubleBottomRight.position.z;
        var size = new Vector2(w, h);
        float offsetX = w / 2;
        float z     = m_smallDoubleBottomRight.position.z + h / 2;
        // Cells run left to right: the small row gets d_1 to d_3 and the big row, starting at
        // m_bigDoubleTopLeft.x, gets d_4 to d_6. Example: i = 1 places both centres 1.5 cell
        // widths right of their row's left edge.
        for (int i = 0; i < 3; i++)
        {
            var pos = new Vector3(m_smallDoubleTopLeft.position.x + offsetX + w * i, 0f, z);
            RegistBetPoint(string.Format("d_{0}", (i + 1)), pos, EffectType.HitNumber, size);

            // 大
            pos = new Vector3(m_bigDoubleTopLeft.position.x + offsetX + w * i, 0f, z);
            RegistBetPoint(string.Format("d_{0}", (i + 4)), pos, EffectType.HitNumber, size);
        }
    }

    /// <summary>
    /// トリプルベットポイントの作成
    /// </summary>
    void CreateTripleBetPoint()
    {
        float w = (m_tripleBottomRight.position.x - m_tripleTopLeft.position.x) / 3f;
        float h = (m_tripleTopLeft.position.z - m_tripleBottomRight.position.z) / 2f;
        var size = new Vector2(w, h);
        float offsetX = w / 2;
        float offsetZ = h / 2;
        // Centre of the top-left cell; this grid keeps the anchor's y, while the single-row
        // builders set y to 0.
        var firstPoint = new Vector3(m_tripleTopLeft.position.x + offsetX, m_tripleTopLeft.position.y, m_tripleTopLeft.position.z - offsetZ);

        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                var pos = new Vector3(firstPoint.x + w * j, firstPoint.y, firstPoint.z - h * i);
                // Numbered row by row: the top row is tr_1 to tr_3, the second tr_4 to tr_6.
                // Example: i = 1, j = 2 gives tr_6, two cells right of firstPoint and one cell
                // lower in z.
                RegistBetPoint(string.Format("tr_{0}", (i * 3 + j + 1)), pos, EffectType.HitNumber, size);
            }
        }
    }

    /// <summary>
    /// 番号を指定しないトリプルベットポイントの作成
    /// </summary>
    void CreateAnyTripleBetPoint()
    {
        float w = m_anyTripleBottomRight.position.x - m_anyTripleTopLeft.position.x;
        float h = m_anyTripleTopLeft.position.z - m_anyTripleBottomRight.position.z;
        var size = new Vector2(w, h);
        var pos = (m_anyTripleTopLeft.position + m_anyTripleBottomRight.position) / 2f;
        // One cell covering the whole area, keyed "at".
        RegistBetPoint("at", pos, EffectType.HitNumber, size);
    }

    /// <summary>
    /// 合計ベットポイントの作成
    /// </summary>
    void CreateTotalBetPoint()
    {
        // Sample 4 - 17

        float w = (m_totalBottomRight.position.x - m_totalTopLeft.position.x) / 7f;
        float h = (m_totalTopLeft.position.z - m_totalBottomRight.position.z) / 2f;
        var size = new Vector2(w, h);
        float offsetX = w / 2;
        float offsetZ = h / 2;
        var firstPoint = new Vector3(m_totalTopLeft.position.x + offsetX, m_totalTopLeft.position.y, m_totalTopLeft.position.z - offsetZ);

        // Totals run 4 to 10 left to right along the top row, then 11 to 17 right to left along
        // the bottom row, so to_11 sits under to_10 and to_17 under to_4.
        int no = 4;
        for (int i = 0; i < 7; i++)
        {
            var pos = new Vector3(firstPoint.x + w * i, firstPoint.y, firstPoint.z);
            RegistBetPoint(string.Format("to_{0}", no++), pos, EffectType.HitNumber, size);
        }

        for (int i = 6; 0 <= i; i--)
        {
            var pos = new Vector3(firstPoint.x + w * i, firstPoint.y, firstPoint.z - h);
            RegistBetPoint(string.Format("to_{0}", no++), pos, EffectType.HitNumber, size);
        }
    }

    /// <summary>
    /// ペアーベットポイントの作成
    /// </summary>
    void CreatePairBetPoint()
    {
        float w = (m_pairBottomRight.position.x - m_pairTopLeft.position.x) / 15f;
        float h = m_pairTopLeft.position.z - m_pairBottomRight.position.z;
        var size = new Vector2(w, h);
        float offsetX = w / 2;
        float offsetZ = h / 2;
        // Centre z comes from the bottom anchor plus half the height, and y is fixed at 0.
        var firstPoint = new Vector3(m_pairTopLeft.position.x + offsetX, 0f, m_pairBottomRight.position.z + offsetZ);

        int first = 1;
        int second = first + 1;
        // Walks the 15 pairs of distinct faces 1 to 6 in order, one per column: p_1_2 to p_1_6,
        // then p_2_3 up to p_5_6. After p_1_6, second reaches 7, so first becomes 2 and second 3.
        for (int i = 0; i < 15; i++)
        {
            var pos = new Vector3(firstPoint.x + w * i, firstPoint.y, firstPoint.z);
            RegistBetPoint(string.Format("p_{0}_{1}", first, second), pos, EffectType.HitNumber, size);

            second++;
            if (6 < second)
            {
                first++;
                second = first + 1;
            }
        }
    }

    /// <summary>
    /// シングルベットポイントの作成
    /// </summary>
    void CreateSingleBetPoint()
    {
        // Six equal cells, ss_1 to ss_6 from left to right.
        float w = (m_singleBottomRight.position.x - m_singleTopLeft.position.x) / 6f;
        float h = m_singleTopLeft.position.z - m_singleBottomRight.position.z;
        var size = new Vector2(w, h);
        float offsetX = w / 2;
        float z = m_singleBottomRight.position.z + h / 2;
        for (int i = 0; i < 6; i++)
        {
            var pos = new Vector3(m_singleTopLeft.position.x + offsetX + w * i, 0f, z);

            RegistBetPoint(string.Format("ss_{0}", (i + 1)), pos, EffectType.HitNumber, size);
        }
    }

    /// <summary>
    /// ベットポイントの作成
    /// </summary>
    /// <param name="name">ベットポイントの名前</param>
    /// <param name="pos">ベットポイントの位置</param>
    /// <param name="effectType">エフェクトの種類</param>
    SicBoBetPoint RegistBetPoint(string name, Vector3 pos, EffectType effectType, Vector2 size)
    {
        // The indexer replaces any point already stored under this name with a new, untagged
        // point.
        m_BetPointMap[name] = new SicBoBetPoint(name, pos, effectType, size);
        return m_BetPointMap[name];
    }

    /// <summary>
    /// オッズをリセット
    /// </summary>
    /// <param name="odds">オッズ</param>
    /// <param name="oddsTextMap">オッズテキスト</param>
    public void ResetOdds(Dictionary<string, object> odds, Dictionary<string, object> oddsTextMap)
    {
        // Each point scans the whole odds dictionary for its own name; points with no entry keep
        // their old odds.
        foreach (var item in m_BetPointMap)
        {
            item.Value.SetOdds(odds, oddsTextMap);
        }
    }

    /// <summary>
    /// チップを並び直す
    /// </summary>
    public void RepositionChips()
    {
        // Instance form that restacks this table's own chipsRoot.
        RepositionChips(chipsRoot);
    }

    /// <summary>
    /// The roulette table stacks its chips the same way.
    /// </summary>
    public static void RepositionChips(Transform chipsRoot)
    {
        // Each child of the root is treated as one bet area, and each child of an area as one
        // chip, in sibling order.
        List<Transform> areas = chipsRoot.GetChildren(true);
        for (int i = 0; i < areas.Count; i++)
        {
            List<Transform> chips = areas[i].GetChildren(false);
            for (int j = 0; j < chips.Count; j++)
            {
                var t = chips[j];
                var chip = t.GetComponent<Chip3D>();
                // Chips not yet frozen are frozen before their height is set; frozen ones are only
                // moved.
                if (chip != null && !chip.freezed)
                {
                    chip.Freeze();
                }

                // Stacks by sibling order with the first chip at 0.015 and each next one 0.03
                // higher, keeping x and z; e.g. the third chip (j = 2) ends at 0.075.
                t.localPosition = new Vector3(t.localPosition.x, 0.03f * j + 0.015f, t.localPosition.z);
            }
        }
    }
}
