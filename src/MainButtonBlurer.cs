/*
 * Greys out a disabled button by swapping the target object's materials and each label's material
 * for blur versions, and restores the originals captured in Awake when the button is enabled
 * again.
 */
using UnityEngine;

public class MainButtonBlurer : MainButton
{
	public GameObject gameobjectToBlur;
	public TextMesh[] fontsToBlur;
	public Material[] fontBlurMaterials;
	public Material[] blurMaterials;
	private Material[] startMaterials;
    private Material[] fontStartMaterials;
	
	protected override void Awake() {
		startMaterials = gameobjectToBlur.renderer.materials;
		fontStartMaterials = new Material[fontsToBlur.Length];
		for(int i = 0; i < fontsToBlur.Length; i++) {
			fontStartMaterials[i] = fontsToBlur[i].renderer.material;
		}
		
		base.Awake();
	}
	
	public override void SetEnabled(bool enabled)
	{
		// Acts only on a real change, comparing against buttonEnabled before base.SetEnabled
		// updates it.
		if(buttonEnabled && !enabled)
		{
			gameobjectToBlur.renderer.materials = blurMaterials;
			
			for(int i = 0; i < fontsToBlur.Length; i++) {
				// A null blur material for a label hides that label instead.
				if(fontBlurMaterials[i] == null) {
					fontsToBlur[i].renderer.enabled = false;
				}
				else {
					fontsToBlur[i].renderer.material = fontBlurMaterials[i];
				}
			}
		}
		else if(!buttonEnabled && enabled)
		{
			gameobjectToBlur.renderer.materials = startMaterials;
			
			for(int i = 0; i < fontsToBlur.Length; i++) {
				fontsToBlur[i].renderer.enabled = true;
				fontsToBlur[i].renderer.material = fontStartMaterials[i];
			}
		}

		base.SetEnabled(enabled);
	}
}
