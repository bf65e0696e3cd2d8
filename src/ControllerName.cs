/// <summary>
/// Members carry implicit values from Title = 0 upward, so new controllers must be appended at the
/// end to keep existing numbers stable.
/// </summary>
public enum ControllerName
{
  Title,
  Home,
  Battle,
  Register,
  OnlineRoulette,
  Other,
  OnlineBlackjack,
  Tutorial,
  OnlineCasino,
  Resort,
  OtherResort,
  OnlineSlot,
  Resort2,
  Debug,
  OnlinePoker,
  OnlineSlot2,
  OnlineDrawPoker,
  OnlineBaccarat,
  OnlineReversi,
  OnlinePutterGolf,
  Opening,
  AuthAccount,
  Setup,
  Movie,
  Maintenance,
  OnlineTexasHoldEm,
  OnlineFiveReels,
  OnlineVipRoom,
  ChipRecovery,
  OnlineSlot302,
  OnlineDaifugo,
  OnlineSicBo,
}
