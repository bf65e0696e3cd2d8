// Stand-in for the scene data of the slots' and the board games' prefabs: what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterGameScenes()
	{
	}
}
