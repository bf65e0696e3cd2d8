using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The managers the table views reach through Singleton&lt;T&gt;.I, and views built from their
/// classes the way the Player builds the game's prefabs.
/// </summary>
static class TableScene
{
	static GameObject s_managers;

	/// <summary>The managers, and the sound helper holding the audio sources of the sound manager.</summary>
	static void Load()
	{
		if (s_managers != null)
		{
			return;
		}
		s_managers = new GameObject("TableManagers");
		foreach (Type type in new[] { typeof(AssetBundleManifestManager), typeof(AssetBundleManager), typeof(AssetBundleDownloader), typeof(ResourceManager), typeof(LocalDataManager), typeof(SoundManager), typeof(Util) })
		{
			s_managers.AddComponent(type);
		}
		Create<SoundHelper>().transform.parent = Singleton<SoundManager>.I.transform;
	}

	/// <summary>
	/// A new user at the table of the game list's entry, as a tap on it opens it, past "See how to
	/// play" where the game has one, once a round has time left for bets; returns the table.
	/// </summary>
	public static T Join<T>(GameStartFixture game, ControllerName name, string timeGauge = "m_timeGauge") where T : OnlineGameControllerAbstruct
	{
		NewUser.IntoResort(game);
		Player.SwitchTo(name);
		game.RunUntil(() => CommonUIManager.I.IsActive() || (CasinoApp.I.currentController is T && CasinoApp.I.currentController.ready), 1800);
		if (CommonUIManager.I.IsActive())
		{
			Player.Do("tap Cancel");
		}
		game.RunUntil(() => CasinoApp.I.currentController is T && CasinoApp.I.currentController.ready, 1800);
		T table = (T)CasinoApp.I.currentController;
		NGUITimeGauge gauge = Field<NGUITimeGauge>(table, timeGauge);
		game.RunUntil(() => gauge.CurrentTime >= 12f, 1800);
		return table;
	}

	/// <summary>
	/// The table left by the user's line, once the leaving is sent, and joined again as the game
	/// list's entry opens it; returns the table joined, its seats' chips the server's.
	/// </summary>
	public static OnlineGameControllerAbstruct Rejoin(GameStartFixture game, string leave, ControllerName name)
	{
		ControllerAbstruct left = CasinoApp.I.currentController;
		int sent = game.server.requests.Count;
		Player.Do(leave);
		game.RunUntil(() => game.server.requests.Skip(sent).Contains("GET /ajax/onlinegameapp/check"), 600);
		Player.SwitchTo(name);
		game.RunUntil(() => CasinoApp.I.currentController != left && CasinoApp.I.currentController is OnlineGameControllerAbstruct table && table.players.Any(player => player.number == 1), 1800);
		return (OnlineGameControllerAbstruct)CasinoApp.I.currentController;
	}

	/// <summary>A view instantiated from the prefab registered at path for its class.</summary>
	public static T Create<T>(string path = null) where T : Component
	{
		Load();
		path = path ?? "tests/" + typeof(T).Name;
		Resources.RegisterPrefab(path, typeof(T));
		return Object.Instantiate(Resources.Load<T>(path));
	}

	/// <summary>
	/// Puts assets in the asset bundle cache under label, as if the bundle had been downloaded.
	/// </summary>
	public static void LoadBundle(string label, params Object[] assets)
	{
		Load();
		var manager = Singleton<AssetBundleManager>.I;
		Type refType = typeof(AssetBundleManager).GetNestedType("ResourceRef", BindingFlags.NonPublic);
		object resourceRef = Activator.CreateInstance(refType, label, 0);
		refType.GetMethod("Add", new[] { typeof(Object[]) }).Invoke(resourceRef, new object[] { assets });
		((IDictionary)Field<object>(manager, "m_dictResourceRefs"))[label] = resourceRef;
	}

	/// <summary>A blank asset of its type, named as the game asks for it.</summary>
	public static T Asset<T>(string name) where T : Object
	{
		return Resources.Load<T>("tests/assets/" + name);
	}

	/// <summary>
	/// Adds an effect prefab of the given type to a view's list of GameObjectPrefab entries.
	/// </summary>
	public static void AddEffectPrefab(object view, string listName, int type)
	{
		IList prefabs = Field<IList>(view, listName);
		Type prefabType = prefabs.GetType().GetGenericArguments()[0];
		object prefab = Activator.CreateInstance(prefabType, true);
		FieldInfo typeField = FieldInfo(prefab, "m_type");
		typeField.SetValue(prefab, Enum.ToObject(typeField.FieldType, type));
		SetField(prefab, "m_prefab", new GameObject("Effect" + type));
		prefabs.Add(prefab);
	}

	/// <summary>Runs the frames of the given number of seconds.</summary>
	public static void Run(float seconds)
	{
		for (float time = 0f; time < seconds; time += 1f / 30f)
		{
			Engine.Step(1f / 30f);
		}
	}

	/// <summary>A serialized field the view keeps to itself.</summary>
	public static T Field<T>(object obj, string name)
	{
		return (T)FieldInfo(obj, name).GetValue(obj);
	}

	/// <summary>Sets a serialized field, as a prefab of the game would hold it.</summary>
	public static void SetField(object obj, string name, object value)
	{
		FieldInfo(obj, name).SetValue(obj, value);
	}

	static FieldInfo FieldInfo(object obj, string name)
	{
		for (Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null)
			{
				return field;
			}
		}
		throw new MissingFieldException(obj.GetType().Name, name);
	}
}
