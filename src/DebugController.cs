/*
 * Screen controller with no main BGM that relies on the base class for loading; it holds
 * serialized UI references and exposes the input label's text with whitespace trimmed.
 */
using UnityEngine;

public class DebugController : ControllerAbstruct
{
    [SerializeField]
    private UnityEngine.Camera m_cam;

    [SerializeField]
    private UILabel m_userId;

    [SerializeField]
    private UIInput m_uiInput;

    [SerializeField]
    private UILabel m_uiInputLabel;

    [SerializeField]
    private UILabel m_casinoEnvLabel;

    private string uiInputLabel{ get { return m_uiInputLabel.text.Trim(); } }

    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }
}
