/*
 * Gives the button an on/off look by setting the alpha of one renderer's colour, and keeps the
 * highlight colour after a touch while the button is off.
 */
using UnityEngine;

public class MainButtonSwitchAlpha : MainButton {
	public Renderer alphaSwitch;
	public float alphaOn = 1f;
	public float alphaOff = 0.5f;
	private bool state = true;
	
	public void SetOn() {
		SetState(true);
	}
	
	public void SetOff() {
		SetState(false);
	}
	
	public void SetState(bool on) {
		SetColor(normalColor);
		
		if(alphaSwitch != null && alphaSwitch.material.HasProperty("_Color")) {
			Color color = alphaSwitch.material.color;
			color.a = on ? alphaOn : alphaOff;
			
			alphaSwitch.material.color = color;
			// state changes only when the renderer has a _Color property.
			state = on;
		}
	}
	
	public override void UnHighlight() {
		if(!state)
			return;
		
		base.UnHighlight();
	}
}
