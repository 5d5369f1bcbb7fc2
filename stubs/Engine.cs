// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform) and for the player loop that runs the frames. Unity
// itself cannot be had here; Engine is the host-side API the start program and the tests drive.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		internal bool destroyed;

		public static implicit operator bool(Object obj)
		{
			return obj != null && !obj.destroyed;
		}

		/// <summary>
		/// Deep copy of a GameObject with its children and components. Fields that point inside the
		/// copied hierarchy are pointed at the copies; all other fields stay shared.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			var map = new Dictionary<object, object>();
			GameObject copy = Clone((GameObject)(Object)original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (object value in map.Values) {
				if (value is Component component && !(value is Transform))
					Repoint(component, map);
			}
			Engine.Activated(copy);
			return (T)(Object)copy;
		}

		private static GameObject Clone(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var transform = (Transform)source.transform.MemberwiseClone();
			transform.children = new List<Transform>();
			transform.parentTransform = null;
			var copy = new GameObject(source.name, transform);
			copy.tag = source.tag;
			copy.SetActive(source.activeSelf);
			transform.parent = parent;
			map[source] = copy;
			map[source.transform] = transform;
			foreach (Component component in source.components) {
				if (component == source.transform)
					continue;
				var clone = (Component)component.MemberwiseClone();
				clone.owner = copy;
				clone.awoken = clone.started = false;
				clone.Cloned();
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in source.transform.children)
				Clone(child.gameObject, transform, map);
			return copy;
		}

		private static void Repoint(Component component, Dictionary<object, object> map)
		{
			for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = field.GetValue(component);
					if (value is Object && map.TryGetValue(value, out object copy))
						field.SetValue(component, copy);
				}
			}
		}

		/// <summary>
		/// Destroys at once; OnDestroy runs on each script that had its Awake.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject gameObject) {
				foreach (Transform child in gameObject.transform.children.ToArray())
					Destroy(child.gameObject);
				foreach (Component component in gameObject.components.ToArray())
					Destroy(component);
				gameObject.transform.parent = null;
				gameObject.destroyed = true;
				Engine.objects.Remove(gameObject);
			} else if (obj is Component component && !component.destroyed) {
				if (component.awoken)
					Engine.Call(component, "OnDestroy");
				component.destroyed = true;
				component.owner.components.Remove(component);
			}
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		public string tag { get; set; } = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
		{
			foreach (Type type in components) {
				if (type != typeof(RectTransform))
					AddComponent(type);
			}
		}

		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			this.transform = transform;
			transform.owner = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			if (value)
				Engine.Activated(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		private Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.owner = this;
			components.Add(component);
			Engine.Activated(this);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component component in components) {
				if (component is T found)
					return found;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : class
		{
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < transform.children.Count; i++)
				found = transform.children[i].gameObject.GetComponentInChildren<T>();
			return found;
		}

		public void SendMessage(string methodName)
		{
			Send(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, value);
		}

		/// <summary>
		/// Calls the method, private too, on each script of an active object.
		/// </summary>
		internal void Send(string methodName, params object[] args)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component component in components.ToArray()) {
				if (component is MonoBehaviour)
					Engine.Call(component, methodName, args);
			}
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(obj => obj.tag == tag && obj.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;
		internal bool started;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public T GetComponent<T>() where T : class
		{
			return owner.GetComponent<T>();
		}

		/// <summary>
		/// Lets a component that owns a resource give its copy one of its own.
		/// </summary>
		internal virtual void Cloned()
		{
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Calls the method by name after the given seconds of scaled time.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Engine.time + time });
		}
	}

	/// <summary>
	/// Position is the parent's position plus the local one; parent rotation and scale are not
	/// applied to children.
	/// </summary>
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Quaternion rotation {
			get { return localRotation; }
			set { localRotation = value; }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
			}
		}

		/// <summary>
		/// Finds a descendant by a path of names such as "buttonPanel/shopButton".
		/// </summary>
		internal Transform Find(string path)
		{
			Transform found = this;
			foreach (string name in path.Split('/')) {
				found = found.children.Find(child => child.gameObject.name == name);
				if (found == null)
					return null;
			}
			return found;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; }
	}

	/// <summary>
	/// The host: loads a scene built by a delegate, runs frames as Unity's player loop does and feeds
	/// it taps, the Back key and clicks.
	/// </summary>
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<Action> later = new List<Action>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		private static bool loading;
		private static bool backPressed;
		private static double fixedTime;
		internal static double time;
		internal static bool escapeDown;

		/// <summary>
		/// Set by Application.Quit.
		/// </summary>
		public static bool HasQuit { get; internal set; }

		/// <summary>
		/// Every live object in creation order.
		/// </summary>
		public static GameObject[] Objects { get { return objects.ToArray(); } }

		/// <summary>
		/// Builds a scene, then runs Awake on every active object in creation order.
		/// </summary>
		public static void Load(Action build)
		{
			Unload();
			loading = true;
			try {
				build();
			} finally {
				loading = false;
			}
			foreach (GameObject obj in objects.ToArray())
				AwakeObject(obj);
		}

		/// <summary>
		/// Destroys every object, running OnDestroy, and drops what was scheduled.
		/// </summary>
		public static void Unload()
		{
			foreach (GameObject obj in objects.ToArray()) {
				if (obj && obj.transform.parent == null)
					Object.Destroy(obj);
			}
			invokes.Clear();
			later.Clear();
			LeanTween.Clear();
			Physics.touching.Clear();
			HasQuit = false;
			backPressed = escapeDown = false;
		}

		/// <summary>
		/// Runs an action at the start of the next frame.
		/// </summary>
		internal static void Later(Action action)
		{
			later.Add(action);
		}

		internal static void Activated(GameObject obj)
		{
			if (loading || !obj.activeInHierarchy)
				return;
			AwakeObject(obj);
			foreach (Transform child in obj.transform.children.ToArray())
				Activated(child.gameObject);
		}

		private static void AwakeObject(GameObject obj)
		{
			if (!obj.activeInHierarchy)
				return;
			foreach (Component component in obj.components.ToArray()) {
				if (!component.awoken && !component.destroyed) {
					component.awoken = true;
					Call(component, "Awake");
				}
			}
		}

		/// <summary>
		/// One frame of 1/60 s scaled by timeScale: Start, FixedUpdate with a physics step per 0.02 s,
		/// Update, tweens, due Invokes, LateUpdate. Scripts made active during the frame wait for
		/// the next one.
		/// </summary>
		public static void Frame()
		{
			Time.deltaTime = Time.timeScale / 60f;
			time += Time.deltaTime;
			escapeDown = backPressed;
			backPressed = false;
			Action[] due = later.ToArray();
			later.Clear();
			foreach (Action action in due)
				action();

			foreach (MonoBehaviour script in Scripts()) {
				if (!script.started && Live(script)) {
					script.started = true;
					Call(script, "Start");
				}
			}
			List<MonoBehaviour> running = Scripts().FindAll(script => script.started && Live(script));

			fixedTime += Time.deltaTime;
			while (fixedTime >= Time.fixedDeltaTime - 1e-6) {
				fixedTime -= Time.fixedDeltaTime;
				Run(running, "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Run(running, "Update");
			LeanTween.Update(Time.deltaTime);
			foreach (Invocation invocation in invokes.ToArray()) {
				if (invocation.due <= time + 1e-6) {
					invokes.Remove(invocation);
					if (!invocation.target.destroyed)
						Call(invocation.target, invocation.method);
				}
			}
			Run(running, "LateUpdate");
		}

		/// <summary>
		/// Runs the frames of the given seconds at 60 frames a second.
		/// </summary>
		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds * 60); i++)
				Frame();
		}

		public static void Tap()
		{
			HedgehogTeam.EasyTouch.EasyTouch.TouchStart();
		}

		/// <summary>
		/// Input.GetKeyDown(KeyCode.Escape) is true during the next frame.
		/// </summary>
		public static void Back()
		{
			backPressed = true;
		}

		/// <summary>
		/// Clicks the Button or Toggle at the path; it counts only when the object is active and the
		/// control enabled and interactable. False when nothing was clicked.
		/// </summary>
		public static bool Click(string path)
		{
			GameObject obj = Find(path);
			var control = obj == null ? null : obj.GetComponent<UI.Selectable>();
			if (control == null || !obj.activeInHierarchy || !control.enabled || !control.interactable)
				return false;
			if (control is UI.Toggle toggle)
				toggle.isOn = !toggle.isOn;
			else
				((UI.Button)control).onClick.Invoke();
			return true;
		}

		/// <summary>
		/// Finds an object by a path of names below a root object, e.g. "HomePanel/startButton"
		/// below the canvas, or by a root's own name.
		/// </summary>
		public static GameObject Find(string path)
		{
			foreach (GameObject obj in objects) {
				if (obj.transform.parent != null)
					continue;
				Transform found = obj.name == path ? obj.transform : obj.transform.Find(path);
				if (found != null)
					return found.gameObject;
			}
			return null;
		}

		/// <summary>
		/// The path Find takes: names below the root, or the root's own name.
		/// </summary>
		public static string PathOf(GameObject obj)
		{
			string path = obj.name;
			for (Transform parent = obj.transform.parent; parent != null && parent.parent != null; parent = parent.parent)
				path = parent.gameObject.name + "/" + path;
			return path;
		}

		private static List<MonoBehaviour> Scripts()
		{
			var scripts = new List<MonoBehaviour>();
			foreach (GameObject obj in objects) {
				foreach (Component component in obj.components) {
					if (component is MonoBehaviour script)
						scripts.Add(script);
				}
			}
			return scripts;
		}

		private static bool Live(MonoBehaviour script)
		{
			return !script.destroyed && script.awoken && script.enabled && script.gameObject.activeInHierarchy;
		}

		private static void Run(List<MonoBehaviour> scripts, string method)
		{
			foreach (MonoBehaviour script in scripts) {
				if (Live(script))
					Call(script, method);
			}
		}

		/// <summary>
		/// Calls a method by name, private ones of base classes too; nothing when there is none.
		/// </summary>
		internal static void Call(Component target, string name, params object[] args)
		{
			var key = (target.GetType(), name, args.Length);
			if (!methods.TryGetValue(key, out MethodInfo method)) {
				for (Type type = target.GetType(); method == null && type != typeof(Component); type = type.BaseType) {
					foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (candidate.Name == name && candidate.GetParameters().Length == args.Length)
							method = candidate;
					}
				}
				methods[key] = method;
			}
			if (method == null)
				return;
			try {
				method.Invoke(target, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
