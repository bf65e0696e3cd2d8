// Stand-in for the scene data of the resort screens' prefabs: what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterResortScenes()
	{
		// The cloud plane the sky sets its texture on
		Resources.RegisterPrefab("prefabs/Resort/Sky", typeof(SkyView), prefab =>
			SceneField<GameObject>(prefab.GetComponent<SkyView>(), "m_cloudObj").AddComponent<MeshRenderer>());

		// The car prefab the car manager copies: its sound and its shadow's mesh
		Resources.RegisterPrefab("Prefabs/Manager/ResortManager", typeof(ResortManager), prefab =>
		{
			CarView car = prefab.GetComponentInChildren<CarView>(true);
			SetSceneField(car.gameObject.AddComponent<SoundHelper>(), "m_soundAudioSource", car.gameObject.AddComponent<AudioSource>());
			SceneField<GameObject>(car, "m_shadow").AddComponent<MeshRenderer>();
		});

		// The resort's model: the airport's open and closed halves
		Resources.RegisterPrefab("ResortBgV2Prefab", typeof(Transform), prefab =>
		{
			Transform airport = SceneChild(prefab, "airport");
			SceneChild(airport.gameObject, "closed");
			SceneChild(airport.gameObject, "open");
		});

		// The ferry port's two places
		Resources.RegisterPrefab("Prefabs/Resort/Bg/ResortBgView", typeof(ResortBgView), prefab =>
		{
			GameObject ferryPortRoot = SceneField<GameObject>(prefab.GetComponent<ResortBgView>(), "m_ferryPortRoot");
			SceneChild(ferryPortRoot, "ferryport_pos_A");
			SceneChild(ferryPortRoot, "ferryport_pos_B");
		});
	}

	private static Transform SceneChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child.transform;
	}
}
