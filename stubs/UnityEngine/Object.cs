// Stand-in for UnityEngine's object model: Object (destroyed compares equal to null, deferred
// Destroy, Instantiate as a deep clone with references remapped), GameObject, Component, Behaviour,
// MonoBehaviour (coroutines), ScriptableObject, Transform and RectTransform (hierarchy, Find by path).
// Lifecycle messages and the placeholder rules live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		string _name;
		public virtual string name { get => _name; set => _name = value; }
		public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		static bool IsNull(Object o) => (object)o == null || o._destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : (o == null && IsNull(this));
		public override int GetHashCode() => GetInstanceID();
		public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

		/// <summary>Deferred to the end of the frame, then OnDisable and OnDestroy.</summary>
		public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj);
		/// <summary>
		/// The delay t is ignored: the object goes at the end of this frame, where Unity waits t
		/// seconds first.
		/// </summary>
		public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) SceneManager.MoveToDontDestroy(go.transform.root.gameObject);
		}

		public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
			=> Clone(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
			=> Clone(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
			=> Clone(original, parent, true, position, rotation);

		static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Engine.CloneGameObject(go, parent, worldStays, pos, rot) as T;
			if (original is Component c) {
				var map = new Dictionary<Object, Object>();
				Engine.CloneGameObject(c.gameObject, parent, worldStays, pos, rot, map);
				return map[c] as T;
			}
			var copy = (T)Engine.CloneAsset(original);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object => Engine.FindObjectsOfType(typeof(T), false).FirstOrDefault() as T;
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type t)
		{
			var so = (ScriptableObject)Activator.CreateInstance(t, true);
			so.name = "";
			return so;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		/// <summary>The scene this object belongs to; null for a template (prefab or Resources asset).</summary>
		internal SceneData _scene;
		/// <summary>Stands in for editor-made content: missing children, components and serialized fields are made on demand.</summary>
		public bool IsPlaceholder;
		public int layer;
		/// <summary>
		/// Any string is accepted; Unity throws when the tag is not defined in its tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
			: this(name, SceneManager.Building ?? SceneManager.ActiveData, SceneManager.Building != null, components) { }

		internal GameObject(string name, SceneData scene, bool placeholder, params Type[] components)
		{
			this.name = name;
			IsPlaceholder = placeholder;
			// Placeholders always get a RectTransform; Unity gives one only when RectTransform is
			// among the requested components.
			bool rect = IsPlaceholder || components.Contains(typeof(RectTransform));
			_transform = rect ? new RectTransform() : new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			_scene = scene;
			scene?.roots.Add(this);
			foreach (var t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => _transform;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
		public Scene scene => new Scene(_scene);

		public void SetActive(bool value)
		{
			if (value == _activeSelf) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.OnActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) => Engine.AddComponent(this, t, false);

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		/// <summary>
		/// On a placeholder a missing component is created instead of returning null as Unity does.
		/// </summary>
		public Component GetComponent(Type t) => FindComponent(t) ?? (IsPlaceholder ? Engine.AddBlank(this, t) : null);
		internal Component FindComponent(Type t) => _components.FirstOrDefault(c => !c._destroyed && t.IsInstanceOfType(c));
		public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (var go in Engine.Subtree(this))
				if (includeInactive || go.activeInHierarchy) {
					var c = go.FindComponent(typeof(T));
					if (c != null) return (T)(object)c;
				}
			// On a placeholder, finding nothing adds a new component to this object; Unity returns
			// null.
			return IsPlaceholder ? (T)(object)Engine.AddBlank(this, typeof(T)) : default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
			=> Engine.Subtree(this).Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(false)); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?._transform;
		public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
		public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public Component GetComponent(Type t) => _gameObject.GetComponent(t);
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);
		public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(List<T> results) => _gameObject.GetComponentsInChildren(results);

		internal bool _awoken, _enabledState, _started;
		/// <summary>Engine-side behaviour of built-in components (Animator, ParticleSystem, Camera...).</summary>
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineUpdate() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (value == _enabled) return; _enabled = value; Engine.OnEnabledChanged(this); }
		}
		public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal MonoBehaviour _owner;
		internal object _waitFor;
		internal int _resumeFrame;
		internal bool _done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine._done = true; }
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root => _parent == null ? this : _parent.root;
		public int childCount => _children.Count;

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var q = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : q.x / s.x, s.y == 0 ? 0 : q.y / s.y, s.z == 0 ? 0 : q.z / s.z);
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) => Engine.SetParent(this, p, worldPositionStays);

		/// <summary>Walks direct-child names ("a/b"), inactive children included. On a placeholder the missing children are made.</summary>
		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/')) {
				var next = t._children.FirstOrDefault(c => !c._destroyed && c.name == part);
				if (next == null) {
					// On a placeholder a missing path part becomes a new child, where Unity's Find
					// returns null.
					if (!t.gameObject.IsPlaceholder) return null;
					next = Engine.MakeChild(t.gameObject, part).transform;
				}
				t = next;
			}
			return t;
		}
		public Transform GetChild(int index)
		{
			// A placeholder grows children named ChildN until the index exists; Unity throws for
			// any index past the last child.
			if (index < 0) throw new UnityException("Transform child out of bounds");
			while (index >= _children.Count && gameObject.IsPlaceholder) Engine.MakeChild(gameObject, "Child" + _children.Count);
			if (index >= _children.Count) throw new UnityException("Transform child out of bounds");
			return _children[index];
		}
		/// <summary>
		/// Private here and does nothing for root objects; in Unity it is public and also reorders
		/// roots within their scene.
		/// </summary>
		void SetSiblingIndex(int i)
		{
			var list = _parent?._children;
			if (list == null) return;
			list.Remove(this);
			list.Insert(Math.Clamp(i, 0, list.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition
		{
			// Read and written as localPosition's x and y, so anchors and pivot play no part; in
			// Unity the value is measured from the anchor reference point.
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		/// <summary>
		/// Size comes from sizeDelta alone; Unity adds the anchor spread times the parent's size,
		/// so stretched anchors give other sizes there.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
		public void GetLocalCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin, 0);
			corners[1] = new Vector3(r.xMin, r.yMax, 0);
			corners[2] = new Vector3(r.xMax, r.yMax, 0);
			corners[3] = new Vector3(r.xMax, r.yMin, 0);
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
