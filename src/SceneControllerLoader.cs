/*
 * At Start, adds a fresh component of the assigned controller's runtime type to this object, and
 * throws if no controller is assigned.
 */
using System;
using UnityEngine;

public class SceneControllerLoader : MonoBehaviour
{
    public SceneController sceneController;

    protected void Start()
    {
        if(sceneController == null)
        {
            throw new UnityException( "Scene Controller is not set! Set a scene controller first!");
        }

        Type t = sceneController.GetType();

        gameObject.AddComponent( t);
    }
}
