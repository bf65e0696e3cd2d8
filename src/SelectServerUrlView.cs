/*
 * Lets the user choose a CasinoApp.Env from a popup list and confirm the choice with an OK button.
 * Awake fills the popup with every environment except Production and preselects the app's current
 * one. OnChangePopupList copies the selection into m_env, and env parses that name back into the
 * enum. A caller polls HandleTouchEvent, which returns true only when BtnOK is released while no
 * drop-down is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectServerUrlView : MonoBehaviour
{
    [SerializeField]
    private UIPopupList m_uiPopupList;

    [SerializeField]
    private Camera m_camera;

    private string m_env;

    #region MonoBehaviour

    private void Awake()
    {
        m_env = Singleton<CasinoApp>.I.env.ToString();

        List<string> serverList = new List<string>();
        // If the current env is Production it is skipped in the loop, so defaultServer stays
        // String.Empty and the popup is given that as its value.
        string defaultServer = String.Empty;
        foreach (var value in Enum.GetValues(typeof (CasinoApp.Env)))
        {
            string serverName = value.ToString();
            if (serverName == CasinoApp.Env.Production.ToString())
            {
                continue;
            }
            serverList.Add(serverName);
            if (serverName == m_env)
            {
                defaultServer = serverName;
            }
        }
        m_uiPopupList.items = serverList;
        m_uiPopupList.value = defaultServer;
    }

    #endregion

    #region Public Method

    public CasinoApp.Env env
    {
        // m_env only receives enum names, from env.ToString() or from popup items built from
        // Enum.GetValues, so parsing gets back an enum value.
        get { return (CasinoApp.Env)Enum.Parse(typeof(CasinoApp.Env), m_env); }
    }

    public void OnChangePopupList()
    {
        m_env = m_uiPopupList.value;
    }

    public bool HandleTouchEvent()
    {
        // A "Drop-down List" child beside the popup means the list is open, so taps belong to it
        // and no button is handled.
        if (m_uiPopupList.transform.parent.FindChild("Drop-down List") != null)
        {
            return false;
        }
        // The press raycasts and records the hit button in ButtonManager; the release reads that
        // recorded button.
        if (Input.GetMouseButtonDown(0))
        {
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
        }
        if (Input.GetMouseButtonUp(0))
        {
            Button button = Singleton<ButtonManager>.I.hitButton;
            if (button != null)
            {
                switch (button.btnName)
                {
                    case "BtnOK":
                        return true;
                }
            }
        }
        return false;
    }

    #endregion
}
