/*
 * Blink activates this GameObject and StopBlink deactivates it.
 */
using UnityEngine;

public class HUDDangerBlink : MonoBehaviour
{
    public void Blink(float beatTime)
    {
        gameObject.SetActive(true);
    }

    public void StopBlink()
    {
        gameObject.SetActive(false);
    }
}
