// Stand-in for the Unity engine: Resources with a prefab registry, prefabs built from a component type, and Instantiate.
//
// The Player calls `Resources.RegisterPrefab(path, componentType)` for each path the game loads. The prefab is a
// GameObject carrying that component; each [SerializeField] or public field whose type is a Component gets a child
// GameObject carrying one (a type is not repeated along a path, so cycles end), a GameObject field gets a child,
// arrays and lists start empty unless the class fills them, other fields keep their defaults. Unregistered paths
// load null; sprites, textures, materials, clips and text assets load as blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Type> s_registry = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Action<GameObject>> s_setUps = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);

		public static void RegisterPrefab(string path, Type componentType)
		{
			s_registry[path] = componentType;
			s_prefabs.Remove(path);
		}

		// The prefab's saved data beyond what its component type gives: setUp runs once on the built prefab.
		public static void RegisterPrefab(string path, Type componentType, Action<GameObject> setUp)
		{
			RegisterPrefab(path, componentType);
			s_setUps[path] = setUp;
		}

		// More saved data for a registered prefab: runs after the setUp it has.
		public static void SetUpPrefab(string path, Action<GameObject> setUp)
		{
			s_setUps[path] = s_setUps.TryGetValue(path, out Action<GameObject> before) ? before + setUp : setUp;
			s_prefabs.Remove(path);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (s_registry.TryGetValue(path, out Type component))
			{
				if (!s_prefabs.TryGetValue(path, out GameObject prefab) || prefab == null)
				{
					s_prefabs[path] = prefab = Prefabs.Build(component, path.Substring(path.LastIndexOf('/') + 1));
					if (s_setUps.TryGetValue(path, out Action<GameObject> setUp))
					{
						bool was = Prefabs.s_building;
						Prefabs.s_building = true;
						try { setUp(prefab); } finally { Prefabs.s_building = was; }
					}
				}
				if (type.IsInstanceOfType(prefab)) return prefab;
				return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
			}
			return Prefabs.Placeholder(type, path);
		}
		/// <summary>
		/// Gives at most the one asset at exactly this path here. Unity loads every asset of type T
		/// in the folder or file that the path names.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object { T o = Load<T>(path); return o != null ? new[] { o } : new T[0]; }
		/// <summary>
		/// Frees nothing and returns a new AsyncOperation here. Unity unloads the assets that
		/// nothing references any more.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class ResourceRequest : AsyncOperation
	{
	}

	internal static class Prefabs
	{
		internal static bool s_building;

		internal static Object Placeholder(Type type, string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object o = null;
			if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(1, 1);
			else if (type == typeof(Material)) o = new Material(Shader.Find("Standard"));
			else if (type == typeof(Mesh)) o = new Mesh();
			else if (type == typeof(AudioClip)) o = new AudioClip();
			else if (type == typeof(TextAsset)) o = new TextAsset("");
			else if (type == typeof(Shader)) o = Shader.Find(name);
			else if (type == typeof(RuntimeAnimatorController)) o = new RuntimeAnimatorController();
			if (o != null) o.name = name;
			return o;
		}

		internal static GameObject Build(Type component, string name)
		{
			bool was = s_building;
			s_building = true;
			try
			{
				GameObject g = new GameObject(name);
				Fill(g, component, new HashSet<Type>());
				return g;
			}
			finally { s_building = was; }
		}
		static Component Fill(GameObject g, Type component, HashSet<Type> path)
		{
			if (component.IsAbstract || component.ContainsGenericParameters) return null;
			g.Require(component);
			Component c = component == typeof(Transform) ? g.transform : (Component)Activator.CreateInstance(component, true);
			if (c != g.transform) g.Attach(c);
			path.Add(component);
			FillFields(g, c, component, path);
			path.Remove(component);
			return c;
		}
		// A serializable class held in a field is never null in a prefab: its fields are filled the same way.
		static void FillFields(GameObject g, object c, Type type, HashSet<Type> path)
		{
			foreach (FieldInfo f in Serialized(type))
			{
				Type ft = f.FieldType;
				if (ft.IsArray) { if (f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); }
				else if (typeof(IList).IsAssignableFrom(ft)) { if (f.GetValue(c) == null && !ft.IsAbstract && !ft.IsInterface) f.SetValue(c, Activator.CreateInstance(ft)); }
				else if (ft == typeof(GameObject)) f.SetValue(c, Child(g, f.Name).gameObject);
				else if (typeof(Component).IsAssignableFrom(ft) && !path.Contains(ft) && !ft.IsAbstract)
				{
					GameObject child = Child(g, f.Name).gameObject;
					Component fc = Fill(child, ft, path);
					if (fc != null) f.SetValue(c, fc);
				}
				else if (ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && Serializable(ft) && !path.Contains(ft) && f.GetValue(c) == null
					&& ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				{
					object v = Activator.CreateInstance(ft, true);
					path.Add(ft);
					FillFields(g, v, ft, path);
					path.Remove(ft);
					f.SetValue(c, v);
				}
			}
		}
		static Transform Child(GameObject g, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(g.transform, false);
			return child.transform;
		}

		// The fields Unity serializes: public or [SerializeField], not static, not [NonSerialized].
		static IEnumerable<FieldInfo> Serialized(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral)
						yield return f;
		}

		internal static Transform TransformOf(Object o)
		{
			return o is GameObject g ? g.transform : o is Component c ? c.transform : null;
		}

		internal static Object Clone(Object original, Transform parent)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is GameObject og ? og : original is Component oc ? oc.gameObject : null;
			if (source == null) return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool was = s_building;
			s_building = true;
			GameObject copy;
			try { copy = CopyTree(source, map); }
			finally { s_building = was; }
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (GameObject g in copy.Subtree()) { g.m_live = true; Engine.s_objects.Add(g); }
			Engine.Refresh(copy);
			return map[original];
		}
		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name);
			map[source] = g;
			g.m_activeSelf = source.m_activeSelf;
			g.tag = source.tag;
			g.layer = source.layer;
			Transform st = source.transform, t = g.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
				if (!(c is MonoBehaviour)) CopyEngineState(c, n);
				map[c] = n;
			}
			foreach (Transform child in st.m_children)
				CopyTree(child.gameObject, map).transform.SetParent(t, false);
			return g;
		}
		// Engine components keep what is set on them: copy their state field by field.
		static void CopyEngineState(Component from, Component to)
		{
			for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) f.SetValue(to, f.GetValue(from) is Array a ? a.Clone() : f.GetValue(from));
		}
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (!(from is MonoBehaviour)) return;
			foreach (FieldInfo f in Serialized(from.GetType()))
				if (Serializable(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
		}
		// The field types Unity keeps in a prefab; the others start as the new component's constructor leaves them.
		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || t == typeof(AnimationCurve) || t == typeof(GUIStyle);
			return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || depth > 8) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type type = v.GetType();
			if (v is Array a)
			{
				Array r = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (v is IList l && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList r = (IList)Activator.CreateInstance(type);
				foreach (object e in l) r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return v;
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
			{
				object r = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
					? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly) f.SetValue(r, CopyValue(f.GetValue(v), map, depth + 1));
				return r;
			}
			return v;
		}
		static Object CloneAsset(Object original)
		{
			Object o = (Object)Activator.CreateInstance(original.GetType(), true);
			for (Type t = original.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) f.SetValue(o, f.GetValue(original));
			o.name = original.name + "(Clone)";
			return o;
		}
	}
}
