/*
 * A process-wide static key-value store for handing values between scenes, with a separate
 * dictionary per type, so one key can hold a bool, an int, a string, a float and an object
 * independently. Set overwrites, Get returns the type's default for a missing key, and Unset
 * writes that default instead of removing the key, so an unset key reads the same as one that was
 * never set. Values live until the application ends, because nothing here clears the dictionaries.
 */
using System.Collections.Generic;

public class DataTransfer {
	
	private static Dictionary<string, bool> boolValues = new Dictionary <string, bool>();
	private static Dictionary<string, int> intValues = new Dictionary <string, int>();
	private static Dictionary<string, string> stringValues = new Dictionary <string, string>();
	private static Dictionary<string, float> floatValues = new Dictionary <string, float>();
	private static Dictionary<string, object> objectValues = new Dictionary <string, object>();
	
	/// <summary>
	/// Remove then Add gives overwrite semantics, where a bare Add would throw on a duplicate key;
	/// a null key throws, as Dictionary does.
	/// </summary>
	public static void Set(string key, bool value) {
		if (boolValues.ContainsKey(key)) boolValues.Remove(key);
		boolValues.Add(key, value);
	}
	
	public static void Set(string key, int value) {
		if (intValues.ContainsKey(key)) intValues.Remove(key);
		intValues.Add(key, value);
	}
	
	public static void Set(string key, string value) {
		if (stringValues.ContainsKey(key)) stringValues.Remove(key);
		stringValues.Add(key, value);
	}
	
	public static void Set(string key, float value) {
		if (floatValues.ContainsKey(key)) floatValues.Remove(key);
		floatValues.Add(key, value);
	}
	
	public static void Set(string key, object value) {
		if (objectValues.ContainsKey(key)) objectValues.Remove(key);
		objectValues.Add(key, value);
	}
	
	public static float GetFloat(string key) {
		float returnValue = 0f;
		// TryGetValue leaves 0 when the key is absent, so a stored 0 and a missing key look the
		// same.
		floatValues.TryGetValue(key, out returnValue);
		return returnValue;
	}
	
	public static void UnsetFloat(string key) {
		Set (key, 0f);
	}
	
	public static bool GetBool(string key) {
		bool returnValue = false;
		boolValues.TryGetValue(key, out returnValue);
		return returnValue;
	}

	public static void UnsetBool(string key) {
		Set (key, false);
	}
	
	public static int GetInt(string key) {
		int returnValue = 0;
		intValues.TryGetValue(key, out returnValue);
		return returnValue;
	}
	
	public static void UnsetInt(string key) {
		Set (key, 0);
	}
	
	public static string GetString(string key) {
		string returnValue = null;
		stringValues.TryGetValue(key, out returnValue);
		return returnValue;
	}
	
	public static void UnsetString(string key) {
		// The cast selects the string overload; without it, null would still bind to string, so
		// the object version needs its own cast.
		Set (key, (string) null);
	}
	
	public static object GetObject(string key) {
		object returnValue = null;
		objectValues.TryGetValue(key, out returnValue);
		return returnValue;
	}
	
	public static void UnsetObject(string key) {
		Set (key, (object) null);
	}
	
}
