/*
 * Controls settings screen for choosing D-pad or slide input and which side the D-pad sits on.
 * Both refresh methods read the setting from the game controller and update the check buttons,
 * tutorials, info text and widget anchors. They finish by asking the game controller to reset its
 * control configuration so the change applies. The action handlers change the setting first and
 * then refresh, and the dim backing sprite is shown only when the game is paused.
 */
using UnityEngine;

public class ScreenControls : ScreenBase
{
    public ButtonCheck ConfigDPad;
    public ButtonCheck ConfigSlide;
    public UILabel Info;

    public UIWidget DPad;
    public UIWidget DPadTutorial;
    public UIWidget GrabDPad;
    public UIWidget GrabSlide;

    public UISprite Scrim;
    // Use this for initialization
    void Start ()
    {
        RefreshDPadSide();
        RefreshControls();

        Scrim.enabled = UIController.GetInstance().InPause();
        FlurryListener.onControlsOpen();
        
        InputManager.backPressedEvent += ActionBack;
    }

    public void RefreshDPadSide()
    {
        bool dpadLeft = GetController().GetGameController().DPadOnLeft;
        if (dpadLeft)
        {
            Debug.Log("Dpad is on the left!");
        }

        // The D-pad and its tutorial go to the chosen side, while both grab widgets go to the
        // opposite side.
        FlipWidget(DPad, dpadLeft);
        FlipWidget(DPadTutorial, dpadLeft);
        FlipWidget(GrabDPad, !dpadLeft);
        FlipWidget(GrabSlide, !dpadLeft);

        GameController gameController = GetController().GetGameController();
        if (gameController != null)
        {
            gameController.ResetControllerConfig();
        }
    }

    /// <summary>
    /// Mirrors a widget's horizontal anchor offsets around the center. Taking absolute values and
    /// ordering them gives the same result whichever side the widget was on: anchors 10 and 110
    /// become -110 and -10 for the left side, and -110 and -10 turn back into 10 and 110 for the
    /// right.
    /// </summary>
    private void FlipWidget(UIWidget widget, bool left)
    {
        int oldLeftX = Mathf.Abs(widget.leftAnchor.absolute);
        int oldRightX = Mathf.Abs(widget.rightAnchor.absolute);
        if (oldRightX < oldLeftX)
        {
            int swap = oldRightX;
            oldRightX = oldLeftX;
            oldLeftX = swap;
        }

        if (!left)
        {
            widget.leftAnchor.absolute = oldLeftX;
            widget.rightAnchor.absolute = oldRightX;
        }
        else
        {
            widget.leftAnchor.absolute = -oldRightX;
            widget.rightAnchor.absolute = -oldLeftX;
        }
    }
    
    public void RefreshControls()
    {
        GameController.ControlsConfiguration controls = GetController().GetGameController().Controls;
        // A configuration other than DPAD or SLIDE leaves the checks, tutorials and text
        // unchanged.
        if (controls == GameController.ControlsConfiguration.DPAD)
        {
            ConfigDPad.Check();
            ConfigSlide.Uncheck();
            SetTutorialForConfig(ConfigDPad.gameObject, true);
            SetTutorialForConfig(ConfigSlide.gameObject, false);
            Info.text = Localization.Get("STR_CONTROLS_DPAD_DESCRIPTION");
        }
        else if (controls == GameController.ControlsConfiguration.SLIDE)
        {
            ConfigDPad.Uncheck();
            ConfigSlide.Check();
            SetTutorialForConfig(ConfigDPad.gameObject, false);
            SetTutorialForConfig(ConfigSlide.gameObject, true);
            Info.text = Localization.Get("STR_CONTROLS_SLIDE_DESCRIPTION");
        }

        GameController gameController = GetController().GetGameController();
        if (gameController != null)
        {
            gameController.ResetControllerConfig();
        }
    }
    
    void ActionBack()
    {
        MoveBackward();
    }

    void ActionDPad(GameObject source)
    {
        GetController().GetGameController().Controls = GameController.ControlsConfiguration.DPAD;
        RefreshControls();
        FlurryListener.onControlSelect("Dpad", GetController().GetGameController().DPadOnLeft);
    }

    void ActionSlide(GameObject source)
    {
        GetController().GetGameController().Controls = GameController.ControlsConfiguration.SLIDE;
        RefreshControls(); 
        FlurryListener.onControlSelect("Slide", GetController().GetGameController().DPadOnLeft);
    }

    void ActionFlip(GameObject source)
    {
        bool currentLeft = GetController().GetGameController().DPadOnLeft;
        GetController().GetGameController().DPadOnLeft = !currentLeft;
        // The logged side is the one before the flip.
        FlurryListener.onControlSelect("Flip", currentLeft);
        RefreshDPadSide(); 
    }

    private void SetTutorialForConfig(GameObject root, bool active)
    {
        // Each config button is expected to have a direct child named Container that holds its
        // tutorial.
        Transform tutorial = root.transform.FindChild("Container");
        tutorial.gameObject.SetActive(active);
    }

    void OnDestroy()
    {
        InputManager.backPressedEvent -= ActionBack;
    }

}
