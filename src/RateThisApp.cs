/*
 * Rate prompt screen whose buttons hand each choice to RateThisAppManager; the device back button
 * is treated the same as choosing to be reminded later.
 */
using UnityEngine;

public class RateThisApp : ScreenBase
{
    // Use this for initialization
    void Start ()
    {
        InputManager.backPressedEvent += ActionBack;
    }

    public void ActionRate()
    {
        RateThisAppManager.RateThisApp();
    }
    
    public void ActionBack()
    {
        ActionLater();
    }

    public void ActionLater()
    {
        RateThisAppManager.RemindLater();
    }

    public void ActionNever()
    {
        RateThisAppManager.DontAskAgain();
    }
    
    void OnDestroy()
    {
        InputManager.backPressedEvent -= ActionBack;
    }

}
