/*
 * Collects touch or mouse input each frame and hands every contact to registered TouchReciever
 * components in priority order. Receivers sit in one list per priority. A receiver that returns
 * true consumes the contact, and no later receiver sees it, whether at the same priority or a
 * lower one. Each receiver is held at one priority at most and is removed when it is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TouchHandler : MonoBehaviour
{
    public enum PRIORITY
    {
        HIGHEST,
        HIGH,
        NORMAL,
        LOW,
        LOWEST
    }

    protected PRIORITY[] priorities;
    protected Dictionary< PRIORITY, List< TouchReciever>> recievers;

    public TouchHandler()
    {
        // Enum.GetValues returns the members sorted by value, so iteration runs from HIGHEST to
        // LOWEST.
        priorities = (PRIORITY[]) Enum.GetValues(typeof(PRIORITY));
        recievers = new Dictionary<PRIORITY, List<TouchReciever>>();
        recievers.Add(PRIORITY.HIGHEST, new List<TouchReciever>());
        recievers.Add(PRIORITY.HIGH, new List<TouchReciever>());
        recievers.Add(PRIORITY.NORMAL, new List<TouchReciever>());
        recievers.Add(PRIORITY.LOW, new List<TouchReciever>());
        recievers.Add(PRIORITY.LOWEST, new List<TouchReciever>());
    }

    protected void HandleRecievers( Vector2 touchPosition, TouchPhase phase, int fingerId)
    {
        // Converted once per contact so that every receiver gets both screen and viewport
        // coordinates.
        Vector2 touchViewport = Camera.main.ScreenToViewportPoint( touchPosition);

        bool eat = false;

        foreach( PRIORITY currentPriority in priorities)
        {
            foreach( TouchReciever reciever in recievers[ currentPriority])
            {
                eat = reciever.OnTouch( touchPosition, touchViewport, phase, fingerId);
                if( eat)
                {
                    break;
                }
            }
            if( eat)
            {
                break;
            }
        }
    }

    public void RemoveReciever( TouchReciever reciever)
    {
        foreach( PRIORITY currentPriority in priorities)
        {
            recievers[ currentPriority].Remove( reciever);
        }
    }

    public void RegisterReciever( TouchReciever reciever, PRIORITY priority)
    {
        // Removing first means that registering again moves a receiver to the new priority instead
        // of listing it twice.
        RemoveReciever( reciever);
        recievers[ priority].Add( reciever);
    }

    void Update()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            if(Input.touchCount > 0)
            {
                foreach(Touch touch in Input.touches)
                {
                    // Each touch is dispatched separately, with its own fingerId.
                    HandleRecievers( touch.position, touch.phase, touch.fingerId);
                }
            }
        }
        else
        {
            bool mouseUsed = true;
            TouchPhase phase = default(TouchPhase);

            // Button-down wins over button-up when both happen in the same frame; a held button is
            // reported as Moved even when the mouse is still.
            if(Input.GetMouseButtonDown(0))
            {
                phase = TouchPhase.Began;
            }
            else if(Input.GetMouseButtonUp(0))
            {
                phase = TouchPhase.Ended;
            }
            else if(Input.GetMouseButton(0))
            {
                phase = TouchPhase.Moved;
            }
            else
            {
                mouseUsed = false;
            }

            if(mouseUsed)
            {
                // The mouse is always reported as finger 1.
                HandleRecievers( Input.mousePosition, phase, 1);
            }
        }
    }
}
