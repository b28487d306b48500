/*
 * Yes/no popup: SetPopup localizes the title, message and button labels, and SetCallback stores
 * the caller's handler. Each answer unloads the popup and then passes true or false to that
 * handler once.
 */
using UnityEngine;

public class GenPop : MonoBehaviour
{
    public UISprite Yes;
    public UISprite No;
    public UILabel Message;
    public UILabel Title;
    public UISprite Frame;

    public delegate void GenPopCallback( bool value );
    private GenPopCallback Callback;

    // Two buttons is the default until SetPopup says otherwise; SetPopup runs before Start.
    private int _numButtons = 2;

    void Start( )
    {
        InputManager.backPressedEvent += ActionBack;
    }

    void Update( )
    {
    }

    public void SetPopup( string title, string message, string yes, string no )
    {
        Title.text = Localization.Get(title);
        Message.text = Localization.Get(message);
        ButtonPopup button = Yes.GetComponent<ButtonPopup>();
        button.SetLabel(Localization.Get(yes));
        if (no != null) {
            button = No.GetComponent<ButtonPopup>();
            button.SetLabel(Localization.Get(no));
            _numButtons = 2;
        } else {
            // One-button layout: Yes is centred by setting its anchors to plus and minus half its
            // width, so a width of 200 gives -100 and 100, and No is hidden.
            Yes.leftAnchor.absolute = -(Yes.width/2);
            Yes.rightAnchor.absolute = (Yes.width/2);
            No.gameObject.SetActive(false);
            _numButtons = 1;
        }
    }

    public void SetCallback( GenPopCallback function )
    {
        Callback = function;
    }

    private void ClearCallback( )
    {
        Callback = null;
    }

    private void ActionYes( )
    {
        UIController.GetInstance().UnloadPopup();
        // Cleared after the call, so one SetCallback fires at most once.
        if (Callback != null) {
            Callback(true);
            ClearCallback();
        }
    }
    
    private void ActionNo( )
    {
        UIController.GetInstance().UnloadPopup();
        if (Callback != null) {
            Callback(false);
            ClearCallback();
        }
    }

    private void ActionBack( )
    {
        // Back means No when there are two buttons and Yes when only one is shown.
        if (_numButtons > 1) {
            ActionNo();
        } else {
            ActionYes();
        }
    }

    private void OnDestroy( )
    {
        // Paired with the subscription in Start.
        InputManager.backPressedEvent -= ActionBack;
    }
}
