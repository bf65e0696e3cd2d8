/*
 * Shows one avatar row in the selection list: a three-digit number, a thumbnail, a skill icon, and
 * markers for new, current and header line. SetAvatarData fills the row and, when the model ID is
 * non-zero, starts a thumbnail request. It also sets a load state that lets Update call
 * _LoadThumbnail once the icon nears the parent's camera viewport. The parent view given to Init
 * supplies that camera and its centering flag; no lazy load starts while it is centering or has no
 * camera. The load state moves from None to Loading to End, and a model ID of 0 goes straight to
 * End.
 */
using UnityEngine;

public class AvatarSelectItemView : MonoBehaviour
{

    /// <summary>
    /// AvatarモデルID.
    /// </summary>
    private int m_avatarModelId;

    /// <summary>
    /// AvatarID.
    /// </summary>
    private int m_avatarId;

    /// <summary>
    /// Creation value from the user's avatar record; rows that are not acquired get 0. The parent's
    /// "GET" sort reads it.
    /// </summary>
    private int m_createdAt;

    /// <summary>
    /// Holds the inverse of the mask flag passed to SetAvatarData.
    /// </summary>
    private bool m_bAcquired;

    [SerializeField]
    private UILabel m_textAvatarNumber;

    [SerializeField]
    private UI2DSprite m_spriteAvatarIcon;

    [SerializeField]
    private GameObject m_objLine;

    [SerializeField]
    private GameObject m_loadingIcon;

    [SerializeField]
    private GameObject m_newObj;

    [SerializeField]
    private GameObject m_nowBgObj;

    [SerializeField]
    private CasinoUI2DSprite m_skillIcon;

    /// <summary>
    /// None means a lazy load is pending, Loading means it was requested, and End means it finished
    /// or there is nothing to load.
    /// </summary>
    private enum eLoadState
    {
        None,
        Loading,
        End,
    }

    private eLoadState m_loadState;

    private AvatarSelectView m_Parent;

    public int avatarId
    {
        get { return m_avatarId; }
    }

    public int createdAt
    {
        get { return m_createdAt; }
    }

    public bool acquired
    {
        get { return m_bAcquired; }
    }

    public void Init(AvatarSelectView view)
    {
        m_Parent = view;
    }

    public void SetNewActive(bool active)
    {
        m_newObj.SetActive(active);
    }

    public void SetNowBgActive(bool active)
    {
        m_nowBgObj.SetActive(active);
    }

    public bool IsNowBgActive()
    {
        return m_nowBgObj.activeSelf;
    }

    /// <summary>
    /// mask true marks the avatar as not acquired, which greys the icon and clears acquired. isNow
    /// shows the current-avatar background.
    /// </summary>
    public void SetAvatarData(Avatar avatar, int createdAt, bool mask, bool newActive, bool isNow)
    {
        m_avatarId = avatar.id;
        m_avatarModelId = avatar.modelId;
        m_createdAt = createdAt;
        m_bAcquired = !mask;
        // D3 pads to at least three digits, so id 7 shows "007" and id 1234 shows "1234".
        m_textAvatarNumber.text = string.Format("{0:D3}", avatar.id);
        // The header line is hidden by default; the parent turns it on through SetHeaderLine for
        // the first row it creates.
        m_objLine.SetActive(false);

        SetNewActive(newActive);

        SetNowBgActive(isNow);

        if (avatar.hasCasinoSkill)
        {
            var skill = ServerDataManager.I.GetCasinoSkill(avatar.casinoSkillId);
            m_skillIcon.SetAssetName(skill.GetSkillIconName());
            m_skillIcon.gameObject.SetActive(skill.IsValid);
        }
        else
        {
            m_skillIcon.gameObject.SetActive(false);
        }

        if (avatar.modelId != 0)
        {
            //アバター画像取得
            ResourceImage.SetAsyncImage(
                PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(),
                avatar.modelId.ToString(),
                m_spriteAvatarIcon,
                () =>
                {

                    // The loaded sprite's bounds, truncated to ints, become the widget size.
                    var size = m_spriteAvatarIcon.sprite2D.bounds.size;

                    // アトラスが変更されたのでサイズを再設定
                    m_spriteAvatarIcon.SetDimensions((int)size.x, (int)size.y);

                    //アイコン色を設定
                    if (mask)
                    {
                        // 127 of 255 is roughly half grey, close to the 0.5 grey used in
                        // _LoadThumbnail.
                        m_spriteAvatarIcon.color = new Color32(127, 127, 127, 255);
                    }
                    else
                    {
                        m_spriteAvatarIcon.color = Color.white;
                    }
                });
        }

        // A non-zero model leaves the lazy load in Update pending; model 0 has no thumbnail, so it
        // is marked finished.
        if (m_avatarModelId != 0)
        {
            m_loadState = eLoadState.None;
        }
        else
        {
            m_loadState = eLoadState.End;
        }

    }

    public void SetHeaderLine()
    {
        m_objLine.SetActive(true);
    }

    private void Update()
    {
        // Only the None state proceeds, so this path requests each row's thumbnail at most once.
        if (m_loadState != eLoadState.None)
        {
            return;
        }

        if (m_Parent == null || m_Parent.bCentering || m_Parent.cam2dNGUI == null)
        {
            return;
        }

        Vector3 pos = m_Parent.cam2dNGUI.WorldToViewportPoint(m_spriteAvatarIcon.transform.position);
        // Viewport y from 0 to 1 is on screen; the 0.1 margin on each side starts a load just
        // before a row scrolls into view.
        if (pos.y >= -0.1f && pos.y <= 1.1f)
        {
            _LoadThumbnail();
        }
    }

    private void _LoadThumbnail()
    {
        if (m_loadState != eLoadState.None)
        {
            return;
        }

        // Set before the request so that Update frames during the wait do not request again.
        m_loadState = eLoadState.Loading;

        //アイコンロード開始
        m_loadingIcon.SetActive(true);


        //アバター画像取得
        ResourceImage.SetAsyncImage(
            PartialAssetBundleLabel.Sprites__AvatarThumbnail__.ToString(),
            m_avatarModelId.ToString(),
            m_spriteAvatarIcon,
            () =>
            {

                var size = m_spriteAvatarIcon.sprite2D.bounds.size;

                // アトラスが変更されたのでサイズを再設定
                m_spriteAvatarIcon.SetDimensions((int)size.x, (int)size.y);

                //アイコン色を設定
                m_spriteAvatarIcon.color = m_bAcquired ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);

                //ローディングマーク非表示
                m_loadingIcon.SetActive(false);

                //ロード終了
                m_loadState = eLoadState.End;


            });
    }

}
