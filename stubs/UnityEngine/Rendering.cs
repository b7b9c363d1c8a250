// Stand-in for UnityEngine's rendering, physics and animation components. Nothing is drawn:
// materials, shaders, textures and lines hold their state; the camera does the real projection
// (ScreenPointToRay, WorldToScreenPoint) and Physics.Raycast the real ray/box geometry; the Animator
// reports no parameters, records what it is told and raises the clip events the host lists for a
// state a short time after it plays; a ParticleSystem plays for its duration, then stops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Rendering, physics and animation types here keep state without drawing anything.
	/// Physics.Raycast tests a ray against the axis-aligned bounds of enabled colliders and keeps
	/// the nearest entry distance. Camera maps between screen and world through a single
	/// orthographic pixels-per-unit scale. Animator.Play queues the clip events the host lists for
	/// the state, and EngineUpdate sends them once their unscaled times pass. A non-looping
	/// ParticleSystem stops one second of game time after Play.
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
	public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Does nothing in this stub; Unity copies pixels from the active render target into the
		/// texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTextureFormat format;
		public int depth;
		public static RenderTexture active;
		public RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		public static RenderTexture GetTemporary(int width, int height, int depth) => GetTemporary(width, height, depth, RenderTextureFormat.Default);
		public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format)
			=> new RenderTexture(width, height, depth) { format = format, name = "TempBuffer" };
		/// <summary>
		/// Marks the texture destroyed, while Unity returns it to a pool of temporary textures that
		/// later calls can reuse.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture t) { if (t != null) t._destroyed = true; }
		public void Release() { }
	}

	public class Sprite : Object { }
	public class RuntimeAnimatorController : Object { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		public static readonly HashSet<string> GlobalKeywords = new HashSet<string>();
		public static readonly Dictionary<string, object> GlobalValues = new Dictionary<string, object>();
		/// <summary>Shaders are art: a blank one per name.</summary>
		public static Shader Find(string name)
		{
			// Unity returns null for a shader it cannot find; here every name gives a blank
			// shader, cached by name.
			if (!_shaders.TryGetValue(name, out var s)) _shaders[name] = s = new Shader { name = name };
			return s;
		}
		public static void EnableKeyword(string k) => GlobalKeywords.Add(k);
		public static void DisableKeyword(string k) => GlobalKeywords.Remove(k);
		public static void SetGlobalFloat(string n, float v) => GlobalValues[n] = v;
		public static void SetGlobalVector(string n, Vector4 v) => GlobalValues[n] = v;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		public readonly HashSet<string> Keywords = new HashSet<string>();
		public Shader shader;
		public Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (var kv in source._values) _values[kv.Key] = kv.Value;
			Keywords.UnionWith(source.Keywords);
		}
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		/// <summary>A property exists once it has been set (blank materials have none).</summary>
		public bool HasProperty(string n) => _values.ContainsKey(n);
		public void SetColor(string n, Color c) => _values[n] = c;
		public Color GetColor(string n) => _values.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
		public void SetFloat(string n, float f) => _values[n] = f;
		public void SetVector(string n, Vector4 v) => _values[n] = v;
		public void SetTexture(string n, Texture t) => _values[n] = t;
		public Texture GetTexture(string n) => _values.TryGetValue(n, out var v) ? v as Texture : null;
		public void SetTextureOffset(string n, Vector2 o) => _values[n + "_Offset"] = o;
		public void EnableKeyword(string k) => Keywords.Add(k);
		public void DisableKeyword(string k) => Keywords.Remove(k);
	}

	public static class Graphics
	{
		public static int BlitCount { get; internal set; }
		/// <summary>
		/// Only counts calls; Unity copies the source into the destination, through the material's
		/// shader when one is given.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) => BlitCount++;
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) => BlitCount++;
	}

	public class Renderer : Component
	{
		Material _material;
		public bool enabled = true;
		public Material sharedMaterial;
		/// <summary>Like Unity: the renderer's own copy of its shared material, made on first use.</summary>
		public Material material
		{
			get { if (_material == null) _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material { name = "Default-Material" }; return _material; }
			set => _material = value;
		}
		/// <summary>
		/// Always zero-sized at the transform's position, unlike Unity, where the bounds enclose
		/// the rendered mesh.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];
		public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
		public void SetPosition(int i, Vector3 p) => _positions[i] = p;
		public void SetPositions(Vector3[] p) { positionCount = p.Length; Array.Copy(p, _positions, p.Length); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		/// <summary>
		/// Zero-sized at the position, so Raycast can hit a collider that is not a box only by
		/// passing exactly through that point.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		/// <summary>World-space axis-aligned box (rotation is not applied).</summary>
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale).Abs());
	}

	static class VectorExt
	{
		public static Vector3 Abs(this Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform => collider?.transform;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);
		/// <summary>The nearest enabled box collider of an active object in a loaded scene that the ray enters.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default;
			float best = maxDistance;
			foreach (var c in Engine.FindObjectsOfType(typeof(Collider), false).Cast<Collider>()) {
				if (!c.enabled) continue;
				var b = c.bounds;
				if (!Slab(ray, b, out float d) || d > best) continue;
				best = d;
				hit = new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d };
			}
			return hit.collider != null;
		}

		static bool Slab(Ray r, Bounds b, out float t)
		{
			float tmin = 0, tmax = float.PositiveInfinity;
			float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
			float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-9f) {
					if (o[i] < lo[i] || o[i] > hi[i]) { t = 0; return false; }
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
				if (tmin > tmax) { t = 0; return false; }
			}
			t = tmin;
			return true;
		}
	}

	/// <summary>One fixed orthographic projection: the screen's centre is the camera's position, orthographicSize half its height.</summary>
	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public bool orthographic = true;
		public float orthographicSize = 5;

		public static Camera current { get; private set; }
		public static Camera main => Engine.FindObjectsOfType(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		float PixelsPerUnit => pixelHeight / (2 * orthographicSize);

		public Ray ScreenPointToRay(Vector3 p)
		{
			var t = transform;
			float dx = (p.x - pixelWidth / 2f) / PixelsPerUnit, dy = (p.y - pixelHeight / 2f) / PixelsPerUnit;
			return new Ray(t.position + t.right * dx + t.up * dy, t.forward);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var t = transform;
			var d = w - t.position;
			return new Vector3(Vector3.Dot(d, t.right) * PixelsPerUnit + pixelWidth / 2f, Vector3.Dot(d, t.up) * PixelsPerUnit + pixelHeight / 2f, Vector3.Dot(d, t.forward));
		}

		/// <summary>Nothing is drawn; OnPreRender and OnRenderImage reach the camera's scripts.</summary>
		public void Render()
		{
			current = this;
			foreach (var c in gameObject._components.ToList())
				if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Engine.Send(mb, "OnPreRender");
			var src = RenderTexture.GetTemporary(pixelWidth, pixelHeight, 24);
			foreach (var c in gameObject._components.ToList())
				if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Engine.Send(mb, "OnRenderImage", src, targetTexture);
			RenderTexture.ReleaseTemporary(src);
			current = null;
		}

		/// <summary>Renders the enabled, active cameras among this frame's live components.</summary>
		internal static void RenderAll(IEnumerable<Component> live)
		{
			foreach (var c in live)
				if (c is Camera cam && Engine.IsLive(cam) && cam.isActiveAndEnabled && cam.targetTexture == null) cam.Render();
		}
	}

	public class AnimatorControllerParameter
	{
		public string name;
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
		/// <summary>
		/// Unity's full path hash includes the layer name; here it equals the short name hash.
		/// </summary>
		public int fullPathHash => shortNameHash;
		public float normalizedTime { get; internal set; }
		public bool IsName(string n) => Animator.StringToHash(n) == shortNameHash;
	}

	public class Animator : Behaviour
	{
		/// <summary>Host: the events a state's clip raises, in order (clips are art, so the names come from the game's own code).</summary>
		public static readonly Dictionary<string, string[]> ClipEvents = new Dictionary<string, string[]>();
		/// <summary>Seconds (unscaled) between Play and each following event.</summary>
		public static float EventInterval = 0.5f;

		/// <summary>The state the controller enters when the animator is enabled (host setting; null = none).</summary>
		public string DefaultState;
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		public readonly List<string> Played = new List<string>();
		public readonly List<string> Triggers = new List<string>();
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		readonly Queue<(float at, string ev)> _events = new Queue<(float, string)>();
		string _state;
		float _stateStart;

		/// <summary>
		/// Always empty, while Unity lists the parameters the controller defines.
		/// </summary>
		public AnimatorControllerParameter[] parameters => new AnimatorControllerParameter[0];
		public string CurrentState => _state;

		public static int StringToHash(string s)
		{
			unchecked {
				uint h = 2166136261;
				foreach (char ch in s) h = (h ^ ch) * 16777619;
				return (int)h;
			}
		}

		public void Play(string state) => Play(state, -1, 0);
		public void Play(string state, int layer, float normalizedTime)
		{
			_state = state;
			_stateStart = Time.unscaledTime;
			Played.Add(state);
			_events.Clear();
			if (ClipEvents.TryGetValue(state, out var evs))
				for (int i = 0; i < evs.Length; i++) _events.Enqueue((Time.unscaledTime + EventInterval * (i + 1), evs[i]));
		}
		/// <summary>
		/// Triggers, bools and floats are only recorded and never change the state, whereas in
		/// Unity they drive transitions.
		/// </summary>
		public void SetTrigger(string n) => Triggers.Add(n);
		public void SetBool(string n, bool v) => _values[n] = v;
		public void SetFloat(string n, float v) => _values[n] = v;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
			=> new AnimatorStateInfo { shortNameHash = _state == null ? 0 : StringToHash(_state), normalizedTime = Time.unscaledTime - _stateStart };

		internal override void EngineEnable() { if (DefaultState != null) Play(DefaultState); }
		internal override void EngineUpdate()
		{
			while (_events.Count > 0 && _events.Peek().at <= Time.unscaledTime && isActiveAndEnabled)
				Engine.SendMessage(gameObject, _events.Dequeue().ev, new object[0]);
		}
	}

	public class ParticleSystem : Component
	{
		bool _loop = true, _playing;
		float _duration = 1, _started;
		ParticleSystemStopAction _stopAction;
		public bool playOnAwake = true;

		public struct MainModule
		{
			readonly ParticleSystem _ps;
			internal MainModule(ParticleSystem ps) { _ps = ps; }
			public bool loop { get => _ps._loop; set => _ps._loop = value; }
			public ParticleSystemStopAction stopAction { get => _ps._stopAction; set => _ps._stopAction = value; }
		}
		public MainModule main => new MainModule(this);
		public bool isPlaying => _playing;

		public void Play() { _playing = true; _started = Time.time; }
		public void Stop()
		{
			if (!_playing) return;
			_playing = false;
			if (_stopAction == ParticleSystemStopAction.Callback) Engine.SendMessage(gameObject, "OnParticleSystemStopped", new object[0]);
			else if (_stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
			else if (_stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
		}
		/// <summary>
		/// Does nothing; Unity removes the particles that are alive.
		/// </summary>
		public void Clear() { }
		internal override void EngineEnable() { if (playOnAwake) Play(); }
		internal override void EngineUpdate() { if (_playing && !_loop && Time.time - _started >= _duration) Stop(); }
	}
}
