// Stand-in for the engine's base object: name, destruction (a destroyed object compares == null),
// Instantiate (cloning of serialized fields), DontDestroyOnLoad; also SerializeField and UnityException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class UnityException : Exception {
		public UnityException(string message) : base(message) { }
	}

	public class Object {
		string objectName = "";
		internal bool destroyed;
		static List<KeyValuePair<Object, double>> dueDestroys = new List<KeyValuePair<Object, double>>();

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

		public override bool Equals(object other) {
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) {
			if (obj)
				dueDestroys.Add(new KeyValuePair<Object, double>(obj, Time.exactTime + t));
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) {
				Transform t = go.transform;
				while (t.parent != null)
					t = t.parent;
				t.gameObject.keep = true;
			}
		}

		// Destroys, at the end of the frame, what is due by now.
		internal static void DestroyDue() {
			var due = dueDestroys.FindAll(d => d.Value <= Time.exactTime + 1e-6);
			dueDestroys.RemoveAll(d => d.Value <= Time.exactTime + 1e-6);
			foreach (var d in due)
				DestroyNow(d.Key);
		}

		internal static void ForgetDueDestroys() { dueDestroys.Clear(); }

		internal static void DestroyNow(Object obj) {
			if (!obj)
				return;
			if (obj is GameObject go) {
				var tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					foreach (MonoBehaviour mb in g.Behaviours()) {
						mb.TurnOff();
						mb.StopAllCoroutines();
					}
				foreach (GameObject g in tree)
					foreach (MonoBehaviour mb in g.Behaviours())
						if (mb.awoken)
							mb.Message("OnDestroy", null);
				go.transform.Detach();
				foreach (GameObject g in tree) {
					foreach (Component c in g.components) {
						c.destroyed = true;
						if (c is MonoBehaviour mb)
							MonoBehaviour.all.Remove(mb);
					}
					g.destroyed = true;
					GameObject.all.Remove(g);
				}
			} else if (obj is Component c && !(obj is Transform)) {
				if (c is MonoBehaviour mb) {
					mb.TurnOff();
					mb.StopAllCoroutines();
					if (mb.awoken)
						mb.Message("OnDestroy", null);
					MonoBehaviour.all.Remove(mb);
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else {
				// A Transform also reaches this branch and is only marked destroyed, so it then
				// compares == null while its object stays; the engine refuses to destroy a
				// Transform and logs an error.
				obj.destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> list) {
			list.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, list);
		}

		public static Object Instantiate(Object original) {
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone(original, position, rotation);
		}

		static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (original is Material material)
				return new Material(material);
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (var p in pairs)
				CopyFields(p.Key, p.Value, map);
			root.transform.position = position ?? source.transform.position;
			root.transform.rotation = rotation ?? source.transform.rotation;
			if (root.activeSelf)
				GameObject.ActivateTree(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			var go = new GameObject(source.name);
			go.layer = source.layer;
			go.tag = source.tag;
			go.SetActiveQuietly(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null)
				go.transform.Attach(parent);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b)
					((Behaviour)copy).isEnabled = b.isEnabled;
				go.Attach(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		// Serialized fields: public or [SerializeField], not static or readonly, of a serializable type;
		// for components, those declared below the engine's base classes.
		static Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type) {
			if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
				return cached;
			var fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
						fields.Add(f);
			return fieldCache[type] = fields.ToArray();
		}

		static bool IsSerializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			return IsSerializableClass(t);
		}

		internal static bool IsSerializableClass(Type t) {
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
				&& !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
				&& t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static object NewInstance(Type t) {
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map) {
			if (value == null)
				return null;
			if (value is Object o)
				return map.TryGetValue(o, out Object clone) ? clone : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string)
				return value;
			if (t.IsValueType) {
				CopyFields(value, value, map);
				return value;
			}
			if (value is Array array) {
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list) {
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			object instance = NewInstance(t);
			CopyFields(value, instance, map);
			return instance;
		}
	}
}
