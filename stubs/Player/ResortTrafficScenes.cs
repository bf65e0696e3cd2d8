// Stand-in for the scene data of the resort's traffic, offices and a friend's resort: what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterResortTrafficScenes()
	{
	}
}
