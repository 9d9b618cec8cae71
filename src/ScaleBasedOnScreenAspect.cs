/*
 * Multiplies the object's scale once, at Start, by a factor chosen from the camera's aspect ratio,
 * so a layout can be tuned for common landscape screen shapes. Ratios above 1.7877778 leave the
 * scale as it is. The camera used is the assigned one, else the nearest ancestor camera, else
 * Camera.main.
 */
using UnityEngine;

public class ScaleBasedOnScreenAspect : MonoBehaviour
{
    public Camera useCamera;

    public float scaleFor05To04 = 1;
    public float scaleFor04To03 = 1;
    public float scaleFor03To02 = 1;
    public float scaleFor16To10 = 1;
    public float scaleFor16To09 = 1;

    void Start()
    {
        FindCam();

        float height = useCamera.orthographicSize * 2;
        float width = height * useCamera.aspect;
        // Height cancels out, so this equals the camera's width over height. For 1920x1080 it is
        // about 1.778 and selects scaleFor16To09; for 1920x1200 it is 1.6 and selects
        // scaleFor16To10.
        float aspectRatio = width / height;

        // 4:5
        if(aspectRatio <= 1.26f)
        {
            // Portrait aspects also land here, since they are below 1.
            transform.localScale *= scaleFor05To04;
        }
        else
        { // 3:4
            // 1.333 - 1.26 = 0.07333333, but 0.07 should be compensateable with device accuracy?
            if(aspectRatio <= 1.3433334f)
            {
                transform.localScale *= scaleFor04To03;
            }
            else
            { // 2:3
            // 1.5 - 1.3433334 = 0.1566666, but 0.15 should be compensateable with device accuracy?
                if(aspectRatio <= 1.51f)
                {
                    transform.localScale *= scaleFor03To02;
                }
                else
                { // 10:16
                // 1.6 - 1.51 = 0.09, but 0.1 should be compensateable with device accuracy?
                    if(aspectRatio <= 1.61f)
                    {
                        transform.localScale *= scaleFor16To10;
                    }
                    else
                    { // 9:16
                    // 1.77777778 - 1.61 = 0.16777778, but 0.166 should be compensateable with device accuracy?
                        if(aspectRatio <= 1.7877778f)
                        {
                            transform.localScale *= scaleFor16To09;
                        }
                    }
                }
            }
        }
    }

    void FindCam()
    {
        if(useCamera != null)
        {
            return;
        }
    
        // Walks up the parents so that a camera owning this object is used before Camera.main.
        for(Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
        {
            useCamera = parent.GetComponent<Camera>();
        
            if(useCamera != null)
            {
                return;
            }
        }
    
        useCamera = Camera.main;
    }
}
