/// <summary>
/// Icon kinds with implicit values, running from Talk = 0 to OtherVisitor = 14.
/// </summary>
public enum FukidashiIcon
{
  Talk,
  Ikari,
  Category_Casino,
  Category_Food,
  Category_Hotel,
  Category_Leisure,
  Category_Shop,
  Fukidashi_Happines,
  Fukidashi_Sad,
  CasinoQuest_Challenge,
  CasinoQuest_Playing,
  CasinoQuest_Finish,
  GuideCharaEvent,
  Visitor,
  OtherVisitor
}
