// Stand-in for the scene data of the start's prefabs (registration, account, settings, tutorial): what a saved prefab holds beyond its component type.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Player
{
	private static void RegisterStartScenes()
	{
		// The common popup: its message and its buttons, named as its handler's cases, shown with it
		Resources.RegisterPrefab("BootScene/CommonUIManager", typeof(CommonUIManager), prefab =>
		{
			CommonUIManager common = prefab.GetComponent<CommonUIManager>();
			GameObject root = SceneField<GameObject>(common, "m_popupRoot");
			ScenePlace(common, root, "m_Message", "m_Buttons", "m_BtnClose");
			foreach (string button in new[] { "OK", "Cancel", "Gold", "Close" })
			{
				GameObject field = SceneField<GameObject>(common, "m_Btn" + (button == "OK" ? "Ok" : button));
				field.name = button;
				field.layer = GameObjectLayer.Collider;
				field.AddComponent<BoxCollider>();
				field.AddComponent<Button>();
				ScenePlace(common, button == "Close" ? root : SceneField<CasinoUIGrid>(common, "m_Buttons").gameObject, "m_Btn" + (button == "OK" ? "Ok" : button));
			}
			ScenePlace(common, SceneField<GameObject>(common, "m_BtnOk"), "m_BtnOkText");
			ScenePlace(common, SceneField<GameObject>(common, "m_BtnCancel"), "m_BtnCancelText");
			ScenePlace(common, SceneField<GameObject>(common, "m_BtnGold"), "m_BtnGoldText");
		});

		// Registration's three boards (terms, the terms read, the name) and the name popup, each
		// with the labels and buttons it shows; the name's input shows its value in the name label,
		// and its changes and Return reach the screen, the characters checked first
		Resources.SetUpPrefab("prefabs/Controllers/Register", prefab =>
		{
			RegisterController register = prefab.GetComponent<RegisterController>();
			ScenePoints(register, "m_uiPanels", 3);
			GameObject policy = SceneField<System.Collections.Generic.List<Transform>>(register, "m_uiPanels")[0].gameObject;
			GameObject name = SceneField<System.Collections.Generic.List<Transform>>(register, "m_uiPanels")[2].gameObject;
			GameObject popup = SceneField<Transform>(register, "m_transPanelPopup").gameObject;
			ScenePlace(register, policy, "m_textInfoPolicy", "m_textPanelInfoPolicy1", "m_textPanelInfoPolicy2", "m_textBtnPolicy", "m_transCheckMark");
			ScenePlace(register, name, "m_textInfoSignUp", "m_textPanelInfoSignUp1", "m_textPanelInfoSignUp2", "m_textBtnSignUp", "m_transNameTouchText", "m_transBtnMask", "m_uiInput");
			ScenePlace(register, SceneField<Transform>(register, "m_transNameTouchText").gameObject, "m_textNameTouchSignUp");
			ScenePlace(register, SceneField<UIInput>(register, "m_uiInput").gameObject, "m_uiTextName", "m_textInputLabelSignUp");
			ScenePlace(register, popup, "m_textNamePopup", "m_uiNamePopup", "m_popupBg");
			foreach (string button in new[] { "CheckPolicy", "ReadPolicy", "PolicyOK" })
			{
				SceneButton(policy, button);
			}
			SceneButton(name, "OpenNamePopup");
			SceneButton(popup, "CreateUser");
			SceneButton(popup, "BtnClose");
			SceneButton(SceneField<Transform>(register, "m_transBtnReturn").gameObject, "BtnReturn");
			SceneInput(SceneField<UIInput>(register, "m_uiInput"), SceneField<UILabel>(register, "m_uiTextName"), register);
		});
		RegisterTutorialScenes();
		RegisterSettingScene();

		// The loading view: "Nowloading", its bar and rate in the panel that shows them, the tips'
		// title, image and text in the tip shown when there is one, inside the panel of the tips
		Resources.SetUpPrefab("BootScene/PostUIView", prefab =>
		{
			NowloadingView view = prefab.GetComponent<PostUIView>().nowloadingView;
			ScenePlace(view, SceneField<GameObject>(view, "m_nowloadingObj"), "m_nowloadingLabel", "m_nowloadingBarView", "m_nowloadingProgressLabel");
			ScenePlace(view, SceneField<GameObject>(view, "m_tipsObj"), "m_objTips");
			ScenePlace(view, SceneField<GameObject>(view, "m_objTips"), "m_tipsTitle", "m_tipsImage", "m_tipsLabel");
		});

		// The resort's and the casino's menu: its button (which shows the open or the closed
		// sprite) and, among the buttons it grows on opening, the settings'
		Resources.SetUpPrefab("prefabs/View/Common/Menu", prefab =>
		{
			MenuView menu = prefab.GetComponent<MenuView>();
			GameObject button = SceneField<GameObject>(menu, "m_buttonMenuImage");
			button.name = "BtnMenu";
			button.layer = GameObjectLayer.Collider;
			button.AddComponent<BoxCollider>();
			button.AddComponent<Button>();
			// Its press animation, which the casino stops on a press while its reward popup is up
			button.AddComponent<Animation>();
			ScenePlace(menu, button, "m_rendererBtnMenu", "m_rendererBtnMenuBack");
			SceneField<System.Collections.Generic.List<GameObject>>(menu, "m_listButtons").Add(SceneButton(prefab, "BtnSetting"));
			// and the news', the gold shop's, the account view's and help's
			foreach (string name in new[] { "BtnInfomation", "BtnShop", "BtnCreateAccount", "BtnHelp" })
			{
				SceneField<System.Collections.Generic.List<GameObject>>(menu, "m_listButtons").Add(SceneButton(prefab, name));
			}
		});

		// The popup suggesting an account: its OK and Cancel on their colliders, in the popup
		Resources.SetUpPrefab("Prefabs/View/Resort/SuggestAccountPopup", prefab =>
		{
			SuggestAccountPopup popup = prefab.GetComponent<SuggestAccountPopup>();
			foreach (string name in new[] { "OK", "Cancel" })
			{
				GameObject button = SceneField<BoxCollider>(popup, "m_colliderButton" + name).gameObject;
				button.name = "Btn" + name;
				button.layer = GameObjectLayer.Collider;
				button.AddComponent<Button>();
				button.transform.SetParent(SceneField<GameObject>(popup, "m_popupObject").transform, false);
			}
		});

		// The account link's screen: its buttons (the account and password are typed into its inputs)
		Resources.SetUpPrefab("prefabs/Controllers/AuthAccount", prefab =>
		{
			SceneButton(prefab, "AuthAccount");
			SceneButton(prefab, "BtnReturn");
		});

		// The settings' account view: its panels in the order of its states (guest, casino account, Google account,
		// confirm, already made, password change, attention), each with its labels, inputs and buttons; the
		// first time's explanation with its animation; its close and return buttons
		Resources.SetUpPrefab("prefabs/View/Common/CreateAccount", prefab =>
		{
			CreateAccountView account = prefab.GetComponent<CreateAccountView>();
			ScenePoints(account, "m_uiPanels", 7);
			System.Collections.Generic.List<Transform> panels = SceneField<System.Collections.Generic.List<Transform>>(account, "m_uiPanels");
			string[][] panelFields =
			{
				new[] { "m_textBtnCreateCasino", "m_textBtnCreateGoogle", "m_bottunGoogleAccount" },
				new[] { "m_uiInputAccount", "m_uiInputPassword", "m_uiInputPasswordConfirm", "m_uiPopupListSecretQuestion", "m_uiInputSecretQuestionAnswer",
					"m_uiTextAccount", "m_uiTextPassword", "m_uiTextPasswordConfirm", "m_uiTextSecretQuestionAnswer",
					"m_textInfoCasinoAccount", "m_textInfoCasinoPass", "m_textInfoCasinoPassConf", "m_textInfoCasinoQ", "m_textInfoCasinoA" },
				new[] { "m_uiPopupListGoogleAccount", "m_uiInputGooglePassword", "m_uiInputGooglePasswordConfirm", "m_uiTextGooglePassword", "m_uiTextGooglePasswordConfirm",
					"m_textInfoGoogleAccount", "m_textInfoGooglePass", "m_textInfoGooglePassConf" },
				new[] { "m_uiTextConfirmPopupTitle", "m_uiTextConfirmPopupInfo" },
				new[] { "m_uiTextAlreadyCreatedInfo", "m_uiTextAlreadyCreatedAccount", "m_textBtnChangePass" },
				new[] { "m_uiInputCurrentPassword", "m_uiInputNewPassword", "m_uiInputNewPasswordConfirm", "m_uiTextCurrentPassword", "m_uiTextNewPassword",
					"m_uiTextNewPasswordConfirm", "m_textInfoChangePass", "m_textInfoChangeCurrentPassword", "m_textInfoChangeNewPassword",
					"m_textInfoChangeNewPasswordConfirm", "m_textChangeCurrentPassword", "m_textChangeNewPassword", "m_textChangeNewPasswordConfirm" },
				new[] { "m_textAttentionTitle", "m_textAttentionInfo" },
			};
			string[][] panelButtons =
			{
				new[] { "AccountCasino" }, new[] { "AccountConfirm" }, new[] { "AccountConfirm" }, new[] { "AccountCreate", "BtnConfirmClose" },
				new[] { "ChangePassword" }, new[] { "AccountConfirm" }, new[] { "BtnAttention" },
			};
			for (int panel = 0; panel < panels.Count; panel++)
			{
				ScenePlace(account, panels[panel].gameObject, panelFields[panel]);
				foreach (string button in panelButtons[panel])
				{
					SceneButton(panels[panel].gameObject, button);
				}
				panels[panel].gameObject.SetActive(false);
			}
			foreach (string field in new[] { "m_uiInputAccount", "m_uiInputPassword", "m_uiInputPasswordConfirm", "m_uiInputSecretQuestionAnswer",
				"m_uiInputGooglePassword", "m_uiInputGooglePasswordConfirm", "m_uiInputCurrentPassword", "m_uiInputNewPassword", "m_uiInputNewPasswordConfirm" })
			{
				SceneField<System.Collections.Generic.List<BoxCollider>>(account, "m_NGUIColliders").Add(SceneField<UIInput>(account, field).gameObject.AddComponent<BoxCollider>());
			}
			foreach (string[] button in new[] { new[] { "m_bottunGoogleAccount", "AccountGoogle" }, new[] { "m_btnClose", "BtnAccountClose" }, new[] { "m_btnReturn", "BtnReturn" } })
			{
				GameObject field = SceneField<Transform>(account, button[0]).gameObject;
				field.name = button[1];
				field.layer = GameObjectLayer.Collider;
				field.AddComponent<BoxCollider>();
				field.AddComponent<Button>();
			}
			Transform first = SceneField<Transform>(account, "m_objFirstPopup");
			first.gameObject.AddComponent<Animation>();
			ScenePlace(account, first.gameObject, "m_textFirstPopupTitle", "m_textFirstPopupInfo");
			SceneButton(first.gameObject, "BtnFirstPopup");
			first.gameObject.SetActive(false);
			SceneField<Transform>(account, "m_objFirstPopupCollider").gameObject.SetActive(false);
		});

		// The web view's frame holds its title and its close button (the terms, the maintenance notice)
		Resources.SetUpPrefab("BootScene/WebViewManager", prefab =>
		{
			WebViewManager web = prefab.GetComponent<WebViewManager>();
			GameObject close = SceneField<GameObject>(web, "webViewCloseBtn");
			ScenePlace(web, SceneField<GameObject>(web, "webViewFrame"), "m_title", "webViewCloseBtn");
			close.name = "BtnWebViewClose";
			close.layer = GameObjectLayer.Collider;
			close.AddComponent<BoxCollider>();
			close.AddComponent<Button>();
			SceneField<GameObject>(web, "webViewFrame").SetActive(false);
		});

		// The age dialog: the year and month typed, its buttons; the inputs' colliders it turns off
		// while a popup is up
		Resources.SetUpPrefab("prefabs/View/Common/AgeDialog", prefab =>
		{
			AgeDialogView age = prefab.GetComponent<AgeDialogView>();
			GameObject popup = SceneField<GameObject>(age, "m_popupObject");
			ScenePlace(age, popup, "m_Yyyy", "m_Mm");
			foreach (string button in new[] { "AgeDialogClose", "SetUserAge", "WebViewOpenAgeLimit" })
			{
				SceneButton(popup, button);
			}
			foreach (string input in new[] { "m_Yyyy", "m_Mm" })
			{
				SceneField<System.Collections.Generic.List<BoxCollider>>(age, "m_NGUIColliders").Add(SceneField<UIInput>(age, input).gameObject.AddComponent<BoxCollider>());
			}
		});
	}

	/// <summary>
	/// The tutorial's scene data: the talk's bubble with its text and the place a tap goes on, and the shark a new user's
	/// sea has, with its three looks and the places it swims at.
	/// </summary>
	private static void RegisterTutorialScenes()
	{
		Resources.SetUpPrefab("prefabs/View/Common/TalkPLayer", prefab =>
		{
			TalkPlayer talk = prefab.GetComponent<TalkPlayer>();
			GameObject bubble = SceneField<Transform>(talk, "m_tranFukidashi").gameObject;
			ScenePlace(talk, bubble, "m_text", "m_btnNextParent");
			SceneField<Transform>(talk, "m_btnNextParent").name = "TalkNext";
			SceneField<Transform>(talk, "m_btnNextParent").gameObject.AddComponent<BoxCollider>();
		});
		Resources.RegisterPrefab("Prefabs/View/Resort/SharkView", typeof(SharkView), prefab =>
			SetSceneField(prefab.GetComponent<SharkView>(), "m_textures", new Texture[] { new Texture(), new Texture(), new Texture() }));
		foreach (string resort in new[] { "prefabs/Controllers/Resort", "prefabs/Controllers/Home", "prefabs/Controllers/Other", "prefabs/Controllers/OtherResort" })
		{
			Resources.SetUpPrefab(resort, prefab =>
			{
				Transform sharkRoot = SceneField<Transform>(prefab.GetComponentInChildren<ResortBgView>(true), "m_sharkRoot");
				for (int pos = 0; pos < 3; pos++)
				{
					SceneChild(sharkRoot.gameObject, "SharkPos" + pos);
				}
			});
		}
	}

	/// <summary>
	/// The settings: the view's opening animation, the popup's marks (two tracks for the music, an
	/// on and an off mark for each on/off row, casino and resort for the start), its buttons (the
	/// start scene's in their row), and
	/// the family safe's password popup with its inputs (colliders) and buttons.
	/// </summary>
	private static void RegisterSettingScene()
	{
		Resources.SetUpPrefab("Prefabs/View/Common/SettingView", prefab =>
		{
			SettingView view = prefab.GetComponent<SettingView>();
			prefab.AddComponent<Animation>();
			SettingPopup popup = SceneField<SettingPopup>(view, "m_SettingPopup");
			Array checks = Array.CreateInstance(SceneMarks(popup, "CheckBtnList", 0, 2).GetType(), 1);
			checks.SetValue(SceneMarks(popup, "CheckBtnList", 0, 2), 0);
			SetSceneField(popup, "m_checkBtnList", checks);
			Array onOffs = Array.CreateInstance(SceneMarks(popup, "OnOffBtnList", 0, 2).GetType(), Enum.GetValues(typeof(SettingView.OnOffColumns)).Length);
			for (int column = 0; column < onOffs.Length; column++)
			{
				onOffs.SetValue(SceneMarks(popup, "OnOffBtnList", column, 2), column);
			}
			SetSceneField(popup, "m_onOffBtnList", onOffs);
			SetSceneField(popup, "m_casinoResortBtnList", SceneMarks(popup, "OnOffBtnList", onOffs.Length, 2));
			foreach (string button in new[] { "BtnClose", "BtnBackTitle", "BtnCache", "bgmOn", "bgmOff", "soundOn", "soundOff", "noticeVibOn", "noticeVibOff",
				"stopperOn", "stopperOff", "safeOn", "safeOff", "BtnAccount" })
			{
				SceneButton(popup.gameObject, button);
			}
			// The start scene's row, shown when the server's data enables it
			GameObject startScene = SceneField<GameObject>(view, "m_startScene");
			startScene.transform.SetParent(popup.transform, false);
			foreach (string button in new[] { "Casino", "Resort" })
			{
				GameObject field = SceneField<GameObject>(view, "m_" + button.ToLower() + "Button");
				field.name = "start" + button;
				field.layer = GameObjectLayer.Collider;
				field.AddComponent<BoxCollider>();
				field.AddComponent<Button>();
				field.transform.SetParent(startScene.transform, false);
			}
			GameObject input = SceneField<GameObject>(view, "m_objInputPopup");
			GameObject password = SceneField<GameObject>(view, "m_objInputPopupPassward");
			GameObject confirm = SceneField<GameObject>(view, "m_objInputPopupConfirm");
			password.transform.SetParent(input.transform, false);
			confirm.transform.SetParent(input.transform, false);
			ScenePlace(view, password, "m_uiInputPopup", "m_uiTextNameInputPopup", "m_objTextNameMask", "m_uiInputConfPopup", "m_uiTextNameInputConfPopup", "m_objTextNameConfMask");
			ScenePlace(view, confirm, "m_uiInputResetPopup", "m_uiTextNameInputResetPopup", "m_objTextNameResetMask");
			foreach (string field in new[] { "m_uiInputPopup", "m_uiInputConfPopup", "m_uiInputResetPopup" })
			{
				SceneField<UIInput>(view, field).gameObject.AddComponent<BoxCollider>();
			}
			SceneButton(input, "BtnOK");
			SceneButton(input, "BtnCancel");
		});
	}

	/// <summary>
	/// One of SettingPopup's mark lists (its nested type of that name): count marks, children of the popup.
	/// </summary>
	private static object SceneMarks(SettingPopup popup, string typeName, int column, int count)
	{
		Type type = typeof(SettingPopup).GetNestedType(typeName, BindingFlags.NonPublic);
		FieldInfo field = type.GetFields()[0];
		object marks = Activator.CreateInstance(type, true);
		Array array = Array.CreateInstance(field.FieldType.GetElementType(), count);
		for (int i = 0; i < count; i++)
		{
			Transform mark = SceneChild(popup.gameObject, typeName + column + "Mark" + i);
			array.SetValue(array.GetType().GetElementType() == typeof(Transform) ? mark : (object)mark.gameObject.AddComponent(array.GetType().GetElementType()), i);
		}
		field.SetValue(marks, array);
		return marks;
	}

	/// <summary>
	/// On the registration screen, what a new user types and taps: the terms ticked, the name typed
	/// and confirmed.
	/// </summary>
	public static void TypeNewUser(string name)
	{
		foreach (string line in new[] { "wait 1.5", "tap CheckPolicy", "tap PolicyOK", "type m_uiInput " + name, "tap OpenNamePopup", "tap CreateUser" })
		{
			Do(line);
		}
	}

	/// <summary>
	/// One step of a new user's first run: a tap on the title's start where it shows (a first run left in the slot's spin),
	/// on the line a talk says (once its bubble has grown), on the news page's close once the resort shows it, and once it
	/// is closed, the palm placed from the whole building list (the decorations' tutorial, 18, opens on it and its end gives
	/// the resort its bottom menu); true once the resort is up and ready with the first run ended, the news seen and 18
	/// cleared.
	/// </summary>
	public static bool FirstRunStep()
	{
		// Such a user never loaded the resort, and Setup shows the title for the resort's first load
		if (CasinoApp.I.currentController is TitleController)
		{
			TapWhereShown("TitleStart");
		}
		TalkPlayer talk = Object.FindObjectOfType<TalkPlayer>();
		if (talk != null && talk.isPlaying && Singleton<TutorialManager>.I.IsOpened())
		{
			TapWhereShown("TalkNext");
		}
		if (WebViewPopup.isOpen)
		{
			TapWhereShown("BtnWebViewClose");
		}
		bool resort = CasinoApp.I.currentController is ResortController && CasinoApp.I.currentController.ready
			&& !Singleton<TutorialManager>.I.IsOpened() && Singleton<TutorialManager>.I.IsEndTutorial()
			&& Singleton<LocalDataManager>.I.CheckLocalLastNewsId() != 0 && !WebViewPopup.isOpen;
		if (resort && !Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.ResortDeco))
		{
			// A kept user's resort is here as soon as it is ready, its first answers still coming: the taps wait, as a line does
			Settle();
			foreach (string line in new[] { "tap BtnBuilding", "tap BuildingCategory_4", "tap DecorationBuy_1011", "tap BtnUserBuildingOK" })
			{
				Do(line);
			}
		}
		return resort && Singleton<ServerDataManager>.I.ExistUserTutorial((int)TutorialId.ResortDeco);
	}

	/// <summary>
	/// A tap on each line of the open tutorial's talk, or of another talk playing, until it is ended (the casino's on a new
	/// user's first visit, a guard's, a rival's).
	/// </summary>
	public static void TalkThrough()
	{
		for (int line = 0; line < 10 && (Singleton<TutorialManager>.I.IsOpened() || System.Array.Exists(Object.FindObjectsOfType<TalkPlayer>(), talk => talk.isPlaying)); line++)
		{
			Do("tap TalkNext");
		}
	}

	/// <summary>
	/// From the resort onto the casino's floor by the head office's casino button, once the resort takes taps; a new user's first
	/// visit talks and has the avatar chosen. Returns what the casino button's tap printed.
	/// </summary>
	public static string IntoCasino()
	{
		Settle();
		Do("tap BtnHeadOffice");
		string tapped = Do("tap BtnHeadOfficeCasino");
		Do("wait 2");
		TalkThrough();
		// The avatar is chosen on the first visit only
		TapWhereShown("BtnEnter");
		TalkThrough();
		// A game left in play is reported on the floor, which takes no tap until its OK
		if (Singleton<CommonUIManager>.I.IsActive())
		{
			Do("look");
			Do("tap OK");
		}
		return tapped;
	}

	/// <summary>
	/// A tap on the button where it is shown and takes a tap.
	/// </summary>
	private static void TapWhereShown(string name)
	{
		if (Active().Any(t => t.name == name && Reachable(t)))
		{
			Do("tap " + name);
		}
	}

	/// <summary>
	/// Moves the owner's fields of those names (objects or components) under the parent.
	/// </summary>
	private static void ScenePlace(Component owner, GameObject parent, params string[] names)
	{
		foreach (string name in names)
		{
			object field = SceneField<object>(owner, name);
			(field is GameObject ? ((GameObject)field).transform : ((Component)field).transform).SetParent(parent.transform, false);
		}
	}

	/// <summary>
	/// An input as NGUI saves it: the label that shows its value, UIInputValidation checking the
	/// characters on Return, and the screen's OnChange and OnSubmit called.
	/// </summary>
	private static void SceneInput(UIInput input, UILabel label, MonoBehaviour screen)
	{
		input.label = label;
		input.onSubmit.Add(new EventDelegate(input.gameObject.AddComponent<UIInputValidation>(), "OnSubmit"));
		input.onSubmit.Add(new EventDelegate(screen, "OnSubmit"));
		input.onChange.Add(new EventDelegate(screen, "OnChange"));
	}
}
