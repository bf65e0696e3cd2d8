/*
 * Shows a list of users fetched from the server and opens the chosen user's view. Show sends the
 * request and, in its callback, creates one UserListItem per entry under m_scroller. It activates
 * the popup once the response carries a "users" key. Each item's button name carries the user id,
 * which HandleTouchEvent parses back to switch controllers. HandleTouchEvent also closes the
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserListItem : MonoBehaviour
{
    [SerializeField] exSpriteFont m_name;
    [SerializeField] Button m_btnVisit;

    public void Init(int id, string name)
    {
        m_name.text = name;
        // Encodes the id in the button name, e.g. "Visit_42", and HandleTouchEvent splits it on
        // '_' to read it back.
        m_btnVisit.SetBtnName("Visit_" + id);
    }
}

public class UserListPopup : MonoBehaviour
{
    [SerializeField] UserListItem m_prefabUserListItem;
    [SerializeField] Transform m_scroller;

    public void Show()
    {
        Singleton<NetworkManager>.I.Get("/ajax/debug/users", null, null, (res) =>
        {
            // The popup is shown whenever the key exists, even if the value is not a list.
            if (res.ContainsKey("users"))
            {
                List<object> users = res["users"] as List<object>;
                if (users != null)
                {
                    int index = 0;
                    foreach(var obj in users)
                    {
                        // Each entry is a dictionary whose "id" goes through Util.ParseInt and
                        // whose "nm" is the display name.
                        Dictionary<string, object> userInfo = obj as Dictionary<string, object>;
                        int id = Util.ParseInt(userInfo, "id");
                        string name = userInfo["nm"] as string;

                        UserListItem userItem = (UserListItem)Object.Instantiate(m_prefabUserListItem);
                        userItem.Init(id, id + ":" + name);
                        userItem.transform.parent = m_scroller;
                        // Items stack downward 60 units apart: 0, -60, -120 …
                        userItem.transform.localPosition = Vector3.down * index * 60;

                        ++index;
                    }
                }

                gameObject.SetActive(true);
            }
        });
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void HandleTouchEvent(Camera cam)
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Pressing records the hit button, and releasing acts on whatever ButtonManager still
            // holds as hit.
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, cam);
        }
        if (Input.GetMouseButtonUp(0))
        {
            Button hitButton = Singleton<ButtonManager>.I.hitButton;

            if (hitButton != null)
            {
                string[] btnNameList = hitButton.btnName.Split('_');
                switch (btnNameList[0])
                {
                    case "Visit":
                        Hide();
                        // Hides the list, then switches to the Other controller with the id parsed
                        // from the name's second part.
                        Singleton<CasinoApp>.I.SwitchController(ControllerName.Other, int.Parse(btnNameList[1]));
                        break;

                    case "Close":
                        Hide();
                        break;
                }
            }
        }
    }
}
