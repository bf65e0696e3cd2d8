/*
 * Holds one user's row on a league ranking list. ParseDivisionRankingDataModel builds it from a
 * server dictionary, and list items read it through read-only getters. Only the ranking can change
 * after parsing, through SetRanking.
 */
using UnityEngine;

using System.Collections.Generic;

public class LeagueRankingDataModel : CasinoScrollViewItemModelBase
{
    /// <summary>
    /// ユーザーID
    /// </summary>
    private int m_UserId;

    /// <summary>
    /// ユーザーメイン部門
    /// </summary>
    private string m_Division1 = string.Empty;

    /// <summary>
    /// ユーザーサブ部門
    /// </summary>
    private string m_Division2 = string.Empty;

    /// <summary>
    /// ユーザー名
    /// </summary>
    private string m_UserName = string.Empty;

    /// <summary>
    /// アバターID
    /// </summary>
    private int m_AvatarId;

    /// <summary>
    /// ユーザーのスコア
    /// </summary>
    private long m_Score;

    /// <summary>
    /// ユーザーの順位
    /// </summary>
    private int m_Ranking;

    /// <summary>
    /// ユーザーIDゲッター
    /// </summary>
    public int UserId
    {
        get
        {
            return this.m_UserId;
        }
    }

    /// <summary>
    /// メイン部門ゲッター
    /// </summary>
    public string Division1
    {
        get
        {
            return this.m_Division1;
        }
    }

    /// <summary>
    /// サブ部門ゲッター
    /// </summary>
    public string Division2
    {
        get
        {
            return this.m_Division2;
        }
    }

    /// <summary>
    /// ユーザー名ゲッター
    /// </summary>
    public string UserName
    {
        get
        {
            return this.m_UserName;
        }
    }

    /// <summary>
    /// アバターIDゲッター
    /// </summary>
    public int AvatarId
    {
        get
        {
            return this.m_AvatarId;
        }
    }

    /// <summary>
    /// ユーザーのスコアゲッター
    /// </summary>
    public long Score
    {
        get
        {
            return this.m_Score;
        }
    }

    /// <summary>
    /// ユーザーの順位
    /// </summary>
    public int Ranking
    {
        get
        {
            return this.m_Ranking;
        }
    }

    /// <summary>
    /// 降格を考慮した再ソート後のランキング情報なので、強制代入
    /// </summary>
    public void SetRanking(int ranking)
    {
        // Any value is stored without checks, including zero or a number already used by another
        // row.
        this.m_Ranking = ranking;
    }

    /// <summary>
    /// 部門名を返してくれる
    /// </summary>
    /// <returns></returns>
    public string GetDivisionName()
    {
        // For example, Division1 "A" and Division2 "3" give "A-3"; a null part is formatted as
        // empty, giving "-3".
        return string.Format("{0}-{1}", this.m_Division1, this.m_Division2);
    }

    /// <summary>
    /// 引数のDictionaryを，RankingDataに変換して返す
    /// </summary>
    public static LeagueRankingDataModel ParseDivisionRankingDataModel(Dictionary<string, object> userData)
    {
        // Each field is set only when its key is present; absent keys leave 0 for numbers and an
        // empty string for text.
        LeagueRankingDataModel dataModel = new LeagueRankingDataModel();

        // ユーザーIDをパース
        if (userData.ContainsKey("userId"))
        {
            dataModel.m_UserId = Util.ParseInt(userData, "userId");
        }

        // ユーザーの順位をパース
        if (userData.ContainsKey("ranking"))
        {
            dataModel.m_Ranking = Util.ParseInt(userData, "ranking");
        }

        // メイン部門をパース
        if (userData.ContainsKey("userRank1"))
        {
            // "as string" gives null if the value exists but is not a string, replacing the empty
            // default with null.
            dataModel.m_Division1 = userData["userRank1"] as string;
        }

        // サブ部門をパース
        if (userData.ContainsKey("userRank2"))
        {
            dataModel.m_Division2 = userData["userRank2"] as string;
        }

        // ユーザー名をパース
        if (userData.ContainsKey("userName"))
        {
            dataModel.m_UserName = userData["userName"] as string;
        }

        // アバターIDをパース
        if (userData.ContainsKey("avatarId"))
        {
            dataModel.m_AvatarId = Util.ParseInt(userData, "avatarId" );
        }

        // ユーザーのスコアをパース
        if (userData.ContainsKey("winChip"))
        {
            // The score comes from the "winChip" key and is kept as a long so large chip totals
            // fit.
            dataModel.m_Score = Util.ParseLong(userData, "winChip" );
        }

        return dataModel;
    }
}
