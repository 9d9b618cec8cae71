/*
 * Sets the object's x and y scale at Start to the orthographic camera's view in world units, with
 * z set to 1. Without keepAspect the view is filled exactly. With keepAspect the current x to y
 * scale ratio is kept, and envelopScreen chooses between covering the whole view and fitting
 * inside it.
 */
using UnityEngine;

public class ScalePlaneToScreen : MonoBehaviour 
{
	public bool keepAspect;
	public Camera camera;

	public bool envelopScreen = true;

	void Start () 
	{
        if(!camera)
        {
			camera = Camera.main;
        }

        float orthographicHeight = camera.orthographicSize * 2;
        float orthographicWidth = orthographicHeight * camera.aspect;

        if(!keepAspect)
        {
            transform.localScale = new Vector3(orthographicWidth, orthographicHeight, 1);
        }
        else
        {
            float currentWidth = transform.localScale.x;
            float currentHeight = transform.localScale.y;

            float currentAspect = currentWidth / currentHeight;

            float widthRatio = orthographicWidth / currentWidth;
            float changedHeight = widthRatio * currentHeight;
            // Example: view 10 by 5.625, current scale 4 by 4. Matching the width gives height 10,
            // not short, so the outer else runs; matching the height gives width 5.625, short of
            // 10, so enveloping yields 10 by 10 and fitting yields 5.625 by 5.625.
            if(changedHeight < orthographicHeight)
            {
                if(envelopScreen)
                {
                    transform.localScale = new Vector3(orthographicHeight * currentAspect, orthographicHeight, 1);
                }
                else
                {
                    transform.localScale = new Vector3(orthographicWidth, orthographicWidth / currentAspect, 1);
                }
            }
            else
            {
                float heightRatio = orthographicHeight / currentHeight;
                float changedWidth = heightRatio * currentWidth;
                if(changedWidth < orthographicWidth)
                {
                    if(envelopScreen)
                    {
                        transform.localScale = new Vector3(orthographicWidth, orthographicWidth / currentAspect, 1);
                    }
                    else
                    {
                        transform.localScale = new Vector3(orthographicHeight * currentAspect, orthographicHeight, 1);
                    }
                }
                else
                {
                    // Reached when the kept aspect already matches the view, so both choices give
                    // the view size.
                    transform.localScale = new Vector3(orthographicWidth, orthographicHeight, 1);
                }
            }
        }
	}
}
