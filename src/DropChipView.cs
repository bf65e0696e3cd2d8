/*
 * A dropped chip that the player can collect. setData stores the drop id and shows one of three
 * chip models. Touching the collider named CasinoPlayerView sets pickUp, and CheckTimeUp sets
 * timeUp when the drop info is missing or expired. Both flags only ever turn true, so owners must
 * poll them.
 */
using UnityEngine;

public class DropChipView : MonoBehaviour
{
    [SerializeField]
    private GameObject m_chip;
    [SerializeField]
    private GameObject m_chip2;
    [SerializeField]
    private GameObject m_chip3;

    private bool m_pickUp;
    private bool m_timeUp;

    private GameObject m_effect;

    private int m_dropInfoId;

    public bool pickUp
    {
        get
        {
            return this.m_pickUp;
        }
    }

    public bool timeUp
    {
        get
        {
            return this.m_timeUp;
        }
    }

    private void Awake()
    {
        // A sparkle effect loaded from Resources is attached at the chip's origin when the object
        // wakes.
        Util.GetResourceGameObject(ref this.m_effect, "Prefabs/Effect/drop_chip_kira", base.transform, new Vector3?(Vector3.zero));
    }

    private void PickUp()
    {
        this.m_pickUp = true;
    }

    public void CheckTimeUp()
    {
        var dropInfo = Singleton<ServerDataManager>.I.GetDropInfo(m_dropInfoId);
        if (dropInfo == null)
        {
            this.m_timeUp = true;
            return;
        }
        if (dropInfo.IsTimeUp())
        {
            this.m_timeUp = true;
            return;
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.name == "CasinoPlayerView")
        {
            this.PickUp();
        }
    }

    public int dropInfoId
    {
        get
        {
            return m_dropInfoId;
        }
    }

    public void setData(DropInfo dropInfo)
    {
        m_dropInfoId = dropInfo.id;
        // Images 2 and 3 pick the alternate models, while 1 and any other value show the default
        // chip. Only the chosen model is activated, and the others keep their prefab state.
        switch (dropInfo.image)
        {
            case 2:
                m_chip2.SetActive(true);
                break;
            case 3:
                m_chip3.SetActive(true);
                break;
            case 1:
            default:
                m_chip.SetActive(true);
                break;
        }
    }
}
