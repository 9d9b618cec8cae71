/*
 * Turns touches into button presses. A touch start plays this button's sound, highlights it and
 * tells every other button to reset; a touch end fires onActivate with the button's id unless the
 * press was dropped first. Static events link all live buttons, so enabling, disabling and
 * resetting can be broadcast to one id or to all. Each button subscribes in Start and unsubscribes
 * in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MainButton : ITouchAware
{
	public string buttonId = "";
    protected Color[] normalColor;
	public Color highlightColor = Color.white;
	public MeshRenderer[] itemsToHighlight;
	public bool hasLegalRenderers = true;
	public bool buttonEnabled = true;
	public SoundEffect soundEffect;
	public enum SoundEffect {
		DEFAULT,
		NONE,
		GONG,
		BACK
	}
	
	/// <summary>
	/// These static events are shared by every MainButton instance, not held per button.
	/// </summary>
	public static event ButtonActivationDelegate onActivate;
	public delegate void ButtonActivationDelegate(string buttonId);

	public static event ButtonPreActivationDelegate onPreActivate;
	public delegate void ButtonPreActivationDelegate(string buttonId);
	
	public static event SetButtonsEnabledDelegate setButtonsEnabled;
	public delegate void SetButtonsEnabledDelegate(bool enabled);
	
	public static event SetButtonEnabledDelegate setButtonEnabled;
	public delegate void SetButtonEnabledDelegate(string buttonId, bool enabled);
	
	
	protected virtual void Start()
	{
		Setup();
		
		onPreActivate += OnButtonActivate;
		setButtonsEnabled += SetEnabled;
		setButtonEnabled += SetEnabledById;
	}
	
	
	private void Setup()
	{
		// An empty list in the inspector means all child mesh renderers get highlighted.
		if(itemsToHighlight.Length == 0)
			itemsToHighlight = GetComponentsInChildren<MeshRenderer>();

		GetNormalColor();
	}
	
	/// <summary>
	/// Records the colours once; later calls keep that first snapshot, so it must run before any
	/// highlight changes a colour.
	/// </summary>
	protected void GetNormalColor() {
		if(normalColor != null)
			return;
		
		normalColor = new Color[itemsToHighlight.Length];
		for( int i = 0; i < itemsToHighlight.Length; i++ ) {
			normalColor[i] = itemsToHighlight[i].material.color;
		}
	}
	
	protected virtual void OnDestroy()
	{
		onPreActivate -= OnButtonActivate;
		setButtonsEnabled -= SetEnabled;
		setButtonEnabled -= SetEnabledById;
	}
	
	
	public static void SetAllEnabled(bool enabled)
	{
		if(setButtonsEnabled != null)
			setButtonsEnabled(enabled);
	}
	
	public static void SetSingleEnabled(string buttonId, bool enabled)
	{
		if(setButtonEnabled != null)
			setButtonEnabled(buttonId, enabled);
	}

	public virtual void SetEnabled(bool enabled)
	{
		this.buttonEnabled = enabled;
	}
	
	protected void SetEnabledById(string buttonId, bool enabled)
	{
		if(this.buttonId != buttonId)
			return;

		SetEnabled(enabled);
	}
	
	
	protected virtual void OnButtonActivate(string buttonId)
	{
		// Every subscribed button hears each pre-activation; all but the touched one drop their
		// press and restore their colours.
		if(buttonId != this.buttonId) {
			Deactivate();
		}
		else {
			PlaySFX();
			Highlight();
		}
	}
	
	protected void Deactivate()
	{
		lastActivation = -1;
		
		UnHighlight();
	}
	
	protected void PlaySFX()
	{
		// NONE has no case, so it plays nothing.
		switch(soundEffect)
		{
		case SoundEffect.DEFAULT: SoundManager.PlaySfx("menu_tap_accept"); break;
		case SoundEffect.GONG: SoundManager.PlaySfx("menu_gong"); break;
		case SoundEffect.BACK: SoundManager.PlaySfx("menu_tap_cancel"); break;
		}
	}	
	
	public virtual void Highlight()
	{
		if(!hasLegalRenderers)
			return;

		GetNormalColor();
		SetColor(highlightColor);
	}
	
	public virtual void UnHighlight()
	{
		if(!hasLegalRenderers)
			return;

		GetNormalColor();
		SetColor(normalColor);
	}
	
	protected void SetColor(Color color) {
		for( int i = 0; i < itemsToHighlight.Length; i++ ) {
			itemsToHighlight[i].material.color = color;
		}
	}
	
	protected void SetColor(Color[] colors) {
		for( int i = 0; i < itemsToHighlight.Length; i++ ) {
			itemsToHighlight[i].material.color = colors[i];
		}
	}
	
	
	/// <summary>
	/// A null id matches no button with a non-null id, so every such button resets.
	/// </summary>
	public static void ResetAllButtonActivationStates()
	{
		if(onPreActivate != null)
			onPreActivate(null);
	}
	
	
	protected Vector2 touchPosition;
	protected float lastActivation = -1;	
	
	public override bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo)
	{
		if(!buttonEnabled)
			return false;
		
		touchPosition = position;
		
		// Began stamps the time, resets the other buttons and starts the timeout; Ended fires
		// onActivate only while a press is live; any other phase, including Canceled, only
		// refreshes the stamp of a live press.
		if( phase == TouchPhase.Began ) {
			lastActivation = Time.time;
			
			if(onPreActivate != null)
				onPreActivate(buttonId);

			StartCoroutine(CheckActivation());
			return false;
		} else if( phase == TouchPhase.Ended ) {
			if(lastActivation > 0) {
				Deactivate();
				StopAllCoroutines();
				
				if(onActivate != null)
					onActivate(buttonId);
			}
			
			return false;
		} else {
			if(lastActivation > 0) {
				lastActivation = Time.time;
			}
			
			return false;
		}
	}
	
	protected virtual IEnumerator CheckActivation()
	{
		// Drops the press once no touch update has refreshed lastActivation for 0.1 seconds: with
		// a Began at 5.0 and no later events, the check at about 5.1 fails and Deactivate sets
		// lastActivation to -1, so a later Ended fires nothing.
		while(lastActivation + 0.1f > Time.time)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		Deactivate();
	}
}
