/*
 * Runs a list of per-platform actions at start, each activating, deactivating or destroying this
 * object when the running platform matches, or when it differs if the action is inverted.
 */
using UnityEngine;

public class PlatformDependent : MonoBehaviour {
	public enum Action {
		Deactivate,
		Activate,
		Remove
	}
	
	[System.Serializable]
	public class ApplyAction
	{
		public RuntimePlatform onPlatform;
		public bool applyToAllExceptAbove;
		public Action applyAction;
	}
	
	public ApplyAction[] actions;
	
	private void Start () {
		foreach(var action in actions) {
			if(DoAction(action))
				break;
		}
	}
	
	private bool DoAction(ApplyAction action)
	{
		// With onPlatform set to Android and applyToAllExceptAbove set, the action runs on every
		// platform but Android.
		var applyThisAction = (action.onPlatform == Application.platform && !action.applyToAllExceptAbove)
			|| (action.onPlatform != Application.platform && action.applyToAllExceptAbove);
		
		if(!applyThisAction)
			return false;

		switch(action.applyAction)
		{
		// Remove ends the list; the other actions let later matches override them.
		case Action.Remove: Destroy(gameObject); return true;
		case Action.Activate: gameObject.SetActive(true); break;
		case Action.Deactivate: gameObject.SetActive(false); break;
		}

		return false;
	}
}
