/*
 * A two-button popup that asks the user a question and reports the answer through callbacks. Init
 * must run first: it stores the camera and both actions and fills every text from the string
 * table. HandleTouchEvent raycasts on press, then on release runs the action of the hit button and
 * closes the popup.
 */
using UnityEngine;

public class SuggestAccountPopup : PopupAbstract {
    [SerializeField]
    private UILabel m_textTitle;
    [SerializeField]
    private UILabel m_textInfo;
    [SerializeField]
    private UILabel m_textQuestion;
    [SerializeField]
    private BoxCollider m_colliderButtonOK;
    [SerializeField]
    private BoxCollider m_colliderButtonCancel;
    [SerializeField]
    private UILabel m_textBtnOK;
    [SerializeField]
    private UILabel m_textBtnCancel;

	/// <summary>
	/// Both are invoked without a null check, so a null action throws when its button is released.
	/// </summary>
	private System.Action m_onOkButton;
	private System.Action m_onCancelButton;

    private Camera m_cam;
    
   	//---------------------------------------------------------------------------
	/*!
	@brief	引数で必要なデータを受け取る
	*/
	//---------------------------------------------------------------------------
    public void Init(Camera camera,
					 System.Action onOkButton, System.Action onCancelButton)
    {
        m_cam = camera;
    	
    	m_onOkButton = onOkButton;
    	m_onCancelButton = onCancelButton;

        m_textTitle.text = Util.GetString("SUGGEST_ACCOUNT_INFO_TITLE");
        m_textInfo.text = Util.GetString("SUGGEST_ACCOUNT_INFO_INFO");
        m_textQuestion.text = Util.GetString("SUGGEST_ACCOUNT_INFO_QUESTION");
        m_textBtnOK.text = Util.GetString("SUGGEST_ACCOUNT_BTN_OK");
        m_textBtnCancel.text = Util.GetString("SUGGEST_ACCOUNT_BTN_CANCEL");
    }

    public override bool Open()
    {
        // Passes the base result through, so false from the base still reports that the popup did
        // not open.
        if( !base.Open())   {   return false;   }

        return true;
    }

    public override bool Close()
    {
        if( !base.Close())  {   return false;   }

        return true;
    }
    
    /// <summary>
    /// Turns both button colliders on or off together.
    /// </summary>
    private void EnabledButton(bool enabled)
    {
        m_colliderButtonOK.enabled = enabled;
        m_colliderButtonCancel.enabled = enabled;
    }
    
    public override bool HandleTouchEvent()
    {
        // Input that the base class consumes is not processed again here.
        if (base.HandleTouchEvent())
        {
            return true;
        }
        
        if( Input.GetMouseButtonDown(0))
        {
            // The press only records the hit; the action waits for the release and reads
            // ButtonManager.I.hitButton.
            ButtonManager.I.Raycast(Input.mousePosition, m_cam);
        }
        
        if( Input.GetMouseButtonUp(0) )
        {
            Button button = ButtonManager.I.hitButton;
            if( button == null){ return false;}
            switch( button.btnName)
            {
                case "BtnOK":
                {
                    // The callback runs before Close is called.
                    m_onOkButton.Invoke();
                    Close();
                    return true;
                }
                case "BtnCancel":
                {
                    m_onCancelButton.Invoke();
                    Close();
                    return true;
                }
            }
        }

        return false;
    }
}
