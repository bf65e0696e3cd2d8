// Stand-in for the scene data of the casino floor's prefabs: what a saved prefab holds beyond its component type.
using UnityEngine;

public static partial class Player
{
	private static void RegisterCasinoScenes()
	{
		// The casino halls' camera, which follows the player
		Resources.RegisterPrefab("Prefabs/Casino/CasinoCamera", typeof(CasinoCamera), prefab =>
		{
			CasinoCamera camera = prefab.GetComponent<CasinoCamera>();
			CasinoPlayerCamera follower = prefab.AddComponent<CasinoPlayerCamera>();
			SetSceneField(follower, "m_camera", camera.mainCamera);
			SetSceneField(follower, "m_rayCamera", camera.rayCamera);
		});

		// The league ranking button's tap area
		Resources.RegisterPrefab("prefabs/Controllers/OnlineCasino", typeof(OnlineCasinoController), SetUpCasino);
		Resources.RegisterPrefab("prefabs/Controllers/OnlineVipRoom", typeof(OnlineVipRoomController), SetUpCasino);

		// The casino hall's model: the floor whose reflections it sets up
		Resources.RegisterPrefab("CasinoBgPrefab", typeof(Transform), prefab => SceneChild(SceneChild(prefab, "BG_v00").gameObject, "hansha"));
	}

	private static void SetUpCasino(GameObject prefab)
	{
		foreach (UserDivisionStatusView status in prefab.GetComponentsInChildren<UserDivisionStatusView>(true))
		{
			SceneField<Button>(status, "m_buttonRanking").gameObject.AddComponent<BoxCollider>();
		}
	}
}
