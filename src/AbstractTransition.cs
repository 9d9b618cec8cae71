/*
 * Base for components that animate between two states A and B, giving subclasses a shared easing
 * helper and a completion event to fire.
 */
using UnityEngine;

public abstract class AbstractTransition : MonoBehaviour {
	
	protected Easing easing;
	public Easing.Type easingFromAToB;
  public Easing.Type easingFromBToA;
  public AOrB initialItem;	// A or B
  public float durationFromAToB = 0.25f;
  public float durationFromBToA = 0.25f;

  public enum AOrB { A, B }
	
	public delegate void OnTransitionDone(AOrB currentItem); 
	public event OnTransitionDone onTransitionDone;
	
	/// <summary>
	/// Stopping coroutines on enable discards any transition left running when the object was last
	/// disabled.
	/// </summary>
	protected virtual void OnEnable() {
		if (easing == null) {
			easing = Easing.Get();
		}
		StopAllCoroutines();
	}
	
	protected void FireOnTransitionDone(AOrB endItem) {
		if (onTransitionDone != null) {
			onTransitionDone(endItem);
		}
	}	
	
	public abstract void TransitFromAToB();
	public abstract void TransitFromBToA();
	
}
