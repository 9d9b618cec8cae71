/*
 * Assigns this renderer a material from Resources at load, picking the "_X2" variant on screens
 * 1600 pixels wide or more, then shows the renderer and removes itself.
 */
using UnityEngine;

public class MaterialSelectorX2 : MonoBehaviour {
	public string materialPath = "effects/materials";
	public string materialName = "materialName";
	public bool shared = true;
	
	private void Awake() {
		Renderer renderer = gameObject.GetComponent<Renderer>();
		if(Screen.width < 1600) {
			if(shared) {
				renderer.sharedMaterial = (Material)Resources.Load(materialPath + "/" + materialName);
			}
			else {
				renderer.material = (Material)Resources.Load(materialPath + "/" + materialName);
			}
		}
		else {
			if(shared) {
				renderer.sharedMaterial = (Material)Resources.Load(materialPath + "/" + materialName + "_X2");
			}
			else {
				renderer.material = (Material)Resources.Load(materialPath + "/" + materialName + "_X2");
			}
		}		
		
		renderer.enabled = true;
		
		// The component removes itself only in play mode.
		if(Application.isPlaying) {
			Destroy(this);
		}
	}
}
