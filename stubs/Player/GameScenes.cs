// Stand-in for the scene data of the slots' and board-game prefabs: what a saved prefab holds beyond its component type.
using System;
using System.Collections;
using UnityEngine;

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
				buttonObject.layer = 10;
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

		// The old slot's three reels and three lines bet, its symbols' pictures under no path of their own (a saved string is never null)
		Resources.SetUpPrefab("prefabs/Controllers/OnlineSlot", prefab =>
		{
			SceneChildren(prefab.GetComponent<OnlineSlotController>(), "m_SlotReels", 3, typeof(ThirdSlotReel));
			SetField(prefab.GetComponent<OnlineSlotController>(), "m_symbolImagePathBase", "");
			SetField(prefab.GetComponent<OnlineSlotController>(), "m_LineChips", 3);
		});
	}
}
