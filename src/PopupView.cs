/*
 * Drives a popup that lists code-entry rows fetched from the server and submits what the player
 * types into one of them. Opening starts a coroutine that requests the list and waits for either
 * callback to fill a Param. It then creates one row per entry, with an invite row first when the
 * server allows it, and records each row's input collider. The owner routes taps in through
 * TouchHandleEvent, which finds the pressed send button's row by the index in the button's name.
 * That row then calls OnSendSerial, which posts to the invite or serial endpoint, and input
 * colliders stay disabled while the reply message is showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InputSerialCodePopup : PopupAbstract
{
	[SerializeField]
	private GameObject m_ListObject = null;
	[SerializeField]
	private UILabel m_LabelNotFound = null;
	/// <summary>
	/// Camera used for button raycasts in TouchHandleEvent; Init must set it before taps are
	/// handled.
	/// </summary>
	private Camera m_cam = null;
	/// <summary>
	/// Assigned only in TouchHandleEvent, and read by the success callbacks to tell the menu that
	/// the popup has been hidden.
	/// </summary>
	private MenuView m_menu = null;

	/// <summary>
	/// Input colliders of the current rows, rebuilt with the list, so EnableNGUICollider can block
	/// typing while a message popup is showing.
	/// </summary>
	[SerializeField]
	public List<BoxCollider> m_NGUIColliders;

	/// <summary>
	/// Vertical gap in local units added below each row's own height before the next row starts.
	/// </summary>
	private const int ItemOffset = 30;
	/// <summary>
	/// Rows in creation order; a row's position in this list equals the index in its send button's
	/// name.
	/// </summary>
	private List<SerialCodeListItem> listItems = new List<SerialCodeListItem>();

	public void Init(Camera cam)
	{
		m_cam = cam;
	}

	public override bool Open()
	{
		if(!base.Open())
		{
	        return false;
		}

		m_LabelNotFound.gameObject.SetActive(false);
		// The list is built asynchronously, so Open returns true before the server has answered.
		StartCoroutine(SetupSerialList());

		return true;
	}

	public override bool Close()
	{
		if(!base.Close())
		{
	        return false;
		}

		// Destroying the row objects here lets a later Open start from an empty list.
		DestroySerialList();

		return true;
	}
	
	private IEnumerator SetupSerialList()
	{
		// List destroy.
		DestroySerialList();
		
		// Call API.
		m_NGUIColliders.Clear();
		// Stays null until one of the two callbacks runs; the error callback stores the message
		// instead of a result, so either outcome ends the wait below.
		SerialCodeListItem.Param serialList = null;
		Singleton<NetworkManager>.I.Post("/ajax/serial/list", null, null,
				(Dictionary<string, object> res) => {
					serialList = new SerialCodeListItem.Param(res);
				},
	            (string errorMessage, Dictionary<string, object> res) => {
					serialList = new SerialCodeListItem.Param(errorMessage);
				});
		
		// Polls once per frame until a callback has filled serialList.
		while(serialList == null)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Show error popup.
		if(serialList.error != null)
		{
			// Dismissing the error popup closes this popup.
			Singleton<CommonUIManager>.I.ShowPopup(serialList.error, () =>
				{
					Close();
				});
			
			yield return new WaitForEndOfFrame();
		}
		
		// Create each item.
		SerialCodeListItem item = null;
		Vector3 pos = Vector3.zero;
		int index = 0;
		// The invite row has id 0 and no end date, and takes index 0, so every serial row's index
		// shifts up by one.
		if (serialList.inviteOK)
		{
			item = CreateListItem(pos);
			item.Setup(index, 0, Util.GetString("SERIAL_INVITE"), string.Empty, SerialCodeListItem.SerialType.Invite, OnSendSerial);
			// Rows stack downward: with a row height of 100, the next row starts at y = -130.
			pos.y -= item.Height + ItemOffset;
			listItems.Add(item);
			m_NGUIColliders.Add(item.getInputCollider());
			index++;
		}
		foreach (SerialCodeListItem.Param.Serial serial in serialList.serials)
		{
			item = CreateListItem(pos);
			item.Setup(index, serial, SerialCodeListItem.SerialType.Serial, OnSendSerial);
			pos.y -= item.Height + ItemOffset;
			listItems.Add(item);
			m_NGUIColliders.Add(item.getInputCollider());
			index++;
		}
		
		// List empty.
		m_LabelNotFound.gameObject.SetActive(listItems.Count <= 0);
		
		yield return new WaitForEndOfFrame();
	}
	
	private SerialCodeListItem CreateListItem(Vector3 pos)
	{
		// Parents the prefab under the list object and resets its local transform, so the row sits
		// at pos in list space.
		GameObject item = Instantiate(Resources.Load("Prefabs/View/Common/SerialCodeListItem")) as GameObject;
		item.transform.parent = m_ListObject.transform;
		item.transform.localPosition = pos;
		item.transform.localScale = Vector3.one;
		item.transform.localRotation = Quaternion.identity;
		return item.GetComponent<SerialCodeListItem>();
	}
	
	private void DestroySerialList()
	{
		foreach (var item in listItems)
		{
			Destroy(item.gameObject);
		}
		listItems.Clear();
	}

	public void TouchHandleEvent(MenuView menu)
	{
		m_menu = menu;

		// On press, a raycast records the button under the pointer in ButtonManager; the release
		// branch below reads that recorded hit.
		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_cam);
			if (Singleton<ButtonManager>.I.hitButton != null)
			{
				return;
			}
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			Button hitButton = Singleton<ButtonManager>.I.hitButton;

			if (hitButton != null)
			{
				// Button names carry a row index after an underscore: BtnSerialSend_2 splits into
				// BtnSerialSend and 2, which selects listItems[2].
				string[]	btnElem = hitButton.btnName.Split( '_' );
				switch (btnElem[0])
				{
				case "BtnSerialCancel":
					Close();
					break;
				case "BtnSerialSend":
					Singleton<SoundManager>.I.PlaySound(1, false, false, 1.0f);
					listItems[int.Parse(btnElem[1])].OnBtnSerialSend();
					break;
				}
				
				return;
			}
		}
	}
	/// <summary>
	/// Callback handed to every row; it routes by row type and uses the id only for serial rows.
	/// </summary>
	private void OnSendSerial(int id, string serial, SerialCodeListItem.SerialType type)
	{
		if (type == SerialCodeListItem.SerialType.Invite)
		{
			RequestInviteCode(serial);
		}
		else
		{
			RequestSerialCode(id, serial);
		}
	}

	private void RequestSerialCode(int id, string serial)
	{
		// Sends the row id and the trimmed code; NO_ERROR_POPUP leaves error display to the
		// failure callback below.
		Singleton<NetworkManager>.I.Post("/ajax/serial/input",
		                                 new string[] {
			"id", id.ToString(),
			"serialCode", serial,
		},
		                                 null,
		                                 (Dictionary<string, object> res) => {
			// Presents granted by the code are parsed first, so the current controller can react
			// to them before the message appears.
			Singleton<ServerDataManager>.I.ParseUserPresent(res);
			checkUserPresent();
			
			EnableNGUICollider(false);
			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SERIAL_COMPLETE"),
			                                       () => {
				EnableNGUICollider(true);
				StartCoroutine(SetupSerialList());
				Close();
				m_menu.OnHidePopup ();
			});
		},
		(string errorMessage, Dictionary<string, object> res) => {
			EnableNGUICollider(false);
			Singleton<CommonUIManager>.I.ShowPopup(errorMessage,
			                                       () => {
				EnableNGUICollider(true);
			});
		},
		NetworkManager.RequestOptions.NO_ERROR_POPUP);
	}

	private void RequestInviteCode(string serial)
    {
        // Same flow as RequestSerialCode, but posts only the entered code to the invite endpoint
        // and shows a different completion message.
        Singleton<NetworkManager>.I.Post("/ajax/user/inputinvite",
            new string[]
            {
                "inviteCode", serial,
            },
            null,
            (Dictionary<string, object> res) => {
                Singleton<ServerDataManager>.I.ParseUserPresent(res);
                checkUserPresent();

		    	EnableNGUICollider(false);
                Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("SERIAL_INVITE_COMPLETE"),
                    () => {
				    	EnableNGUICollider(true);
				    	StartCoroutine(SetupSerialList());
                        Close();
                        m_menu.OnHidePopup ();
                    });
            },
            (string errorMessage, Dictionary<string, object> res) => {
		    	EnableNGUICollider(false);
                Singleton<CommonUIManager>.I.ShowPopup(errorMessage,
                    () => {
				    	EnableNGUICollider(true);
                    });
            },
            NetworkManager.RequestOptions.NO_ERROR_POPUP);
    }

	private void checkUserPresent()
	{
		// Notifies whichever of the two controller types is attached to the current controller
		// object; if neither is attached, nothing happens.
		ResortController resortController = Singleton<CasinoApp>.I.currentController.GetComponent<ResortController>();
		if (resortController != null)
		{
			resortController.CheckUserPresent();
		}
		else
		{
			OnlineCasinoController onlineCasinoController = Singleton<CasinoApp>.I.currentController.GetComponent<OnlineCasinoController>();
			if (onlineCasinoController != null)
			{
				onlineCasinoController.CheckUserPresent();
			}
		}
	}
	/// <summary>
	/// Switches every recorded input collider on or off, leaving colliders already in the requested
	/// state untouched.
	/// </summary>
	private void EnableNGUICollider(bool able)
	{		
		if (able)
		{
			foreach (BoxCollider c in m_NGUIColliders)
			{
				if (!c.enabled)
				{
					c.enabled = true;
				}
			}
		}
		else
		{
			foreach (BoxCollider c in m_NGUIColliders)
			{
				if (c.enabled)
				{
					c.enabled = false;
				}
			}
		}
	}
}

public class SerialCodeList : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}

public class SerialCodeListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_TitleLabel = null;
	[SerializeField]
	private UILabel m_DateLabel = null;
	[SerializeField]
	private UIInput m_SerialInput = null;
	[SerializeField]
	private Button m_SendButton = null;
	
	/// <summary>
	/// Row height in local units, set in the inspector; the popup uses it to place the next row.
	/// </summary>
	[SerializeField]
	private int m_height;
	public int Height { get { return m_height; } }
	
	private int m_id;
	private SerialType m_type;
	/// <summary>
	/// Set by Setup; until then OnBtnSerialSend does nothing.
	/// </summary>
	private System.Action<int, string, SerialType> m_callbackSend;
	
	public BoxCollider getInputCollider()
	{
		return m_SerialInput.GetComponent<BoxCollider>();
	}
	/// <summary>
	/// Unpacks a server entry into the general Setup.
	/// </summary>
	public void Setup(int index, Param.Serial serial, SerialType type, System.Action<int, string, SerialType> onSend)
	{
		Setup(index, serial.id, serial.name, serial.endDate, type, onSend);
	}
	
	public void Setup(int index, int id, string title, string endDate, SerialType type, System.Action<int, string, SerialType> onSend)
	{
		m_id = id;
		m_TitleLabel.text = title;
		// The index goes into the button name so the popup's touch handler can find this row
		// again.
		m_SendButton.SetBtnName("BtnSerialSend_" + index);
		
		if (!string.IsNullOrEmpty(endDate))
		{
			// endDate must match this exact format or ParseExact throws; the difference is taken
			// against local time.
			var target = System.DateTime.ParseExact(endDate, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			var timeSpan = new System.TimeSpan( target.Ticks - System.DateTime.Now.Ticks );
			// too future.
			if (365 < timeSpan.Days)
			{
				// An end date more than 365 whole days ahead is hidden, getting the same empty
				// label as a missing date.
				endDate = string.Empty;
			}
		}
		if (string.IsNullOrEmpty(endDate))
		{
			m_DateLabel.text = string.Empty;
		}
		else
		{
			m_DateLabel.text = string.Format(Util.GetString("SERIAL_ENDDATE"), endDate);
		}
		
		// Clears any text left over from an earlier use of this row.
		m_SerialInput.value = string.Empty;
		
		m_type = type;
		m_callbackSend = onSend;
	}
	
	public void OnBtnSerialSend()
	{
		if (m_callbackSend != null)
		{
			// Trimming keeps leading and trailing spaces out of the sent code.
			m_callbackSend(m_id, m_SerialInput.value.Trim(), m_type);
		}
	}
	
	public void OnChange()
	{
		CheckNameLength();
	}
	private void CheckNameLength()
	{
		// Acts on the input that raised the change event: its selectOnTab object is hidden while
		// the trimmed text is non-empty and shown when it is empty.
		string text = UIInput.current.value.Trim();
		int nameLength = text.Length;

		if (nameLength > 0)
		{
			UIInput.current.selectOnTab.SetActive (false);
		}
		else
		{
			UIInput.current.selectOnTab.SetActive (true);
		}
	}
	
	public enum SerialType
	{
		Invite,
		Serial,
	}
	
	/// <summary>
	/// Holds either an error string or the parsed entries; the popup checks error first.
	/// </summary>
	public class Param
	{
		public string error;
		public bool inviteOK;
		public List<Serial> serials = new List<Serial>();
		
		public Param(string errorMessage)
		{
			error = errorMessage;
		}
		
		public Param(Dictionary<string, object> dic)
		{
			// A missing result or serials key yields an error code string instead of entries.
			if (!dic.ContainsKey("result"))
			{
				error = "PARSE_ERROR_RESULT";
				return;
			}
			
			var result = dic["result"] as Dictionary<string, object>;
			if (!result.ContainsKey("serials"))
			{
				error = "PARSE_ERROR_SERIALS";
				return;
			}
			
			// Only the key's presence counts; its value is never read.
			if (result.ContainsKey("inviteOK"))
			{
				inviteOK = true;
			}
			
			var serialList = result["serials"] as List<object>;
			foreach (var item in serialList)
			{
				// Entries that are not dictionaries are skipped.
				var dicItem = item as Dictionary<string, object>;
				if (dicItem == null)
				{
					continue;
				}
				serials.Add(new Serial(dicItem));
			}
		}
		
		public class Serial
		{
			private int m_id;
			public int id { get { return m_id; } }
			
			private string m_name;
			public string name { get { return m_name; } }
			
			private string m_endDate;
			public string endDate { get { return m_endDate; } }
			
			public Serial(Dictionary<string, object> dic)
			{
				// The id is read through Util.ParseInt with 0 passed as its default; name and
				// endDate become null when their values are not strings.
				m_id = Util.ParseInt(dic, "id", 0);
				m_name = dic["name"] as string;
				m_endDate = dic["endDate"] as string;
			}
		}
	}
}
