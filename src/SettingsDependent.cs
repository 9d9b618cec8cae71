/*
 * Activates, deactivates or destroys its object at Start, depending on the running platform, game
 * service and market. Actions are tried in order. Every matching activate or deactivate is
 * applied, so a later one can override it, while a matching Remove destroys the object and ends
 * the loop.
 */
using System;
using UnityEngine;

public class SettingsDependent : MonoBehaviour 
{
    public enum Action
    {
        Deactivate,
        Activate,
        Remove
    }

    [Serializable]
    public class ApplyAction
    {
        public bool usePlatform;
        public RuntimePlatform onPlatform;

        public bool useGameService;
        public SettingsManager.GameService onService;

        public bool useMarket;
        public SettingsManager.Market onMarket;

        public bool applyToAllExceptAbove;

        public Action applyAction;
    }

    public ApplyAction[] actions;

    protected void Start () 
    {
        foreach(ApplyAction action in actions)
        {
            if(DoAction(action))
            {
                break;
            }
        }
    }

    protected bool DoAction(ApplyAction action)
    {
        bool doIt = true;

        // Each enabled filter must match; an entry with no filters enabled matches everywhere.
        doIt &= !action.usePlatform || action.onPlatform == Application.platform;

        doIt &= !action.useGameService || action.onService == SettingsManager.Get().CurrentGameService;

        doIt &= !action.useMarket || action.onMarket == SettingsManager.Get().CurrentMarket;

        if(action.applyToAllExceptAbove)
        {
            // Inverts the combined match, so the action applies wherever the filters above do not
            // all match; an entry with no filters then never applies.
            doIt = !doIt;
        }

        if(!doIt)
        {
            return false;
        }

        switch(action.applyAction)
        {
            case Action.Remove:
                Destroy(gameObject);
                return true;
            case Action.Activate:
                gameObject.SetActive(true);
                break;
            case Action.Deactivate:
                gameObject.SetActive(false);
                break;
        }

        return false;
        
    }
}
