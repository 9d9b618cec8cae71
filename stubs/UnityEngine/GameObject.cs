// Stand-in for the engine's GameObject: components, activation (Awake/OnEnable/OnDisable), lookup, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool keep;
		bool active = true;
		Transform ownTransform;

		public int layer;
		public string tag = "Untagged";

		public GameObject(string name) {
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			all.Add(this);
		}

		public Transform transform { get { return ownTransform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && !destroyed && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value) {
			if (value == active)
				return;
			bool was = activeInHierarchy;
			active = value;
			ActivityChanged(was);
		}

		internal void SetActiveQuietly(bool value) { active = value; }

		internal void ActivityChanged(bool wasActive) {
			bool now = activeInHierarchy;
			if (now && !wasActive)
				ActivateTree(this);
			else if (wasActive && !now)
				DeactivateTree(this);
		}

		// Awake and OnEnable down the tree where active (not while a scene builder runs).
		internal static void ActivateTree(GameObject go) {
			// Unlike Unity, activating an object while a scene builder runs defers Awake and
			// OnEnable until LoadNow wakes all objects after the builder.
			if (EngineHost.building || !go.activeInHierarchy)
				return;
			go.Wake();
			foreach (Transform child in go.transform.children.ToArray())
				ActivateTree(child.gameObject);
		}

		static void DeactivateTree(GameObject go) {
			foreach (MonoBehaviour mb in go.Behaviours()) {
				mb.TurnOff();
				mb.StopAllCoroutines();
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					DeactivateTree(child.gameObject);
		}

		internal void Wake() {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (!activeInHierarchy)
					return;
				if (mb.destroyed)
					continue;
				if (!mb.awoken) {
					mb.awoken = true;
					mb.Message("Awake", null);
				}
				if (mb.isEnabled && !mb.isOn && !mb.destroyed && activeInHierarchy) {
					mb.isOn = true;
					mb.Message("OnEnable", null);
				}
			}
		}

		internal List<MonoBehaviour> Behaviours() {
			var list = new List<MonoBehaviour>();
			foreach (Component c in components)
				if (c is MonoBehaviour mb)
					list.Add(mb);
			return list;
		}

		internal void Attach(Component c) {
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
				MonoBehaviour.all.Add(mb);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType) {
			var c = (Component)Activator.CreateInstance(componentType, true);
			FillNulls(c, 0);
			Attach(c);
			// Unity calls Awake inside AddComponent on an active object; here a component added
			// while a scene builder runs gets Awake and OnEnable only after the builder returns.
			if (!EngineHost.building && activeInHierarchy)
				Wake();
			return c;
		}

		// As a scene holds a component: null arrays and Lists empty, null [Serializable] objects new, null strings "".
		static void FillNulls(object obj, int depth) {
			foreach (var f in SerializedFields(obj.GetType())) {
				if (f.GetValue(obj) != null)
					continue;
				Type t = f.FieldType;
				if (t == typeof(string))
					f.SetValue(obj, "");
				else if (t.IsArray)
					f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(obj, Activator.CreateInstance(t));
				else if (IsSerializableClass(t) && depth < 7) {
					object inner = NewInstance(t);
					FillNulls(inner, depth + 1);
					f.SetValue(obj, inner);
				}
			}
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T found)
					return found;
			return default(T);
		}

		public T GetComponentInChildren<T>() {
			if (!activeInHierarchy)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in transform.children) {
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			var list = new List<T>();
			CollectComponents(list);
			return list.ToArray();
		}

		void CollectComponents<T>(List<T> list) {
			if (!activeInHierarchy)
				return;
			foreach (Component c in components)
				if (c is T found)
					list.Add(found);
			foreach (Transform child in transform.children)
				child.gameObject.CollectComponents(list);
		}

		public static GameObject Find(string name) {
			// The whole name must match here; Unity's Find also reads a name with '/' as a path
			// through parents.
			foreach (GameObject go in all)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object value) {
			bool received = Deliver(methodName, value);
			foreach (Transform child in transform.children.ToArray())
				received |= child.gameObject.Broadcast(methodName, value);
			return received;
		}

		bool Deliver(string methodName, object value) {
			bool received = false;
			if (activeInHierarchy)
				foreach (MonoBehaviour mb in Behaviours())
					received |= mb.Message(methodName, value);
			return received;
		}
	}
}
