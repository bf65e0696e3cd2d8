/*
 * Runs a match scoreboard with an upper row (index 0) and an under row (index 1), and with game
 * columns taken from m_cellList. Players are registered by row index in m_playersMap. SetResult
 * finds a row by player number, spawns a large result in it and adds points, counting a cup-in as
 * 1000. In three-game mode, after the upper row scores, SetResult may also post a 999 marker on
 * the under row. SetGameCount shows and labels the columns, then has the table relayout.
 */
using System.Collections.Generic;
using UnityEngine;

public class PutterGolfScoreBoard : MonoBehaviour
{
  [SerializeField]
  private List<PutterGolfScoreBoard.GameCellData> m_cellList;
  [SerializeField]
  private List<PutterGolfScoreBoard.ScoreRowData> m_rowDataList;
  [SerializeField]
  private PutterGolfResult m_putterGolfResultPrefab;
  [SerializeField]
  private UITable m_uiTable;
  private Dictionary<int, PutterGolfPlayer> m_playersMap;
  private List<PutterGolfResult> m_resultList;
  private int m_gameCount;

  public PutterGolfScoreBoard()
  {
    this.m_playersMap = new Dictionary<int, PutterGolfPlayer>();
    this.m_resultList = new List<PutterGolfResult>();
  }

  private void Start()
  {
    for (int index = 0; index < m_rowDataList.Count; index++)
    {
      // Rows below the registered player count keep their contents; the rest have their avatar,
      // frame and name hidden and their score zeroed.
      if (index < m_playersMap.Count)
        continue;
      PutterGolfScoreBoard.ScoreRowData m_rowData = this.m_rowDataList[index];
      m_rowData.avatarImage.gameObject.SetActive(false);
      m_rowData.avatarFrameImage.gameObject.SetActive(false);
      m_rowData.nameLabel.gameObject.SetActive(false);
      m_rowData.score = 0;
    }
  }

  public void SetGameCount(int gameCount)
  {
    int count = this.m_cellList.Count;
    for (int index = 0; index < count; ++index)
    {
      // Walks the cells from the last one backward, so the last gameCount cells are shown; for
      // example, with 3 cells and gameCount 2, cell 1 is labelled first and cell 2 second.
      PutterGolfScoreBoard.GameCellData cellData = this.m_cellList[count - (index + 1)];
      bool flag = index < gameCount;
      cellData.cellGo.SetActive(flag);
      if (flag) {
        // Only gaps of 1 to 3 have a label string; any other shown cell keeps its existing text.
        switch (gameCount - index)
        {
          case 1:
            cellData.columnLabel.text = Util.GetString("PUTTER_SCORE_COLUMN_FIRST");
            break;
          case 2:
            cellData.columnLabel.text = Util.GetString("PUTTER_SCORE_COLUMN_SECOND");
            break;
          case 3:
            cellData.columnLabel.text = Util.GetString("PUTTER_SCORE_COLUMN_THIRD");
            break;
        }
      }
    }
    // The table is repositioned while every result grid is inactive, and the grids are reactivated
    // afterward.
    using (List<PutterGolfScoreBoard.ScoreRowData>.Enumerator enumerator = this.m_rowDataList.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.resultsGrid.gameObject.SetActive(false);
    }
    this.m_uiTable.Reposition();
    using (List<PutterGolfScoreBoard.ScoreRowData>.Enumerator enumerator = this.m_rowDataList.GetEnumerator())
    {
      while (enumerator.MoveNext())
        enumerator.Current.resultsGrid.gameObject.SetActive(true);
    }
    this.m_gameCount = gameCount;
  }

  public void SetUpperPlayer(PutterGolfPlayer putterGolfPlayer)
  {
    this.SetPlayer(0, putterGolfPlayer);
  }

  public void SetUnderPlayer(PutterGolfPlayer putterGolfPlayer)
  {
    this.SetPlayer(1, putterGolfPlayer);
  }

