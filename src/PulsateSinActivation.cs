/*
 * Needs a PulsateSin on this object and activates it once at Start.
 */
using UnityEngine;

public class PulsateSinActivation : MonoBehaviour
{
    void Start()
    {
        GetComponent<PulsateSin>().Activate();
    }

    void Update()
    {
    
    }
}
