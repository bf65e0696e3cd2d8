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

		// The way in from the resort: the head office's model, tapped as BtnHeadOffice, and the
		// coin button's sprite and the casino button among the head office's buttons, at the places of one to five buttons
		Resources.RegisterPrefab("HeadOffice01", typeof(BoxCollider), prefab => prefab.layer = 10);
		Resources.SetUpPrefab("prefabs/View/Resort/HeadOfficeButtons", prefab =>
		{
			HeadOfficeButtonsView buttons = prefab.GetComponent<HeadOfficeButtonsView>();
			SceneField<Transform>(buttons, "m_objBtnCoin").gameObject.AddComponent<SpriteRenderer>();
			SceneButton(SceneField<Transform>(buttons, "m_objBtnCasino").gameObject, "BtnHeadOfficeCasino");
			for (int count = 1; count <= 5; count++)
			{
				ScenePoints(buttons, "m_btn" + count + "Roots", count);
			}
		});

		// The casino hall's model: the floor whose reflections it sets up
		Resources.RegisterPrefab("CasinoBgPrefab", typeof(Transform), prefab => SceneChild(SceneChild(prefab, "BG_v00").gameObject, "hansha"));
	}

	private static void SetUpCasino(GameObject prefab)
	{
		// The title it plays on coming in, and the NGUI root the virtual stick is sized by
		OnlineCasinoControllerAbstract casino = prefab.GetComponent<OnlineCasinoControllerAbstract>();
		SceneField<Transform>(casino, "m_objTitle").gameObject.AddComponent<Animation>();
		SceneField<Transform>(casino, "m_trans2dNGUI").gameObject.AddComponent<UIRoot>();
		foreach (UserDivisionStatusView status in prefab.GetComponentsInChildren<UserDivisionStatusView>(true))
		{
			SceneField<Button>(status, "m_buttonRanking").gameObject.AddComponent<BoxCollider>();
		}
	}
}
