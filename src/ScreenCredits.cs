/*
 * Credits screen that loads the credits text, shows the device identifier and version, and scrolls
 * the text upward on its own. Pressing stops the auto scroll, and dragging moves the text and
 * delays auto scroll for a second. Reaching the end or pressing back releases the loaded assets
 * and goes back one screen.
 */
using UnityEngine;
using System;

public class ScreenCredits : ScreenBase
{
    private const float _scrolldelay = 1.0f;
    private const float _scrollspeed = 40.0f;
	private TextAsset file;
	public UILabel Text;
	public UILabel UserID;
	public UILabel Version;
	public UITexture Logo;
	private Texture2D _logo;
	
	bool _isPressed;

	private float _startY;
	private float _finishY;
	private float _autoScrollStart;

    // Use this for initialization
    void Start ()
    {
		_isPressed = false;
		StartCredits();
		
		InputManager.backPressedEvent += ActionBack;
	}

	void Update()
	{
		if (!_isPressed && Time.time >= _autoScrollStart)
		{
			AdjustY(_scrollspeed * Time.deltaTime);
			if (Text.transform.localPosition.y >= _finishY)
			{
				FinishedCredits();
			}
		}
	}

	public void StartCredits()
	{
        string language = "English";

		file = (TextAsset)Resources.Load("UI/Credits/" + language, typeof(TextAsset));
    	Text.text = file.text;
        UserID.text = SystemInfo.deviceUniqueIdentifier;
		Version.text = Controller.GetInstance().Version;
        Version.text += " FREE";
        Version.text += " (ANDROID)";
		// The text starts half a screen below center. It finishes once it has scrolled its own
		// height plus half a screen plus four times the font size.
		_startY = -Screen.height / 2.0f;
		_finishY = Text.height;
		_finishY += Screen.height / 2.0f;
		_finishY += Text.fontSize * 4.0f; // The amount of red at the end of the credits
		_autoScrollStart = Time.time;
		
		AdjustY(_startY);
		
		_logo = Resources.Load<Texture2D>("UI/Preview/" + ResolutionSwitchController.GameResolution + "/BD_Logo");
		Logo.mainTexture = _logo;
	}
	
	void ActionBack()
	{
		FinishedCredits();
	}

    void ActionPrivacy()
    {
        Application.OpenURL("http://www.gamestudio.example/");
    }

    void ActionEULA()
    {
        Application.OpenURL("http://www.gamestudio.example/");
    }

    void ActionSupport()
    {
        Application.OpenURL("mailto:support@gamestudio.example");
    }

    public void FinishedCredits()
    {
		Logo.mainTexture = null;
		Resources.UnloadAsset(_logo);
		_logo = null;
        Text.text = String.Empty;
        file = null;
        Resources.UnloadUnusedAssets();
        MoveBackward();
    }
    
	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			_isPressed = true;
		}
		else
		{
			_isPressed = false;
		}
	}
	
	void OnDrag(Vector2 delta)
	{
		if (_isPressed)
		{
			AdjustY(delta.y);
			// Each drag pushes auto scroll back, so a drag at time 5 keeps it stopped until time
			// 6.
			_autoScrollStart = Time.time + _scrolldelay;
		}
	}
	
	private void AdjustY(float delta)
	{
		Vector3 position = Text.transform.localPosition;
		position.y += delta;
		// Only the start position is enforced, so the text can never be dragged below where it
		// began.
		if (position.y < _startY)
		{
			position.y = _startY;
		}
		Text.transform.localPosition = position;
	}
    
    void OnDestroy()
    {
        InputManager.backPressedEvent -= ActionBack;
    }

}
