/*
 * Collects a birth year and month from two text inputs, validates them, asks for confirmation and
 * posts the date to the server, then closes itself and runs an optional callback. HandleTouchEvent
 * routes touch input: it raycasts on press and dispatches on release by button name. While a
 * message or confirm popup from CommonUIManager is up, the dialog's own colliders are switched
 * off, and each popup's callback switches them back on. A flag blocks a second post until the
 * first one answers, and Close schedules the dialog's own GameObject for destruction.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AgeDialogView : PopupAbstract
{
	#region inspector

	[SerializeField]
	public Camera m_camera;

	[SerializeField]
	public Transform m_dummyCollider;

	[SerializeField]
	private UIInput m_Yyyy;

	[SerializeField]
	private UIInput m_Mm;
	
	/// <summary>
	/// A later call to Show that passes null keeps this value. It is invoked after the completion
	/// message is dismissed.
	/// </summary>
	private System.Action m_shopCallback;

	/// <summary>
	/// Set while the birthday post is in flight, and cleared in both the success and the failure
	/// handler.
	/// </summary>
	private bool m_isSettingUserAge = false;

	[SerializeField]
	List<BoxCollider> m_NGUIColliders;

	#endregion inspector

	public string Yyyy
	{
		get { return m_Yyyy.value; }
	}

	public string Mm
	{
		get { return m_Mm.value; }
	}

	public void Init(Camera cam)
	{
		m_camera = cam;
	}

	/// <summary>
	/// Both fields are cleared on every show.
	/// </summary>
	public void Show(System.Action shopCallback = null)
	{
		m_Yyyy.value = string.Empty;
		m_Mm.value = string.Empty;

		if (shopCallback != null)
		{
			m_shopCallback = shopCallback;
		}
		
		Open();

		EnableNGUICollider(true);
	}

	/// <summary>
	/// Returns true only when base handling consumed the touch or a close or submit button was
	/// released. While the web view is open, every touch is forwarded to it instead.
	/// </summary>
	public override bool HandleTouchEvent()
	{
		if (base.HandleTouchEvent())
		{
			return true;
		}

		if (WebViewPopup.isOpen)
		{
			Singleton<WebViewPopup>.I.HandleTouchEvent();
			return false;
		}

		// The dummy collider is turned on when the web view opens. The first touch handled after
		// the web view has closed turns it off again.
		if (m_dummyCollider.gameObject.activeSelf)
		{
			m_dummyCollider.gameObject.SetActive(false);
		}

		if (Input.GetMouseButtonDown(0))
		{
			Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_camera);
		}

		// Press and release are split: the press raycast stores the hit button in ButtonManager
		// and the release reads it back. A null hit button returns false.
		if (Input.GetMouseButtonUp(0))
		{
			Button hitButton = Singleton<ButtonManager>.I.hitButton;
			if (hitButton == null)
			{
				return false;
			}

			switch (hitButton.btnName)
			{
				case "AgeDialogClose":
					Close();
					return true;

				case "SetUserAge":
					CheckUserAge();
					return true;

				case "WebViewOpenAgeLimit":
					{
						Singleton<WebViewPopup>.I.Open("/help/paymentlaw", Util.GetString("PAYMENT_POPUP_TITLE"), null, null);
						m_dummyCollider.gameObject.SetActive(true);
					}
					return false;
			}
		}
		return false;
	}

	public void CheckUserAge()
	{
		// A parse failure leaves the value at 0. Both fields are trimmed and cut to 4 and 2
		// characters first, so "19851" is read as 1985 and "123" as 12.
		int Yyyy = 0;
		string targetYyyy = ConvertToYyyy(this.Yyyy.Trim());
		int.TryParse(targetYyyy, out Yyyy); 

		int Mm = 0;
		string targetMm = ConvertToMm(this.Mm.Trim());
		int.TryParse(targetMm, out Mm);

		// Length is checked on the parsed number, so leading zeros are lost: "0199" parses to 199,
		// which has three digits and fails here. Empty or non-numeric input gives 0 and fails too.
		if (Yyyy.ToString().Length < 4)
		{
			EnableNGUICollider(false);

			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("CHECK_AGE_ERROR_NOT_RIGHT_BIRTHDAY_Y_LENGTH"), () =>
			{
				EnableNGUICollider(true);
			});

			return;
		}		

		if (Yyyy > DateTime.Now.Year)
		{
			EnableNGUICollider(false);

			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("CHECK_AGE_ERROR_NOT_RIGHT_BIRTHDAY_Y_OVER"), () =>
			{
				EnableNGUICollider(true);
			});

			return;
		}

		if (Yyyy < 1900)
		{
			EnableNGUICollider(false);

			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("CHECK_AGE_ERROR_NOT_RIGHT_BIRTHDAY_Y_EARLY"), () =>
			{
				EnableNGUICollider(true);
			});

			return;
		}

		// Example: "1a" fails to parse, leaves 0, and is rejected here just like 13.
		if (Mm < 1 || Mm > 12)
		{
			EnableNGUICollider(false);

			Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("CHECK_AGE_ERROR_NOT_RIGHT_BIRTHDAY_M_RIGHT"), () =>
			{
				EnableNGUICollider(true);
			});

			return;
		}

		EnableNGUICollider(false);

		// The confirm popup receives the parsed numbers, not the raw text. The month is padded to
		// two digits only on yes, so 3 becomes "03".
		Singleton<CommonUIManager>.I.ShowPopupYesNo(Util.GetStringFormat("CHECK_AGE_CONFIRM", Yyyy, Mm), false, () =>
		{
			EnableNGUICollider(true);
			SetUserAge(Yyyy.ToString(), string.Format("{0:00}", Mm));
		},
		() =>
		{
			EnableNGUICollider(true);
		});		
	}

	/// <summary>
	/// Calls made while a previous post is still pending are dropped.
	/// </summary>
	void SetUserAge(string y, string m)
	{
		if (m_isSettingUserAge)
		{
			return;
		}

		m_isSettingUserAge = true;

		// The birthday is sent as year-month-01; for example, 1985 and "03" become "1985-03-01".
		Singleton<NetworkManager>.I.Post("/ajax/userage/updatebirthday", new string[] { "birthday", y + "-" + m + "-01" }, null,
			new HttpAuthSuccessCallback((Dictionary<string, object> dic) =>
			{
				Dictionary<string, object> ageLimitData = dic["ageLimit"] as Dictionary<string, object>;

				string charge = null;				
				
				// bool.Parse accepts "True" or "true" in any case, which covers a boxed bool
				// turned into a string.
				charge = System.Convert.ToString(ageLimitData["charge"]);

				// The answered flag is set on every success. The second flag is set only when the
				// server's charge value is true.
				Singleton<LocalDataManager>.I.SetAnswerdAgeCheckOKFlag();

				if (bool.Parse(charge))
				{
					Singleton<LocalDataManager>.I.SetPassedCommunityCheckOKFlag();
				}

				m_isSettingUserAge = false;

				StartCoroutine(CompleteBirth());
			}),
			new NetworkManager.FailedCallback((string message, Dictionary<string, object> dic) =>
			{
				// Failure clears the flag so the user can retry. It then shows the server message
				// with the colliders off until the message is dismissed.
				m_isSettingUserAge = false;

				EnableNGUICollider(false);

				Singleton<CommonUIManager>.I.ShowPopup(message.ToString(), () =>
				{
					EnableNGUICollider(true);
				});
				return;
			}), NetworkManager.RequestOptions.NO_ERROR_POPUP, 1f);
	}

	/// <summary>
	/// Close only schedules destruction, with a longer delay than this wait, so the coroutine on
	/// this object still reaches the completion popup.
	/// </summary>
	private IEnumerator CompleteBirth()
	{
		Close();

		yield return new WaitForSeconds(0.3f);

		Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("CHECK_AGE_COMPLETE"), () =>
		{
			if (m_shopCallback != null)
			{
				m_shopCallback();
			}
		});
	}

	// アクティブ状態切替
	public void SetActive(bool isActive)
	{
		gameObject.SetActive(isActive);
	}

	/// <summary>
	/// Keeps at most the first 4 characters; shorter input is returned unchanged.
	/// </summary>
	private string ConvertToYyyy(string input)
	{
		
			if (input.Length > 4)
			{
				return input = input.Substring(0, 4);
			}

			return input;
		
	}

	private string ConvertToMm(string input)
	{
		if (input.Length > 2)
		{
			return input = input.Substring(0, 2);
		}

		return input;		
	}

	/// <summary>
	/// Nothing more happens when the base class refuses to close. Otherwise an open web view is
	/// closed, the colliders are disabled, and this object is destroyed after a short delay.
	/// </summary>
	public override bool Close()
	{
		if (!base.Close())
		{
			return false;
		}

		if (WebViewPopup.isOpen)
		{
			Singleton<WebViewPopup>.I.Close();
		}
		EnableNGUICollider(false);

		Destroy(gameObject, 0.888f);

		return true;
	}

	/// <summary>
	/// Only colliders whose state differs from the requested one are changed.
	/// </summary>
	private void EnableNGUICollider(bool able)
	{
		if (able)
		{
			foreach (var collider in m_NGUIColliders)
			{
				if (!collider.enabled)
				{
					collider.enabled = true;
				}
			}
		}
		else
		{
			foreach (var collider in m_NGUIColliders)
			{
				if (collider.enabled)
				{
					collider.enabled = false;
				}
			}
		}
	}

	public void OnChange()
	{
		CheckNameLength();
	}

	/// <summary>
	/// Hides the selectOnTab object of the field being edited once the field holds non-whitespace
	/// text, and shows it again when the field is empty.
	/// </summary>
	private void CheckNameLength()
	{
		var inputLength = UIInput.current.value.Trim().Length;
		if (inputLength > 0)
		{
			UIInput.current.selectOnTab.SetActive(false);
		}
		else
		{
			UIInput.current.selectOnTab.SetActive(true);
		}
	}

}
