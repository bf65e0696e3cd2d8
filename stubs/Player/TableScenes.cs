// Stand-in for the scene data of the table screens' prefabs: what a saved prefab holds beyond its component type.
using System;
using UnityEngine;

public static partial class Player
{
	private static void RegisterTableScenes()
	{
		// Each chip of the bet picker is a button with a collider
		Resources.RegisterPrefab("prefabs/casino/BetUI", typeof(NGUIBetUI), prefab =>
		{
			GameObject chip = SceneField<NGUIBetUISelectBet>(prefab.GetComponent<NGUIBetUI>(), "m_prefabSelectBet").gameObject;
			chip.AddComponent<Button>();
			chip.AddComponent<BoxCollider>();
		});
	}
}
