/*
 * Stores one GenderManager.Gender value on a GameObject, editable in the Unity Inspector.
 */
using UnityEngine;

public class Gender : MonoBehaviour {

    public GenderManager.Gender gender;

}
