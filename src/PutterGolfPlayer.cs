/*
 * Wraps an NGUIOtherPlayer seat for the putter golf table, forwarding chip, avatar and player
 * queries to it, and adds a turn badge and small per-putt result markers. SetPlayer fills the
 * seat, hides the badge and shows only the first results cell. SetResult spawns a PutterGolfResult
 * under the results grid and shows the cell matching the new result count. SetEmpty clears the
 * seat and destroys every spawned result.
 */
using System.Collections.Generic;
using UnityEngine;

public class PutterGolfPlayer : MonoBehaviour
{
  [SerializeField]
  private CasinoUI2DSprite m_turnImage;
  [SerializeField]
  private Sprite m_firstImageSprite;
  [SerializeField]
  private Sprite m_secondImageSprite;
  [SerializeField]
  private UIGrid m_resultsGrid;
  [SerializeField]
  private GameObject[] m_resultsCells;
  [SerializeField]
  private PutterGolfResult m_putterGolfResultPrefab;
  [SerializeField]
  private GameObject m_hit;
  [SerializeField]
  private NGUIOtherPlayer m_otherPlayer;
  private List<PutterGolfResult> m_results;

  public int playerNumber
  {
    get
    {
      // Returns 0 when no online player is set; IsEmpty also treats number 0 as an empty seat.
      if (m_otherPlayer.OnlinePlayer != null)
      {
        return m_otherPlayer.OnlinePlayer.number;
      }
      return 0;
    }
  }

  public long Chip
  {
    get
    {
      return m_otherPlayer.Chip;
    }
  }

  public ModelThumbnailView avatar
  {
    get
    {
      return this.m_otherPlayer.avatar;
    }
  }

  public PutterGolfPlayer()
  {
    this.m_results = new List<PutterGolfResult>();
  }

  private void OnDestroy()
  {
    this.m_firstImageSprite = (Sprite) null;
    this.m_secondImageSprite = (Sprite) null;
  }

  public void SetPlayer(OnlinePlayer onlinePlayer)
  {
    this.m_otherPlayer.SetPlayer(onlinePlayer, false);
    this.m_turnImage.gameObject.SetActive(false);
    this.m_hit.layer = 10;

    for (var i = 0; i < this.m_resultsCells.Length; i++)
    {
        // A freshly seated player shows only cell 0, the one for the first result.
        this.m_resultsCells[i].SetActive(i == 0);
    }
  }

  public void SetEmpty()
  {
    this.m_otherPlayer.SetEmpty();
    this.m_turnImage.gameObject.SetActive(false);
    using (List<PutterGolfResult>.Enumerator enumerator = this.m_results.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        PutterGolfResult current = enumerator.Current;
        // Spawned markers are destroyed before the list is cleared, so the list holds no
        // references to destroyed objects.
        Object.Destroy((Object) current.gameObject);
      }
    }
    this.m_results.Clear();
  }

  public void SetTurnImage(bool isFirst)
  {
    // Empty seats never show a turn badge.
    if (this.m_otherPlayer.IsEmpty())
      return;
    this.m_turnImage.sprite2D = isFirst ? this.m_firstImageSprite : this.m_secondImageSprite;
    this.m_turnImage.gameObject.SetActive(true);
  }

  public void SetResult(OnlinePutterGolfController.ResultType type, int score)
  {
    PutterGolfResult prefabInstance = Util.GetInstantiateObject<PutterGolfResult>(this.m_putterGolfResultPrefab, (Transform) null, new Vector3?());
    // Placed under the results grid so the Reposition call at the end of this method lays it out
    // with the earlier markers.
    prefabInstance.transform.Initialize(this.m_resultsGrid.transform);
    if (type == OnlinePutterGolfController.ResultType.Cupin)
      prefabInstance.SetSmallCupin();
    else
      prefabInstance.SetSmallScore(score);
    this.m_results.Add(prefabInstance);

    for (var i = 0; i < this.m_resultsCells.Length; i++)
    {
        // Shows only the cell at index count - 1; for example, after two results only cell 1 is
        // active, and once results outnumber cells none is shown.
        this.m_resultsCells[i].SetActive(i == this.m_results.Count - 1);
    }

    this.m_resultsGrid.Reposition();
  }

  public void AddChip(long amount)
  {
    m_otherPlayer.AddChip(amount, 0f);
  }

  public void ReduceChip(long amount)
  {
    m_otherPlayer.ReduceChip(amount, 0f);
  }

  public void SetChip(long chip)
  {
    m_otherPlayer.SetChip(chip);
  }

  public void SetUiCamera(Camera camera)
  {
    m_otherPlayer.SetUiCamera(camera);
  }

  public bool IsEmpty()
  {
    // A seat counts as empty when it has no online player or its player number is 0.
    if (this.m_otherPlayer.OnlinePlayer != null)
      return this.m_otherPlayer.OnlinePlayer.number == 0;
    else
      return true;
  }

  public OnlinePlayer OnlinePlayer
  {
    get
    {
      return m_otherPlayer.OnlinePlayer;
    }
  }
}
