/*
 * Plays named sound effects from a pool of AudioSources on the manager's GameObject, indexed by
 * clip name so that an idle source for a clip can be reused. An immediate play returns the
 * source's pool index. A combo with a startDelay returns an id from 9000 upward at once, and its
 * coroutine maps that id to a real source only when it starts. StopSound accepts either kind of id
 * and can cancel a delayed sound that has not started yet.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : SbAbstractManager {
	#region Sounds
	[System.Serializable]
	public class SoundCombo {
		public string name;
		public List<AudioClip> randomizedClips;
		public bool loop;
		public float volume = 1;
		public float pitch  = 1;
		public float pitchVariation;
		public float startDelay;
		public int preheatAmountPerAudioClip = 1;
		
		public float GetPitch () {
			if (pitchVariation == 0) {
				return pitch;
			} else {
				return pitch + UnityEngine.Random.Range(-pitchVariation, pitchVariation);
			}
		}
		
		public AudioClip GetRandomClip () {
			return randomizedClips[UnityEngine.Random.Range(0, randomizedClips.Count)];
		}
	}
	public int soundCount = 0;
	public SoundCombo[] soundClips;
	#endregion
	
	/// <summary>
	/// A delayed id maps to a pool index only between its delayed start and the end of its clip.
	/// </summary>
	private Dictionary<int, int> delayedIdToSourceIdMap = new Dictionary<int, int>();
	private List<int> stopUnstartedDelayedIds = new List<int>();
	private const int startDelayedSourceIndex = 9000;
	private int currentDelayedSoundId = startDelayedSourceIndex;
	/// <summary>
	/// Counts up from 9001 and wraps back to 9000 once past 100000. Because GetAudioSource treats
	/// every id from 9000 upward as delayed, the pool has to stay below 9000 sources.
	/// </summary>
	private int nextDelayedSoundId {
		get {
			if (currentDelayedSoundId > 100000) {
				currentDelayedSoundId = startDelayedSourceIndex;
			} else {
				currentDelayedSoundId++;
			}
			return currentDelayedSoundId;
		}
	}
	
	private class IndexedAudioSource {
		public int index;
		
		public AudioSource audioSource;
		public IndexedAudioSource (int index, AudioSource audioSource) {
			this.index = index;
			this.audioSource = audioSource;
		}
	}
	
	/// <summary>
	/// This flag is static, so it still reads true after this instance is destroyed, and the static
	/// entry points then return early.
	/// </summary>
	private static bool shuttingDown = false;
	private static SoundManager Instance {
		get {
			if (shuttingDown) {
				return null;
			} else {
				return SbManagerProvider.Get<SoundManager>();
			}
		}
	}

	public bool preheatActive = true;
	
	public static SoundManager Get () {
		return SoundManager.Instance;
	}
	
	void Awake () {
		foreach (SoundCombo combo in soundClips) {
			// Duplicate names are only logged; the later combo replaces the earlier one.
			if (sounds.ContainsKey(combo.name)) {
				Debug.LogError("There is already a sound with the name " + combo.name + " in the list. Please check your SoundManager settings!");
			} 
			
			sounds[combo.name] = combo;
			
			foreach (AudioClip clip in combo.randomizedClips) {
				
				// Every clip needs an id list before AddNewAudioSource or GetFreeAudioSourceId
				// look it up by name.
				audioSourceIdByClipName[clip.name] = new List<int>();
				
				if (!preheatActive) {
					continue;
				}
				
				// Preheated sources let the first plays find idle sources without growing the
				// pool.
				for (int i = 0; i < combo.preheatAmountPerAudioClip; ++i) {
					AddNewAudioSource(clip);
				}
			}
		}
	}
	
	private Dictionary<string, SoundCombo> sounds = new Dictionary<string, SoundCombo>();
	private bool soundOn = true;
	
	public void Switch (bool soundOn) {
		OnAudioChange(soundOn, true);
	}
	
	private void OnAudioChange (bool soundOn, bool musicOn) {
		this.soundOn = soundOn;
	}
	
	private List<AudioSource> audioSourcePool = new List<AudioSource>();
	private Dictionary<string, List<int>> audioSourceIdByClipName = new Dictionary<string, List<int>>();
	
	private int AddNewAudioSource (AudioClip clip) {
		// The id is the source's index in the pool, taken before the add.
		int id = audioSourcePool.Count;
		
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		
		audioSourcePool.Add(source);
		audioSourceIdByClipName[clip.name].Add(id);
		
		soundCount = id + 1;
		
		return id;
	}

	private int GetFreeAudioSourceId (AudioClip clip) {
		string name = clip.name;
		
		// Returns the first idle source for this clip name; when all of them are busy, the pool
		// grows by one.
		foreach (int id in audioSourceIdByClipName[name]) {
			if (! audioSourcePool[id].isPlaying) {
				return id;
			}
		}
		
		return AddNewAudioSource(clip);
	}
	
	private AudioSource GetAudioSource (int id) {
		// A delayed id resolves only after its sound has started and until its mapping is removed;
		// otherwise the result is null.
		if (id >= startDelayedSourceIndex) {
			int actualAudioSourceId;
			if (delayedIdToSourceIdMap.TryGetValue(id, out actualAudioSourceId)) {
				return audioSourcePool[actualAudioSourceId];
			}
		} else {
			if (id < audioSourcePool.Count) {
				return audioSourcePool[id];	
			}
		}
		
		return null;
	}
	
	private SoundCombo GetSound (string name) {
		SoundCombo result;
		
		if (sounds.TryGetValue(name, out result)) {
			return result;
		} else { 
			return null;
		}
	}
	
	#region PlaySFX
	public static int PlaySfx (string name) {
		// sbManager can be not loaded when we try to play music from within SB Core
		if (SoundManager.Instance == null) {
			return -1;
		}
		// -1 for loop, volume or pitch means the combo's own setting is used.
		return SoundManager.Instance.PlaySfx(name, -1, -1, -1);
	}
	
	public static int PlaySfx (string name, bool loop) {
		// sbManager can be not loaded when we try to play music from within SB Core
		if (SoundManager.Instance == null) {
			return -1;
		}
		return SoundManager.Instance.PlaySfx(name, loop ? 1 : 0, -1, -1);
	}
	
	public static int PlaySfx (string name, float volume) {
		// sbManager can be not loaded when we try to play music from within SB Core
		if (SoundManager.Instance == null) {
			return -1;
		}
		return SoundManager.Instance.PlaySfx(name, -1, volume, -1);
	}
	
	public static int PlaySfx (string name, bool loop, float volume) {
		// sbManager can be not loaded when we try to play music from within SB Core
		if (SoundManager.Instance == null) {
			return -1;
		}
		return SoundManager.Instance.PlaySfx(name, loop ? 1 : 0, volume, -1);
	}
	
	private int PlaySfx (string name, int loop, float volume, float pitch) {
		SoundCombo sound = GetSound(name);
		if (sound == null) {
			return -1;
		}
		
		// The returned id is valid for StopSound right away, even though no source has been picked
		// yet.
		if (sound.startDelay > 0) {
			int soundId = nextDelayedSoundId;
			StartCoroutine(StartSoundDelayed(sound, loop, volume, pitch, sound.startDelay, soundId));
			
			return soundId;
		} else { 
			int id = GetFreeAudioSourceId(sound.GetRandomClip());
			
			PlaySound(id, sound, loop, volume, pitch);
			return id;
		}
	}
	#endregion
	
	#region StopSFX
	public static void StopSound (int id) {
		// sbManager can be not loaded when we try to play music from within SB Core
		if (SoundManager.Instance == null) {
			return;
		}
		SoundManager.Instance.StopAudio(id);
	}
	
	private void StopAudio (int id) {
		AudioSource source = GetAudioSource(id);
		
		if (source == null) {
			Debug.LogWarning("StopAudio: AudioSource with id " + id + " not found");
			// A delayed id with no source yet is queued so that StartSoundDelayed skips it. The
			// queue entry lasts five seconds, so only a sound due to start within that time is
			// cancelled.
			if (id >= startDelayedSourceIndex) {
				stopUnstartedDelayedIds.Add(id);
				StartCoroutine(RemoveSoundIdFromStopDelayed(id));
				Debug.Log("queded id " + id + " to stop afterwards");
			}
			return;
		}
		
		source.Stop();
		// Removing the mapping keeps a stopped delayed id from resolving later.
		delayedIdToSourceIdMap.Remove(id);
	}
	
	private IEnumerator RemoveSoundIdFromStopDelayed (int id) {
		yield return new WaitForSeconds(5);
		stopUnstartedDelayedIds.Remove(id);
	}
	#endregion
	
	#region PlaySound
	private float PlaySound (int sourceId, SoundCombo sound, int loop, float volume, float pitch) {
		// With sound switched off nothing plays and 0 is returned, yet the caller still gets an
		// id.
		if (soundOn) {
			AudioSource source = GetAudioSource(sourceId);
			if (source == null) {
				Debug.LogWarning("PlaySound: AudioSource with id " + sourceId + " not found");
				return 0;
			}

			AudioClip clip = sound.GetRandomClip();
			
			// source is potentially in "some clip should be played mode"
			source.clip   = clip;
			
			// loop -1 takes the combo flag, 1 forces looping and 0 disables it. A negative volume
			// or pitch falls back to the combo values.
			source.loop   = (loop == -1) ? sound.loop : (loop == 1);
			source.volume = (volume >= 0) ? volume : sound.volume;
			source.pitch  = (pitch >= 0) ? pitch : sound.GetPitch();
			
			source.Play();
			
			// The clip length tells StartSoundDelayed when to release the id.
			return clip.length;
		}
		
		return 0;
	}
	
	private IEnumerator StartSoundDelayed (SoundCombo sound, int loop, float volume, float pitch, float delay, int soundId) {
		yield return new WaitForSeconds(delay);
		
		// A StopSound that arrived during the wait cancels the start and consumes the queue entry.
		if (stopUnstartedDelayedIds.Contains(soundId)) {
			stopUnstartedDelayedIds.Remove(soundId);
			yield break ;
		}
		
		int id = GetFreeAudioSourceId(sound.GetRandomClip());
		delayedIdToSourceIdMap[soundId] = id;
		
		float time = PlaySound(id, sound, loop, volume, pitch);
		
		// The mapping is dropped after one clip length only when the combo does not loop and the
		// call did not force looping. Otherwise the id keeps resolving until StopSound or a reset.
		if (loop <= 0 && sound.loop == false) {
			yield return new WaitForSeconds(time);
			delayedIdToSourceIdMap.Remove(soundId);
		}
	}
	#endregion
	
	#region Reset
	public static void Reset () {
		// sbManager can be not loaded when we try to play music from within SB Core
		if (SoundManager.Instance == null) {
			return;
		}
		SoundManager.Instance.DoReset();
	}
	
	private void DoReset () {
		// This also cancels pending delayed starts and their cleanup timers. Sources are stopped
		// but stay in the pool for reuse.
		StopAllCoroutines();
		stopUnstartedDelayedIds.Clear();
		delayedIdToSourceIdMap.Clear();
		foreach (AudioSource source in audioSourcePool) {
			source.Stop();
		}
	}
	#endregion
	
	#region Destroy
	void OnDestroy () {
		// Set before the reset, so static calls made afterwards return early.
		shuttingDown = true;
		DoReset();
		Debug.Log("destroyed soundmanager");
	}
	#endregion
}
