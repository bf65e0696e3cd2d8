/// <summary>
/// Parameterless callback that signals asset bundle success without passing any data.
/// </summary>
public delegate void AssetBundleSuccessCallback();
