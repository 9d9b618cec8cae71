/*
 * On Android only, polls every frame for the back and menu keys and hands them to the subclass.
 */
using UnityEngine;
using System.Collections;

public abstract class AndroidButtonHandler : MonoBehaviour {
	
	protected virtual void Start () {
		
		if (Application.platform == RuntimePlatform.Android) {
			StartCoroutine(CheckAndroidButtons());
		}
	
	}
	
	IEnumerator CheckAndroidButtons() {
		while (true) {
			// Android's back key arrives as Escape; the else-if means that when both keys go down
			// in one frame, only back is reported.
			if(Input.GetKeyDown(KeyCode.Escape)) {
				OnBackButton();
			} else if (Input.GetKeyDown(KeyCode.Menu)) { 
				OnMenuButton();
			}
			yield return null;
			}
	}
	
	protected abstract void OnBackButton();
	protected abstract void OnMenuButton();
	
}
