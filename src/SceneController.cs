/*
 * Empty abstract base for components that SceneControllerLoader can add.
 */
using UnityEngine;

public abstract class SceneController : MonoBehaviour
{ 
}
