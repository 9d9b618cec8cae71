// Stand-in for the engine's bridge to Android's Java classes. It answers only the java/util/Locale
// calls the game makes, from the machine's current culture (the device's language); any other
// class or call throws.
using System;
using System.Globalization;

namespace UnityEngine {
	public class AndroidJavaObject {
		internal CultureInfo locale;

		internal AndroidJavaObject(CultureInfo locale) { this.locale = locale; }

		/// <summary>Locale.getDisplayLanguage(inLocale): the language's name, given in English (US is the only locale asked).</summary>
		public T Call<T>(string methodName, params object[] args) {
			if (locale == null || methodName != "getDisplayLanguage" || typeof(T) != typeof(string))
				throw new NotSupportedException("Java call not available here: " + methodName);
			// Java gives an empty name for a locale without a language.
			string name = locale.Name == "" ? "" : CultureInfo.GetCultureInfo(locale.TwoLetterISOLanguageName).EnglishName;
			return (T)(object)name;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		string className;

		public AndroidJavaClass(string className) : base(null) { this.className = className; }

		/// <summary>Locale.getDefault(): the device's locale.</summary>
		public T CallStatic<T>(string methodName, params object[] args) {
			if (className != "java/util/Locale" || methodName != "getDefault" || typeof(T) != typeof(AndroidJavaObject))
				throw new NotSupportedException("Java call not available here: " + className + "." + methodName);
			return (T)(object)new AndroidJavaObject(CultureInfo.CurrentCulture);
		}

		/// <summary>Locale.US.</summary>
		public T GetStatic<T>(string fieldName) {
			if (className != "java/util/Locale" || fieldName != "US" || typeof(T) != typeof(AndroidJavaObject))
				throw new NotSupportedException("Java field not available here: " + className + "." + fieldName);
			return (T)(object)new AndroidJavaObject(CultureInfo.GetCultureInfo("en-US"));
		}
	}
}
