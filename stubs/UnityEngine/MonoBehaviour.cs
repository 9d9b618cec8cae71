// Stand-in for the engine's MonoBehaviour: life-cycle messages called by reflection (private allowed,
// the one parameter optional) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal static List<MonoBehaviour> all = new List<MonoBehaviour>();
		internal bool awoken, isOn, started;

		static Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		static MethodInfo FindMethod(Type type, string name) {
			var key = new KeyValuePair<Type, string>(type, name);
			if (methods.TryGetValue(key, out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) {
						found = m;
						break;
					}
			return methods[key] = found;
		}

		// Calls the named method if this script has one; false if it has none. An exception is logged, as the engine does.
		internal bool Message(string name, object arg) {
			MethodInfo m = FindMethod(GetType(), name);
			if (m == null)
				return false;
			Invoke(m, arg);
			return true;
		}

		object Invoke(MethodInfo m, object arg) {
			try {
				// A method with one parameter is called here even for a life-cycle message such as
				// OnEnable, which gets null as its argument. Unity instead reports a script error
				// for life-cycle messages that take a parameter, such as Update(), and does not
				// call them.
				return m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.ToString());
				return null;
			}
		}

		internal void TurnOff() {
			if (isOn) {
				isOn = false;
				Message("OnDisable", null);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			return StartRoutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			if (!CanStart())
				return null;
			MethodInfo m = FindMethod(GetType(), methodName);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartRoutine(Invoke(m, value) as IEnumerator, methodName);
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName) {
			if (routine == null || !CanStart())
				return null;
			return Coroutine.Start(this, routine, methodName);
		}

		bool CanStart() {
			if (gameObject.activeInHierarchy && !destroyed)
				return true;
			Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
			return false;
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in Coroutine.running.ToArray())
				if (ReferenceEquals(c.owner, this) && c.methodName == methodName)
					c.Stop();
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in Coroutine.running.ToArray())
				if (ReferenceEquals(c.owner, this))
					c.Stop();
		}
	}
}
