/*
 * A touchable target that, once activated, waits half its lifetime, blinks for the other half and
 * then fails unless touched first. Init must run before each use: it resets state and creates the
 * three effect objects once, reusing them afterward. Activate moves it from Inactive to Hitable
 * and starts the timeout; a touch calls Hit, which cancels the timeout and ends with success.
 * Either ending reports through onSuccess or onFail and leaves it in Ended, and IsReady reports
 * when the object and its effects have all gone inactive.
 */
using UnityEngine;
using System.Collections;

public class Touchlet : ITouchAware {
	/// <summary>
	/// Shared by all instances, only to give each a distinct number in its name.
	/// </summary>
	private static int objCount = 0;
	private int objId = 0;

	private bool firstItem = false;
	public bool initialHit = false;

	public enum State {
		Inactive,
		Hitable,
		Ended
	}
	public State currentState = State.Inactive;

	public GameObject hitEffect;
	public GameObject dieEffect;
	public GameObject activateEffect;
	private GameObject hitEffectInstance;
	private GameObject dieEffectInstance;
	private GameObject activateEffectInstance;
	
	private float blinkFrequency;
	private float lifeTime;
	
	private float startTime;

	public event System.Action onFail;
	public event System.Action onSuccess; 

	private Color activeColor;
	private Color hitColor;
	private Color failColor;

	private float _performance = 1;
	public float performance {
		get { return _performance; }
	}

    /// <summary>
    /// Only the first touch-down while Hitable counts; it returns false for that touch and true for
    /// every other.
    /// </summary>
    public override bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo) {
        if (!initialHit && phase == TouchPhase.Began && currentState == State.Hitable) {
            this.initialHit = true;
            Hit();
            return false;
        }
		return true;
	}

	public void Init() {
		if (objId == 0) {
			objId = ++objCount;
			gameObject.name = "Touchlet #" + objId;
		}

		if (hitEffectInstance == null) {
			hitEffectInstance = Instantiate(hitEffect) as GameObject;
			hitEffectInstance.name = "HitEffect Instance for Touchlet #" + objId;
		}
		hitEffectInstance.transform.position = transform.position;
		hitEffectInstance.transform.rotation = transform.rotation;
		hitEffectInstance.SetActive(false);

		if (dieEffectInstance == null) {
			dieEffectInstance = Instantiate(dieEffect) as GameObject;
			dieEffectInstance.name = "DieEffect Instance for Touchlet #" + objId;
		}
		dieEffectInstance.transform.position = transform.position;
		dieEffectInstance.transform.rotation = transform.rotation;
		dieEffectInstance.SetActive(false);

		if (activateEffectInstance == null) {
			activateEffectInstance = Instantiate(activateEffect) as GameObject;
			activateEffectInstance.name = "ActivateEffect Instance for Touchlet #" + objId;
		}
		
		activateEffectInstance.transform.position = transform.position;
		activateEffectInstance.transform.rotation = transform.rotation;
		activateEffectInstance.SetActive(false);

        initialHit = false;
        currentState = State.Inactive;
        renderer.enabled = true;
	}

	/// <summary>
	/// Drops all subscribers so handlers added for one run are not called again after the touchlet
	/// is reused.
	/// </summary>
	public void DeInit() {
		this.onFail = null;
		this.onSuccess = null;
		
		this.gameObject.SetActive(true);
	}
	
	public void Activate(float lifeTime, int blinkAmount, bool firstItem) {
		if(currentState == State.Inactive) {
			this.firstItem = firstItem;
			// Example: a 2 second lifetime with 10 blinks gives 2 / 2 / 10 / 2 = 0.05 s per
			// toggle; the blinking half lasts 1 s, so 20 toggles make 10 off-on cycles.
			this.blinkFrequency = lifeTime / 2 / blinkAmount / 2;
			this.lifeTime = lifeTime;
			
			
			if(activateEffectInstance != null)
			{
				activateEffectInstance.SetActive(true);
			}
			
			OnStateChange(State.Hitable);	
		}
	}
	
	private void StartBlink() {
		// Started by name so StopBlink can stop it by the same name.
		StartCoroutine("Blink");
	}
	
	private void StopBlink() {
		StopCoroutine("Blink");
		renderer.enabled = true;
	}

	IEnumerator Blink() {
		while(true) {
			renderer.enabled = !renderer.enabled;
			yield return new WaitForSeconds(this.blinkFrequency);
		}
	}
	
	IEnumerator StartHitTime() {
		// While firstItem is set the countdown never begins, so that item ends only when hit,
		// which stops this coroutine.
		while(firstItem) {
			yield return new WaitForSeconds(10);
		}
		yield return new WaitForSeconds(this.lifeTime / 2);
		StartBlink();
		yield return new WaitForSeconds(this.lifeTime / 2);
		End(false);
	}
	
	void End(bool success) {
		StopBlink();
		if (success) {
			renderer.material.color = hitColor;

			PointManager.Get().RegisterTouchletHit(lifeTime, Time.time - startTime);
			
			if(onSuccess != null)
			{
				onSuccess();
			}
		} else {
			renderer.material.color = failColor;

            if (dieEffectInstance != null) {
                dieEffectInstance.SetActive(true);
            }

			if(onFail != null) 
			{
				onFail();
			}
        }
        OnStateChange(State.Ended);
	}
	
	/// <summary>
	/// Applies the color for the current state right away and keeps active, hit and fail for later
	/// transitions; the inactive color is not stored.
	/// </summary>
	public void SetColors(Color inactive, Color active, Color hit, Color fail) {
        if (currentState == State.Inactive) {
            renderer.material.color = inactive;
        }

        this.activeColor = active;
        if (currentState == State.Hitable)
        {
			renderer.material.color = active;
		}

        this.hitColor = hit;
        this.failColor = fail;
        if (currentState == State.Ended)
        {
            renderer.material.color = fail;
		}
	}
	
	/// <summary>
	/// Only the Inactive to Hitable transition does work: it applies the active color, records the
	/// start time used when a hit is scored, and starts the timeout; every call then stores the new
	/// state.
	/// </summary>
	public void OnStateChange(State state) {

        if (currentState == State.Inactive && state == State.Hitable) {
			renderer.material.color = activeColor;

			startTime = Time.time;
			
			StartCoroutine("StartHitTime");
		}
		
		this.currentState = state;
	}
	
	/// <summary>
	/// Init must have run, since the three effect instances are read here.
	/// </summary>
	public bool IsReady() {
		return !gameObject.activeInHierarchy
			&& !hitEffectInstance.activeSelf
			&& !activateEffectInstance.activeSelf
			&& !dieEffectInstance.activeSelf;
	}
	
	void Hit() {
        // Stopped first so the timeout cannot call End(false) after the hit has ended the
        // touchlet.
        StopCoroutine("StartHitTime");
        StopBlink();
		End(true);
		if(hitEffectInstance != null)
		{
			hitEffectInstance.SetActive(true);

            SoundManager.PlaySfx("game_touchlet_hit");

            gameObject.SetActive(false);

        }
		OnStateChange (State.Ended);
	}
}
