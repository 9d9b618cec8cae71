/*
 * Lets an animation pick the skinned mesh's material by scaling a bone. Each frame the bone's
 * rounded X scale becomes a material index, and the shared material is swapped whenever that index
 * changes.
 */
using UnityEngine;

public class MaterialControl : MonoBehaviour
{
	// Defines the material to be the one which should be shown with the right Index in the Texturecontrol Bone
	public Material[] materialList;
	private Transform textureControlBone;
	/// <summary>
	/// Holds the last material index, not a scale.
	/// </summary>
	private int boneScaleOld;

	private void Start ()
	{
		// Tries to find the textureControlBone
		textureControlBone = gameObject.transform.Find("Armature/root/texturecontrol");
		if(textureControlBone != null) {
		
			// Setting the old scale to one, which is derived from the current scale of the bone
			boneScaleOld = GetMaterialIndexFromBoneScale();
		}
		else {
			Debug.LogWarning("TextureControl script on Gameobject " + gameObject.name + " without textureControlBone");
		}
	}

	private void Update ()
	{
		if(textureControlBone == null) {
			return;
		}
		
		int boneScaleActual = GetMaterialIndexFromBoneScale();
	
		if(boneScaleActual != boneScaleOld) {
			boneScaleOld = boneScaleActual;
			
			// boneScaleOld is already updated, so an out-of-range index warns once and stays
			// silent until the index changes again.
			if(boneScaleActual < 0 || boneScaleActual >= materialList.Length) {
				Debug.LogWarning("TextureControl Bone changed to Texture" + boneScaleActual + " which does not exist");
				return;
			}
			
			Debug.Log("Texture changed to Texture" + boneScaleActual + " because of TextureControl Bone change");
			GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial = materialList[boneScaleActual];
		}
	}

	private int GetMaterialIndexFromBoneScale ()
	{
		// Scale 1 selects materialList[0]; a scale of 2.4 rounds to 2 and selects index 1.
		return (int)Mathf.Round(textureControlBone.localScale.x) - 1;
	}
}
