/*
 * Shows the reward from an opened box in a popup. Init parses a comma-separated reward string,
 * sets the label and picture, marks the popup open and starts a coroutine that reveals the UI
 * after a delay. HandleTouchEvent closes the popup when BtnOK is released. Close hides the effect
 * and background and plays the show animation backwards. isOpen reports whether Init has run
 * without a matching Close.
 */
using UnityEngine;
using System.Collections;

public class TakarabakoGetPopup : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer m_sprite;
    [SerializeField]
    private UILabel m_name;
    [SerializeField]
    private Camera m_cam;
    [SerializeField]
    private Collider m_button;
    [SerializeField]
    private GameObject m_uiRoot;
    [SerializeField]
    private GameObject m_effect;
    [SerializeField]
    private GameObject m_bg;
    /// <summary>
    /// Index 0 is the money picture and also the size reference, 1 is gold and 2 is chip; other
    /// pictures are scaled relative to entry 0.
    /// </summary>
    [SerializeField]
    private Texture[] m_texture;
    
    private bool m_isOpen = false;
    public bool isOpen
    {
        get
        {
            return m_isOpen;
        }
    }
    
    void Start()
    {
        // The UI starts hidden and only appears through startAnim.
        m_uiRoot.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator startAnim()
    {
        // Shows the popup 2.5 seconds after Init and then plays its animation.
        yield return new WaitForSeconds(2.5f);
        m_uiRoot.gameObject.SetActive(true);
        Util.PlayAnimation(m_uiRoot.animation);
        
    }


    public void Init(string text)
    {
        // Expects the kind first and the amount second; for item, the third field is the user item
        // id, e.g. item,,12 reads entry 2. A kind without enough fields throws on the index. An
        // unknown kind leaves the label and picture as they were but still opens the popup.
        string[] textArray = text.Split(',');
        switch(textArray[0])
        {
            case "money":
                m_name.text = textArray[1] + Util.GetString("UNIT_MONEY");
                m_sprite.material.mainTexture = m_texture[0];
                break;
            case "gold":
                m_name.text = Util.GetString("UNIT_GOLD") + Util.GetString("UNIT_KAKERU") + textArray[1];
                m_sprite.material.mainTexture = m_texture[1];
                // Scales the quad by the picture's size over the money picture's size: a 256 by
                // 128 gold picture against a 128 by 128 money picture gives a scale of 2 by 1.
                m_sprite.transform.localScale = 
                    new Vector3(m_texture[1].width / (float)m_texture[0].width, m_texture[1].height / (float)m_texture[0].height, 1f);
                break;
            case "chip":
                m_name.text = textArray[1] + Util.GetString("UNIT_CHIP");
                m_sprite.material.mainTexture = m_texture[2];
                m_sprite.transform.localScale = 
                    new Vector3(m_texture[2].width / (float)m_texture[0].width, m_texture[2].height / (float)m_texture[0].height, 1f);
                break;
            case "item":
                UserItem item = Singleton<CasinoApp>.I.GetUserItem(int.Parse(textArray[2]));
                m_name.text = item.name;
                // Item pictures are loaded from Resources by item id.
                Texture texture = Resources.Load<Texture>("Sprites/Items/" + item.itemId);
                m_sprite.material.mainTexture = texture;
                m_sprite.transform.localScale = 
                    new Vector3(texture.width / (float)m_texture[0].width, texture.height / (float)m_texture[0].height, 1f);
                break;
            default:
                break;
        }
        m_isOpen = true;
        m_button.gameObject.layer = 10;
        StartCoroutine(startAnim());
    }

    public void Close()
    {
        // Ignores repeated calls, so the reverse animation plays once per opening.
        if (m_isOpen == false) { return; }
        m_isOpen = false;
        m_effect.SetActive(false);
        m_bg.SetActive(false);
        Util.PlayBackAnimation(m_uiRoot.animation);

    }

    public void HandleTouchEvent(ResortControllerAbstruct resort)
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A press that hits a button stops here; the release branch below then reads the hit
            // button.
            if (ButtonManager.I.Raycast(Input.mousePosition, m_cam) != null)
            {
                return;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            Button button = ButtonManager.I.hitButton;
            if (button != null)
            {
                // Only BtnOK closes the popup; other buttons are ignored.
                switch(button.btnName)
                {
                    case "BtnOK":
                        Close();
                        break;
                    default:
                        return;
                }
            }

            return;
        }
    }

}
