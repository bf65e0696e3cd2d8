// Stand-in for the scene data of the start's prefabs (registration, account, settings, tutorial): what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterStartScenes()
	{
	}
}
