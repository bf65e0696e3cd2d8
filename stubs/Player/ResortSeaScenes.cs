// Stand-in for the scene data of the resort's sea and beach: the sharks, the trash, the kraken, the treasure chest and
// the friends visiting, what their saved prefabs and models hold beyond their component types.
using UnityEngine;

public static partial class Player
{
	private static void RegisterResortSeaScenes()
	{
		// A shark: the animation a hit plays, and its button's collider on the layer the sea's taps ask
		Resources.SetUpPrefab("Prefabs/View/Resort/SharkView", prefab =>
		{
			prefab.AddComponent<Animation>();
			GameObject button = SceneField<Button>(prefab.GetComponent<SharkView>(), "m_button").gameObject;
			button.layer = GameObjectLayer.Collider3D;
			button.AddComponent<BoxCollider>();
		});

		// The trash cast on the beach, each a button picked up on that layer
		foreach (string trash in new[] { "TrashCanR/TrashCanRPrefab", "TrashCanB/TrashCanBPrefab", "TrashBin/TrashBinAPrefab", "TrashBin/TrashBinBPrefab", "Driftwood" })
		{
			Resources.SetUpPrefab("Prefabs/Resort/" + trash, prefab =>
			{
				prefab.layer = GameObjectLayer.Collider3D;
				prefab.AddComponent<BoxCollider>();
				prefab.AddComponent<Button>();
			});
		}

		// The kraken's model (the bundle's KrakenPrefab): the places KrakenView finds by path, its two animators,
		// and the body its button is put on, with the collider a tap hits
		Resources.RegisterPrefab("KrakenPrefab", typeof(Transform), prefab =>
		{
			const string swim = "path/craken/path/path_rotate/swim";
			foreach (string path in new[] { swim + "/escape/ctrl/rotate_ctrl/root", swim + "/escape/Anchor", "path/craken/path/path_rotate/ika_rage_r", "path/craken/path/path_rotate/ika_rage_l",
				"path/craken/path/bukubuku_touch", "path/craken/path/CoinAnchor", "ika_sumi/Anchor", "ika_sumi2" })
			{
				GameObject place = prefab;
				foreach (string name in path.Split('/'))
				{
					place = (place.transform.Find(name) ?? SceneChild(place, name)).gameObject;
				}
			}
			prefab.transform.Find("path").gameObject.AddComponent<Animator>();
			prefab.transform.Find(swim).gameObject.AddComponent<Animator>();
			GameObject body = prefab.transform.Find(swim + "/escape/ctrl/rotate_ctrl/root").gameObject;
			body.layer = GameObjectLayer.Collider3D;
			body.AddComponent<BoxCollider>();
		});

		// The treasure chest's button, and its popup: the three pictures (money, gold, chips), its content that
		// shows by an animation, and the OK on it
		Resources.SetUpPrefab("Prefabs/Resort/Takarabako/TakarabakoPrefab", prefab =>
		{
			GameObject button = SceneField<Button>(prefab.GetComponent<TakarabakoView>(), "m_button").gameObject;
			button.layer = GameObjectLayer.Collider3D;
			button.AddComponent<BoxCollider>();
		});
		Resources.SetUpPrefab("prefabs/View/Resort/TakarabakoGetPopup", prefab =>
		{
			TakarabakoGetPopup popup = prefab.GetComponent<TakarabakoGetPopup>();
			SetSceneField(popup, "m_texture", new Texture[] { new Texture2D(64, 64), new Texture2D(64, 64), new Texture2D(64, 64) });
			GameObject content = SceneField<GameObject>(popup, "m_uiRoot");
			content.AddComponent<Animation>();
			SetSceneField(popup, "m_button", SceneButton(content, "BtnOK").GetComponent<BoxCollider>());
		});

		// A guest is tapped by its own button, on the guests' layer (a visitor's coin renames it)
		Resources.SetUpPrefab("Prefabs/View/Character/ResortCharaView", prefab =>
		{
			prefab.layer = GameObjectLayer.Chara;
			SetSceneField(prefab.GetComponent<ResortCharaView>(), "m_button", prefab.AddComponent<Button>());
		});

		// The beaches where friends visiting walk: two, each between two points; the chest's popup is made when a
		// chest opens, the saved prefab holds none
		foreach (string resort in new[] { "prefabs/Controllers/Resort", "prefabs/Controllers/Home", "prefabs/Controllers/Other", "prefabs/Controllers/OtherResort" })
		{
			Resources.SetUpPrefab(resort, prefab =>
			{
				ScenePoints(prefab.GetComponentInChildren<ResortBgView>(true), "m_visitorCharaAppearancePoints", 4);
				ResortControllerAbstruct controller = prefab.GetComponent<ResortControllerAbstruct>();
				Object.DestroyImmediate(controller.m_takarabakoGetPopup.gameObject);
				controller.m_takarabakoGetPopup = null;
			});
		}
	}
}
