/*
 * A HUD marker that swaps between an active and an inactive material; a swap happens only on a
 * state change, and a null target material leaves the current one.
 */
using UnityEngine;

public class HUDSequenceItem : MonoBehaviour
{

    public Material activeMaterial;
    public Material inactiveMaterial;
    public bool isActive = false;

    private void Start()
    {
        renderer.material = inactiveMaterial;
    }

    public void Activate()
    {
        if (!isActive && activeMaterial != null)
        {
            renderer.material = activeMaterial;
        }
        isActive = true;
    }

    public void Deactivate()
    {
        if (isActive && inactiveMaterial != null)
        {
            renderer.material = inactiveMaterial;
        }
        isActive = false;
    }
}
