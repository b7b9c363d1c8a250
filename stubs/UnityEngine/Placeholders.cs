// Stand-in for editor-made content (scenes, prefabs, Resources).
// A null serialized field of a placeholder's component gets the loaded scene's object of that type,
// a template for a prefab, or a child placeholder; Resources.Load gives one blank asset per path.
// Also Unity's serialized-field copy used by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Fill goes through a placeholder component's serialized fields that are declared outside the
	/// stub assembly. For each field that holds null or a destroyed object, it asks Make for a
	/// value: an empty string, array or list, a new serializable class, an existing scene
	/// component, or a template or child object. Fill stops nesting once the depth passes six.
	/// CopySerialized copies fields from one component to another. Any object that is a key in map
	/// is swapped for its value, and arrays, lists and serializable classes are copied element by
	/// element.
	/// </summary>
	public static class Placeholders
	{
		static readonly Dictionary<Type, Type> _plain = new Dictionary<Type, Type>();
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static int _depth;

		/// <summary>The plain subtype given for an abstract component type (Collider gets a BoxCollider).</summary>
		public static void SetPlainSubtype(Type abstractType, Type plain) => _plain[abstractType] = plain;
		internal static Type PlainSubtype(Type t)
		{
			if (_plain.TryGetValue(t, out var p)) return p;
			return AppDomain.CurrentDomain.GetAssemblies().Where(a => a == Engine.StubAssembly || a == t.Assembly)
				.SelectMany(a => a.GetTypes()).FirstOrDefault(x => !x.IsAbstract && t.IsAssignableFrom(x) && x.BaseType == t);
		}

		internal static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields)) yield return f;
		}

		static bool IsSerialized(FieldInfo f)
			=> !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
			   && !f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false);

		static bool IsPrefabField(FieldInfo f) => f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name.EndsWith("FX");

		static bool IsSerializableClass(Type t)
			=> t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
			   && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;

		/// <summary>Fills the null serialized fields the game declares on a placeholder's component.</summary>
		internal static void Fill(Component c)
		{
			if (c._gameObject == null || !c._gameObject.IsPlaceholder || _depth > 6) return;
			_depth++;
			try {
				foreach (var f in AllFields(c.GetType())) {
					if (f.DeclaringType.Assembly == Engine.StubAssembly || !IsSerialized(f)) continue;
					var value = f.GetValue(c);
					if (value is Object o && !o._destroyed) continue;
					if (value != null && !(value is Object)) continue;
					var made = Make(c.gameObject, f);
					if (made != null) f.SetValue(c, made);
				}
			}
			finally { _depth--; }
		}

		static object Make(GameObject owner, FieldInfo f)
		{
			var t = f.FieldType;
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (IsSerializableClass(t)) return Activator.CreateInstance(t);
			if (!typeof(Object).IsAssignableFrom(t)) return null;
			if (t == typeof(GameObject))
				return IsPrefabField(f) ? Template(f.Name) : Child(owner, f.Name, null);
			if (typeof(Component).IsAssignableFrom(t)) {
				if (t.Assembly != Engine.StubAssembly || t == typeof(Camera)) {
					var found = Engine.FindObjectsOfType(t, true).FirstOrDefault() ?? InBuilding(t);
					if (found != null) return found;
				}
				if (t.IsAbstract) t = PlainSubtype(t);
				if (t == null) return null;
				var go = IsPrefabField(f) ? Template(f.Name) : Child(owner, f.Name, t);
				return go.GetComponent(t);
			}
			return null;
		}

		static Object InBuilding(Type t)
		{
			var s = SceneManager.Building;
			if (s == null) return null;
			return s.roots.SelectMany(Engine.Subtree).Select(g => (Object)g.FindComponent(t)).FirstOrDefault(c => c != null);
		}

		/// <summary>An active placeholder outside every scene: no Awake or Update until it is cloned.</summary>
		public static GameObject Template(string name) => new GameObject(name, null, true, new Type[0]);

		static GameObject Child(GameObject owner, string name, Type component)
		{
			var go = Engine.MakeChild(owner, name);
			if (component != null && Engine.StartsInactive(component)) go._activeSelf = false;
			return go;
		}

		/// <summary>Unity's Instantiate copies the serialized fields; references into the original point at the copy.</summary>
		internal static void CopySerialized(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
			foreach (var f in AllFields(src.GetType())) {
				bool stub = f.DeclaringType.Assembly == Engine.StubAssembly;
				if (!stub && !IsSerialized(f)) continue;
				if (stub && (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.Name.StartsWith("_gameObject") || f.Name.StartsWith("_awoken") || f.Name.StartsWith("_enabledState")
					|| f.Name.StartsWith("_started") || f.Name == "_destroyed")) continue;
				f.SetValue(dst, CopyValue(f.GetValue(src), map, stub));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool stub)
		{
			switch (v) {
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a when a.GetType().GetElementType() is Type et && (typeof(Object).IsAssignableFrom(et) || IsSerializableClass(et)): {
					var copy = Array.CreateInstance(et, a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, stub), i);
					return copy;
				}
				case Array a: return a.Clone();
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>): {
					var copy = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) copy.Add(CopyValue(e, map, stub));
					return copy;
				}
				default:
					if (IsSerializableClass(v.GetType()) || (stub && v.GetType().IsClass && v.GetType().Assembly == Engine.StubAssembly && v.GetType().GetConstructor(Type.EmptyTypes) != null && !(v is Delegate))) {
						var copy = Activator.CreateInstance(v.GetType());
						foreach (var f in AllFields(v.GetType()))
							if (!f.IsStatic && !f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map, stub));
						return copy;
					}
					return v;
			}
		}
	}

	/// <summary>Resources: one blank placeholder asset per path (a GameObject template, Sprite, Material, Texture2D...).</summary>
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> _assets = new Dictionary<(string, Type), Object>();
		internal static void Reset() => _assets.Clear();

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path) => Load(path, typeof(GameObject));
		public static Object Load(string path, Type t)
		{
			// Unlike Unity, which returns null when nothing exists at the path, any non-empty path
			// gives a new blank asset. The asset is cached per path and type and named after the
			// text after the last slash.
			if (string.IsNullOrEmpty(path)) return null;
			if (_assets.TryGetValue((path, t), out var a) && !a._destroyed) return a;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			a = t == typeof(GameObject) ? Placeholders.Template(name) : (Object)Activator.CreateInstance(t, true);
			a.name = name;
			_assets[(path, t)] = a;
			return a;
		}
		/// <summary>
		/// The operation is finished as soon as it is returned, whereas Unity unloads unused assets
		/// asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
	}
}
