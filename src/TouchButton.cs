/*
 * Gives a touchable object pressed and unpressed states with a colour highlight. Any phase except
 * Canceled presses the button and records the time, and Canceled releases it. Update also releases
 * it once no touch has arrived for more than 0.1 seconds, so the button stays held only while
 * touches keep coming.
 */
using UnityEngine;

public class TouchButton : ITouchAware
{
    protected enum State
    {
        unpressed, pressed
    };

    public float highlightColorAddition = 0.3f;

    public bool changeColor = true;

    protected Color startColor;

    protected float lastTouch;

    protected State currentState = State.unpressed;

    protected TouchPhase phase;
    protected Vector2 position;
    protected RaycastHit hitInfo;

    protected bool paused = false;

    protected virtual void Start()
    {
        // Highlighting is switched off when there is no renderer or its material has no _Color
        // property, so later colour calls are skipped.
        if(!gameObject.renderer || !gameObject.renderer.material.HasProperty("_Color"))
        {
            changeColor = false;
        }

        if(changeColor && gameObject.renderer)
            startColor = gameObject.renderer.material.GetColor("_Color");
    }

    protected void OnDestroy()
    {
    }

    protected void Resume()
    {
        paused = false;
    }

    public virtual void OnTouchDown()
    {
        if(changeColor && gameObject.renderer)
        {
            // Adds the same amount to all four channels, alpha included; e.g. (0.5, 0.5, 0.5, 1)
            // with the default 0.3 becomes (0.8, 0.8, 0.8, 1.3).
            gameObject.renderer.material.SetColor("_Color", 
            new Color(startColor.r + highlightColorAddition, startColor.g + highlightColorAddition, startColor.b + highlightColorAddition, startColor.a + highlightColorAddition));
        }
        currentState = State.pressed;

    }

    public virtual void OnTouchUp()
    {
        if(changeColor && gameObject.renderer)
        {
            gameObject.renderer.material.SetColor("_Color", startColor);
        }
        currentState = State.unpressed;
    }

    public override bool OnTouch(TouchPhase phase, Vector2 position, RaycastHit hitInfo)
    {
        // While paused, touches are ignored and the button keeps its current state.
        if(paused)
        {
            return false;
        }

        this.phase = phase;
        this.position = position;
        this.hitInfo = hitInfo;

        if(phase != TouchPhase.Canceled)
        {
            lastTouch = Time.time;
            if(currentState == State.unpressed)
                OnTouchDown();
        }
        else
        {
            if(currentState == State.pressed)
                OnTouchUp();
        }

        // Never reports the touch as consumed.
        return false;
    }

    public virtual void Update()
    {
        if(currentState == State.pressed && (Time.time - lastTouch) > 0.1f)
        {
            OnTouchUp();
        }
    }
}
