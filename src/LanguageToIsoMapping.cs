/*
 * Turns the device language into a short language code that names translation files, falling back
 * to the "en" code for anything unmapped or unreadable.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LanguageToIsoMapping
{
	/// <summary>
	/// Unknown maps to "en", and GetDefaultIsoCode reads that entry, so changing it changes the
	/// fallback everywhere.
	/// </summary>
	public static Dictionary<SystemLanguage, string> map = new Dictionary<SystemLanguage, string> {
			{SystemLanguage.Afrikaans, "af"},
			{SystemLanguage.Arabic, "ar"},
			{SystemLanguage.Basque, "eu"},
			{SystemLanguage.Belarusian, "be"},
			{SystemLanguage.Bulgarian, "bg"},
			{SystemLanguage.Catalan, "ca"},
			{SystemLanguage.Chinese, "cn"},
			{SystemLanguage.Czech, "cs"},
			{SystemLanguage.Danish, "da"},
			{SystemLanguage.Dutch, "nl"},
			{SystemLanguage.English, "en"},
			{SystemLanguage.Estonian, "et"},
			{SystemLanguage.Faroese, "fo"},
			{SystemLanguage.Finnish, "fi"},
			{SystemLanguage.French, "fr"},
			{SystemLanguage.German, "de"},
			{SystemLanguage.Greek, "el"},
			{SystemLanguage.Hebrew, "he"},
			{SystemLanguage.Hungarian, "hu"},
			{SystemLanguage.Icelandic, "is"},
			{SystemLanguage.Indonesian, "id"},
			{SystemLanguage.Italian, "it"},
			{SystemLanguage.Japanese, "ja"},
			{SystemLanguage.Korean, "ko"},
			{SystemLanguage.Latvian, "lv"},
			{SystemLanguage.Lithuanian, "lt"},
			{SystemLanguage.Norwegian, "no"},
			{SystemLanguage.Polish, "pl"},
			{SystemLanguage.Portuguese, "pt"},
			{SystemLanguage.Romanian, "ro"},
			{SystemLanguage.Russian, "ru"},
			{SystemLanguage.SerboCroatian, "sr"},
			{SystemLanguage.Slovak, "sk"},
			{SystemLanguage.Slovenian, "sl"},
			{SystemLanguage.Spanish, "es"},
			{SystemLanguage.Swedish, "sv"},
			{SystemLanguage.Thai, "th"},
			{SystemLanguage.Turkish, "tr"},
			{SystemLanguage.Ukrainian, "uk"},
			{SystemLanguage.Unknown, "en"}
	};

	public static string GetCurrentIsoCode()
	{
		return GetIsoCodeFor(GetApplicationSystemLanguage());
	}

	public static string GetDefaultIsoCode()
	{
		return map[SystemLanguage.Unknown];
	}

	public static string GetIsoCodeFor(SystemLanguage language)
	{
		string isoCode;
		if (map.TryGetValue(language, out isoCode))
			return isoCode;
		// Covers SystemLanguage values that have no entry.
		return GetDefaultIsoCode();
	}
	
	/// <summary>
	/// Asks Java's Locale for the default locale's language name as displayed in the US locale,
	/// which gives an English name such as "German" that can match a SystemLanguage member name.
	/// </summary>
	public static SystemLanguage GetApplicationSystemLanguage(){
		// Uses the Android Java bridge, so this path needs an Android runtime.
		AndroidJavaClass local = new AndroidJavaClass("java/util/Locale");
		AndroidJavaObject classObj = local.CallStatic<AndroidJavaObject>("getDefault", new object[0]);
		AndroidJavaObject country = local.GetStatic<AndroidJavaObject>("US");
		
		
		string s = classObj.Call<string>("getDisplayLanguage", new object[]{country});
		SystemLanguage lng;
		// Enum.Parse is case-sensitive here and throws for names with no matching member; the
		// catch turns any failure into Unknown, which then maps to "en".
		try {
			lng = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage),s);
		}
		catch {
			lng = SystemLanguage.Unknown;
		}
		return lng;
	}
}
