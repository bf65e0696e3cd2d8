/// <summary>
/// Static holder for one compile-time string constant, AssetBundleDirName.
/// </summary>
public static class UnityVersion {
  // Unity5のAssetBundleOjectの実装が不完全だったときに使用したキャッシュ一意用のディレクトリ名
  public const string AssetBundleDirName = "464";
}
