/*
 * Handles a group of selectable menu buttons that highlight on press and report a selection on
 * release, coordinated through static events every instance joins in Start and leaves in
 * OnDestroy. A press broadcasts onPreActivate, which highlights the pressed button and clears
 * every other one, and starts a watchdog that clears the press when touch updates stop. A release
 * while still pressed raises onActivate with the button's id. The static helpers enable or disable
 * all buttons or one by id through the same broadcast mechanism.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// an enhanced version of GuiButton which highlights itself
// and also un-highlights the other buttons on activation

public class DifficultyButton : ITouchAware {
	
	// delegate for button activation
  public delegate void ButtonActivationDelegate(string buttonId);
  public static event ButtonActivationDelegate onActivate;
  
	// delegate for button pre-activation (before actual activation)
  public delegate void ButtonPreActivationDelegate(string buttonId);
  public static event ButtonPreActivationDelegate onPreActivate;	
	public string buttonId = string.Empty;
	public MeshRenderer[] itemsToHighlight;		// if left empty: first childitem usually
	private List<MeshRenderer> meshRenderer = new List<MeshRenderer>();
	private List<Color> normalColor = new List<Color>();
	public Color highlightColor = Color.white;
	public bool highlightActive = true;
  public delegate void SetButtonsEnabledDelegate(bool enabled);
  public static event SetButtonsEnabledDelegate setButtonsEnabled;
  public delegate void SetButtonEnabledDelegate(string buttonId, bool enabled);
  public static event SetButtonEnabledDelegate setButtonEnabled;
	public bool buttonEnabled = true;
	private float lastActivation = -1f;

  /// <summary>
  /// normalColor is filled in the same order as meshRenderer so UnHighlight can index both
  /// together; one renderer without _Color turns highlighting off for the whole button.
  /// </summary>
  protected virtual void Start() {
    if (itemsToHighlight.Length == 0) {
			MeshRenderer own = GetComponentInChildren<MeshRenderer>();
			if (own != null) {
				meshRenderer.Add(own);
			}
		} else {
			meshRenderer = new List<MeshRenderer>(itemsToHighlight);
		}
		if (meshRenderer.Count == 0) {
			highlightActive = false;
		}
		if (meshRenderer.Count >0 && highlightActive) {
			foreach (var renderer in meshRenderer) {
				if (renderer.material.HasProperty("_Color")) {
					normalColor.Add(renderer.material.color);
				} else {
					highlightActive = false;
					break;
				}
			}
		}
    // Because the events are static, an instance that fails to unsubscribe in OnDestroy keeps
    // receiving broadcasts after it is destroyed.
    onPreActivate += OnButtonActivate;
    setButtonsEnabled += SetEnabled;
    setButtonEnabled += SetEnabledById;
  }

  protected void OnDestroy() {
	  onPreActivate -= OnButtonActivate;
    setButtonsEnabled -= SetEnabled;
    setButtonEnabled -= SetEnabledById;
	}
	
	public static void SetAllEnabled(bool enabled) {
		if (setButtonsEnabled != null) setButtonsEnabled(enabled);
	}
	
	public static void SetSingleEnabled(string buttonId, bool enabled) {
		if (setButtonEnabled != null) setButtonEnabled(buttonId, enabled);
	}

	public virtual void SetEnabled(bool enabled) {
		this.buttonEnabled = enabled;
	}
  
  /// <summary>
  /// Every subscribed button hears the broadcast and only the one whose id matches applies it.
  /// </summary>
  protected void SetEnabledById(string buttonId, bool enabled) {
    if (this.buttonId != buttonId) {
      return;
    }
    SetEnabled(enabled);
  }

	/// <summary>
	/// The pressed button highlights and all others drop their pending press;
	/// ResetAllButtonActivationStates sends null, which only a button whose buttonId is null would
	/// match.
	/// </summary>
	protected virtual void OnButtonActivate(string buttonId) {
		if (buttonId != this.buttonId) {
			Deactivate();
		} else {
			Highlight();
		}
	}
	
	protected void Deactivate() {
		lastActivation = -1f;
		UnHighlight();
	}
	
	protected void Highlight() {
		if (!highlightActive) return;
		foreach (var renderer in meshRenderer) {
			renderer.material.color = highlightColor;
		}
	}

	protected void UnHighlight() {
		if (!highlightActive) return;
		for (int i=0; i<meshRenderer.Count; i++) {
			meshRenderer[i].material.color = normalColor[i];
		}
	}

	public static void ResetAllButtonActivationStates() {
		if (onPreActivate != null) onPreActivate(null);
	}
	
	/// <summary>
	/// While disabled, the button ignores touches completely and never highlights or fires.
	/// </summary>
	public override bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo) {
		
		if (!buttonEnabled) return false;

		// set state to pressed on previously enabled button
		if (phase == TouchPhase.Began) {
			// Stamping the time marks a pending press that the watchdog and the release check both
			// read.
			lastActivation = Time.time;
			if (onPreActivate != null) onPreActivate(buttonId);
			StartCoroutine(CheckActivation());
			return false;
		}
		
		// if mouse is released set state to released on previously pressed button
		if (phase == TouchPhase.Ended) {
			// The release counts only while the press is still pending, so a press cleared by the
			// watchdog or by another button's pre-activation gives no activation.
			if (lastActivation > 0f) {
				Deactivate();
				StopAllCoroutines();
				if (onActivate != null) onActivate(buttonId);
			}
			return false;
		}
		
		// Renew activation
		if (lastActivation > 0f) lastActivation = Time.time;
		
		return false;

	}

	/// <summary>
	/// Polls every 0.1 s until no renewal has come within 0.1 s, e.g. a press at t=5.0 with no
	/// later events is cleared at about t=5.1; Deactivate sets lastActivation back to -1.
	/// </summary>
	private IEnumerator CheckActivation() {
		while (lastActivation + 0.1f > Time.time) {
			yield return new WaitForSeconds(0.1f);
		}
		Deactivate();
	}
}
