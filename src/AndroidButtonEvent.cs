/*
 * Re-broadcasts the Android back and menu keys as static events, so listeners can subscribe
 * without holding a reference to this component.
 */
using UnityEngine;

public class AndroidButtonEvent : AndroidButtonHandler {
	
	public delegate void OnBackButtonDelegate();
  public delegate void OnMenuButtonDelegate();

  public static event OnBackButtonDelegate onBackButtonPressed;
  public static event OnMenuButtonDelegate onMenuButtonPressed;
	
	protected override void OnBackButton() {
		if (onBackButtonPressed!=null) {
			onBackButtonPressed();
		}
	}
	
	protected override void OnMenuButton() {
		if (onMenuButtonPressed!=null) {
			onMenuButtonPressed();
		}
	}
	
}
