// Stand-in for UnityEngine.SceneManagement: scenes are built by the host (which registers what the
// editor-made scene holds, by name); single loads replace every loaded scene at the end of the frame,
// additive async loads finish on a later frame, an unregistered scene loads empty.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// LoadScene and LoadSceneAsync only queue a request, and RunPending hands each request to
	/// LoadNow. For a single load, LoadNow unloads every loaded scene, then runs the scene's
	/// registered builder while Building points at it, fills placeholder fields, marks the scene
	/// loaded and activates its roots.
	/// </summary>
	internal class SceneData
	{
		public string name;
		public readonly List<GameObject> roots = new List<GameObject>();
		public bool isLoaded;
	}

	public struct Scene
	{
		internal readonly SceneData data;
		internal Scene(SceneData d) { data = d; }
		public string name => data?.name;
		public bool isLoaded => data != null && data.isLoaded;
		public bool IsValid() => data != null;
		public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.Where(g => !g._destroyed).ToArray();
		public static bool operator ==(Scene a, Scene b) => a.data == b.data;
		public static bool operator !=(Scene a, Scene b) => a.data != b.data;
		public override bool Equals(object o) => o is Scene s && s.data == data;
		public override int GetHashCode() => data?.GetHashCode() ?? 0;
	}

	public enum LoadSceneMode { Single, Additive }

	public struct LoadSceneParameters
	{
		public LoadSceneMode loadSceneMode;
	}

	public static class SceneManager
	{
		static readonly List<SceneData> _loaded = new List<SceneData>();
		static SceneData _dontDestroy;
		static SceneData _active;
		static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
		static readonly List<(string name, bool additive, AsyncOperation op)> _pending = new List<(string, bool, AsyncOperation)>();

		/// <summary>The scene whose content the host is building right now.</summary>
		internal static SceneData Building { get; private set; }
		internal static SceneData ActiveData => _active;

		/// <summary>Host: what the editor-made scene of this name holds.</summary>
		public static void RegisterScene(string name, Action build) => _builders[name] = build;

		internal static IEnumerable<SceneData> AllData()
		{
			foreach (var s in _loaded) yield return s;
			if (_dontDestroy != null) yield return _dontDestroy;
		}

		internal static void ResetState()
		{
			_loaded.Clear(); _pending.Clear(); _active = null; _dontDestroy = null; Building = null;
		}

		internal static void MoveToDontDestroy(GameObject root)
		{
			if (root._scene == null || root._transform._parent != null) return;
			_dontDestroy ??= new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
			root._scene.roots.Remove(root);
			foreach (var g in Engine.Subtree(root)) g._scene = _dontDestroy;
			_dontDestroy.roots.Add(root);
		}

		public static int sceneCount => _loaded.Count;
		public static Scene GetActiveScene() => new Scene(_active);
		public static Scene GetSceneAt(int index) => new Scene(_loaded[index]);
		public static Scene GetSceneByName(string name) => new Scene(_loaded.FirstOrDefault(s => s.name == name));
		public static bool SetActiveScene(Scene scene)
		{
			if (scene.data == null || !scene.data.isLoaded) return false;
			_active = scene.data;
			return true;
		}

		public static void LoadScene(string name) => _pending.Add((name, false, null));
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneParameters p) => LoadSceneAsync(name, p.loadSceneMode);
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			_pending.Add((name, mode == LoadSceneMode.Additive, op));
			return op;
		}

		public static bool UnloadScene(Scene scene)
		{
			if (scene.data == null || !_loaded.Contains(scene.data)) return false;
			Engine.UnloadNow(scene.data);
			_loaded.Remove(scene.data);
			if (_active == scene.data) _active = _loaded.FirstOrDefault();
			return true;
		}

		/// <summary>Loads now (the host's first scene, and the loads requested during a frame, at its end).</summary>
		public static void LoadNow(string name, bool additive = false)
		{
			if (!additive) {
				foreach (var s in _loaded.ToList()) Engine.UnloadNow(s);
				_loaded.Clear();
			}
			var data = new SceneData { name = name };
			_loaded.Add(data);
			if (!additive || _active == null) _active = data;
			Building = data;
			try {
				// A name with no builder gives an empty scene, where Unity fails to load a scene
				// that is not in the build.
				if (_builders.TryGetValue(name, out var build)) build();
				foreach (var root in data.roots.ToList())
					foreach (var go in Engine.Subtree(root).ToList())
						foreach (var c in go._components.ToList()) Placeholders.Fill(c);
			}
			finally { Building = null; }
			data.isLoaded = true;
			foreach (var root in data.roots.ToList()) Engine.Activate(root);
		}

		internal static void RunPending()
		{
			var list = _pending.ToList();
			_pending.Clear();
			foreach (var (name, additive, op) in list) {
				LoadNow(name, additive);
				if (op != null) op.isDone = true;
			}
		}
	}
}
