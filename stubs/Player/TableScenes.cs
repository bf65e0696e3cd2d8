// Stand-in for the scene data of the table screens' prefabs: what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterTableScenes()
	{
	}
}
