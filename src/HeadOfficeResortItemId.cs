//重要！　DBのアイテムデータから拾ってくるので、マスタテーブルのIDを変えたら、こちらも更新しましょう

public enum HeadOfficeResortItemId {
  /// <summary>
  /// None is 0, so an unset HeadOfficeResortItemId reads as None.
  /// </summary>
  None = 0,
  Hotel = 1,
  Casino = 2,
  Shop = 3,
  Food = 4,
  Leisure = 5,
}
