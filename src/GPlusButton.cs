/*
 * Shows the game-service login state on a switch button, applying the current state in Start and
 * then following login-change events until destroyed.
 */
using UnityEngine;

public class GPlusButton : MainButtonSwitchAlpha {

    GameServiceManager gameServiceManager;

    protected override void Start()
    {
        base.Start();
        gameServiceManager = GameServiceManager.Get();
        // Applying the current state first keeps the button right even if no change event ever
        // fires.
        OnLoginChange(gameServiceManager.loggedIn);
        GameServiceManager.onLoginChange += OnLoginChange;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameServiceManager.onLoginChange -= OnLoginChange;
    }

    void OnLoginChange(bool loggedIn)
    {
        SetState(loggedIn);
    }
}
