using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// every manager instance lives as a seperate script component on it's own gameobject
/// we make this happen with prefabs ( if defined ) inside the "Managers" resource folder
/// this keeps the logic seperated per manager, but has the downside, that we have to pass generic classes
/// </summary>
public class SbManagerProvider : MonoBehaviour {
	private const string GAMEOBJECT_NAME = "GaldavoManagers";
	

	private Dictionary<string, SbAbstractManager> managers = new Dictionary<string, SbAbstractManager>();

	private static SbManagerProvider _instance;
	private static SbManagerProvider instance {
		get {
			if (_instance == null) {
				var go = GameObject.Find(GAMEOBJECT_NAME);

				if (go == null) {
					go = new GameObject(GAMEOBJECT_NAME);
				}
				
				_instance = go.GetComponent<SbManagerProvider>();
				
				if (_instance == null) {
					_instance = go.AddComponent<SbManagerProvider>();
				}
			}
			
			return _instance;
		}
	}
	
	void Awake () {
		// oldschool singleton =D
		DontDestroyOnLoad(this);
	}
	
	public static T Get<T>() where T : SbAbstractManager, new() {
			return instance.GetInternal<T>();
	}
	
	private T GetInternal<T>() where T : SbAbstractManager, new() {
		
		var name = typeof(T).Name;
		
		if (managers.ContainsKey(name)) {
			return (T)managers[name];
		} else {
			
			SbAbstractManager manager = null;
			var child = gameObject.transform.FindChild(name);
			
			if (child != null) {
				manager = child.GetComponent<T>();
			}
			
			if (manager == null) {
				var go = Resources.Load("Managers/" + name) as GameObject;
				if (go != null) {
					go = Instantiate(go) as GameObject;
					go.name = name;
				} else {
					go = new GameObject(name);
				}
				
				go.transform.parent = this.transform;
				
				manager = go.GetComponent<T>();
				
				if (manager == null) {
					manager = go.AddComponent<T>();
				}
			}
			
			managers[name] = manager;
			
			return (T)manager;
		}
	}
}
