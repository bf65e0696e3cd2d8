/*
 * Draws an editable IMGUI text field centred on this object's on-screen position, also in edit
 * mode. Update recomputes the rectangle and style every frame from the camera projection, and
 * OnGUI draws the field and records in isActive whether it holds focus.
 */
using UnityEngine;

[ExecuteInEditMode]
public class InputText : MonoBehaviour
{

    [SerializeField]
    private string m_text = "abcdefg";

    public string text
    {
        get
        {
            return m_text;
        }
        set
        {
            m_text = value;
        }
    }

    [SerializeField]
    private int m_fontSize = 10;

    [SerializeField]
    private int m_maxLength = 10;

    [SerializeField]
    private Camera m_camera;

    [SerializeField]
    private Color m_textColor;

    [SerializeField]
    private GUIStyle m_style = new GUIStyle();

    [SerializeField]
    private Rect m_rect;

    private bool m_isActive;

    public bool isActive
    {
        get
        {
            return m_isActive;
        }
    }

    /// <summary>
    /// Needs m_camera assigned. The width estimates fontSize pixels per character: with fontSize 10
    /// and maxLength 10 the box is 100×10 pixels, centred on the projected point. The y value is
    /// flipped because GUI coordinates start at the top of the screen.
    /// </summary>
    private void UpdateStyle()
    {
        var screenPos = m_camera.WorldToScreenPoint(transform.position);

        var width = m_fontSize * m_maxLength;
        var height = m_fontSize;

        m_rect = new Rect(
            screenPos.x - width / 2.0F,
            Screen.height - screenPos.y - height / 2.0F,
            width,
            height);

        m_style.fontSize = m_fontSize;
        m_style.normal.textColor = m_textColor;
    }

    void Start()
    {
        UpdateStyle();
    }

    void Update()
    {
        UpdateStyle();
    }

    void OnGUI()
    {
        // エンターでフォーカス解除
        Event e = Event.current;
        if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return)
        {
            GUI.FocusControl(string.Empty);
        }


        // フォーカス取れない可能性はある
        GUI.SetNextControlName("Name");
        // maxLength also caps how many characters can be typed.
        m_text = GUI.TextField(m_rect, m_text, m_maxLength, m_style);

        if (GUI.GetNameOfFocusedControl() == "Name")
        {
            m_isActive = true;
        }
        else
        {
            m_isActive = false;
        }
    }
}
