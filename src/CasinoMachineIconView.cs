/*
 * Shows a floating reward badge above a casino game button. Init creates the game-list button
 * under m_gameListRoot and hides the badge. Refresh then scans the server's casino rewards for the
 * first one that fits this button's game, loads its picture into m_buildingImage, writes the
 * remaining play count and pops the badge in. Picture sizing works from the width captured in
 * Awake. Init must run before Refresh, because Refresh reads the button's game type.
 */
using UnityEngine;

public class CasinoMachineIconView : MonoBehaviour
{
    [SerializeField]
    private UIPanel m_panel;

    [SerializeField]
    private OnlineGameListItemView m_onlineGameListItemView;

    [SerializeField]
    private GameObject m_gameListRoot;

    [SerializeField]
    private GameObject m_achievementRoot;

    [SerializeField]
    private CasinoUILabel m_playCountLabel;

    [SerializeField]
    private CasinoUI2DSprite m_buildingImage;

    /// <summary>
    /// Original widget width, captured once so that every resize starts from the same width rather
    /// than one already changed by SetDimensions.
    /// </summary>
    private float m_imageWidth;
    private float m_imageHeight;

    private void Awake()
    {
        m_imageWidth = m_buildingImage.width;
        m_imageHeight = m_buildingImage.height;
    }

    public void Init(Camera camera2d, Camera camera3dRay, OnlineGame.Type type, string btnName, bool isVip)
    {
        // The button is loaded into the ref field at the root's origin, then given unit scale,
        // this view's game type, the VIP flag and the button name.
        Util.GetResourceObject(ref m_onlineGameListItemView, "Prefabs/View/Casino/GameListItem", m_gameListRoot.transform, Vector3.zero);
        m_onlineGameListItemView.SetFramePosition(Vector3.zero);
        m_onlineGameListItemView.transform.localScale = Vector3.one;
        m_onlineGameListItemView.Init(0, type, camera2d, isVip);
        m_onlineGameListItemView.SetButtonName(btnName);

        // The badge stays hidden until a Refresh finds a qualifying reward.
        m_achievementRoot.SetActive(false);

        m_onlineGameListItemView.SyncNGUIDepth(m_panel);
    }

    public bool Refresh()
    {
        // The picture is hidden first, and each case below shows it again; the image cases do so
        // only from their load callbacks.
        m_buildingImage.gameObject.SetActive(false);

        // Only the first reward that matches this game, is flagged isNextOpen, has plays left and
        // has a handled type is shown; every other reward is skipped.
        foreach(CasinoReward reward in Singleton<ServerDataManager>.I.casinoRewards)
        {
            if((int)m_onlineGameListItemView.Type != reward.game)
            {
                continue;
            }

            if(reward.isNextOpen == false)
            {
                continue;
            }

            if(reward.remainingPlayCount == 0)
            {
                continue;
            }

            switch(reward.type)
            {
                case Reward.Type.Building:
                    Building building = Singleton<ServerDataManager>.I.GetBuilding(reward.itemId);
                    // Building pictures are resized to the stored width, then scaled by width over
                    // the computed height: with width 200 and a sprite twice as wide as tall, the
                    // height is 100 and the scale is 2.
                    ResourceImage.SetAsyncMiddleImage(building.id, m_buildingImage,
                        () =>
                        {
                            m_buildingImage.gameObject.SetActive(true);
                            RefreshSpriteSize();
                            int imageHeight = GetSpriteSize();
                            ResourceImage.SetMiddleImageScaleReset(m_buildingImage.transform, Vector3.one * (m_imageWidth / imageHeight));
                        });
                    break;
                
                case Reward.Type.Decoration:
                    Decoration decoration = Singleton<CasinoApp>.I.GetDecoration(reward.itemId);
                    ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Deco__.ToString(), decoration.id.ToString(), m_buildingImage,
                        () =>
                        {
                            m_buildingImage.gameObject.SetActive(true);
                            RefreshSpriteSize();
                            ResourceImage.SetMiddleImageScaleReset(m_buildingImage.transform, Vector3.one);
                        }
                        );
                    break;
                case Reward.Type.Bus:
                    Bus bus = Singleton<CasinoApp>.I.GetBus(reward.itemId);
                    ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), bus.modelId.ToString(), m_buildingImage,
                        () =>
                        {
                            m_buildingImage.gameObject.SetActive(true);
                            RefreshSpriteSize();
                            ResourceImage.SetMiddleImageScaleReset(m_buildingImage.transform, Vector3.one);
                        }
                        );
                    break;
                case Reward.Type.Item:
                    // Item sprites load synchronously, so the picture is shown at once and keeps
                    // its current dimensions.
                    m_buildingImage.gameObject.SetActive(true);
                    UserItem userItem = Singleton<CasinoApp>.I.GetUserItem(reward.itemId);
                    Sprite sprite = default(Sprite);
                    Util.GetResource(ref sprite, "Sprites/Items/" + userItem.itemId);
                    m_buildingImage.sprite2D = sprite;
                    ResourceImage.SetMiddleImageScaleReset(m_buildingImage.transform, Vector3.one);
                    break;
                // An unhandled reward type does not end the search; the loop moves on to the next
                // reward.
                default:
                    continue;
            }

            m_playCountLabel.text = reward.remainingPlayCount.ToString();

            // Starting from zero scale lets the tween grow the badge to full size over 0.3 seconds
            // with an overshooting ease.
            m_achievementRoot.transform.localScale = Vector3.zero;
            m_achievementRoot.SetActive(true);

            iTween.ScaleTo(m_achievementRoot, iTween.Hash(
                "scale", Vector3.one,
                "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack
                ));

            return true;
            
        }

        // No reward qualified, so the badge is hidden and false is returned.
        m_achievementRoot.SetActive(false);

        return false;
    }

    /// <summary>
    /// Returns the height that keeps the sprite's aspect ratio at the stored width: the width times
    /// the bounds height over the bounds width, truncated, e.g. 200 * (1 / 2) = 100.
    /// </summary>
    private int GetSpriteSize()
    {
        Sprite s = m_buildingImage.sprite2D;
        return (int)((float)m_imageWidth * (s.bounds.size.y / s.bounds.size.x));
    }

    /// <summary>
    /// Resizes the widget to the stored width and to the aspect-preserving height from
    /// GetSpriteSize.
    /// </summary>
    private void RefreshSpriteSize()
    {
        int imageHeight = GetSpriteSize();
        m_buildingImage.SetDimensions((int)m_imageWidth, imageHeight);
    }

    public string GetBtnName()
    {
        return m_onlineGameListItemView.btnName;
    }
}
