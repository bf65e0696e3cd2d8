/*
 * Builds a record of a recovered game from a parsed response dictionary. When a "result" key is
 * present it reads the win amount and count, and when a "roulette" key is present it reads one
 * board of integers; each list holds at most one entry after construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>復帰結果クラス</summary>
[Serializable]
public class RecoveryResult
{
    [SerializeField]
    private int m_winChip;
    [SerializeField]
    private int m_totalCount;
    [SerializeField]
    private int m_fromGameId;

    [SerializeField]
    private List<List<int>> m_RouletteBoards = new List<List<int>>();
    
    [SerializeField]
    private List<int> m_RouletteResults = new List<int>();

    /// <summary>コンストラクタ</summary>
    public RecoveryResult(int gameId, Dictionary<string, object> response) {
        // A null response returns before any assignment, so every field keeps its default,
        // including fromGameId at 0.
        if (response == null) {
            return;
        }
        
        if (response.ContainsKey("result")) {
            m_winChip = Util.ParseInt(response, "result", 0);
            m_totalCount = Util.ParseInt(response, "totalCount", 0);
            
            // The win amount also serves as the single roulette result, so RouletteResults stays
            // empty when "result" is absent.
            m_RouletteResults.Add(m_winChip);
        }
        
        if (response.ContainsKey("roulette")) {
            var boardSource = (response["roulette"] as List<object>);
            var board = new List<int>();
            foreach (object obj in boardSource) {
                // Convert.ToInt32 accepts any numeric boxed type, so a board sent as long or
                // double values is stored as ints.
                board.Add(Convert.ToInt32(obj));
            }
            m_RouletteBoards.Add(board);
        }
        
        m_fromGameId = gameId;
    }

    /// <summary>当選金額</summary>
    public int winChip { get { return m_winChip; } }

    /// <summary>リトライカウント</summary>
    public int totalCount { get { return m_totalCount; } }
    
    /// <summary>ルーレットの盤面リスト</summary>
    public List<List<int>> RouletteBoards { get { return m_RouletteBoards; } }
    
    /// <summary>ルーレットの結果リスト</summary>
    public List<int> RouletteResults { get { return m_RouletteResults; } }
    
    /// <summary>復帰したゲームID</summary>
    public int fromGameId { get { return m_fromGameId; } }
}
