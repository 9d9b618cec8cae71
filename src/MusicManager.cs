/*
 * Plays one looping music track at a time through an AudioSource added in Awake, looking up named
 * MusicCombo entries built from musicClips. Switching tracks first fades the playing one out and
 * keeps the requested name in nextTrack. When the fade-out coroutine finishes, OnFadeoutDone
 * starts the fade-in of that track. Every new request stops running coroutines, so only the latest
 * fade sequence continues, and switching music off stops playback at once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : SbAbstractManager {
	#region Tracks
	[System.Serializable]
	public class MusicCombo {
		public string name;
		public List<AudioClip> randomizedClips;
		public float fadeInTime;
		public Easing.Type fadeInEase;
		public float fadeOutTime;
		public Easing.Type fadeOutEase;
		/// <summary>
		/// This is the target volume for the fade-in; the fade loop treats anything above 1 as 1.
		/// </summary>
		public float volume = 11;
		
		public AudioClip GetRandomClip () {
			// Needs at least one clip; Random.Range with integers excludes the upper bound.
			return randomizedClips[UnityEngine.Random.Range(0, randomizedClips.Count)];
		}
	}
	public MusicCombo[] musicClips;
	#endregion
	
	private Dictionary<string, MusicCombo> music = new Dictionary<string, MusicCombo>();
	private Easing easing;
	private AudioSource audioSourceMusic;
	private bool musicOn = true;
	private string nextTrack = string.Empty;
	private string currentlyPlaying = string.Empty;

	private event Action onFadeoutDone;
	private event Action onFadeinDone;
	
	public static MusicManager Get () {
		return Instance;
	}
	
	private static MusicManager Instance {
		get {
			return SbManagerProvider.Get<MusicManager>();
		}
	}
	
	void Awake () {
		audioSourceMusic = gameObject.AddComponent<AudioSource>();
		audioSourceMusic.loop = true;
		
		onFadeinDone += OnFadeinDone;
		onFadeoutDone += OnFadeoutDone;
		
		easing = Easing.Get();
		
		foreach (MusicCombo combo in musicClips) {
			// Duplicate names overwrite, so the last combo with a given name wins.
			music[combo.name] = combo;
		}
	}
	
	public void Switch (bool musicOn) {
		
		// The sound flag is ignored here; only the music flag has an effect.
		OnAudioChange(true, musicOn);
	}
	
	private void OnAudioChange (bool soundOn, bool musicOn) {
		if (!musicOn) {
			// Cancels any pending fade and clears the current name, so a later StartTrack with the
			// same name plays again.
			StopAllCoroutines();
			audioSourceMusic.Stop();
			currentlyPlaying = string.Empty;
		} 
		
		this.musicOn = musicOn;
	}
	
	private MusicCombo GetMusic (string name) {
		MusicCombo result;
		
		if (music.TryGetValue(name, out result)) {
			return result;
		} else { 
			return null;
		}
	}
	
	private void OnFadeinDone () {
	}
	
	/// <summary>
	/// Clearing currentlyPlaying first lets the queued track start even if it has the same name.
	/// </summary>
	private void OnFadeoutDone () {
		currentlyPlaying = string.Empty;
		
		if (nextTrack != string.Empty) {
			StartCoroutine(FadeInTrack(nextTrack));
			nextTrack = string.Empty;
		}
	}
	
	#region Start / Stop
	private void StartTrack (string name) {
		// Requests for the track already marked as playing are ignored, and while music is off
		// nothing is queued.
		if (!musicOn || name == currentlyPlaying) {
			return;
		}
		
		// Stops any fade in progress. A fade-in interrupted here is faded out from its current
		// volume before the new track starts.
		StopAllCoroutines();
		
		if (audioSourceMusic.isPlaying) {
			nextTrack = name;
			StartCoroutine(FadeOutTrack());
		} else {
			StartCoroutine(FadeInTrack(name));
		}
	}
	
	private void StopTrack () {
		StopAllCoroutines();
		// Clearing nextTrack makes the fade-out end in silence instead of starting another track.
		nextTrack = string.Empty;
		StartCoroutine(FadeOutTrack());
	}
	#endregion
	
	#region Coroutines
	private IEnumerator FadeInTrack (string trackName) {
		MusicCombo music = GetMusic(trackName);
		if (music == null) {
			yield break;
		}
		
		float time = 0;
		float startValue = 0;
		
		audioSourceMusic.clip = music.GetRandomClip();
		currentlyPlaying = trackName;
		audioSourceMusic.volume = startValue;
		audioSourceMusic.Play();
		
		// AudioSource volume cannot exceed 1, so the loop ends once it reaches the lesser of the
		// combo volume and 1.
		while (audioSourceMusic.volume < Mathf.Min(music.volume, 1f)) {
			yield return null;
			time += Time.deltaTime;
			audioSourceMusic.volume = easing.EaseWithEnd(music.fadeInEase, time, startValue, music.volume, music.fadeInTime);
		}
		
		if (onFadeinDone != null) {
			onFadeinDone();
		}
	}
	
	private IEnumerator FadeOutTrack () {
		// With no known track, for example an empty currentlyPlaying, the fade is skipped and the
		// source stops right away.
		MusicCombo music = GetMusic(currentlyPlaying);
		if (music != null) {
			float time = 0;
			float startValue = audioSourceMusic.volume;
		
			Debug.Log("== Music: Starting fade out " + currentlyPlaying);
			// The loop ends once the volume falls below 0.001 or the source stops by itself.
			while (audioSourceMusic.isPlaying && audioSourceMusic.volume > 0.001) {
				yield return null;
				time += Time.deltaTime;
				audioSourceMusic.volume = easing.EaseWithEnd(music.fadeOutEase, time, startValue, 0, music.fadeOutTime);
			}
			
			Debug.Log("== Music: Done fading out");
		}
		
		audioSourceMusic.Stop();
		
		if (onFadeoutDone != null) {
			onFadeoutDone();
		}
	}
	#endregion
	
	#region Static Convenience
	public static void PlayMusic (string name) {
		// sbManager can be not loaded when we try to play music from within SB Core
		if (Instance == null) {
			return;
		}		
		Instance.StartTrack(name);
	}
	
	public static void StopMusic () {
		// sbManager can be not loaded when we try to play music from within SB Core
		if (Instance == null) {
			return;
		}
		Instance.StopTrack();
	}
	#endregion
}
