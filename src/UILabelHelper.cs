/*
 * Each frame, asks AssetBundleManager for the named asset under the label until it succeeds. Once
 * found, the asset's UIFont becomes the label's bitmap font and the component stops asking. With
 * an empty asset name it never asks.
 */
using UnityEngine;

using Object = UnityEngine.Object;

[RequireComponent(typeof(UILabel))]
public class UILabelHelper : MonoBehaviour
{
    UILabel m_uiLabel;

    bool m_SetAssetBundle;
    [SerializeField]
    string m_AssetBundleLabel = AssetBundleLabel.None.ToString();
    [SerializeField]
    string m_AssetName = string.Empty;

    void Start()
    {
        m_uiLabel = GetComponent<UILabel>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_SetAssetBundle == false && string.IsNullOrEmpty(m_AssetName) == false)
        {
            GameObject asset;
            if (Singleton<AssetBundleManager>.I.TryGetValue(m_AssetBundleLabel, m_AssetName, out asset))
            {
                m_uiLabel.bitmapFont = asset.GetComponent<UIFont>();
                m_SetAssetBundle = true;
            }
        }
    }
}
