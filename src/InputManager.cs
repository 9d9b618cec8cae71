using UnityEngine;
using System.Collections.Generic;

public class InputManager : AbstractInput {

    private static InputManager instance;
    private List<ITouchEverywhere> touchEverywhere = new List<ITouchEverywhere>();
    private bool loadingLevel;
    private int layerMask;
    public Camera castFromCam;


	/// <summary>
	/// The max distance used for raycasting. Place your game elements
	/// within this distance to the camera or things will go horribly wrong,
	/// if they would otherwise be clickable.
	/// </summary>
	private int maxDistance = 50;
    public Layers[] additionalClickLayers;

    public static InputManager Get() {
        return instance;
    }



    /// <summary>
    /// Registers for touch events, which receive all touches, whether or not
    /// they are over a gameobject with a collider.
    /// These registrants are called, before the hitNormal specific receivers, which means they can
    /// prevent the click receivers from receiving the input.
    /// </summary>
    public void RegisterForTouchEvents(ITouchEverywhere registrant) {
        touchEverywhere.Add(registrant);
    }
    
    
    
	/// <summary>
	/// Unregisters from touch events.
	/// </summary>
    public void UnRegisterFromTouchEvents(ITouchEverywhere registrant) {
        touchEverywhere.Remove(registrant);
    }


	/// <summary>
	/// Use this for initialization
	/// </summary>
    void Start() {
        instance = this;
		if(castFromCam == null) {
			castFromCam = Camera.main;
		}
        normalized = false;

		// we add anything on the UI Layer so that menus work out of the box
		layerMask = (1 << (int)Layers.UI);
        foreach(Layers item in additionalClickLayers) {
			int mask = 1 << (int)item;
			layerMask = layerMask | mask;
		};
    }

	/// <summary>
	/// Update this instance.
	/// </summary>
    void Update() {
	    if(!loadingLevel) {
            UpdateInput();
            
            
            foreach(AbstractedTouch touch in touches) {

				touch.UpdateCamera(castFromCam);
				Ray ray = castFromCam.ScreenPointToRay(touch.position);
				
				RaycastHit[] hits = Physics.RaycastAll(ray, maxDistance, layerMask);
				
				System.Array.Sort(hits,
					delegate(RaycastHit hit1, RaycastHit hit2) {
						float d1 = Vector3.Distance(hit1.point, castFromCam.transform.position);
						float d2 = Vector3.Distance(hit2.point, castFromCam.transform.position);
						return d1.CompareTo(d2);
					}
				);
				
				bool otherConsumedInput = false;
	            foreach(ITouchEverywhere registrant in touchEverywhere) {
	                
					if (registrant != null && !registrant.OnTouch(touch)) {
						otherConsumedInput = true;
						break;
					}
	                
	            }
				
				if(!otherConsumedInput) {
					
					foreach(RaycastHit hit in hits) {
						ITouchAware aware = hit.transform.GetComponent<ITouchAware>();
						if(aware && !aware.OnTouch(touch.phase, touch.position, hit, touch)) {
							break;
						}
					}
					
				}
            }
        }
    }
}
