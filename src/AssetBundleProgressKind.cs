/// <summary>
/// Names the asset bundle loading stage passed to AssetBundleProgressCallback, or None.
/// </summary>
public enum AssetBundleProgressKind
{
  None,
  Download,
  LoadFromStorage,
  LoadResource,
}
