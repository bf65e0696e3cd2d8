/*
 * Shows a ranked list of players in a scroll view that slides in and out horizontally with iTween.
 * UpdateView starts a coroutine that gives one row to each model. It reuses a pooled row or makes
 * a new one: the first three indices use the top prefab under the top grid, and the rest use the
 * other prefab under the second grid. Each row is placed by its index within its own grid. Rows
 * stay in m_rankingPlayers and are only hidden between shows; Reset destroys them. Show and Hide
 * check isOpen, so a repeated call does nothing.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

public class GameRankingListViewBase : MonoBehaviour
{
    /// <summary>
    /// Indices below this count go to the top grid with the top prefab; later indices go to the
    /// other grid, with their position index restarting at zero.
    /// </summary>
    private const int TOP_PLAYERS_COUNT = 3;

    [SerializeField] private UIScrollView m_uiScrollView;

    [SerializeField] private UIGrid m_topPlayersParent;
    [SerializeField] private UIGrid m_otherPlayersParent;

    [SerializeField] private RankingPlayerBase m_topPlayerPrefab;
    [SerializeField] private RankingPlayerBase m_otherPlayerPrefab;

    private readonly Vector3 showPosition = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Local position the whole view slides to on Hide; Show slides it back to showPosition.
    /// </summary>
    private readonly Vector3 hidePosition = new Vector3(760f, 0f, 0f);

    private bool m_isOpen;

    /// <summary>
    /// Pool kept in index order: row i is reused for model i on every update, so a row created for
    /// a top index stays a top-prefab row.
    /// </summary>
    private List<RankingPlayerBase> m_rankingPlayers = new List<RankingPlayerBase>();

    public virtual bool isOpen
    {
        // Open only while the object is active and Show has run with no later Hide, so an inactive
        // object also counts as closed.
        get { return gameObject.GetActive() && m_isOpen; }
    }

    virtual public void Reset()
    {
        ClearPlayers();
    }

    protected void InitPosition()
    {
        m_uiScrollView.panel.clipOffset = Vector2.zero;
        m_uiScrollView.panel.cachedTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Scrolling is turned on only once the summed row heights exceed the panel's clip height. For
    /// example, with clip height 500, top cell 150 and other cell 100, the running sums are 150,
    /// 300, 450, 550. Scrolling is enabled at the fourth row.
    /// </summary>
    protected void EnableScroll(int count)
    {
        m_uiScrollView.enabled = false;
        var sumHeight = 0f;
        var limitHeight = m_uiScrollView.panel.baseClipRegion.w;

        for (int i = 0; i < count; i++)
        {
            if (i < TOP_PLAYERS_COUNT)
            {
                sumHeight += m_topPlayersParent.cellHeight;
            }
            else
            {
                sumHeight += m_otherPlayersParent.cellHeight;
            }

            // Stops at the first overflow; if the loop ends without one, scrolling stays disabled,
            // which also holds for a count of zero.
            if (limitHeight < sumHeight)
            {
                m_uiScrollView.enabled = true;
                break;
            }
        }
    }

    virtual public void Show()
    {
        if (isOpen)
            return;

        // Resetting clip offset and panel position makes each new show start scrolled to the top.
        InitPosition();
        // Rows from the previous show stay hidden until the next UpdateView reactivates them.
        HidePlayers();
        SlideListViewiTween(showPosition);
        m_isOpen = true;
    }

    public void Hide()
    {
        if (!isOpen)
            return;

        // Stops a running _UpdateListView so no further rows slide in while the view slides out.
        StopAllCoroutines();
        SlideListViewiTween(hidePosition, () =>
        {
            // Rows are hidden only when the slide-out tween completes, so they stay visible while
            // moving.
            HidePlayers();
        });
        m_isOpen = false;
    }

    protected void SlideListViewiTween(Vector3 toPosition, Action onComplete = null)
    {
        // Both directions use the same 0.6 second ease-out tween in local space; the oncomplete
        // wrapper lets onComplete be null.
        iTween.MoveTo(this.gameObject, iTween.Hash(
            "position", toPosition,
            "time", 0.6f,
            "easeType", iTween.EaseType.easeOutCubic,
            "isLocal", true,
            "oncomplete", (Action)(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                })));
    }

    /// <summary>
    /// The response argument is not read here; only the models drive the rows.
    /// </summary>
    virtual public void UpdateView(Dictionary<string, object> response, List<RankingPlayerModelBase> models, bool isSlideIn = true)
    {
        StartCoroutine(_UpdateListView(models, isSlideIn));
    }

    private IEnumerator _UpdateListView(List<RankingPlayerModelBase> models, bool isSlideIn = true)
    {
        // Whether to scroll is decided from the full model count before any row is shown.
        EnableScroll(models.Count);

        for (int i = 0; i < models.Count; i++)
        {
            var model = models[i];
            var rankingPlayer = GetOrCreatePlayer(model, i);
            rankingPlayer.SetRankingPlayer(model);

            // With slide-in, each row starts its tween 0.1 seconds after the previous one;
            // otherwise every row is placed at once with no wait.
            if (isSlideIn)
            {
                SlideInPlayer(rankingPlayer.gameObject, i);
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                rankingPlayer.transform.localPosition = CalcLocalPosition(i);
            }
        }
    }

    /// <summary>
    /// Offsets are relative to each grid. Index 2 with top cell height 150 gives y = -300. Index 4
    /// with other cell height 100 gives otherIndex 1 and y = -100.
    /// </summary>
    protected Vector3 CalcLocalPosition(int index)
    {
        if (index < TOP_PLAYERS_COUNT)
        {
            return Vector3.down * m_topPlayersParent.cellHeight * index;
        }

        var otherIndex = index - TOP_PLAYERS_COUNT;
        return Vector3.down * m_otherPlayersParent.cellHeight * otherIndex;
    }

    private void SlideInPlayer(GameObject go, int index)
    {
        var localPos = CalcLocalPosition(index);
        // The row starts 1000 units right of its slot and tweens left into it.
        go.transform.localPosition = new Vector3(localPos.x + 1000f, localPos.y, localPos.z);

        iTween.MoveTo(go, iTween.Hash(
            "position", localPos,
            "time", 0.6f,
            "easeType", iTween.EaseType.easeOutCubic,
            "isLocal", true));
    }

    private RankingPlayerBase GetOrCreatePlayer(RankingPlayerModelBase model, int index)
    {
        RankingPlayerBase rankingplayer = null;
        // A pooled row for this index is reused as is; prefab and parent are chosen only when a
        // new row is created.
        if (index < m_rankingPlayers.Count)
        {
            rankingplayer = m_rankingPlayers[index];
        }
        else
        {
            RankingPlayerBase prefab = (index < TOP_PLAYERS_COUNT) ? m_topPlayerPrefab : m_otherPlayerPrefab;
            rankingplayer = Util.GetInstantiateObject<RankingPlayerBase>(prefab);

            UIGrid parent = (index < TOP_PLAYERS_COUNT) ? m_topPlayersParent : m_otherPlayersParent;
            rankingplayer.transform.Initialize(parent.transform);

            // Appended in order, so the pool index keeps matching the model index.
            m_rankingPlayers.Add(rankingplayer);
        }

        // Reactivates rows that HidePlayers turned off.
        rankingplayer.gameObject.SetActive(true);
        return rankingplayer;
    }

    protected void HidePlayers()
    {
        foreach (var rankingPlayer in m_rankingPlayers)
        {
            rankingPlayer.gameObject.SetActive(false);
        }
    }

    protected void ClearPlayers()
    {
        // destroy players
        foreach (var player in m_rankingPlayers)
        {
            // Unity's null check also skips entries whose objects were already destroyed.
            if (player != null)
                Destroy(player.gameObject);
        }

        // clear rankingPlayers
        m_rankingPlayers.Clear();
    }

    /// <summary>
    /// Releases the prefab references and empties the pool list; the row objects themselves are not
    /// destroyed here.
    /// </summary>
    virtual protected void OnDestroy()
    {
        m_topPlayerPrefab = null;
        m_otherPlayerPrefab = null;

        m_rankingPlayers.Clear();
    }
}
