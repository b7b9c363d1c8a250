// Stand-in for Unity's player loop: the lifecycle messages sent by reflection (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy...), coroutines, deferred Destroy, Instantiate's clone,
// and the placeholder rules that stand in for editor-made scene and prefab content. The host calls
// Engine.Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Frames run so far (Time.frameCount).</summary>
		public static int FrameCount { get; private set; }
		/// <summary>
		/// Frame always advances time by this fixed step, so deltaTime is this step times timeScale
		/// however long a frame really takes, whereas Unity measures the time that actually passed.
		/// </summary>
		public const float FrameStep = 1f / 30f;

		/// <summary>Host setting: placeholder children made for a serialized field of such a type start inactive (screens, popups...).</summary>
		public static Func<Type, bool> StartsInactive = t => false;

		static readonly List<Object> _toDestroy = new List<Object>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly Assembly StubAssembly = typeof(Engine).Assembly;

		/// <summary>Everything back to a fresh start: no scene, no object, time 0 (for tests).</summary>
		public static void Reset()
		{
			foreach (var s in SceneManager.AllData().ToList()) UnloadNow(s);
			SceneManager.ResetState();
			_toDestroy.Clear();
			_coroutines.Clear();
			FrameCount = 0;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			Screen.SetResolution(1080, 1920, true);
			Shader.GlobalValues.Clear();
			Shader.GlobalKeywords.Clear();
			Graphics.BlitCount = 0;
		}

		// ---- the frame ----

		public static void Frame()
		{
			// Destroy asked between frames (a host command: input handled after the last frame's updates)
			// is done before this frame's updates, as Unity ends it with the frame it was asked in.
			DestroyPending();
			Input.BeginFrame();
			// No FixedUpdate message is sent and no physics step runs anywhere in this loop,
			// unlike Unity, which calls FixedUpdate on enabled behaviours at its fixed timestep.
			var live = LiveComponents().ToList();
			foreach (var c in live)
				if (c is MonoBehaviour mb && !mb._started && IsLive(mb) && mb.isActiveAndEnabled) {
					mb._started = true;
					Send(mb, "Start");
				}
			foreach (var c in live) {
				if (!IsLive(c) || !c.gameObject.activeInHierarchy) continue;
				if (c is Behaviour b && !b.enabled) continue;
				if (c is MonoBehaviour mb) { if (mb._started) Send(mb, "Update"); }
				else Guard(c.EngineUpdate);
			}
			RunCoroutines();
			foreach (var c in live)
				if (c is MonoBehaviour mb && mb._started && IsLive(mb) && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
			Camera.RenderAll(live);
			// Destroys asked during this frame are only carried out in EndOfFrame, after
			// Camera.RenderAll, so an object destroyed in Update or LateUpdate is still rendered
			// this frame, whereas Unity completes such destruction before rendering.
			EndOfFrame();
			Input.EndFrame();
			FrameCount++;
			Time.Advance(FrameStep);
		}

		static void EndOfFrame()
		{
			DestroyPending();
			SceneManager.RunPending();
		}

		static void DestroyPending()
		{
			while (_toDestroy.Count > 0) {
				var list = _toDestroy.ToList();
				_toDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		internal static bool IsLive(Component c) => !c._destroyed && c._gameObject != null && IsLive(c._gameObject);
		internal static bool IsLive(GameObject go) => !go._destroyed && go._scene != null && go._scene.isLoaded;

		internal static IEnumerable<GameObject> Subtree(GameObject root)
		{
			yield return root;
			foreach (var t in root._transform._children.ToList())
				foreach (var go in Subtree(t.gameObject)) yield return go;
		}

		static IEnumerable<Component> LiveComponents()
		{
			foreach (var s in SceneManager.AllData().ToList())
				if (s.isLoaded)
					foreach (var root in s.roots.ToList())
						foreach (var go in Subtree(root))
							foreach (var c in go._components.ToList()) yield return c;
		}

		public static IEnumerable<Object> FindObjectsOfType(Type t, bool includeInactive)
		{
			foreach (var c in LiveComponents())
				if (!c._destroyed && (includeInactive || c.gameObject.activeInHierarchy)) {
					if (t.IsInstanceOfType(c)) yield return c;
					else if (t == typeof(GameObject) && c is Transform) yield return c.gameObject;
				}
		}

		/// <summary>Sends a message to every live active component (e.g. OnApplicationPause).</summary>
		public static void Broadcast(string method, params object[] args)
		{
			foreach (var c in LiveComponents().ToList())
				if (c is MonoBehaviour mb && IsLive(mb) && mb.gameObject.activeInHierarchy) Send(mb, method, args);
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, int argc)
		{
			if (_methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= argc);
				if (m != null) break;
			}
			_methods[(type, name)] = m;
			return m;
		}

		/// <summary>Calls a message by name on one component; exceptions are logged, as Unity does. Returns the method's result.</summary>
		internal static object Send(Component c, string name, params object[] args)
		{
			var m = FindMethod(c.GetType(), name, args.Length);
			if (m == null) return null;
			try {
				var r = m.Invoke(c, args.Take(m.GetParameters().Length).ToArray());
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
				return r;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		internal static void SendMessage(GameObject go, string name, object[] args)
		{
			foreach (var c in go._components.ToList())
				if (c is MonoBehaviour mb && !mb._destroyed) Send(mb, name, args);
		}

		// ---- activation ----

		static void Awaken(Component c)
		{
			if (c._awoken) return;
			c._awoken = true;
			if (c is MonoBehaviour mb) Send(mb, "Awake");
		}

		static void Enable(Component c)
		{
			if (c._enabledState || c._destroyed || !c._gameObject.activeInHierarchy) return;
			if (c is Behaviour b && !b.enabled) return;
			c._enabledState = true;
			Guard(c.EngineEnable);
			if (c is MonoBehaviour mb) Send(mb, "OnEnable");
		}

		static void Disable(Component c)
		{
			if (!c._enabledState) return;
			c._enabledState = false;
			Guard(c.EngineDisable);
			if (c is MonoBehaviour mb) Send(mb, "OnDisable");
		}

		/// <summary>Awake and OnEnable for every component of an active subtree in a loaded scene.</summary>
		internal static void Activate(GameObject root)
		{
			if (!IsLive(root) || !root.activeInHierarchy) return;
			foreach (var c in root._components.ToList()) {
				if (c._destroyed || !root.activeInHierarchy) continue;
				Awaken(c);
				Enable(c);
			}
			foreach (var t in root._transform._children.ToList()) Activate(t.gameObject);
		}

		static void Deactivate(GameObject root)
		{
			foreach (var go in Subtree(root).ToList()) {
				foreach (var c in go._components.ToList()) Disable(c);
				foreach (var co in _coroutines)
					if (co._owner != null && co._owner._gameObject == go) co._done = true;
			}
		}

		internal static void OnActiveChanged(GameObject go, bool wasActive)
		{
			if (!IsLive(go)) return;
			bool now = go.activeInHierarchy;
			if (!wasActive && now) Activate(go);
			else if (wasActive && !now) Deactivate(go);
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (!IsLive(b) || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) { Awaken(b); Enable(b); }
			else Disable(b);
		}

		internal static Component AddComponent(GameObject go, Type t, bool blank)
		{
			if (typeof(Transform).IsAssignableFrom(t)) {
				if (t == typeof(RectTransform) && !(go._transform is RectTransform)) ReplaceTransform(go);
				return go._transform;
			}
			var c = (Component)Activator.CreateInstance(t, true);
			c._gameObject = go;
			go._components.Add(c);
			if (blank) Placeholders.Fill(c);
			if (IsLive(go) && go.activeInHierarchy) { Awaken(c); Enable(c); }
			return c;
		}

		/// <summary>A placeholder asked for a component it lacks gets a blank one (for an abstract type, its plain subtype).</summary>
		internal static Component AddBlank(GameObject go, Type t)
		{
			if (!typeof(Component).IsAssignableFrom(t)) return null;
			if (t.IsAbstract) t = Placeholders.PlainSubtype(t);
			return t == null ? null : AddComponent(go, t, true);
		}

		internal static GameObject MakeChild(GameObject parent, string name)
		{
			var go = new GameObject(name, parent._scene, true, new Type[0]);
			go._scene?.roots.Remove(go);
			go._transform._parent = parent._transform;
			parent._transform._children.Add(go._transform);
			go.layer = parent.layer;
			return go;
		}

		static void ReplaceTransform(GameObject go)
		{
			var rt = new RectTransform { _gameObject = go, localPosition = go._transform.localPosition, localRotation = go._transform.localRotation,
				localScale = go._transform.localScale, _parent = go._transform._parent };
			rt._children.AddRange(go._transform._children);
			foreach (var child in rt._children) child._parent = rt;
			if (rt._parent != null) rt._parent._children[rt._parent._children.IndexOf(go._transform)] = rt;
			go._components[0] = rt;
			go._transform = rt;
		}

		internal static void SetParent(Transform t, Transform p, bool worldStays)
		{
			var go = t.gameObject;
			bool wasLive = IsLive(go) && go.activeInHierarchy;
			Vector3 pos = t.position; Quaternion rot = t.rotation;
			if (t._parent != null) t._parent._children.Remove(t);
			else go._scene?.roots.Remove(go);
			t._parent = p;
			SceneData scene = p != null ? p.gameObject._scene : go._scene;
			if (p != null) p._children.Add(t);
			else scene?.roots.Add(go);
			foreach (var g in Subtree(go)) g._scene = scene;
			if (worldStays) { t.position = pos; t.rotation = rot; }
			bool nowLive = IsLive(go) && go.activeInHierarchy;
			if (!wasLive && nowLive) Activate(go);
			else if (wasLive && !nowLive) Deactivate(go);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object o)
		{
			if ((object)o == null || o._destroyed || _toDestroy.Contains(o)) return;
			_toDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o._destroyed) return;
			if (o is GameObject go) {
				var all = Subtree(go).ToList();
				foreach (var g in all) foreach (var c in g._components.ToList()) Disable(c);
				foreach (var g in all) {
					foreach (var c in g._components.ToList()) {
						if (c._awoken && c is MonoBehaviour mb) Send(mb, "OnDestroy");
						c._destroyed = true;
					}
					g._destroyed = true;
				}
				foreach (var co in _coroutines) if (co._owner != null && co._owner._destroyed) co._done = true;
				if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
				else go._scene?.roots.Remove(go);
			}
			else if (o is Component c) {
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				Disable(c);
				if (c._awoken && c is MonoBehaviour mb) Send(mb, "OnDestroy");
				c._destroyed = true;
				c._gameObject._components.Remove(c);
				foreach (var co in _coroutines) if (co._owner == c) co._done = true;
			}
			else o._destroyed = true;
		}

		internal static void UnloadNow(SceneData s)
		{
			foreach (var root in s.roots.ToList()) DestroyNow(root);
			s.isLoaded = false;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!IsLive(owner) || !owner.gameObject.activeInHierarchy) {
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner };
			co._stack.Push(routine);
			Step(co);
			if (!co._done) _coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in _coroutines)
				if (co._owner == owner && (routine == null || co._stack.Contains(routine))) co._done = true;
		}

		static void Step(Coroutine co)
		{
			while (!co._done) {
				if (co._waitFor is Coroutine w && !w._done) return;
				if (co._waitFor is AsyncOperation op && !op.isDone) return;
				co._waitFor = null;
				var top = co._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co._done = true; return; }
				if (!more) {
					co._stack.Pop();
					if (co._stack.Count == 0) co._done = true;
					continue;
				}
				switch (top.Current) {
					case IEnumerator nested: co._stack.Push(nested); continue;
					case Coroutine other: co._waitFor = other; continue;
					case AsyncOperation async: co._waitFor = async; continue;
					default: co._resumeFrame = FrameCount + 1; return;
				}
			}
		}

		static void RunCoroutines()
		{
			foreach (var co in _coroutines.ToList()) {
				if (co._done) continue;
				if (!IsLive(co._owner) || !co._owner.gameObject.activeInHierarchy) { co._done = true; continue; }
				if (co._waitFor == null && co._resumeFrame > FrameCount) continue;
				Step(co);
			}
			_coroutines.RemoveAll(c => c._done);
		}

		// ---- Instantiate ----

		internal static GameObject CloneGameObject(GameObject original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot,
			Dictionary<Object, Object> map = null)
		{
			map ??= new Dictionary<Object, Object>();
			SceneData scene = parent != null ? parent.gameObject._scene : SceneManager.Building ?? SceneManager.ActiveData;
			var copy = CopyHierarchy(original, map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component src && !(src is Transform)) Placeholders.CopySerialized(src, (Component)pair.Value, map);
			copy.name = original.name + "(Clone)";
			var t = copy._transform;
			if (parent != null) {
				t._parent = parent;
				parent._children.Add(t);
			}
			foreach (var g in Subtree(copy)) g._scene = scene;
			if (parent == null) scene?.roots.Add(copy);
			if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
			else if (parent != null && worldStays) { t.position = original._transform.position; t.rotation = original._transform.rotation; }
			Activate(copy);
			return copy;
		}

		static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, null, src.IsPlaceholder, new Type[0]) { layer = src.layer, tag = src.tag };
			go._activeSelf = src._activeSelf;
			if (src._transform is RectTransform srt) {
				if (!(go._transform is RectTransform)) ReplaceTransform(go);
				var rt = (RectTransform)go._transform;
				rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
			}
			go._transform.localPosition = src._transform.localPosition;
			go._transform.localRotation = src._transform.localRotation;
			go._transform.localScale = src._transform.localScale;
			map[src] = go;
			map[src._transform] = go._transform;
			foreach (var c in src._components)
				if (!(c is Transform) && !c._destroyed) {
					var cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc._gameObject = go;
					go._components.Add(cc);
					map[c] = cc;
				}
			foreach (var child in src._transform._children) {
				if (child._destroyed) continue;
				var cg = CopyHierarchy(child.gameObject, map);
				cg._transform._parent = go._transform;
				go._transform._children.Add(cg._transform);
			}
			return go;
		}

		internal static Object CloneAsset(Object original)
		{
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			foreach (var f in Placeholders.AllFields(original.GetType()))
				f.SetValue(copy, f.GetValue(original));
			return copy;
		}
	}

	/// <summary>Unity's async operation: isDone turns true on a later frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Here this is the sum of the fixed frame steps, so it ignores timeScale but stands still
		/// between Frame calls, whereas Unity reports wall-clock time since the player started.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		public static int frameCount => Engine.FrameCount;
		internal static void Reset() { timeScale = 1; time = unscaledTime = 0; deltaTime = Engine.FrameStep; }
		internal static void Advance(float step)
		{
			deltaTime = step * timeScale;
			time += deltaTime;
			unscaledTime += step;
		}
		static Time() => Reset();
	}
}