  private void SetPlayer(int index, PutterGolfPlayer putterGolfPlayer)
  {
    PutterGolfScoreBoard.ScoreRowData rowData = this.m_rowDataList[index];
    OnlinePlayer onlinePlayer = putterGolfPlayer.OnlinePlayer;
    // The avatar loads asynchronously; its callback sizes the image to the sprite bounds before
    // showing it.
    ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(), onlinePlayer.AvatarId.ToString(), (UI2DSprite) rowData.avatarImage, (System.Action) (() =>
    {
      Sprite local_0 = rowData.avatarImage.sprite2D;
      rowData.avatarImage.SetDimensions((int) local_0.bounds.size.x, (int) local_0.bounds.size.y);
      rowData.avatarImage.gameObject.SetActive(true);
    }), (AssetBundleFailedCallback) null);
    Util.LoadAvatarFrame(onlinePlayer.rank1, (AssetBundleLoadedSuccessCallback<Sprite>) (sprite =>
    {
      // The frame callback can arrive after this board is destroyed; Unity's null check on this
      // returns early in that case.
      if (!((Object) this != (Object) null))
        return;
      rowData.avatarFrameImage.sprite2D = sprite;
      rowData.avatarFrameImage.gameObject.SetActive(true);
    }));
    rowData.nameLabel.text = onlinePlayer.name;
    rowData.nameLabel.gameObject.SetActive(true);
    // Dictionary.Add throws if the same row index is registered twice.
    this.m_playersMap.Add(index, putterGolfPlayer);
  }

  public void SetResult(int number, OnlinePutterGolfController.ResultType type, int score)
  {
    using (List<PutterGolfResult>.Enumerator enumerator = this.m_resultList.GetEnumerator())
    {
      // Earlier large cup-ins freeze on their final frame before the new result is shown.
      while (enumerator.MoveNext())
        enumerator.Current.AnimationOff();
    }
    int key = -1;
    // Probes keys 0..Count-1, which are the row indices SetUpperPlayer and SetUnderPlayer
    // register.
    for (int index = 0; index < this.m_playersMap.Count; ++index)
    {
      PutterGolfPlayer putterGolfPlayer = this.m_playersMap[index];
      if (putterGolfPlayer.playerNumber == number)
      {
        key = index;
        break;
      }
    }
    // The result is ignored when no registered player has this number.
    if (0 > key)
      return;
    PutterGolfScoreBoard.ScoreRowData rowData = this.m_rowDataList[key];
    var prefabInstance = Util.GetInstantiateObject<PutterGolfResult>(this.m_putterGolfResultPrefab, (Transform) null, new Vector3?());
    prefabInstance.transform.Initialize(rowData.resultsGrid.transform);
    if (type == OnlinePutterGolfController.ResultType.Cupin)
    {
      prefabInstance.SetLargeCupin();
      // A cup-in adds a flat 1000 to the row total instead of a score.
      rowData.score += 1000;
    }

    else
    {
      prefabInstance.SetLargeScore(score);
      rowData.score += score;
    }

    this.m_resultList.Add(prefabInstance);
    rowData.resultsGrid.Reposition();
    // The extra check runs only in three-game mode, and only right after the upper row scores.
    if (this.m_gameCount != 3 || key != 0)
      return;
    PutterGolfScoreBoard.ScoreRowData m_rowData = this.m_rowDataList[1];
    // Skips when the upper total lies within [under, under + 1000]; for example, upper 1030
    // against under 20 exceeds 1020, so the marker is posted.
    if (rowData.score <= m_rowData.score + 1000 && rowData.score >= m_rowData.score)
      return;

    prefabInstance = Util.GetInstantiateObject<PutterGolfResult>(this.m_putterGolfResultPrefab, (Transform) null, new Vector3?());
    prefabInstance.transform.Initialize(m_rowData.resultsGrid.transform);
    // The 999 marker uses the m_largeScoreCalled prefab. It is added neither to m_resultList nor
    // to the under row's score, so AnimationOff and the totals ignore it.
    prefabInstance.SetLargeScore(999);
    m_rowData.resultsGrid.Reposition();
  }

  private void OnDestroy()
  {
    this.m_putterGolfResultPrefab = (PutterGolfResult) null;
  }

  [System.Serializable]
  private class ScoreRowData
  {
    public CasinoUI2DSprite avatarImage;
    public CasinoUI2DSprite avatarFrameImage;
    public CasinoUILabel nameLabel;
    public UIGrid resultsGrid;
    public int score;
  }

  [System.Serializable]
  private class GameCellData
  {
    public GameObject cellGo;
    public CasinoUILabel columnLabel;
  }
}
