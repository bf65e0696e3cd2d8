/*
 * A confirmation popup whose single label and button are reconfigured for each prompt. Each setter
 * writes the message, picks its colour (red for selling, brown otherwise) and renames the button
 * for the matching confirm action.
 */
using System;
using UnityEngine;

public class UserBuildingMovePopup : PopupAbstract {
	[SerializeField] UILabel m_messageText;
	[SerializeField] Button m_button;
	Color m_colorBrown = new Color(0.4f,0.2f,0.11f,1);
	
	protected override void Awake(){
		base.Awake();
	}

	public override bool Open(){
		if(!base.Open()){
			return false;
		}
		return true;
	}

    public override bool Close(){
		if(!base.Close()){
			return false;
		}
		return true;
	}

	public void SetChangeMessage()
	{
		m_messageText.text = Util.GetString("CHANGE_MESSAGE");
		m_messageText.color = m_colorBrown;
		m_button.SetBtnName("BtnChangeYes");
	}
	
	public void SetSellMessage()
	{
		// Turns literal backslash-n sequences in the localized text into real line breaks.
		m_messageText.text = Util.GetString("SELL_MESSAGE").Replace("\\n", Environment.NewLine);
		m_messageText.color = Color.red;
		m_button.SetBtnName("BtnSellYes");
	}

	public void SetHouseMessage(UserBuilding userBuilding){
		// The rebuild time is formatted into the placeholder of the localized template.
		m_messageText.text = string.Format(Util.GetString("HOUSE_MESSAGE").Replace("\\n", Environment.NewLine), Util.FormatTime(userBuilding.rebuildTime));
		m_messageText.color = m_colorBrown;
		m_button.SetBtnName("BtnHouseYes");
	}
}
