using UnityEngine;

public abstract class ITouchAware : MonoBehaviour {

	/// <summary>
	/// Called when a gameObject with a collider was hit with a touch.
	/// This event is only relevant for hitNormal inputs. You should use
	/// the input abstraction or ITouchEverywhere otherwise.
	/// return false in the event handler to prevent the next recievers from recieving
	/// this input. This "eats" the input, which might be useful for a menü opened above another one, for example
	/// </summary>
	public abstract bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo);
	public virtual bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo, AbstractedTouch touch) {
		return OnTouch(phase, position, hitInfo);
	}
	
	
	protected virtual void Awake() {
		if(this.gameObject.layer == 0) {
			this.gameObject.layer = (int)Layers.UI;
		}
		if(!this.gameObject.GetComponent<BoxCollider>()) {
			this.gameObject.AddComponent<BoxCollider>();
		}
	}
}
