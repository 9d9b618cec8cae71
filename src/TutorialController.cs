using UnityEngine;
using System.Collections;

/// <summary>
/// Shown on a player's first game: explains the HUD with its hint object, then tells it is done.
/// </summary>
public class TutorialController : MonoBehaviour {

	public event System.Action onDone;

	public GameObject hudHint;
	public float hintDuration = 3f;

	public void ShowHudHint() {
		StartCoroutine(DoShowHudHint());
	}

	IEnumerator DoShowHudHint() {
		hudHint.SetActive(true);
		yield return new WaitForSeconds(hintDuration);
		hudHint.SetActive(false);

		if (onDone != null) {
			onDone();
		}

		Destroy(gameObject);
	}
}
