/*
 * Fills the TextMesh on this object with the translation of localizationKey once at start, doing
 * nothing if the key is empty or no TextMesh exists.
 */
using UnityEngine;

public class LocalizedTextMesh : MonoBehaviour {
	public string localizationKey = "";
	public bool useKeyAsFallback = true;
	public string fallbackIfNotKeyFallback = "";
	
	private void Start () {
		if(localizationKey == "")
			return;
		TextMesh textMesh = GetComponent<TextMesh>();
		if(textMesh == null)
			return;
		string localizedString = Localizer.Get(localizationKey, useKeyAsFallback);
		if(localizedString == null && !useKeyAsFallback)
			localizedString = fallbackIfNotKeyFallback;
		textMesh.text = localizedString;
	}
}
