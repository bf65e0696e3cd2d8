// Stand-in for the scene data of the resort's traffic, offices and a friend's resort: what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterResortTrafficScenes()
	{
		// A friend's resort: the two places its owner stands between
		foreach (string other in new[] { "prefabs/Controllers/Other", "prefabs/Controllers/OtherResort" })
		{
			Resources.SetUpPrefab(other, prefab =>
				ScenePoints(prefab.GetComponentInChildren<ResortManager>(true).resortBgView, "m_otherCharaAppearancePoints", 2));
		}
		// A guest (and the friend standing in the resort): its sound and the collider its taps hit
		Resources.SetUpPrefab("Prefabs/View/Character/ResortCharaView", prefab =>
		{
			SetSceneField(prefab.AddComponent<SoundHelper>(), "m_soundAudioSource", prefab.AddComponent<AudioSource>());
			prefab.AddComponent<BoxCollider>();
		});
	}
}
