/*
 * Plays the named sound once at start and stops it when this object is destroyed.
 */
using UnityEngine;

public class PlaySFX : MonoBehaviour {
	public string soundEffect;
	private int soundID = -1;
	
	private void Start() {
		if(soundEffect != string.Empty)
			soundID = SoundManager.PlaySfx(soundEffect);
	}
	
	private void OnDestroy() {
		if(soundID != -1)
			SoundManager.StopSound(soundID);
	}
}
