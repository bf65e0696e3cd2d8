/// <summary>
/// Ids of the character lines in CharaTalkList.tsv that the casino plays by name.
/// </summary>
public static class TalkCharaCsv
{
    /// <summary>
    /// Ids run without gaps from 100 to 119, two per name stem, with suffix _1 and _2, so a changed
    /// or inserted value must still match the row id it refers to.
    /// </summary>
    public enum TalkId
    {
        PublicRoomViewVip_1 = 100,
        PublicRoomViewVip_2 = 101,
        PublicRoomViewVipAfterLeagueRankup_1 = 102,
        PublicRoomViewVipAfterLeagueRankup_2 = 103,
        /// <summary>
        /// The rank variants start here, two ids per rank from VIP down to FG.
        /// </summary>
        PublicRoomViewVip_Rank_VIP_1 = 104,
        PublicRoomViewVip_Rank_VIP_2 = 105,
        PublicRoomViewVip_Rank_S_1 = 106,
        PublicRoomViewVip_Rank_S_2 = 107,
        PublicRoomViewVip_Rank_A_1 = 108,
        PublicRoomViewVip_Rank_A_2 = 109,
        PublicRoomViewVip_Rank_B_1 = 110,
        PublicRoomViewVip_Rank_B_2 = 111,
        PublicRoomViewVip_Rank_C_1 = 112,
        PublicRoomViewVip_Rank_C_2 = 113,
        PublicRoomViewVip_Rank_D_1 = 114,
        PublicRoomViewVip_Rank_D_2 = 115,
        PublicRoomViewVip_Rank_E_1 = 116,
        PublicRoomViewVip_Rank_E_2 = 117,
        PublicRoomViewVip_Rank_FG_1 = 118,
        PublicRoomViewVip_Rank_FG_2 = 119,
    }
}
