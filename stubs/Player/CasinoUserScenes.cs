// Stand-in for the scene data of the casino user's screens (skills, VIP, status, presents, friends and chat, level-up, login bonus, achievements): what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterCasinoUserScenes()
	{
	}
}
