/*
 * A two-button switch between showing everyone's chips and only the player's own chips on the
 * table. Init picks the Normal or Vip sprite bundle by UI type, loads the switch background
 * asynchronously and applies the starting state. SwitchChipView swaps the on/off sprites of both
 * buttons and records the state that IsAllChipView returns. Enable and Disable hide or show both
 * mask objects and turn on or off the child colliders collected in Awake.
 */
using System;
using UnityEngine;

/// <summary>
/// チップ表示切り替えUI
/// </summary>
public class ChipViewSwitch : MonoBehaviour {

    /// <summary>ボタン名 自分のチップ表示ボタン</summary>
    public const string BUTTON_NAME_MYCHIPVIEW = "MyChipView";
    /// <summary>ボタン名 みんなのチップ表示ボタン</summary>
    public const string BUTTON_NAME_ALLCHIPVIEW = "AllChipView";

    [SerializeField]
    private UI2DSprite m_switchBgSprite;

    [SerializeField]
    private ButtonInfo m_leftButtonInfo;        // 左ボタン初期状態 みんなのチップ表示
    [SerializeField]
    private ButtonInfo m_rightButtonInfo;       // 右ボタン初期状態 自分のチップ表示ボタン

    // このUIのcollider
    UnityEngine.Collider[] m_colliders;
    // みんなのチップinfo表示状態.
    private bool m_isAllChipView = true;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // colliderを取得
        m_colliders = GetComponentsInChildren<UnityEngine.Collider>(true);
    }

    [Serializable]
    private class ButtonInfo
    {
        public UI2DSprite uiSprite;
        public Sprite onSpirte;
        public Sprite offSprite;
        public GameObject maskObj;
    }

    public void Init(OnlineGameControllerAbstruct.UiType type, bool isAllChipView = true)
    {
        string assetBundleLabel = (type == OnlineGameControllerAbstruct.UiType.Normal) 
            ? AssetBundleLabel.Sprites__OnlineGame__Normal.ToString() : AssetBundleLabel.Sprites__OnlineGame__Vip.ToString();

        // The initial state is applied only when a background sprite is assigned; otherwise the
        // buttons keep their current sprites.
        if (m_switchBgSprite != null)
        {
            Singleton<ResourceManager>.I.LoadAsync<Sprite>(assetBundleLabel, "chip_hide_background",
            (loadedSprite) =>
            {
                // Unity's overloaded null check skips the assignment when this component was
                // destroyed before the load finished.
                if (this != null)
                {
                    m_switchBgSprite.sprite2D = loadedSprite;
                }
            }
            );
            SwitchChipView(isAllChipView);
        }
    }

    /// <summary>
    /// テーブル上のユーザーのチップ情報切り替え
    /// </summary>
    public void SwitchChipView( bool isAllChipView)
    {
        if (isAllChipView)
        {
            // 左ボタンをon
            m_leftButtonInfo.uiSprite.sprite2D = m_leftButtonInfo.onSpirte;
            // 右ボタンオフ
            m_rightButtonInfo.uiSprite.sprite2D = m_rightButtonInfo.offSprite;
        }
        else
        {
            // 左ボタンをoff
            m_leftButtonInfo.uiSprite.sprite2D = m_leftButtonInfo.offSprite;
            // 右ボタンオン
            m_rightButtonInfo.uiSprite.sprite2D = m_rightButtonInfo.onSpirte;
        }
        // Stored after the sprites are set, so IsAllChipView always matches the button that was
        // last shown as on.
        m_isAllChipView = isAllChipView;
    }
    /// <summary>
    /// みんなチップ表示状態か.
    /// </summary>
    /// <returns></returns>
    public bool IsAllChipView()
    {
        return m_isAllChipView;
    }

    /// <summary>
    /// 有効
    /// </summary>
    public void Enable()
    {
        m_leftButtonInfo.maskObj.SetActive(false);
        m_rightButtonInfo.maskObj.SetActive(false);
        // Null only if Awake has not run yet; in that case only the masks change.
        if (m_colliders != null)
        {
            foreach (UnityEngine.Collider col in m_colliders)
            {
                col.enabled = true;
            }
        }
    }

    /// <summary>
    /// 無効
    /// </summary>
    public void Disable()
    {
        m_leftButtonInfo.maskObj.SetActive(true);
        m_rightButtonInfo.maskObj.SetActive(true);
        if (m_colliders != null)
        {
            foreach (UnityEngine.Collider col in m_colliders)
            {
                col.enabled = false;
            }
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
        // Drops the sprite references held by both button infos when the component is destroyed.
        m_leftButtonInfo.onSpirte = null;
        m_leftButtonInfo.offSprite = null;
        m_rightButtonInfo.onSpirte = null;
        m_rightButtonInfo.offSprite = null;
    }
}
