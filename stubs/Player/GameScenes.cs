// Stand-in for the scene data of the slots' and board-game prefabs: what a saved prefab holds beyond its component type.
using System;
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
		};
		foreach (string name in new[] { "OnlineSlot", "OnlineSlot2", "OnlineSlot302", "OnlineFiveReels" })
		{
			Resources.SetUpPrefab("prefabs/Controllers/" + name, slot);
		}
	}
}
