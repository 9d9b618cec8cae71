/*
 * Receives Unity's application quit and pause callbacks; neither handler performs any action.
 */
using UnityEngine;

public class SaveOnQuit : MonoBehaviour {

	void OnApplicationQuit ()
    {
	    
	}
	
	void OnApplicationPause(bool paused)
    {
	    
	}
}
