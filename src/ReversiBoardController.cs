/*
 * Builds a square reversi board of sprite cells from an integer grid, tracks each cell's stone and
 * highlight objects, and turns board updates into visuals. Init must run before CreateBoard,
 * because stone placement uses the effect mapping that Init builds. SetPutableBlanks and
 * ClearPutableBlanks add and remove highlight markers, and the stored list of legal cells is what
 * Put and PutWithRaycast check a tapped cell against. ReverseStone flips the listed cells one by
 * one in a coroutine, and each flip replaces the stone object. PutStone writes every placed colour
 * into the same array passed to CreateBoard, so the caller's grid changes too.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// リバーシ盤面コントローラ
/// </summary>
public class ReversiBoardController : MonoBehaviour
{

    /// <summary>
    /// PutWithRaycast casts its rays from this camera.
    /// </summary>
    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private Transform m_BoardParent;

    /// <summary>
    /// 盤面
    /// </summary>
    private int[][] m_BoardCells;

    /// <summary>
    /// 置くことの出来る場所
    /// </summary>
    private int[][] m_PutableBlanks;

    /// <summary>
    /// 盤面のセル
    /// </summary>
    private List<ReversiCell> m_Cells;

    [SerializeField]
    private List<EffectPrefab> m_effectPrefabs;
    /// <summary>
    /// Keyed by EffectType. It stays null until Init runs.
    /// </summary>
    private GameObjectMapping<EffectType, EffectPrefab> m_effectMapping;

    /// <summary>
    /// Applied to cells whose row and column have the same parity, and only when the board is not
    /// built in friend mode.
    /// </summary>
    [SerializeField]
    private Color32 m_DarkCellColor = new Color32(192, 207, 243, 255);

    private readonly Color32 m_DefaultCellColor = new Color32(255, 255, 255, 255);


    [Serializable]
    class EffectPrefab : GameObjectPrefab<EffectType> { }


    /// <summary>
    /// セル種別
    /// </summary>
    public enum CellType
    {
        /// <summary>
        /// CreateBoard creates no object for None cells, so GetTargetCell returns null for their
        /// coordinates.
        /// </summary>
        None = -1,          //!< 値なし
        Blank = 0,          //!< 空白セル
        Black = 1,          //!< 黒石
        White = 2,          //!< 白石
    }

    [Serializable]
    public class ReversiStone
    {
        [SerializeField]
        private GameObject m_StonePrefab;

        [SerializeField]
        private CellType m_CellType = CellType.None;


        public CellType CellType
        {
            get { return m_CellType; }
        }

        public GameObject StonePrefab
        {
            get { return m_StonePrefab; }
        }
    }


    /// <summary>
    /// Holds one cell's GameObject, its grid position and current type, and the stone and highlight
    /// objects parented under it.
    /// </summary>
    public class ReversiCell
    {
        public ReversiCell(GameObject cellGo, CellType cellType, int row, int col)
        {
            this.CellGo = cellGo;
            this.CellType = cellType;
            this.RowIndex = row;
            this.ColumnIndex = col;
            this.Stone = null;
        }


        public GameObject CellGo { get; private set; }

        public CellType CellType { get; private set; }

        public int RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }

        public GameObject Stone { get; private set; }

        public GameObject HighRight { get; private set; }


        public void SetCellType(CellType cellType)
        {
            this.CellType = cellType;
        }

        /// <summary>
        /// The stone is placed at local z = -200, further along -z than a highlight at -100. It is
        /// rotated -90 degrees about x and scaled by 90.
        /// </summary>
        public void PutStone(CellType cellType, GameObject stone)
        {
            Transform stoneTrans = stone.transform;
            stoneTrans.parent = this.CellGo.transform;
            stoneTrans.localPosition = Vector3.back * 200f;
            stoneTrans.localEulerAngles = new Vector3(-90f, 0f, 0f);
            stoneTrans.localScale = Vector3.one * 90f;

            this.SetCellType(cellType);
            this.Stone = stone;
        }
        /// <summary>
        /// Hands the stone back without destroying it and marks the cell Blank. The caller owns the
        /// returned object.
        /// </summary>
        public GameObject PopStone()
        {
            GameObject ret = this.Stone;
            this.Stone = null;
            this.CellType = CellType.Blank;
            return ret;
        }

        public void SetHighRight(GameObject highRight)
        {
            Transform highRightTrans = highRight.transform;
            highRightTrans.parent = CellGo.transform;
            highRightTrans.localPosition = Vector3.back * 100f;
            highRightTrans.localRotation = Quaternion.identity;
            highRightTrans.localScale = Vector3.one;

            this.HighRight = highRight;
        }
        /// <summary>
        /// Returns null when no highlight is set. Destroying the returned object is the caller's
        /// job.
        /// </summary>
        public GameObject PopHighRight()
        {
            GameObject ret = this.HighRight;
            this.HighRight = null;
            return ret;
        }

    }


    /// <summary>
    /// Black and White share their values with CellType, so PutStone can cast a CellType straight
    /// to pick the stone prefab.
    /// </summary>
    private enum EffectType
    {
        Black = 1,
        White = 2,
        PutStone = 10,
        ReverseStone = 11,
        HighRight = 20,
    }


    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        m_effectMapping = new GameObjectMapping<EffectType, EffectPrefab>(m_effectPrefabs);
    }


    /// <summary>
    /// 置くことの出来る場所をクリアします
    /// </summary>
    public void ClearPutableBlanks()
    {
        this.m_PutableBlanks = null;

        foreach (ReversiCell cell in m_Cells)
        {
            GameObject highRight = cell.PopHighRight();
            if (highRight != null)
            {
                UnityEngine.Object.Destroy(highRight.gameObject);
            }
        }
    }

    /// <summary>
    /// 置くことの出来る場所を指定します
    /// </summary>
    /// <param name="putableBlanks"></param>
    public void SetPutableBlanks(int[][] putableBlanks)
    {
        // Each entry is {row, column} and must name a cell that CreateBoard created. To replace an
        // earlier list, call ClearPutableBlanks first so its highlights are removed.
        m_PutableBlanks = putableBlanks;

        foreach (int[] putableBlank in m_PutableBlanks)
        {
            ReversiCell cell = this.GetTargetCell(putableBlank[0], putableBlank[1]);
            GameObject highRightGo = this.m_effectMapping.Instantiate(EffectType.HighRight);

            cell.SetHighRight(highRightGo);
        }
    }

    /// <summary>
    /// Linear search over all cells. Returns null when no created cell matches.
    /// </summary>
    public ReversiCell GetTargetCell(int row, int col)
    {

        Predicate<ReversiCell> pred = new Predicate<ReversiCell>(delegate (ReversiCell cell)
        {
            return cell.RowIndex == row && cell.ColumnIndex == col;
        });

        return m_Cells.Find(pred);
    }


    /// <summary>
    /// 盤面を生成します
    /// </summary>
    /// <param name="cells"></param>
    public void CreateBoard(int[][] cells, bool isFriend = false)
    {
        // The board is treated as square: its size is the row count, and each row is indexed from
        // 0 to boardSize - 1.
        int boardSize = cells.Length;
        this.m_BoardCells = cells;
        this.m_Cells = new List<ReversiCell>();
        Sprite cellSprite = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41, "board_sell");
        float cellWidth = cellSprite.rect.width;
        float cellHeight = cellSprite.rect.height;

        float cellHalfWidth = cellWidth / 2;
        float cellHalfHeight = cellHeight / 2;

        // Centres the grid on the parent. With a cell width of 100 and boardSize 8, beginX = -400
        // + 50 = -350, so columns sit at -350, -250 … 350. Rows start at beginY = 350 and go
        // downward.
        float beginX = -(cellWidth * boardSize / 2) + cellHalfWidth;
        float beginY = (cellHeight * boardSize / 2) - cellHalfHeight;

        List<SpriteRenderer> darkCellSprites = new List<SpriteRenderer>();
        List<SpriteRenderer> defaultCellSprites = new List<SpriteRenderer>();

        for (int row = 0; row < boardSize; row++)
        {
            for (int col = 0; col < boardSize; col++)
            {

                CellType cell = (CellType)m_BoardCells[row][col];
                if (cell == CellType.None)
                {
                    // 値なし
                    continue;
                }

                GameObject cellGo = new GameObject(string.Format("Row:{0}_Column:{1}", row, col));
                cellGo.transform.Initialize(this.m_BoardParent);
                cellGo.transform.localPosition = new Vector3(beginX + col * cellWidth, beginY - row * cellHeight, -10f);

                var reversiCell = new ReversiCell(cellGo, cell, row, col);
                this.m_Cells.Add(reversiCell);

                // Cellの配色処理
                int rowMod = row % 2;
                int colMod = col % 2;

                // Cells where row and column are both even or both odd are dark. For example,
                // (0,0) is dark and (0,1) is default.
                bool isDarkCell = ((rowMod != 0 && colMod != 0) || (rowMod == 0 && colMod == 0));

                SpriteRenderer cellRenderer = cellGo.AddComponent<SpriteRenderer>();
                cellRenderer.sprite = cellSprite;

                // In friend mode the colours are left untouched, but the renderers are still
                // collected so that the sprites loaded later can replace theirs.
                if (isDarkCell)
                {
                    if (!isFriend)
                        cellRenderer.color = m_DarkCellColor;

                    darkCellSprites.Add(cellRenderer);
                }
                else {
                    if(!isFriend)
                        cellRenderer.color = m_DefaultCellColor;

                    defaultCellSprites.Add(cellRenderer);
                }


                // 石を配置
                switch (cell)
                {
                    case CellType.Black:
                        // Stones already on the initial board appear without an effect or a sound.
                        PutStone(reversiCell, CellType.Black, false, false);
                        break;
                    case CellType.White:
                        PutStone(reversiCell, CellType.White, false, false);
                        break;
                }


                // 当たり判定
                BoxCollider collider = cellGo.AddComponent<BoxCollider>();
                collider.isTrigger = true;

            }
        }

        if (isFriend)
        {
            // The two loads fill in the default and dark cells separately, each once its sprite
            // arrives. The lambdas capture the renderer lists built above.
            Singleton<ResourceManager>.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41__Friend.ToString(), "board_sell_friend_1"
                , new AssetBundleLoadedSuccessCallback<Sprite>((Sprite sprite) => {
                    foreach(SpriteRenderer defaultCellSprite in defaultCellSprites)
                    {
                        defaultCellSprite.sprite = sprite;
                    }
                })
            );

            Singleton<ResourceManager>.I.LoadAsync<Sprite>(AssetBundleLabel.Sprites__OnlineReversiV41__Friend.ToString(), "board_sell_friend_2"
                , new AssetBundleLoadedSuccessCallback<Sprite>((Sprite sprite) => {
                    foreach (SpriteRenderer darkCellSprite in darkCellSprites)
                    {
                        darkCellSprite.sprite = sprite;
                    }
                })
            );
        }
    }

    /// <summary>
    /// 石を置きます
    /// </summary>
    /// <param name="putCellType"></param>
    /// <param name="putX"></param>
    /// <param name="putY"></param>
    public void Put(CellType putCellType, int putX, int putY)
    {
        // putX is used as the row and putY as the column. Unlike the other overload, this one
        // places a stone with no legality check, and it plays the put effect and sound.
        ReversiCell targetCell = this.GetTargetCell(putX, putY);
        this.PutStone(targetCell, putCellType);
    }

    /// <summary>
    /// Only checks; places nothing. Returns true only when a legal list is set and non-empty, the
    /// cell exists and is Blank, and an entry matches its row and column.
    /// </summary>
    public bool Put(ReversiCell targetCell, CellType putCellType)
    {
        if (m_PutableBlanks == null || m_PutableBlanks.Length <= 0)
            return false;

        if (targetCell == null || targetCell.CellType != CellType.Blank)
            return false;

        foreach(int[] putableBlank in m_PutableBlanks)
        {
            if(putableBlank[0] == targetCell.RowIndex
                && putableBlank[1] == targetCell.ColumnIndex)
            {
                return true;
            }
        }

        return false;
    }

    private void PutStone(ReversiCell targetCell, CellType putCellType, bool playEffect = true, bool useSound = true)
    {
        // A CellType of Black (1) or White (2) selects the stone prefab of the same value.
        GameObject stoneGo = this.m_effectMapping.Instantiate((EffectType)putCellType);
        targetCell.PutStone(putCellType, stoneGo);

        if (playEffect)
        {
            var putEffectGo = this.m_effectMapping.Instantiate(EffectType.PutStone, targetCell.CellGo.transform, Vector3.one, Vector3.back * 250f);
            // The put effect is destroyed after 2 seconds. The `this != null` check uses Unity's
            // destroyed-object comparison, so nothing is destroyed if the controller is already
            // gone.
            Util.SetTimeOut(this, 2f, ()=> {
                if (this != null)
                {
                    UnityEngine.Object.Destroy(putEffectGo);
                }
            });
        }

        m_BoardCells[targetCell.RowIndex][targetCell.ColumnIndex] = (int)putCellType;

        if (useSound)
        {
            Singleton<SoundManager>.I.PlaySound(SoundId.SE_01_Put);
        }
    }

    public void ReverseStone(CellType putCellType, int[][] reverseCells)
    {
        // Runs as a coroutine on this component, so the flips stop if the controller is disabled
        // or destroyed.
        StartCoroutine(_ReverseCells(putCellType, reverseCells));
    }

    private IEnumerator _ReverseCells(CellType putCellType, int[][] reverseCells)
    {
        for (int i = 0; i < reverseCells.Length; i++)
        {
            int[] cell = reverseCells[i];
            ReversiCell targetCell = GetTargetCell(cell[0], cell[1]);
            // Cells that already hold the placing colour, and None cells, are skipped without a
            // delay.
            if (targetCell.CellType == putCellType || 
                targetCell.CellType == CellType.None)
            {
                continue;
            }
            else if (targetCell.CellType == CellType.Blank)
            {
                // いかなる場合でもココには入ってこないはず...
                // 入ったらサーバー側のロジックがおかしい可能性がある
                continue;
            }

            // Each flip runs as its own coroutine while this loop waits 0.15 seconds, so the flips
            // are staggered. With three cells, they start at 0, 0.15 and 0.30 seconds.
            StartCoroutine(_ReverseCell(putCellType, targetCell));

            yield return new WaitForSeconds(0.15f);
        }
    }
    IEnumerator _ReverseCell(CellType putCellType, ReversiCell targetCell)
    {
        var oldCellType = targetCell.CellType;
        // The stone is popped before the tween, so the cell reads Blank until the new stone is
        // put.
        var oldStone = targetCell.PopStone();
        Transform trans = oldStone.transform;

        float duration = 0.15f;

        Vector3 fromEulerAngles = trans.localEulerAngles;
        // Rotates the old stone 180 degrees about x over the tween. From the usual -90 degrees, it
        // ends at 90.
        Vector3 toEulerAngles = trans.localEulerAngles + new Vector3(180f, 0, 0);

        Util.TweenValueTo(oldStone.gameObject, 0f, 1f, duration, (float Value) => {
            trans.localEulerAngles = Vector3.Lerp(fromEulerAngles, toEulerAngles, Value);
        }, () => {
            // On completion, the old stone is destroyed and a reverse effect is shown for 1
            // second. A new stone of the placing colour is put without the put effect but with the
            // put sound, since useSound keeps its default.
            if (oldStone != null)
            {
                UnityEngine.Object.Destroy(oldStone);
            }
            var reverseEffectGo = this.m_effectMapping.Instantiate(EffectType.ReverseStone, targetCell.CellGo.transform, Vector3.one, Vector3.back * 250f);
            Util.SetTimeOut(this, 1f, ()=>{
                if (reverseEffectGo != null)
                {
                    UnityEngine.Object.Destroy(reverseEffectGo);
                }
            });
            PutStone(targetCell, putCellType, false);
        });

        yield return new WaitForSeconds(duration);
    }

    public ReversiCell PutWithRaycast(Vector3 screenPoint, CellType cellType)
    {
        // If the ray hits nothing, or hits an object that is no cell, targetCell is null, so Put
        // returns false and null is returned. No stone is placed here; the cell is returned only
        // when it is a legal move.
        Ray ray = this.m_Camera.ScreenPointToRay(screenPoint);

        RaycastHit hitInfo;
        if (!Physics.Raycast(ray, out hitInfo))
        {
            return null;
        }

        ReversiCell targetCell =
            this.m_Cells.Where((cell) => cell.CellGo == hitInfo.collider.gameObject)
                        .FirstOrDefault();

        return (this.Put(targetCell, cellType)) ? targetCell : null;
    }

    public void Close()
    {
        // The check covers the case where Close is called without Init having run.
        if (m_effectMapping != null)
        {
            m_effectMapping.Dispose();
        }
    }
}
