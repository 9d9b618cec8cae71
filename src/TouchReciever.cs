/*
 * Base class for objects that react to touches dispatched by TouchHandler. OnTouch stores the
 * latest screen position, viewport position and phase. The helpers compare these with the object's
 * own screen position, reading pressRadius either in pixels or as a viewport fraction, depending
 * on useViewportPositions.
 */
using UnityEngine;

public abstract class TouchReciever : MonoBehaviour
{
    public float pressRadius;

    protected Vector2 screenPosition;
    protected Vector2 viewportPosition;
    protected TouchPhase phase;

    public bool useViewportPositions = true;

    public virtual bool OnTouch( Vector2 screenPosition, Vector2 viewportPosition, TouchPhase phase, int fingerId)
    {
        this.screenPosition = screenPosition;
        this.viewportPosition = viewportPosition;
        this.phase = phase;
        // The base never consumes the touch; an override returns true to stop further dispatch.
        return false;
    }

    protected TouchHandler GetTouchHandler()
    {
        // Needs a scene object named GameController that carries the TouchHandler; without it,
        // registration returns false and no touches arrive.
        GameObject obj = GameObject.Find( "GameController");
        if( obj != null)
        {
            return obj.GetComponent< TouchHandler>();
        }

        return null;
    }

    protected bool RegisterSelf( TouchHandler.PRIORITY priority)
    {
        TouchHandler touchHandler = GetTouchHandler();
        if( touchHandler == null)
        {
            return false;
        }

        touchHandler.RegisterReciever( this, priority);
        return true;
    }

    protected Vector2 GetOwnScreenPos( bool asViewPort)
    {
        Vector3 ownPos = Camera.main.WorldToScreenPoint( gameObject.transform.position);
        if( asViewPort)
        {
            return Camera.main.ScreenToViewportPoint( ownPos);
        }
        return ownPos;
    }

    protected float GetTouchDistance()
    {
        float distance = Vector3.Distance( GetOwnScreenPos( false), screenPosition);
        return distance;
    }

    /// <summary>
    /// The distance is always in screen pixels, so useViewportPositions changes only how the radius
    /// is read.
    /// </summary>
    protected bool IsTouchInRadius()
    {
        if( GetTouchDistance() <= GetRadius())
            return true;
        return false;
    }

    protected float GetRadius()
    {
        if( !useViewportPositions)
        {
            return pressRadius;
        }
        else
        {
            // Converts the viewport radius to pixels and takes the larger axis; e.g. 0.1 on a 1920
            // by 1080 screen gives 192 by 108, so 192.
            Vector2 screenRadius = Camera.main.ViewportToScreenPoint( new Vector2( pressRadius, pressRadius));
            float maxScreenRadius = Mathf.Max( screenRadius.x, screenRadius.y);
            return maxScreenRadius;
        }
    }

    protected Vector2 GetTouchDifferenceVector()
    {
        if( useViewportPositions)
        {
            return viewportPosition - GetOwnScreenPos( true);
        }
        else
        {
            return screenPosition - GetOwnScreenPos( false);
        }
    }

    public void OnDestroy()
    {
        // Removes this receiver from every priority so the handler does not keep a destroyed
        // receiver.
        TouchHandler touchHandler = GetTouchHandler();
        if( touchHandler != null)
        {
            touchHandler.RemoveReciever( this);
        }
    }
}
