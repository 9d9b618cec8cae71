/*
 * Loads a JSON file of key-to-text pairs for the chosen language plus one for the default
 * language, and answers lookups from the chosen map, then the default map, then the key itself.
 * The maps load lazily on the first Get, using the language saved in the player state if there is
 * one. Placeholders written as #id# are filled from values set just before a lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class Localizer
{
	public static Dictionary<string, string> languageMap;
	public static Dictionary<string, string> defaultLanguageMap;
	private static string _currentIsoCode;
	private static Dictionary<string, string> replacements = new Dictionary<string, string>();

	public static string currentIsoCode
	{
		get { return _currentIsoCode; }
		private set { _currentIsoCode = value; }
	}
	
	
	public static string Get(string key, bool keyAsFallback = true)
	{
		if(languageMap == null)
		{
			var playerState = PlayerStateManager.Get();
			if(playerState.selectedLanguageIsoCode != null)
			{
				InitializeMap(playerState.selectedLanguageIsoCode);
			}
			else
			{
				InitializeMap();
			}
		}

		string translation;
		// An empty string in the chosen language counts as missing and falls through to the
		// default map.
		if(languageMap != null && languageMap.TryGetValue (key, out translation) && translation != String.Empty) {
			return Replace(translation);
		}
		if(defaultLanguageMap != null && defaultLanguageMap.TryGetValue (key, out translation)) {
			return Replace(translation);
		}
		return keyAsFallback ? Replace(key) : null;
	}
	/// <summary>
	/// Clears the pending replacements after one use, so SetReplacement values apply only to the
	/// next Get that returns text.
	/// </summary>
	private static string Replace(string text) {
		foreach( var repl in replacements) {
			text = text.Replace("#" + repl.Key + "#", repl.Value);
		}
		
		replacements.Clear();
		
		return text;
	}
	
	public static void SetReplacement(string identifier, string replacement) {
		replacements[identifier] = replacement;
	}
	
	public static void ChangeLanguage (string newIsoCode)
	{
		if (currentIsoCode != newIsoCode) {
			InitializeMap(newIsoCode);
			// Saves currentIsoCode rather than newIsoCode, since InitializeMap may have fallen
			// back to another language.
			PlayerStateManager.Get().selectedLanguageIsoCode = currentIsoCode;
		}
	}
	
	private static void InitializeMap(string isoCode = null)
	{
		TextAsset file = null;
		if(isoCode != null) {
			file = Resources.Load(GetFileString(isoCode)) as TextAsset;
		}
		
		// Falls back to the device language's file, then to the default language's file; if even
		// that is missing, the maps stay as they were.
		if(isoCode == null || file == null) {
			isoCode = LanguageToIsoMapping.GetCurrentIsoCode();
			file = Resources.Load(GetFileString(isoCode)) as TextAsset;
			if(file == null)
			{
				Debug.Log("file " + GetFileString(isoCode) + " does not exist");
				isoCode = LanguageToIsoMapping.GetDefaultIsoCode();
				file = Resources.Load(GetFileString(isoCode)) as TextAsset;
				
				if(file == null)
					return;
			}
		}
		
		currentIsoCode = isoCode;
		var translationMap = JsonReader.Deserialize<Dictionary<string, string>>(file.text);
		languageMap = translationMap;

		var defaultIsoCode = LanguageToIsoMapping.GetDefaultIsoCode();
		file = Resources.Load(GetFileString(defaultIsoCode)) as TextAsset;
		if (file == null) return;
		translationMap = JsonReader.Deserialize<Dictionary<string, string>>(file.text);
		defaultLanguageMap = translationMap;
	}

	private static string GetFileString(string isoCode)
	{
		return "Translations/" + isoCode;
	}
}
