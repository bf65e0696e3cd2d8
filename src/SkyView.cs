/*
 * Drives a sky backdrop's light flare from how long the user has been sliding. Callers supply the
 * timing. UpdateFlareInfo accumulates slide time or ends an expired flare, PlayFlare starts a
 * flare once enough slide time has built up, and HandleTouchEvent breaks the timing chain on
 * release. FlareInfo holds the timing state that these calls share.
 */
using UnityEngine;

public class SkyView : MonoBehaviour
{
    [SerializeField]
    private Animator m_flareLightAnimator;
    [SerializeField]
    private GameObject m_cloudObj;
    private Transform m_cloud;

    [SerializeField]
    private bool m_playFlare = false;
    [SerializeField]
    private float m_lightFlareAppearanceTime = 0;
    [SerializeField]
    private FlareInfo m_flareInfo = new FlareInfo();

    public bool playFlare
    {
        get { return m_playFlare; }
    }

    private void RefreshLightFlareAppearanceTime()
    {
        // Integer arguments exclude the upper bound, so the threshold is 2 or 3 seconds of
        // sliding.
        m_lightFlareAppearanceTime = Random.Range(2, 4);
    }

    public void ClearSlideStartTime()
    {
        m_flareInfo.slideStartTime = 0;
    }

    [System.Serializable]
    public class FlareInfo
    {
        public float slideStartTime = 0;
        public float slideEndTime = 0;
        public float slideElapsedTime = 0;      //スライドしてる時間
        public float appearanceTime = 0;        //フレア発動時間
        
        public void Clear()
        {
            slideStartTime = 0;
            slideEndTime = 0;
            slideElapsedTime = 0;
            appearanceTime = 0;
        }
        
        public void Update()
        {
            if( slideStartTime > 0 )
            {
                // Adds the time since the previous call. A slideStartTime of 0 means the gap since
                // then is not counted, so slide time only grows across calls made in an unbroken
                // chain.
                slideElapsedTime += Time.time - slideStartTime;
            }
            
            slideStartTime = Time.time;
        }
    }
    
    // Use this for initialization
    void Awake()
    {
        // The first threshold is 1 or 2 seconds; later ones come from
        // RefreshLightFlareAppearanceTime.
        m_lightFlareAppearanceTime = Random.Range(1, 3);


        m_cloudObj.GetComponent<Renderer>().material.mainTexture = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.Textures__ResortV2, "kumo");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateFlareInfo()
    {
        // LightFlare
        if (playFlare && m_flareInfo.appearanceTime < Time.time)
        {
            StopFlare();
            return;
        }

        m_flareInfo.Update();
    }

    public void PlayFlare()
    {
        // LightFlare
        if (m_playFlare)
        {
            return;
        }
        
        // Does nothing until the accumulated slide time reaches the threshold; for example, a
        // threshold of 2 with 1.5 seconds slid returns here.
        if (m_lightFlareAppearanceTime > m_flareInfo.slideElapsedTime)
        {
            return;
        }
        
        m_playFlare = true;
        m_flareLightAnimator.SetBool("LightFlareOff", false);
        m_flareLightAnimator.SetBool("LightFlareOn", true);
        m_flareInfo.appearanceTime = Time.time + 2.0f;
    }

    public void StopFlare()
    {
        // LightFlare
        if (!m_playFlare)
        {
            return;
        }
        
        m_playFlare = false;
        m_flareLightAnimator.SetBool("LightFlareOn", false);
        m_flareLightAnimator.SetBool("LightFlareOff", true);
        // Resets all timing, so the next flare needs a fresh run of sliding against a newly drawn
        // threshold.
        m_flareInfo.Clear();
        RefreshLightFlareAppearanceTime();
    }

    public Transform cloud
    {
        get { return m_cloud;}
    }

    public void HandleTouchEvent()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing the touch zeroes the start time so the pause before the next slide is not
            // added to slide time.
            ClearSlideStartTime();
        }
    }
}
