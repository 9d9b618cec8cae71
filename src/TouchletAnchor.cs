/*
 * Groups a random number of touchlets into one timed round and reports whether it was cleared.
 * FromPrefab hands out a pooled instance per prefab, Init places, tilts and shuffles it and plans
 * the beat on which each touchlet appears, and Play waits the start beats, then activates the
 * planned touchlets. The first fail, or the last success once onEnd has a subscriber, ends the
 * round: points are awarded on success, onEnd is raised and the anchor deactivates so the pool can
 * reuse it. Init must run before each Play, since Play counts startBeats down to zero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TouchletAnchor : MonoBehaviour {
	public event Action<bool> onEnd;
	
	private static int objCount = 0;
	private int objId = 0;

	public enum State {
		StartDelay,
		StartingTouchlets,
		AllLayedOut,
		Ended
	}

	[Serializable]
	public class StateColor {
		public Color inactive = new Color32(80,80,80,180);
		public Color active = Color.white;
		public Color hit = new Color32(50, 208, 86, 255);
		public Color fail = new Color32(208, 50, 70, 255);
	}

	/// <summary>
	/// Static, keyed by the prefab the instances came from, and kept until ResetPool clears it.
	/// </summary>
	private static Dictionary<TouchletAnchor, List<TouchletAnchor>> anchorPool = new Dictionary<TouchletAnchor, List<TouchletAnchor>>();

	public static void ResetPool() {
		anchorPool.Clear();
	}

	/// <summary>
	/// Reuses the first pooled instance of this prefab that IsReady accepts, otherwise instantiates
	/// one and adds it to the pool; the caller still has to call Init.
	/// </summary>
	public static TouchletAnchor FromPrefab(TouchletAnchor prefab) {
		if (!anchorPool.ContainsKey(prefab))
			anchorPool[prefab] = new List<TouchletAnchor>();

		foreach (TouchletAnchor anchor in anchorPool[prefab]) {
			if (anchor.IsReady())
				return anchor;
		}

		TouchletAnchor newAnchor = Instantiate(prefab) as TouchletAnchor;
		anchorPool[prefab].Add(newAnchor);

		return newAnchor;

	}

	public Vector2 startPosMin = new Vector2(-3.5f, -3.7f);
	public Vector2 startPosMax = new Vector2(3.5f, 1.7f);
	public float startPosZ = 5;

	public float startRotationAngle = 0;

	public int startDurationBeats = 3;
	public float beatsPerSequenceMuliplier = 2;
	public int hitDurationBeats = 4;
	public int touchletBlinkAmount = 10;

    public StateColor touchletColors = new StateColor();

    public int maxTouchletDistance = 2;

	public List<GameObject> touchlets = new List<GameObject>();
	public int maxNumberOfTouchlets = 3;
	private List<Touchlet> activeTouchlets = new List<Touchlet>();
	private List<float> randoms = new List<float>();

	private bool seeded;

	/// <summary>
	/// Pops from the end of a 50-value buffer and refills it from Unity's generator when empty.
	/// </summary>
	private float random {
		get {
			if (randoms.Count == 0)
				Seed(0);
			int lastIndex = randoms.Count - 1;
			float random = randoms[lastIndex];
			randoms.RemoveAt(lastIndex);

			return random;
		}
	}

	private int touchletsSuccess = 0;
	private int touchletsFailed = 0;

	public bool wasSuccess {
		get { return touchletsFailed < touchletAmount; }
	}

	private float timePerBeat;
	private int currentBeat = 0;
	private int startBeats;
	private int layoutPhaseBeats;
	
	private int touchletAmount;
	private Dictionary<int, List<Touchlet>> touchletsToLayout = null;
	
	private Vector3 startRotation;

	private State currentState = State.StartDelay;

	/// <summary>
	/// A nonzero seed reseeds Unity's global generator, making the next 50 values repeatable; 0
	/// keeps the generator's current state.
	/// </summary>
	public void Seed(int seed = 0) {
		if (seed != 0)
			UnityEngine.Random.seed = seed;

		randoms.Clear();
		for (int i = 0; i < 50; i++) {
			randoms.Add(UnityEngine.Random.value);
		}
	}
	
	public void Init(float beatDuration, bool rightHanded) {
		if (objId == 0) {
			objId = ++objCount;
			gameObject.name = "TouchletAnchor #" + objId;

			// Captured once, so each reuse starts from the prefab's rotation before a new random
			// tilt is added.
			startRotation = transform.localRotation.eulerAngles;
		}

		Debug.Log("Init " + gameObject.name);

		transform.localPosition = new Vector3(
			RandomRange(startPosMin.x, startPosMax.x),
			RandomRange(startPosMin.y, startPosMax.y),
			startPosZ
		    );
		gameObject.SetActive(true);

		currentState = State.StartDelay;
		touchletsSuccess = 0;
		touchletsFailed = 0;
		currentBeat = 0;
		transform.localRotation = Quaternion.Euler(startRotation);

		activeTouchlets.Clear();
		touchletsToLayout = null;
		
		// Right-handed tilts range from 0 to startRotationAngle around the z axis, otherwise from
		// its negative to 0.
		float minAngle = rightHanded ? 0 : -startRotationAngle;
		float maxAngle = rightHanded ? startRotationAngle : 0;
		transform.Rotate(Vector3.forward, RandomRange(minAngle, maxAngle));
		
		if (!seeded)
			Seed(0);
		
		foreach (GameObject touchlet in touchlets) {
			touchlet.GetComponent<Touchlet>().Init();
			touchlet.SetActive(false);
		}



		this.touchletAmount = TouchItemAmountManager.Get().GetNextValue();
        // touchlets must hold at least this many entries, since the first touchletAmount of them
        // are used below.
        if (touchletAmount > maxNumberOfTouchlets)
            touchletAmount = maxNumberOfTouchlets;
        

        // Shuffles by moving a random remaining entry into a new list until none are left, so
        // which touchlets get used varies between runs.
        List<GameObject> tmp = new List<GameObject>();
		while (touchlets.Count != 0) {
			int rand = RandomRange(0, touchlets.Count - 1);
			tmp.Add(touchlets[rand]);
			touchlets.RemoveAt(rand);
		}
		touchlets= tmp;

		timePerBeat = beatDuration;
		startBeats = startDurationBeats;
		// Example: 3 touchlets with a multiplier of 2 give round(2 * 2) = 4, so beats 0 to 4 are
		// available.
		layoutPhaseBeats = Mathf.RoundToInt((touchletAmount - 1) * beatsPerSequenceMuliplier);

		for (int i = 0; i < touchletAmount; i++) {

				Touchlet touchlet = touchlets[i].GetComponent<Touchlet>();
				touchlet.SetColors(touchletColors.inactive, touchletColors.active, touchletColors.hit, touchletColors.fail);
				touchlet.gameObject.SetActive(true);
				activeTouchlets.Add(touchlet);

				int beatIndex = RandomRange(0, layoutPhaseBeats);
				// The first touchlet is always placed on beat 0.
				if (touchletsToLayout == null) {
					touchletsToLayout = new Dictionary<int, List<Touchlet>>();
					beatIndex = 0;
				}
				if (!touchletsToLayout.ContainsKey(beatIndex))
					touchletsToLayout.Add(beatIndex, new List<Touchlet>());
				touchletsToLayout[beatIndex].Add(touchlet);



		}
		
		ResortTouchletsToLayoutRegardingMaxDistance();
		
	}
	
	/// <summary>
	/// Ready means inactive, not waiting on a delayed DeInit, and every touchlet with its effects
	/// already gone.
	/// </summary>
	bool IsReady() {
		if (gameObject.activeSelf)
			return false;
		
		if (deInitializing)
			return false;

		foreach (GameObject touchlet in touchlets) {
			if (!touchlet.GetComponent<Touchlet>().IsReady())
				return false;
		}
		return true;
	}
	
	bool deInitializing = false;
	/// <summary>
	/// Repeated calls and calls on an inactive anchor are ignored; the flag also keeps FromPrefab
	/// from reusing the anchor during the delay.
	/// </summary>
	public void DeInit(float delay = 0) {
		if (deInitializing || !gameObject.activeSelf)
			return;
		
		deInitializing = true;
		if(delay > 0) {
			StartCoroutine(DelayedDeInit(delay));
		}
		else {
			ProcessDeInit();
		}
	}
	
	IEnumerator DelayedDeInit(float delay) {
		yield return new WaitForSeconds(delay);
		ProcessDeInit();
	}
	
	void ProcessDeInit() {
		this.onEnd = null;
		
		foreach (Touchlet touchlet in activeTouchlets)
			touchlet.DeInit();
		
		gameObject.SetActive(false);
		deInitializing = false;
	}
	
	/// <summary>
	/// Pulls later groups forward so consecutive non-empty beats are at most maxTouchletDistance
	/// apart. lastNumber is the latest beat the next group may use; a group found after it is moved
	/// onto that beat and scanning resumes just after it. Example with distance 2 and groups on
	/// beats 0 and 4: beat 0 sets the limit to 2, beat 4 lies past it, so its touchlets move to
	/// beat 2 and the limit becomes 4.
	/// </summary>
	private void ResortTouchletsToLayoutRegardingMaxDistance() {
		int lastNumber = 0;
		for (int i = 0; i <= layoutPhaseBeats; i++) {
			if (i > lastNumber) {
				if (touchletsToLayout.ContainsKey(i) && touchletsToLayout[i].Count > 0) {
					foreach (Touchlet tl in touchletsToLayout[i]) {
						if (!touchletsToLayout.ContainsKey(lastNumber))
							touchletsToLayout[lastNumber] = new List<Touchlet>();
						
						touchletsToLayout[lastNumber].Add(tl);
					}
					touchletsToLayout[i].Clear();
					i = lastNumber;
					lastNumber = i + maxTouchletDistance;
				}
			}
			else {
				if (touchletsToLayout.ContainsKey(i) && touchletsToLayout[i].Count > 0) {
					lastNumber = i + maxTouchletDistance;
				}
			}
			
		}
	}
	
	void PipeFail() {
		touchletsFailed++;
		EndAnchor(false);
	}
	/// <summary>
	/// The round ends on success only when something listens to onEnd.
	/// </summary>
	void AnchorSuccess() {
		touchletsSuccess++;
		
		if(touchletsSuccess >= touchletAmount) {
			if(onEnd != null) {
				EndAnchor(true);
			}
		}
	}
	
	public void Play(bool firstItem) {
		StartCoroutine(BeatStart(firstItem));
	}
	
	/// <summary>
	/// Waits startBeats beats, then walks the planned beats in order, activating each touchlet with
	/// a lifetime of hitDurationBeats beats and subscribing to its events, until touchletAmount
	/// have been activated.
	/// </summary>
	IEnumerator BeatStart(bool firstItem) {
		currentState = State.StartDelay;
		while(startBeats > 0) {
			yield return new WaitForSeconds(timePerBeat);
			startBeats--;
			currentBeat++;
		}

		currentState = State.StartingTouchlets;
		int layoutBeatCount = 0;
		int touchletsNeedToLayout = touchletAmount;
		while(layoutBeatCount <= layoutPhaseBeats && touchletsNeedToLayout > 0) {
			if (touchletsToLayout.ContainsKey(layoutBeatCount)) {
				foreach (Touchlet layoutTL in touchletsToLayout[layoutBeatCount]) {
					layoutTL.Activate(hitDurationBeats * timePerBeat, touchletBlinkAmount, firstItem);
					layoutTL.onFail += PipeFail;
					layoutTL.onSuccess += AnchorSuccess;
					touchletsNeedToLayout--;
				}
			}
			layoutBeatCount++;
		}

		currentState = State.AllLayedOut;
		PointManager.Get().StartRegisterTouchletPoints();
	}

	/// <summary>
	/// Maps a buffered value onto the integers from min to max, each taking about an equal share.
	/// Example: 0 to 2 with 0.6 gives 0 + 0.6 * 3 - 0.5 = 1.3, rounded to 1.
	/// </summary>
	int RandomRange(int min, int max) {
		return Mathf.RoundToInt(min + random * (max - min + 1) - 0.5f);
	}
	
	float RandomRange(float min, float max) {
		return min + (max - min) * random;
	}
	
	void EndAnchor(bool success) {
		// Makes ending happen once even if a fail and a success both arrive; DeInit then clears
		// onEnd and deactivates the anchor.
		if(currentState != State.Ended) {
			if(success) {
				PointManager.Get().GetAndAddPointsForRegisteredTouchletAnchor();
			}
			currentState = State.Ended;
			
			if(onEnd != null) {
				onEnd(success);
			}
			
			DeInit(0);
		}
	}
}
