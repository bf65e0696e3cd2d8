/*
 * Fills one ranking row from a LeagueRankingDataModel with the name, the place text, the formatted
 * score, and a background chosen by who owns the row and its place. The own-user check comes
 * first, so the current user's row gets the own background and frame even when it sits in the top
 * three.
 */
using UnityEngine;

public class LeagueRankingListViewItem : CasinoScrollViewItemBase<LeagueRankingDataModel>
{
    /// <summary>
    /// ユーザー名ラベル
    /// </summary>
    [SerializeField]
    UILabel m_UserNameLabel;

    /// <summary>
    /// 順位ラベル
    /// </summary>
    [SerializeField]
    UILabel m_RankingLabel;

    /// <summary>
    /// スコアラベル
    /// </summary>
    [SerializeField]
    UILabel m_ScoreLabel;

    /// <summary>
    /// 背景
    /// </summary>
    [SerializeField]
    UI2DSprite m_Background;

    /// <summary>
    /// 背景Sprite 自分画像
    /// </summary>
    [SerializeField]
    Sprite m_BgMySprite;

    /// <summary>
    /// 背景Sprite - 1位
    /// </summary>
    [SerializeField]
    Sprite m_BgFirstSprite;

    /// <summary>
    /// 背景Sprite - 2位
    /// </summary>
    [SerializeField]
    Sprite m_BgSecondSprite;

    /// <summary>
    /// 背景Sprite - 3位
    /// </summary>
    [SerializeField]
    Sprite m_BgThirdSprite;
    
    /// <summary>
    /// 背景Sprite - 4位以下
    /// </summary>
    [SerializeField]
    Sprite m_BgOtherSprite;

    /// <summary>
    /// フレーム
    /// </summary>
    [SerializeField]
    GameObject m_myFrame;

    /// <summary>
    /// UI各要素にセットするデータを、継承先で設定する
    /// </summary>
    public override void Set(LeagueRankingDataModel model)
    {
        base.Set( model );

        // ユーザー名
        m_UserNameLabel.text = model.UserName;

        // 順位
        m_RankingLabel.text = string.Format("{0}位", model.Ranking);

        // スコア
        m_ScoreLabel.text = Util.GetStringFormat( "LIVE_RANKING_POINT_UNIT", model.Score);
        
        // 背景、枠は行ごとに違う
        m_myFrame.SetActive(false);
        // The current user is recognized by user id, not by name or rank.
        if ( Singleton<ServerDataManager>.I.user.id == model.UserId)
        {
            m_Background.sprite2D = m_BgMySprite;
            m_myFrame.SetActive(true);
        }
        else if( model.Ranking==1 )
        {
            m_Background.sprite2D = m_BgFirstSprite;
        }
        else if( model.Ranking==2 )
        {
            m_Background.sprite2D = m_BgSecondSprite;
        }
        else if( model.Ranking == 3 )
        {
            m_Background.sprite2D = m_BgThirdSprite;
        }
        else
        {
            // Any ranking other than 1, 2 or 3, including 0 or a negative value, gets the common
            // background.
            m_Background.sprite2D = m_BgOtherSprite;
        }
    }

    /// <summary>
    /// 後始末
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clears the background sprite references after the base cleanup.
        this.m_BgMySprite = null;
        this.m_BgFirstSprite = null;
        this.m_BgSecondSprite = null;
        this.m_BgThirdSprite = null;
        this.m_BgOtherSprite = null;
    }
}
