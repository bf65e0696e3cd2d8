/// <summary>
/// A void callback type that takes a single NetworkErrorCode.
/// </summary>
public delegate void AssetBundleFailedCallback(NetworkErrorCode errorCode);
