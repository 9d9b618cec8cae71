/*
 * Routes each touch to the one listener registered for its finger id, with no raycasting. Start
 * stores the instance returned by the static Get, so Get returns null until Start has run. Update
 * refreshes touches through the inherited UpdateInput and forwards each touch whose finger has a
 * non-null listener, moving it into cameraToUse first when one is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class FingerInputManager : AbstractInput {

    private static FingerInputManager instance;
    private Dictionary<int, ITouchEverywhere> listeners = new Dictionary<int, ITouchEverywhere>();
	public Camera cameraToUse;


    public static FingerInputManager Get() {
        return instance;
    }


    public void RegisterListener(int fingerId, ITouchEverywhere listener) {
        // Registering again for the same finger replaces the earlier listener.
        listeners[fingerId] = listener;
    }

    /// <summary>
    /// Removes only the first finger found for this listener. Other fingers mapped to it stay
    /// registered.
    /// </summary>
    public void UnRegisterListener(ITouchEverywhere listener) {
        int fingerId = -1;
        foreach(KeyValuePair<int, ITouchEverywhere> item in listeners) {
            if(item.Value == listener) {
                fingerId = item.Key;
                break;
            }
        }
        if(fingerId != -1) {
            listeners.Remove(fingerId);
        }
    }


    void Start() {
        instance = this;
        normalized = false;
    }


    void Update() {
        UpdateInput();

        foreach(AbstractedTouch touch in touches) {
            if(listeners.ContainsKey(touch.fingerId) && listeners[touch.fingerId] != null) {
				if(cameraToUse != null) {
					touch.UpdateCamera(cameraToUse);
				}
                listeners[touch.fingerId].OnTouch(touch);
            }
        }
    }
}
