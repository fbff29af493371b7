// Stands in for the Unity engine: objects, game objects, components, scripts and their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		static int made;
		/// <summary>The order of making, which keeps every run of the same input the same.</summary>
		internal readonly int id = ++made;
		string objName = "";
		public virtual string name { get => objName; set => objName = value; }

		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
		public override int GetHashCode() => id;

		public static Object Instantiate(Object original) => Instantiate(original, null, null);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Instantiate(original, (Vector3?)position, rotation);

		static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject clone = source.CloneTree(map, null);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c) ((Component)pair.Value).CopyFrom(c, map);
			if (position.HasValue) { clone.transform.localPosition = position.Value; clone.transform.localRotation = rotation.Value; }
			Engine.Arrive(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		public static void Destroy(Object obj) { if (Alive(obj)) Engine.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			// Marks whatever root the object sits under; Unity accepts only a root object here and
			// warns when given a child.
			go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep, prefab;
		bool selfActive = true;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Transform t = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			t.gameObject = this;
			components.Add(t);
			Engine.objects.Add(this);
			foreach (Type type in types) if (type != typeof(RectTransform)) AddComponent(type);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && !prefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (value == selfActive) return;
			var before = transform.Tree().Select(t => t.gameObject.activeInHierarchy).ToList();
			selfActive = value;
			Engine.ActivityChanged(transform, before);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.Register(c);
			if (c is MonoBehaviour m && activeInHierarchy && !Engine.Deferring) Engine.Wake(m);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

		/// <summary>
		/// Matches the whole name only; Unity's Find also takes a path, such as a parent name, a
		/// slash and a child name.
		/// </summary>
		public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		/// <summary>
		/// A tag that is not defined gives null or an empty array from these two, unlike Unity,
		/// which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

		internal GameObject CloneTree(Dictionary<object, object> map, Transform parent)
		{
			var go = new GameObject(name) { tag = tag, layer = layer, isStatic = isStatic, selfActive = selfActive };
			map[this] = go;
			Transform t = transform is RectTransform ? new RectTransform() : new Transform();
			t.gameObject = go;
			go.components[0] = t;
			map[transform] = t;
			for (int i = 1; i < components.Count; i++)
			{
				if (components[i].destroyed) continue;
				var c = (Component)Activator.CreateInstance(components[i].GetType(), true);
				c.gameObject = go;
				go.components.Add(c);
				map[components[i]] = c;
				Engine.Register(c);
			}
			t.SetParentRaw(parent);
			foreach (Transform child in transform) child.gameObject.CloneTree(map, t);
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public bool CompareTag(string t) => gameObject.tag == t;

		/// <summary>Engine parts copy their whole state; scripts copy their public fields, as
		/// Unity copies serialized fields. References into the source tree point at the clone.</summary>
		internal virtual void CopyFrom(Component source, Dictionary<object, object> map)
		{
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Scripts lose private fields marked SerializeField, which Unity copies; those
					// fields keep the values from their initializers. Public fields marked
					// NonSerialized are copied, which Unity skips.
					if (this is MonoBehaviour && !f.IsPublic && t != typeof(Behaviour)) continue;
					object v = f.GetValue(source);
					if (v is Object o && map.TryGetValue(o, out object mapped)) v = mapped;
					else if (v is Array a) v = a.Clone();
					f.SetValue(this, v);
				}
		}
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy)
					Messages.Send(m, value ? "OnEnable" : "OnDisable");
			}
		}
		internal bool isActiveAndEnabled => on && !destroyed && gameObject.activeInHierarchy;
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal float wait;
		internal int frame;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// The routine starts even on an inactive object; Unity refuses and logs an error in that
		/// case.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { routine = routine };
			coroutines.Add(c);
			Engine.Step(this, c);
			return c;
		}

		internal override void CopyFrom(Component source, Dictionary<object, object> map)
		{
			base.CopyFrom(source, map);
			awoken = started = false;
		}
	}

	/// <summary>Finds a script's messages by name, at any access level, with or without their one
	/// parameter, and calls them; an exception is logged, as Unity logs it, and the frame goes on.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), Action<object, object>> cache = new Dictionary<(Type, string), Action<object, object>>();

		internal static Action<object, object> Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out var call)) return call;
			MethodInfo m = null;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
			if (m != null)
			{
				var self = Expression.Parameter(typeof(object));
				var arg = Expression.Parameter(typeof(object));
				var args = m.GetParameters().Select(p => Expression.Convert(arg, p.ParameterType));
				call = Expression.Lambda<Action<object, object>>(Expression.Call(Expression.Convert(self, m.DeclaringType), m, args), self, arg).Compile();
			}
			return cache[(type, name)] = call;
		}

		internal static void Send(MonoBehaviour m, string name, object arg = null)
		{
			var call = Find(m.GetType(), name);
			if (call == null) return;
			try { call(m, arg); }
			catch (Exception e) { Engine.Error(m, name, e); }
		}

		/// <summary>To every script of the object, enabled or not, as Unity sends physics and
		/// visibility messages.</summary>
		internal static void SendAll(GameObject go, string name, object arg = null)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed && go.activeInHierarchy) Send(m, name, arg);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal Vector3 lossyScale { get { Vector3 p = parentT == null ? new Vector3(1, 1, 1) : parentT.lossyScale; return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z); } }

		public Transform parent
		{
			get => parentT;
			set
			{
				Vector3 p = position, s = lossyScale; Quaternion r = rotation;
				var before = Tree().Select(t => t.gameObject.activeInHierarchy).ToList();
				SetParentRaw(value);
				Vector3 ps = value == null ? new Vector3(1, 1, 1) : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				position = p; rotation = r;
				Engine.ActivityChanged(this, before);
			}
		}

		internal void SetParentRaw(Transform value)
		{
			parentT?.children.Remove(this);
			parentT = value;
			value?.children.Add(this);
			if (value != null && value.gameObject.prefab) foreach (var t in Tree()) t.gameObject.prefab = true;
		}

		internal IEnumerable<Transform> Tree()
		{
			yield return this;
			foreach (var c in children.ToArray()) foreach (var t in c.Tree()) yield return t;
		}

		public Transform root => parentT == null ? this : parentT.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public Vector3 position
		{
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRotation : (parentT.rotation * localRotation).Normalized();
			set => localRotation = parentT == null ? value : (Quaternion.Inverse(parentT.rotation) * value).Normalized();
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) { Vector3 s = lossyScale; return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z); }
		public Vector3 InverseTransformPoint(Vector3 p) { Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position); return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z); }
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public void Translate(Vector3 v) => position += rotation * v;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void LookAt(Vector3 target)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		internal override void CopyFrom(Component source, Dictionary<object, object> map)
		{
			var s = (Transform)source;
			localPosition = s.localPosition;
			localRotation = s.localRotation;
			localScale = s.localScale;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 offsetMin;

		internal override void CopyFrom(Component source, Dictionary<object, object> map)
		{
			base.CopyFrom(source, map);
			sizeDelta = ((RectTransform)source).sizeDelta;
			offsetMin = ((RectTransform)source).offsetMin;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}
