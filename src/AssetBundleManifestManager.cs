/*
 * Keeps three asset bundle manifests (common, Japanese, English) and answers version, CRC,
 * membership and directory questions for a bundle file name, preferring the manifest of the
 * current language when it lists the name and otherwise falling back to the common one. LoadAsync
 * releases any cached manifest bundles, requests the common bundle plus the one for the current
 * language, and only in its success callback re-parses those manifests through LoadManifest.
 * SetLanguage only changes which manifests lookups consult and which ones the next LoadAsync
 * fetches, so call LoadAsync again after switching languages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetBundleManifestManager : Singleton<AssetBundleManifestManager>
{
    /// <summary>
    /// List order is Common, Japanese, English; GetManifest(kind) and the literal indexes 0, 1 and
    /// 2 below depend on it matching the integer values of Kind.
    /// </summary>
    [SerializeField]
    private List<AssetBundleManifest> m_manifests = new List<AssetBundleManifest>
    {
        new AssetBundleManifest(AssetBundleManifest.Kind.Common),
        new AssetBundleManifest(AssetBundleManifest.Kind.Japanese),
        new AssetBundleManifest(AssetBundleManifest.Kind.English),
    };

    /// <summary>
    /// Bundle names per kind, used to request manifest bundles, to release them before a reload and
    /// to fetch the loaded TextAsset in LoadManifest.
    /// </summary>
    private Dictionary<AssetBundleManifest.Kind, string> m_manifestPathMap = new Dictionary<AssetBundleManifest.Kind, string>
    {
        { AssetBundleManifest.Kind.Common, "Manifest__464" },
        { AssetBundleManifest.Kind.Japanese, "Manifest_Ja__464" },
        { AssetBundleManifest.Kind.English, "Manifest_En__464" },
    };

    /// <summary>
    /// Starts at the enum's default value until SetLanguage is called; any language other than
    /// Japanese or English uses only the common manifest.
    /// </summary>
    private Language m_language;

    /// <summary>
    /// Lets GetPlatformPath resolve a manifest bundle's own name directly, since the manifests do
    /// not list themselves.
    /// </summary>
    private Dictionary<string, string> m_manifestPlatformDirMap = new Dictionary<string, string>
    {
        { "Manifest__464", "a" },
        { "Manifest_Ja__464", "a_ja" },
        { "Manifest_En__464", "a_en" },
    };

    public AssetBundleManifest GetManifest(AssetBundleManifest.Kind kind)
    {
        // Indexes the list by the enum's integer value, so Kind.English reads element 2.
        return m_manifests[(int)kind];
    }

    public int GetVersion(string filename)
    {
        // Non-empty names always yield a manifest, so the zero result only covers null or empty
        // names; unknown names go to the common manifest's own GetVersion.
        AssetBundleManifest manifest = GetManifest(filename);
        if (manifest == null)
        {
            return 0;
        }
        return manifest.GetVersion(filename);
    }

    public uint GetCRC(string filename)
    {
        AssetBundleManifest manifest = GetManifest(filename);
        if (manifest == null)
        {
            return 0u;
        }
        return manifest.GetCRC(filename);
    }

    public bool Contains(string filename)
    {
        AssetBundleManifest manifest = GetManifest(filename);
        if (manifest == null)
        {
            return false;
        }
        return manifest.Contains(filename);
    }

    public void SetLanguage(Language language)
    {
        m_language = language;
    }

    /// <summary>
    /// The language manifest wins only when it lists the name; otherwise the common manifest is
    /// returned even if it does not list the name either, so callers still have to ask it about
    /// membership.
    /// </summary>
    private AssetBundleManifest GetManifest(string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            return null;
        }
        switch (m_language)
        {
            case Language.Japanese:
                if (m_manifests[1].Contains(filename))
                {
                    return m_manifests[1];
                }
                break;
            case Language.English:
                if (m_manifests[2].Contains(filename))
                {
                    return m_manifests[2];
                }
                break;
            default:
                break;
        }
        return m_manifests[0];
    }

    /// <summary>
    /// A null filename throws ArgumentNullException from the dictionary lookup, unlike GetManifest
    /// which returns null for it.
    /// </summary>
    public string GetPlatformPath(string filename)
    {
        string platformDir;
        if (m_manifestPlatformDirMap.TryGetValue(filename, out platformDir))
        {
            return platformDir;
        }
        // Same language precedence as GetManifest, but resolved to a directory name instead of a
        // manifest.
        switch (m_language)
        {
            case Language.Japanese:
                if (m_manifests[1].Contains(filename))
                {
                    return "a_ja";
                }
                break;
            case Language.English:
                if (m_manifests[2].Contains(filename))
                {
                    return "a_en";
                }
                break;
            default:
                break;
        }
        // Any name not found in the earlier checks also resolves to the common directory.
        if (m_manifests[0].Contains(filename))
        {
            return "a";
        }
        return "a";
    }

    public void LoadAsync(int version, uint crc, Action<int> successAction, AssetBundleFailedCallback failedAction, AssetBundleProgressCallback progressCallback)
    {
        // Checksum checking is switched on only for a non-zero CRC; the language manifest is
        // always requested with CRC 0, so only the common bundle carries a checksum.
        Singleton<AssetBundleDownloader>.I.SetCheckSumEnabled(crc != 0u);

        List<AssetBundleManager.LoadInfo> loadInfoList = new List<AssetBundleManager.LoadInfo>
        {
            new AssetBundleManager.LoadInfo(m_manifestPathMap[AssetBundleManifest.Kind.Common], null, version, crc)
        };
        switch (m_language)
        {
            case Language.Japanese:
                loadInfoList.Add(new AssetBundleManager.LoadInfo(m_manifestPathMap[AssetBundleManifest.Kind.Japanese], null, version, 0u));
                break;
            case Language.English:
                loadInfoList.Add(new AssetBundleManager.LoadInfo(m_manifestPathMap[AssetBundleManifest.Kind.English], null, version, 0u));
                break;
            default:
                break;
        }

        // Asset names inside the manifest bundles are the manifest file names without extension,
        // for example a hypothetical "x.txt" becomes "x".
        Dictionary<AssetBundleManifest.Kind, string> manifestAssetNameMap = new Dictionary<AssetBundleManifest.Kind, string>
        {
            { AssetBundleManifest.Kind.Common, Path.GetFileNameWithoutExtension(AssetBundleUtil.GetManifestFileName(AssetBundleUtil.ExportLanguage.ExportCommon)) },
            { AssetBundleManifest.Kind.Japanese, Path.GetFileNameWithoutExtension(AssetBundleUtil.GetManifestFileName(AssetBundleUtil.ExportLanguage.ExportJa)) },
            { AssetBundleManifest.Kind.English, Path.GetFileNameWithoutExtension(AssetBundleUtil.GetManifestFileName(AssetBundleUtil.ExportLanguage.ExportEn)) },
        };

        // All three bundles are released, not just the two being requested, so a manifest for a
        // previously selected language is not left cached.
        Singleton<AssetBundleManager>.I.Release(m_manifestPathMap[AssetBundleManifest.Kind.Common], true);
        Singleton<AssetBundleManager>.I.Release(m_manifestPathMap[AssetBundleManifest.Kind.Japanese], true);
        Singleton<AssetBundleManager>.I.Release(m_manifestPathMap[AssetBundleManifest.Kind.English], true);

        // Parsing happens only after the loader reports success, because LoadManifest reads the
        // already loaded bundle; successAction is called without a null check, so it must be
        // supplied, while the failure and progress callbacks may be null.
        Singleton<AssetBundleManager>.I.LoadAsync<TextAsset>(
            loadInfoList,
            new AssetBundleSuccessCallback(() =>
            {
                // Other languages parse only the common manifest; the language manifests stay as
                // they were.
                switch (m_language)
                {
                    case Language.Japanese:
                        LoadManifest(m_manifests[0], manifestAssetNameMap[AssetBundleManifest.Kind.Common], version);
                        LoadManifest(m_manifests[1], manifestAssetNameMap[AssetBundleManifest.Kind.Japanese], version);
                        break;
                    case Language.English:
                        LoadManifest(m_manifests[0], manifestAssetNameMap[AssetBundleManifest.Kind.Common], version);
                        LoadManifest(m_manifests[2], manifestAssetNameMap[AssetBundleManifest.Kind.English], version);
                        break;
                    default:
                        LoadManifest(m_manifests[0], manifestAssetNameMap[AssetBundleManifest.Kind.Common], version);
                        break;
                }
                successAction(version);
            }),
            new AssetBundleLoadedSuccessCallback<TextAsset>(assetObject => { }),
            new AssetBundleFailedCallback(errorCode =>
            {
                if (failedAction != null)
                {
                    failedAction(errorCode);
                }
            }),
            new AssetBundleProgressCallback((kind, progress) =>
            {
                if (progressCallback != null)
                {
                    progressCallback(kind, progress);
                }
            }),
            true,
            PosType.TAIL);
    }

    /// <summary>
    /// Clears first so a reload replaces the manifest's entries rather than adding to them; the
    /// bundle is looked up by the manifest's own kind and the same version that LoadAsync
    /// requested.
    /// </summary>
    private void LoadManifest(AssetBundleManifest manifest, string assetName, int version)
    {
        manifest.Clear();
        manifest.Load(Singleton<AssetBundleManager>.I.GetWithVersion<TextAsset>(m_manifestPathMap[manifest.kind], assetName, version).text);
    }
}
