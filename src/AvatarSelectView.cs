/*
 * Runs the avatar selection screen: it builds a scrollable list of row views, centers one, shows
 * its 3D model, lock text and skill info, and posts the chosen avatar to the server. Init resets
 * state and starts the asset bundle preload. Open then runs CoroutineOpen, which waits for those
 * bundles, builds the list, slides the panels in and centers on the user's current avatar.
 * SetCenterObject drives UICenterOnChild and raises bCentering, which rows read to delay thumbnail
 * loads. _OnCenter then updates m_centerObject and the preview, and SendAvataraId reads
 * m_centerObject. ChangeSort and ChangeOrder reorder the rows, and _AlignmentList repositions
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// アバター選択画面
/// </summary>
public class AvatarSelectView : MonoBehaviour
{

    /// <summary>
    /// Makes Open ignore repeated calls; only Close clears it.
    /// </summary>
    private bool m_isOpen;

    /// <summary>
    /// Init moves these panels 500 units left, and CoroutineOpen tweens them back to x 0.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_objTweenLeft;

    /// <summary>
    /// Init moves these panels 500 units right, and CoroutineOpen tweens them back to x 0.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_objTweenRight;

    [SerializeField]
    private Transform m_parentAvatarSelectItem;

    [SerializeField]
    private AvatarSelectItemView m_prefabAvatarSelectItemView;

    /// <summary>
    /// Row views in display order; sorting or reversing this list and then calling _AlignmentList
    /// changes their on-screen positions.
    /// </summary>
    private List<AvatarSelectItemView> m_listAvatarSelectItemView = new List<AvatarSelectItemView>();

    /// <summary>
    /// Maps each row's GameObject to its Avatar so that the centered object can be resolved to
    /// avatar data.
    /// </summary>
    private Dictionary<GameObject, Avatar> m_listAvatarDataMap = new Dictionary<GameObject, Avatar>();

    [SerializeField]
    private UICenterOnChild m_uiCenterOnChid;

    /// <summary>
    /// Row that is currently centered, or null when no row is visible.
    /// </summary>
    private GameObject m_centerObject;

    [SerializeField]
    private Transform m_parentAvatarModel;
    /// <summary>
    /// Preview model for the centered avatar; it is destroyed and replaced on each center change.
    /// </summary>
    private UICharaView m_selectUICharaView;

    [SerializeField]
    private GameObject m_closeButton;

    [SerializeField]
    private UILabel m_textSelectTitle;

    [SerializeField]
    private Button m_decideButton;

    [SerializeField]
    private GameObject m_SortParent;

    [SerializeField]
    private CasinoUILabel m_SortLabel;

    [SerializeField]
    private CasinoUILabel m_OrderLabel;

    [SerializeField]
    private GameObject m_lockObj;

    [SerializeField]
    private UILabel m_lockLabel;

    [SerializeField]
    private UIPanel m_targetAvatarThumbnailPanel;

    [SerializeField]
    private UI2DSprite m_avatarBGRenderer;

    [SerializeField]
    private UI2DSprite m_avatarReelRenderer;

    [SerializeField]
    private MyCasinoSkillView m_myCasinoSkillInfoView;

    [SerializeField]
    private Transform m_parentSkillIcon;
    /// <summary>
    /// Skill effect shown for the centered avatar; it is destroyed on each center change.
    /// </summary>
    private GameObject m_objSkillIcon;

    [SerializeField]
    private BoxCollider m_ScrollCollider;

    private Camera m_cam2dNGUI;

    /// <summary>
    /// True from SetCenterObject until UICenterOnChild reports that it has finished.
    /// </summary>
    private bool m_bCentering;

    /// <summary>
    /// AssetBundleプリロードリスト.
    /// </summary>
    private readonly List<string> m_loadAssetBundle = new List<string>()
    {
        AssetBundleLabel.Sprites__Common.ToString(),
        AssetBundleLabel.Sprites__CasinoSkill__Common.ToString(),
        AssetBundleLabel.Effects__LimitedCasinoSkill__OutGame.ToString(),
    };

    /// <summary>
    /// Action numbers not yet played in the current cycle; see GetAnimationName.
    /// </summary>
    List<int> m_animationActionNoLists = new List<int>();

    /// <summary>
    /// Indexed by m_SortIndex: 0 sorts by number, 1 by acquisition and 2 by not acquired. Each
    /// entry forms the suffix of the label's string key.
    /// </summary>
    private readonly List<string> kSortString = new List<string>()
    {
        "NUMBER",
        "GET",
        "NOTACQUIRED",
    };

    private int m_SortIndex = 0;

    /// <summary>
    /// m_OrderIndex 1 means the list is kept reversed from its sort order.
    /// </summary>
    private readonly List<string> kOrderString = new List<string>()
    {
        "ASCEND",
        "DESCEND",
    };

    private int m_OrderIndex = 0;

    public Camera cam2dNGUI
    {
        get { return m_cam2dNGUI; }
    }

    public bool bCentering
    {
        get { return m_bCentering; }
    }

    /// <summary>
    /// Must run before Open. It destroys rows from an earlier opening, hides the lock and skill UI,
    /// and resets sort and order to their first entries.
    /// </summary>
    public void Init(Camera camera)
    {
        m_cam2dNGUI = camera;
        m_textSelectTitle.text = Util.GetString("AVATER_SELECT_TITLE");

        foreach (var objTween in m_objTweenLeft)
        {
            objTween.transform.localPosition = Vector3.left * 500;
        }

        foreach (var objTween in m_objTweenRight)
        {
            objTween.transform.localPosition = Vector3.right * 500;
        }

        foreach (var itemView in m_listAvatarSelectItemView)
        {
            // Destroys each row's GameObject; the list is cleared next, so no destroyed rows stay
            // referenced.
            Destroy(itemView.transform.gameObject);
        }

        m_listAvatarSelectItemView.Clear();
        m_listAvatarDataMap.Clear();
        m_lockObj.SetActive(false);
        m_lockLabel.gameObject.SetActive(false);
        m_decideButton.SetInteractable(false);
        m_myCasinoSkillInfoView.gameObject.SetActive(false);
        // The index arguments are ignored; both labels read the current m_SortIndex and
        // m_OrderIndex, which are reset here first.
        m_SortIndex = 0;
        m_OrderIndex = 0;
        _ChangeSortStr(0);
        _ChangeOrderStr(0);

        // CoroutineOpen polls until these bundles are loaded, and OnDestroy releases them.
        Singleton<ResourceManager>.I.LoadAssetBundleAsyncWithoutClearCache(m_loadAssetBundle);
    }

    public void Open(bool bFirst = false)
    {
        if (m_isOpen)
        {
            return;
        }

        m_isOpen = true;
        // The close button stays hidden until the bundles have loaded, and on a first open it is
        // never shown.
        m_closeButton.SetActive(false);
        StartCoroutine(CoroutineOpen(bFirst));
    }

    private IEnumerator CoroutineOpen(bool bFirst)
    {
        while (!Singleton<AssetBundleManager>.I.IsLoaded(m_loadAssetBundle))
        {
            yield return null;
        }

        m_avatarBGRenderer.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(
            AssetBundleLabel.Sprites__Common, "avatar_circle");

        m_avatarReelRenderer.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(
            AssetBundleLabel.Sprites__Common, "avatar_reel");

        // On a first open neither the close button nor the sort controls are enabled here.
        if (bFirst == false)
        {
            m_closeButton.SetActive(true);
            m_SortParent.SetActive(true);
        }

        CreateAvatarList();

        foreach (var leftObj in m_objTweenLeft)
        {

            iTween.MoveTo(leftObj, iTween.Hash(
                "x", 0.0f,
                "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack,
                "islocal", true));
        }

        foreach (var rightObj in m_objTweenRight)
        {

            iTween.MoveTo(rightObj, iTween.Hash(
                "x", 0.0f,
                "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack,
                "islocal", true));

        }

        // Centering runs one frame after the rows have been created and positioned.
        yield return null;
        // The list's first row is the fallback. A row whose model ID matches the user's current
        // avatar's model takes its place, and the first match in dictionary enumeration wins.
        var userModelId = ServerDataManager.I.GetAvatarModelId(ServerDataManager.I.user.avatarId);
        var selectAvatarList = m_listAvatarSelectItemView[0].gameObject;
        foreach (var avatarList in m_listAvatarDataMap)
        {
            if (userModelId == avatarList.Value.modelId)
            {
                selectAvatarList = avatarList.Key;
                break;
            }
        }
        SetCenterObject(selectAvatarList, false);

        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Lists every acquired user avatar plus each user building's max-level avatar, so avatars that
    /// are not acquired can appear locked. The HashSet drops an ID that appears in both sources.
    /// </summary>
    public static void GetShowAvatarIds(out HashSet<int> showAvatarIds)
    {
        showAvatarIds = new HashSet<int>();

        foreach (var userAvatar in ServerDataManager.I.userAvatars)
        {
            if (!userAvatar.isAcquired) continue;

            var avatar = ServerDataManager.I.GetAvatar(userAvatar.avatarId);
            showAvatarIds.Add(avatar.id);
        }

        foreach (var userBuilding in ServerDataManager.I.userBuildings)
        {
            var building = ServerDataManager.I.GetBuilding(userBuilding.buildingId);
            showAvatarIds.Add(building.maxLevelAvatarId);
        }
    }

    /// <summary>
    /// Creates one row per shown ID and skips IDs with no avatar data or with the diver flag.
    /// Acquired rows get their creation time, a "new" marker while the avatar is not recorded
    /// locally as shown, and the current flag. Other rows are masked, with createdAt 0.
    /// </summary>
    private void CreateAvatarList()
    {

        HashSet<int> showAvatarIds;
        GetShowAvatarIds(out showAvatarIds);

        foreach (int showAvatarId in showAvatarIds)
        {
            var avatar = ServerDataManager.I.GetAvatar(showAvatarId);
            if (avatar == null) continue;
            if (avatar.diver) continue;
            var avatarSelectItemView = (AvatarSelectItemView)Instantiate(m_prefabAvatarSelectItemView);

            avatarSelectItemView.transform.parent = m_parentAvatarSelectItem;
            avatarSelectItemView.transform.localScale = Vector3.one;

            avatarSelectItemView.Init(this);

            if (ServerDataManager.I.IsAcquiredUserAvatar(avatar.id))
            {
                var findedUserAvatar = ServerDataManager.I.userAvatars.Find(x => x.avatarId == avatar.id);
                avatarSelectItemView.SetAvatarData(avatar, findedUserAvatar.createdAt, false, !LocalDataManager.I.ContainsShowedAvatar(avatar.id), ServerDataManager.I.user.avatarId == avatar.id);
            }
            else
            {
                avatarSelectItemView.SetAvatarData(avatar, 0, true, false, false);
            }

            // The first row created gets the header line; sorting only happens afterwards.
            if (m_listAvatarSelectItemView.Count == 0)
            {
                avatarSelectItemView.SetHeaderLine();
            }

            m_listAvatarSelectItemView.Add(avatarSelectItemView);
            m_listAvatarDataMap.Add(avatarSelectItemView.gameObject, avatar);
        }

        // The number sort matches m_SortIndex 0 set in Init. Alignment skips centering because
        // CoroutineOpen centers afterwards.
        m_listAvatarSelectItemView.Sort(CompareNumber);
        _AlignmentList(false);
    }

    /// <summary>
    /// bForce re-centers even when the target is unchanged; re-sorting uses this. The callbacks are
    /// reassigned on every call.
    /// </summary>
    public void SetCenterObject(GameObject target, bool bForce)
    {

        if (m_centerObject == target && !bForce)
        {
            return;
        }


        m_bCentering = true;
        m_uiCenterOnChid.onFinished = _FinishCenter;
        m_uiCenterOnChid.onCenter = _OnCenter;
        m_uiCenterOnChid.CenterOn(target.transform);

    }

    private void _FinishCenter()
    {
        m_bCentering = false;

    }

    private void CreateAvatar(string modelId, bool mask, bool isNow)
    {
        // The decide button is enabled only for an acquired avatar that is not already the current
        // one.
        if (isNow == true)
        {
            m_decideButton.SetInteractable(false);
        }
        else
        {
            m_decideButton.SetInteractable(!mask);

        }

        m_lockObj.SetActive(mask);
        m_lockLabel.gameObject.SetActive(mask);

        // The previous preview is destroyed before the new model loads asynchronously.
        if (m_selectUICharaView != null)
        {
            Destroy(m_selectUICharaView.gameObject);
            m_selectUICharaView = null;
        }

        var uiCharaView = UICharaView.Create(m_parentAvatarModel, new Vector3(0f, 0f, 0f));
        uiCharaView.InitAsync(int.Parse(modelId), (instantiatedView) =>
        {
            instantiatedView.SetAnimator<UICharaAnimator>();
            // The model starts at scale 0, faces the camera through a 180-degree turn around y,
            // and grows to 1.8 over 0.4 seconds.
            instantiatedView.transform.localScale = new Vector3(0f, 0f, 0f);
            instantiatedView.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
            iTween.ScaleTo(instantiatedView.gameObject, iTween.Hash(
                "scale", Vector3.one * 1.8f,
                "time", 0.4f,
                "easetype", iTween.EaseType.easeOutBack
            ));

            instantiatedView.SetTrigger(GetAnimationName());
            if (mask)
            {
                instantiatedView.SetColor(new Color32(127, 127, 127, 255));
            }
            else
            {
                instantiatedView.SetColor(Color.white);
            }
        }, 3036);
        m_selectUICharaView = uiCharaView;
    }

    public void Close()
    {
        m_isOpen = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays Action1 to Action4 in random order without repeats. Each call draws one number from
    /// the pool and removes it, and the pool refills when empty. For example, after Action3 and
    /// Action1, the next call picks from Action2 and Action4.
    /// </summary>
    private string GetAnimationName()
    {

        if (m_animationActionNoLists.Count == 0)
        {
            for (var i = 1; i <= 4; i++)
            {
                m_animationActionNoLists.Add(i);
            }
        }

        var randomNum = UnityEngine.Random.Range(0, m_animationActionNoLists.Count);
        var actionNoListPos = m_animationActionNoLists[randomNum];

        var animationName = string.Format("Action{0}", actionNoListPos);
        m_animationActionNoLists.RemoveAt(randomNum);

        return animationName;
    }

    public void AnimChara()
    {
        if (m_selectUICharaView != null)
        {
            m_selectUICharaView.SetTrigger(GetAnimationName());
        }
    }

    /// <summary>
    /// Looks up the centered avatar. If it is already the user's avatar, the callback gets true
    /// without a request. Otherwise the callback runs only after the response has been parsed into
    /// the user data.
    /// </summary>
    public void SendAvataraId(Action<bool> onFinished = null)
    {
        var avatar = m_listAvatarDataMap[m_centerObject];

        if (avatar.id == ServerDataManager.I.user.avatarId)
        {
            if (onFinished != null)
                onFinished(true);
            return;
        }

        NetworkManager.I.Post("/ajax/user/setavatarid",
            new string[]
            {
                "avatarId", avatar.id.ToString(),
            },
            null,
            (dic) =>
            {
                ServerDataManager.I.ParseUser(dic);

                if (onFinished != null)
                    onFinished(true);
            });
    }

	/// <summary>
	/// Ascending avatar ID.
	/// </summary>
	private static int CompareNumber(AvatarSelectItemView a, AvatarSelectItemView b)
    {
        return a.avatarId - b.avatarId;
    }

    /// <summary>
    /// Newer createdAt comes first, for example 200 before 100. Ties, including all rows that are
    /// not acquired (createdAt 0), fall back to ascending ID.
    /// </summary>
    private static int CompareGet(AvatarSelectItemView a, AvatarSelectItemView b)
    {
        if (a.createdAt == b.createdAt)
        {
            return a.avatarId - b.avatarId;
        }

        return b.createdAt - a.createdAt;
    }

    /// <summary>
    /// Rows that are not acquired come before acquired ones, with ties ordered by ID.
    /// _AlignmentList hides acquired rows in this mode.
    /// </summary>
    private static int CompareNotAcquired(AvatarSelectItemView a, AvatarSelectItemView b)
    {
        if (a.acquired && !b.acquired)
        {
            return 1;
        }

        if (!a.acquired && b.acquired)
        {
            return -1;
        }

        return a.avatarId - b.avatarId;
    }

    /// <summary>
    /// Cycles 0, 1, 2, 0. The list is re-sorted ascending and then reversed when the order is
    /// descending, so the chosen order survives a sort change.
    /// </summary>
    public void ChangeSort()
    {
        if (++m_SortIndex >= kSortString.Count) m_SortIndex = 0;
        _ChangeSortStr(m_SortIndex);

        switch(m_SortIndex)
        {
        case 0:
            m_listAvatarSelectItemView.Sort(CompareNumber);
            break;
        case 1:
            m_listAvatarSelectItemView.Sort(CompareGet);
            break;
        case 2:
            m_listAvatarSelectItemView.Sort(CompareNotAcquired);
            break;
        default:
            return;
        }

        if (m_OrderIndex == 1) m_listAvatarSelectItemView.Reverse();
        _AlignmentList(true);
    }

    /// <summary>
    /// The list is already in sorted order, so reversing it flips between ascending and descending.
    /// </summary>
    public void ChangeOrder()
    {
        if (++m_OrderIndex >= kOrderString.Count) m_OrderIndex = 0;
        _ChangeOrderStr(m_OrderIndex);

        m_listAvatarSelectItemView.Reverse();
        _AlignmentList(true);
    }

    private void _ChangeSortStr(int index)
    {
        m_SortLabel.text = Util.GetString("AVATAR_LIST_SORT_" + kSortString[m_SortIndex]);
    }

    private void _ChangeOrderStr(int index)
    {
        m_OrderLabel.text = Util.GetString("RESORT_LIST_ORDER_" + kOrderString[m_OrderIndex]);
    }

    /// <summary>
    /// In sort mode 2, acquired rows are hidden. Visible rows stack downward 90 units apart by
    /// visible count. For example, if indexes 0 and 2 are visible and 1 is hidden, the visible rows
    /// sit at y 0 and -90. start holds the first visible index for centering.
    /// </summary>
    private void _AlignmentList(bool bCenter)
    {
        int start = -1;
        int count = 0;

        for (int i = 0; i < m_listAvatarSelectItemView.Count; i++)
        {
            if (m_SortIndex == 2 && m_listAvatarSelectItemView[i].acquired)
            {
                m_listAvatarSelectItemView[i].gameObject.SetActive(false);
            }
            else
            {
                m_listAvatarSelectItemView[i].transform.localPosition = Vector3.down * 90 * count;
                m_listAvatarSelectItemView[i].gameObject.SetActive(true);
                if (start == -1) start = i;
                ++count;
            }
        }

        // With no visible rows, the center is cleared, scrolling is disabled, a "none" message
        // shows, and the model, the decide button and the skill info are hidden.
        if (count == 0)
        {
            m_centerObject = null;
            m_ScrollCollider.enabled = false;
            m_lockLabel.text = Util.GetString("AVATAR_SELECT_NONE");
            m_lockLabel.gameObject.SetActive(true);
            m_parentAvatarModel.gameObject.SetActive(false);
            m_decideButton.SetInteractable(false);
            m_myCasinoSkillInfoView.gameObject.SetActive(false);
            if (m_objSkillIcon != null) m_objSkillIcon.SetActive(false);
        }
        else
        {
            m_ScrollCollider.enabled = true;
            m_parentAvatarModel.gameObject.SetActive(true);
            if (bCenter && start != -1)
                SetCenterObject(m_listAvatarSelectItemView[start].gameObject, true);
        }
    }

    private void OnDestroy()
    {
        // Releases the preloaded bundles only while the manager instance exists.
        if (Singleton<AssetBundleManager>.I != null)
        {
            Singleton<AssetBundleManager>.I.Release(m_loadAssetBundle);
        }

        if (m_objTweenLeft != null)
        {
            m_objTweenLeft.Clear();
        }

        m_objTweenLeft = null;

        if (m_objTweenRight != null)
        {
            m_objTweenRight.Clear();
        }

        m_objTweenRight = null;

        if (m_listAvatarSelectItemView != null)
        {
            m_listAvatarSelectItemView.Clear();
        }

        m_listAvatarSelectItemView = null;

        if (m_listAvatarDataMap != null)
        {
            m_listAvatarDataMap.Clear();
        }

        m_listAvatarDataMap = null;

    }

    /// <summary>
    /// UICenterOnChild calls this for each centered child; repeats and objects outside the map are
    /// ignored. An acquired avatar is recorded locally as shown and loses its "new" marker.
    /// </summary>
    private void _OnCenter(GameObject centerObject)
    {
        if (m_centerObject != centerObject)
        {
            if (m_listAvatarDataMap.ContainsKey(centerObject))
            {
                m_centerObject = centerObject;
                SoundManager.I.PlaySound(SoundId.AvatarSelectChange);
                Avatar selectedAvatar = m_listAvatarDataMap[m_centerObject];

                bool mask = true;

                if (ServerDataManager.I.IsAcquiredUserAvatar(selectedAvatar.id))
                {
                    mask = false;

                    LocalDataManager.I.AddShowedAvatar(selectedAvatar.id);

                    var avatarItem = m_listAvatarSelectItemView.Find(x => x.avatarId == selectedAvatar.id);

                    if (avatarItem != null)
                    {
                        avatarItem.SetNewActive(false);
                    }
                    m_lockLabel.gameObject.SetActive(false);
                }
                else
                {
                    // For an avatar the user has a record of but has not acquired, a generic
                    // locked text shows. Otherwise the text names the first user building whose
                    // max-level avatar it is, and it is hidden when no building matches.
                    if (ServerDataManager.I.ExistUserAvatar(selectedAvatar.id) == true)
                    {
                        m_lockLabel.text = Util.GetString("AVATAR_NOT_ACQUIRED_LOCKED_TEXT");
                        m_lockLabel.gameObject.SetActive(true);
                    }
                    else
                    {
                        string buildingName = string.Empty;
                        foreach (var userBuildData in ServerDataManager.I.userBuildings)
                        {
                            var building = ServerDataManager.I.GetBuilding(userBuildData.buildingId);

                            if (building.maxLevelAvatarId == selectedAvatar.id)
                            {
                                buildingName = building.name;
                                break;
                            }
                        }

                        if (string.IsNullOrEmpty(buildingName))
                        {
                            m_lockLabel.gameObject.SetActive(false);
                        }
                        else
                        {
                            m_lockLabel.text = string.Format(Util.GetString("AVATAR_SELECT_LOCKED_TEXT"), buildingName
                                , 5);
                            m_lockLabel.gameObject.SetActive(true);
                        }
                    }
                }

                // The preview is flagged as current when the selected avatar is the user's avatar,
                // which keeps the decide button disabled.
                CreateAvatar(selectedAvatar.modelId.ToString(), mask,
                    selectedAvatar.id == ServerDataManager.I.user.avatarId);

                // The previous skill effect is removed before a new one may be created below.
                Destroy(m_objSkillIcon);
                if (selectedAvatar.hasCasinoSkill)
                {
                    var skill = ServerDataManager.I.GetCasinoSkill(selectedAvatar.casinoSkillId);
                    if (skill.IsValid)
                    {
                        m_myCasinoSkillInfoView.SetCasinoSkill(skill);
                        m_myCasinoSkillInfoView.SetUserCasinoSkill(ServerDataManager.I.userCasinoSkill);
                        m_myCasinoSkillInfoView.SetMask(mask);

                        // The effect prefab name ends with the skill's rarity and is loaded from
                        // the preloaded effects bundle.
                        var skillIconLoad =
                            Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.Effects__LimitedCasinoSkill__OutGame, @"skill_icon_active2_" + skill.rarity);
                        m_objSkillIcon = Util.GetInstantiateGameObject(skillIconLoad);
                        Util.RefreshShader(m_objSkillIcon);
                        m_objSkillIcon.transform.Initialize(m_parentSkillIcon);
                        m_objSkillIcon.transform.localScale *= 1.4f;
                    }

                    // The skill panel shows only for a valid skill; an invalid one shows neither
                    // the panel nor an effect.
                    m_myCasinoSkillInfoView.gameObject.SetActive(skill.IsValid);
                }
                else
                {
                    m_myCasinoSkillInfoView.gameObject.SetActive(false);
                }
            }
        }
    }
}
