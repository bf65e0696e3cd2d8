// Stand-in for the scene data of the slots' and board-game prefabs: what a saved prefab holds beyond its component type.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Player
{
	private static void RegisterGameScenes()
	{
		// The slots' buttons, named as the handlers' cases (the stop button is the spin button's
		// other face); the three-reel slots stop their reels one after another by themselves
		Action<GameObject> slot = prefab =>
		{
			OnlineSlotControllerAbstruct table = prefab.GetComponent<OnlineSlotControllerAbstruct>();
			foreach (string[] button in new[] { new[] { "m_SpinButton", "Spin" }, new[] { "m_StopButton", "Spin_Stop" }, new[] { "m_BetButton", "BtnChipBet" }, new[] { "m_LineButton", "BtnChipLine" }, new[] { "m_AutoButton", "AutoSpin" } })
			{
				GameObject buttonObject = SceneField<GameObject>(table, button[0]);
				buttonObject.name = button[1];
				buttonObject.layer = GameObjectLayer.Collider;
				buttonObject.AddComponent<Button>();
			}
			SetField(table, "m_isAutoStop", true);
			// The win lamp's animation, and each winning symbol's effect with the picture ("moji") it takes the symbol's sprite on
			SceneField<UILabel>(table, "m_WinChipsLabel").transform.parent.parent.gameObject.AddComponent<Animation>();
			foreach (object effect in (IList)Field(table, "m_SymbolEffectPrefabs").GetValue(table))
			{
				GameObject moji = new GameObject("moji");
				moji.transform.SetParent(((GameObject)Field(effect, "m_prefab").GetValue(effect)).transform, false);
				new GameObject("symbol").AddComponent<SpriteRenderer>().transform.SetParent(moji.transform, false);
			}
		};
		foreach (string name in new[] { "OnlineSlot", "OnlineSlot2", "OnlineSlot302", "OnlineFiveReels" })
		{
			Resources.SetUpPrefab("prefabs/Controllers/" + name, slot);
		}
		// A slot's win line draws with the line renderer beside it
		Resources.SetUpPrefab("Prefabs/View/Casino/LineRendererExt", prefab => prefab.AddComponent<LineRenderer>());

		// Reversi's two seats, the player's first, each with the places its player, time gauge and
		// thinking mark are shown at and its labels and sprites; the black and the white seat's looks
		Resources.SetUpPrefab("prefabs/Controllers/OnlineReversi", prefab =>
		{
			OnlineReversiController table = prefab.GetComponent<OnlineReversiController>();
			IList seats = (IList)Field(table, "m_reversiPlayers").GetValue(table);
			IList looks = (IList)Field(table, "m_playerUISettings").GetValue(table);
			for (int i = 0; i < 2; i++)
			{
				object seat = Activator.CreateInstance(seats.GetType().GetGenericArguments()[0], true);
				foreach (FieldInfo field in seat.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				{
					if (field.IsDefined(typeof(SerializeField), false) && (field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType)))
					{
						GameObject part = new GameObject(field.Name + i);
						part.transform.SetParent(prefab.transform, false);
						field.SetValue(seat, field.FieldType == typeof(GameObject) ? part : field.FieldType == typeof(Transform) ? part.transform : (object)part.AddComponent(field.FieldType));
					}
				}
				seats.Add(seat);
				object look = Activator.CreateInstance(looks.GetType().GetGenericArguments()[0], true);
				SetField(look, "type", i == 0 ? ReversiBoardController.CellType.Black : ReversiBoardController.CellType.White);
				looks.Add(look);
			}
			// The board's discs and their effects, and the first-turn banner with its parts
			ReversiBoardController board = SceneField<ReversiBoardController>(table, "m_ReversiBoardController");
			foreach (object type in Enum.GetValues(Field(board, "m_effectPrefabs").FieldType.GetGenericArguments()[0].BaseType.GetGenericArguments()[0]))
			{
				SceneEffect(board, "m_effectPrefabs", type);
			}
			BoardGameEffects(table);
			// The chips won, shown with an animation
			SceneField<UILabel>(table, "m_winChipLabel").gameObject.AddComponent<Animation>();
		});

		// Daifugo's play, pass and back buttons, shown with the play UI they sit in
		Resources.SetUpPrefab("prefabs/Controllers/OnlineDaifugo", prefab =>
		{
			OnlineDaifugoController table = prefab.GetComponent<OnlineDaifugoController>();
			Transform playUI = SceneField<Transform>(table, "m_transPlayUI");
			GameObject play = SceneField<Collider>(table, "m_btnPlayCollider").gameObject;
			GameObject pass = SceneField<Transform>(table, "m_transBtnPass").gameObject;
			GameObject back = SceneField<Transform>(table, "m_transBtnBack").gameObject;
			pass.AddComponent<BoxCollider>();
			back.AddComponent<BoxCollider>();
			foreach (GameObject button in new[] { play, pass, back, SceneField<Transform>(table, "m_transBtnPlayMask").gameObject })
			{
				button.transform.SetParent(playUI, false);
			}
			play.name = "Play";
			pass.name = "Pass";
			back.name = "Back";
			// The chips won rise from the winner as a tool tip
			foreach (object effect in (IList)Field(table, "m_effectPrefabs").GetValue(table))
			{
				if (Field(effect, "m_type").GetValue(effect).ToString() == "Collect")
				{
					SetField(effect, "m_prefab", Resources.Load("prefabs/casino/ToolTip", typeof(GameObject)));
				}
			}
			foreach (GameObject button in new[] { play, pass, back })
			{
				button.layer = GameObjectLayer.Collider;
				button.AddComponent<Button>();
			}
		});

		// A player's chip icon is a picture the chips won fly to
		foreach (string path in new[] { "prefabs/casino/BetGamePlayer", "prefabs/casino/GamePlayer" })
		{
			Resources.SetUpPrefab(path, prefab =>
			{
				NGUIGamePlayerBase player = prefab.GetComponent<NGUIGamePlayerBase>();
				((Transform)Field(player, "m_chipIconTrans").GetValue(player)).gameObject.AddComponent<UI2DSprite>();
			});
		}

		// A card's button takes the taps on its own collider
		Resources.SetUpPrefab("Prefabs/Common/NGUITrumpView", prefab =>
		{
			NGUITrumpView card = prefab.GetComponent<NGUITrumpView>();
			Object.DestroyImmediate(SceneField<BoxCollider>(card, "m_collider").gameObject);
			GameObject button = SceneField<Button>(card, "m_button").gameObject;
			button.layer = GameObjectLayer.Collider;
			SetField(card, "m_collider", button.AddComponent<BoxCollider>());
		});

		// The old slot's three reels and three lines bet, its symbols' pictures under no path of their own (a saved string is never null)
		Resources.SetUpPrefab("prefabs/Controllers/OnlineSlot", prefab =>
		{
			SceneChildren(prefab.GetComponent<OnlineSlotController>(), "m_SlotReels", 3, typeof(ThirdSlotReel));
			SetField(prefab.GetComponent<OnlineSlotController>(), "m_symbolImagePathBase", "");
			SetField(prefab.GetComponent<OnlineSlotController>(), "m_LineChips", 3);
		});

		// Putter golf's places for the course, the ball and the players under "3D"; the course
		// (a bundle asset, found by name) with its one stage and the cup's bottom, the tee of
		// that stage, and the ball
		Resources.SetUpPrefab("prefabs/Controllers/OnlinePutterGolf", prefab =>
		{
			Transform places = new GameObject("3D").transform;
			places.SetParent(prefab.transform, false);
			foreach (string place in new[] { "Map", "Ball", "Chara", "Arrow" })
			{
				new GameObject(place).transform.SetParent(places, false);
			}
			// The aim's arrow, at the ball and turned as the aim is; the green beside the ball, on its
			// left and right as the aim camera shows it, where a finger drawn from the ball turns the aim
			Transform arrow = new GameObject("golf_arrow3").transform;
			arrow.SetParent(places.Find("Arrow"), false);
			foreach (string side in new[] { "BallLeft", "BallRight" })
			{
				GameObject green = new GameObject(side);
				green.transform.SetParent(arrow, false);
				green.transform.localPosition = new Vector3(side == "BallLeft" ? -0.5f : 0.5f, 0f, 0f);
				green.AddComponent<BoxCollider>();
			}
			// The two players' seats, the user's first; the shot button, then the power button that stops the meter
			OnlinePutterGolfController table = prefab.GetComponent<OnlinePutterGolfController>();
			SceneChildren(table, "m_PutterGolfPlayers", 2);
			// The aim camera's widest view, the scale of its turn (a finger drawn 10 pixels across turns it a degree at its view
			// of 60), and the turn it may take, all round
			PutterGolfCamera aim = SceneField<PutterGolfCamera>(table, "m_putterGolfCamera");
			SetField(aim, "m_viewSizeMax", 60f);
			aim.m_rotYMax = 360f;
			// The round and turn banner, and the count of wins in a row on a win
			BoardGameEffects(table);
			// The score board's upper and under rows, each with its avatar, frame, name and results
			PutterGolfScoreBoard board = SceneField<PutterGolfScoreBoard>(table, "m_putterGolfScoreBoard");
			IList rows = (IList)Field(board, "m_rowDataList").GetValue(board);
			for (int i = 0; i < 2; i++)
			{
				object row = Activator.CreateInstance(rows.GetType().GetGenericArguments()[0], true);
				foreach (FieldInfo field in row.GetType().GetFields())
				{
					if (typeof(Component).IsAssignableFrom(field.FieldType))
					{
						GameObject part = new GameObject(field.Name + i);
						part.transform.SetParent(board.transform, false);
						field.SetValue(row, part.AddComponent(field.FieldType));
					}
				}
				rows.Add(row);
			}
			// The chips won, shown with an animation
			SceneField<UILabel>(table, "m_winChipLabel").gameObject.AddComponent<Animation>();
			foreach (string[] button in new[] { new[] { "m_ShotButton", "Shot" }, new[] { "m_PowerButton", "Power" } })
			{
				GameObject buttonObject = SceneField<GameObject>(table, button[0]);
				buttonObject.name = button[1];
				buttonObject.layer = GameObjectLayer.Collider;
				buttonObject.AddComponent<Button>();
				buttonObject.AddComponent<BoxCollider>();
			}
		});
		Resources.RegisterPrefab("Map", typeof(Transform), map =>
		{
			Transform stage = new GameObject("STAGE_1").transform;
			stage.SetParent(new GameObject("golf_BG").transform, false);
			stage.parent.SetParent(map.transform, false);
			GameObject cup = new GameObject("green_bottom");
			cup.AddComponent<MeshFilter>().transform.SetParent(stage, false);
			// The cup's hole, a trigger the ball drops into (PutterGolfBallHit)
			cup.AddComponent<BoxCollider>().isTrigger = true;
			cup.GetComponent<BoxCollider>().size = new Vector3(0.11f, 0.11f, 0.11f);
		});
		// The tee four metres before the cup, turned so that the aim (its turn less 90 degrees) looks at the cup
		Resources.RegisterPrefab("StageData", typeof(Transform), data =>
		{
			Transform tee = new GameObject("StartPos1-STAGE_1").transform;
			tee.SetParent(data.transform, false);
			tee.localPosition = new Vector3(0f, 0f, -4f);
			tee.localEulerAngles = new Vector3(0f, 90f, 0f);
		});
		// A golf ball's weight, and the green's hold on it
		Resources.RegisterPrefab("Ball", typeof(Transform), ball =>
		{
			GameObject model = new GameObject("ball");
			Rigidbody body = model.AddComponent<Rigidbody>();
			body.mass = 0.046f;
			body.drag = 2f;
			model.AddComponent<SphereCollider>();
			model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			model.transform.SetParent(ball.transform, false);
		});

		// The five-reel slot's five video reels; its bonus and free spin counts each on a panel
		// that shows it with an animation, the total won on a lamp that does
		Resources.SetUpPrefab("prefabs/Controllers/OnlineFiveReels", prefab =>
		{
			OnlineFiveReelsController table = prefab.GetComponent<OnlineFiveReelsController>();
			SceneChildren(table, "m_SlotReels", 5, typeof(FiveReelsReel));
			// and a stop button over each reel
			for (int reel = 0; reel < 5; reel++)
			{
				SceneButton(prefab, "Stop_" + reel);
			}
			foreach (string[] label in new[] { new[] { "m_BonusCountLabel", "BonusCount" }, new[] { "m_FreeCountLabel", "FreeCount" }, new[] { "m_TotalWinChipsLabel", "TotalWinLamp", "TotalWinTable" } })
			{
				Transform parent = prefab.transform;
				for (int i = 1; i < label.Length; i++)
				{
					GameObject panel = new GameObject(label[i]);
					panel.transform.SetParent(parent, false);
					panel.AddComponent<Animation>();
					parent = panel.transform;
				}
				SceneField<UILabel>(table, label[0]).transform.SetParent(parent, false);
			}
		});
	}

	// A board game's round and turn banner, and the count of wins in a row on the user's win
	private static void BoardGameEffects(Component table)
	{
		Resources.RegisterPrefab("GameScenes/Yakuwari", typeof(Yakuwari));
		foreach (object effect in (IList)Field(table, "m_EffectPrefabs").GetValue(table))
		{
			string type = Field(effect, "m_type").GetValue(effect).ToString();
			if (type == "Yakuwari")
			{
				SetField(effect, "m_prefab", Resources.Load("GameScenes/Yakuwari", typeof(GameObject)));
			}
			if (type == "Win")
			{
				SetField(effect, "m_prefab", Resources.Load("TableScenes/WinStreakEffect", typeof(GameObject)));
			}
		}
	}
}
