/*
 * Each frame, when the inherited input reports a touch inside the box from minimumScreen to
 * maximumScreen, compares the touch position with this object's screen position. It then sends an
 * OnPress message with the resulting PressResult to the components on this object.
 */
using UnityEngine;

public class PressComponent : AbstractInput 
{
    public enum VerticalPress { None, Below, Above }
    public enum HorizontalPress { None, Left, Right }
    
    public class PressResult
    {
        public VerticalPress vertical;
        public HorizontalPress horizontal;
    }


    public Vector2 minimumScreen = new Vector2(-0.5f, -0.5f);
    public Vector2 maximumScreen = new Vector2(0.5f, 0.5f);

	void Update () 
	{
        UpdateInput();
        
        if(touched)
        {
            if(position.x >= minimumScreen.x)
            {
                if(position.x <= maximumScreen.x)
                {
                    if(position.y >= minimumScreen.y)
                    {
                        if(position.y <= maximumScreen.y)
                        {
                            // The object's screen point goes through GetScreenNormalizedVector
                            // before being compared with position.
                            Vector2 screenPosition = GetScreenNormalizedVector((Vector2)Camera.main.WorldToScreenPoint(transform.position));

                            PressResult result = new PressResult();

                            // Equal coordinates leave that axis at None; e.g. a touch at (0.2,
                            // -0.1) against an object at (0, 0) yields Right and Below.
                            if(position.x > screenPosition.x)
                            {
                                result.horizontal = HorizontalPress.Right;
                            }
                            if(position.x < screenPosition.x)
                            {
                                result.horizontal = HorizontalPress.Left;
                            }

                            if(position.y > screenPosition.y)
                            {
                                result.vertical = VerticalPress.Above;
                            }
                            if(position.y < screenPosition.y)
                            {
                                result.vertical = VerticalPress.Below;
                            }                            

                            // DontRequireReceiver means nothing fails when no component handles
                            // OnPress.
                            gameObject.SendMessage("OnPress", result, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }
	}
}
