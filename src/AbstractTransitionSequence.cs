/*
 * Forwards an A-to-B or B-to-A request to every listed transition.
 */
using UnityEngine;
using System.Collections;

public class AbstractTransitionSequence : MonoBehaviour {
	
	public AbstractTransition[] transitions;
	
	private void OnEnable() {
		StopAllCoroutines();
	}
	
	private void OnDisable() {
		StopAllCoroutines();
	}

	/// <summary>
	/// Each transition is started in the same frame, so they run side by side; an empty array does
	/// nothing and a null array throws.
	/// </summary>
	public void TransitFromAToB() {
		for (int i=0; i<transitions.Length; i++) {
			transitions[i].TransitFromAToB();
		}
	}
	
	public void TransitFromBToA() {
		for (int i=0; i<transitions.Length; i++) {
			transitions[i].TransitFromBToA();
		}
	}

	private IEnumerator DoTransitAtoB() {
		
		int i=0;
		while (i<transitions.Length) {
			transitions[i].TransitFromAToB();
			yield return transitions[i].durationFromAToB;
			i++;
		}
		
	}
	
	private IEnumerator DoTransitBtoA() {
		
		int i=0;
		while (i<transitions.Length) {
			transitions[i].TransitFromBToA();
			yield return transitions[i].durationFromBToA;
			i++;
		}
		
	}
	
}
