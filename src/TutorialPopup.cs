/*
 * Shows a dialog tutorial one line at a time. StartTutorial hides the five hands, sets the line to
 * 0 and calls Setup, which picks the per-tutorial method by exact name. That method sets the line
 * count, the speaker and a localization key built from a prefix and the line index, and PlayLine
 * then fills the labels and swaps the portrait. Both the OK button and the back event call
 * ActionOk, which advances the line or, after the last one, unloads the tutorial through
 * UIController.
 */
using UnityEngine;

public class TutorialPopup : MonoBehaviour
{
	public UILabel Next;
	public UILabel Name;
	public UILabel Message;
	public UITexture Character;

	public TutorialHand ChestHand;
	public TutorialHand DiamondHand;
	public TutorialHand PowerupHand;
	public TutorialHand ScoreHand;
	public TutorialHand TimeHand;

	/// <summary>
	/// Index of the line on screen, from 0 to _numLines - 1; ActionOk moves past that range only to
	/// close the dialog.
	/// </summary>
	int _line;

    string _name;
    string _message;
    /// <summary>
    /// Speaker file chosen for the coming line. PlayLine compares it with _currentCharacter to
    /// decide whether a new portrait must be loaded, then clears it.
    /// </summary>
    string _nextCharacter;
    string _currentCharacter;
    int _numLines;
    string _tutorial;
    
    void Start()
    {
        // OnDestroy removes a new delegate for the same method; delegates with equal target and
        // method compare equal, so the subscription made here is the one removed.
        InputManager.backPressedEvent += new InputManager.BackPressedDelegate(this.ActionOk);
    }
    
    public void StartTutorial(string tutorial)
    {
        // Clearing both makes the first line of every tutorial load its portrait again, even when
        // the previous tutorial ended with the same speaker.
        this._currentCharacter = null;
        this._nextCharacter = null;
        
		this.HideHand(this.ChestHand);
		this.HideHand(this.DiamondHand);
		this.HideHand(this.PowerupHand);
		this.HideHand(this.ScoreHand);
		this.HideHand(this.TimeHand);

        this._tutorial = tutorial;
        this._line = 0;
        
        this.Setup(this._tutorial);
    }
    
    //
    // MonoBehavior
    //
        
	void Update()
	{
		if (InputManager.GetButtonDown("OK"))
		{
			InputManager.Consume("OK");
			InputManager.Consume("PowerupGreen");
			this.ActionOk();
		}
	}
	
	void ActionOk()
	{
		this._line++;
		if (this._line < this._numLines)
		{
			this.Setup(this._tutorial);
		}
		else
		{
			this.ActionSkip();
		}
	}

	/// <summary>
	/// Also undoes HUD emphasis that SetupMove or SetupTokens turned on.
	/// </summary>
	void ActionSkip()
	{
		UIController.GetInstance().UnloadTutorial();
		UIController.GetInstance().GetHud().DeemphasizeAll();
	}

	/// <summary>
	/// Names must match exactly. An unknown name only logs an error; PlayLine still runs with the
	/// line count, speaker and message left by the previous setup.
	/// </summary>
	void Setup(string tutorial)
	{
		if (tutorial == "Tutorial Amoeba")
		{
			this.SetupAmoeba();
		}
		else if (tutorial == "Tutorial Boulders")
		{
			this.SetupBoulders();
		}
		else if (tutorial == "Tutorial Butterflies")
		{
			this.SetupButterflies();
		}
		else if (tutorial == "Tutorial Fireflies")
		{
			this.SetupFireflies();
		}
		else if (tutorial == "Tutorial Move")
		{
			this.SetupMove();
		}
		else if (tutorial == "Tutorial Dynamite Intro")
		{
			this.SetupDynamiteIntro();
		}
		else if (tutorial == "Tutorial Dynamite Outro")
		{
			this.SetupDynamiteOutro();
		}
		else if (tutorial == "Tutorial Freeze Intro")
		{
			this.SetupFreezeIntro();
		}
		else if (tutorial == "Tutorial Freeze Outro")
		{
			this.SetupFreezeOutro();
		}
		else if (tutorial == "Tutorial Score2x Intro")
		{
			this.SetupScore2xIntro();
		}
		else if (tutorial == "Tutorial Spyglass Intro")
		{
			this.SetupSpyglassIntro();
		}
		else if (tutorial == "Tutorial Dig Intro")
		{
			this.SetupDigIntro();
		}
		else if (tutorial == "Tutorial Grab Intro")
		{
			this.SetupGrabIntro();
		}
		else if (tutorial == "Tutorial Grab Outro")
		{
			this.SetupGrabOutro();
		}
		else if (tutorial == "Tutorial Ramps")
		{
			this.SetupRamps();
		}
		else if (tutorial == "Tutorial Tokens")
		{
			this.SetupTokens();
		}
		else if (tutorial == "Tutorial Dragon")
		{
			this.SetupDragon();
		}
		else if (tutorial == "Tutorial Oni")
		{
			this.SetupOni();
		}
		else
		{
			Debug.LogError("Unknown tutorial \"" + tutorial + "\"");
		}

		this.PlayLine();
	}

	void SetupAmoeba()
	{
		this._numLines = 1;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		}
		// The key is the prefix plus the line index, for example TUTORIAL_AMOEBA_0.
		this._message = "TUTORIAL_AMOEBA_" + this._line;
	}
	
	void SetupBoulders()
	{
		this._numLines = 2;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		case 1:
			this.ChooseRockford();
			break;
		}
		this._message = "TUTORIAL_BOULDERS_" + this._line;
	}


	void SetupButterflies()
	{
		this._numLines = 1;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		}
		this._message = "TUTORIAL_BUTTERFLIES_" + this._line;
	}
	
	void SetupFireflies()
	{
		this._numLines = 2;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		case 1:
			this.ChooseFirefly();
			break;
		}
		this._message = "TUTORIAL_FIREFLIES_" + this._line;
	}

	void SetupMove()
	{
		ScreenHUD hud = UIController.GetInstance().GetHud();

		this._numLines = 2;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		case 1:
			this.ChooseRockford();
			// The diamond hand is turned on without restarting its tweens. Only StartTutorial
			// hides it, so it stays visible for the rest of this tutorial.
			hud.EmphasizeDiamonds();
			this.DiamondHand.gameObject.SetActive(true);
			break;
		}
		this._message = "TUTORIAL_MOVE_" + this._line;
	}

	void SetupDynamiteIntro()
	{
		this._numLines = 3;
		switch (this._line)
		{
		case 0:
			this.ChooseCrystal();
			break;
		case 1:
			this.ChooseCrystal();
			break;
		case 2:
			this.ChooseCrystal();
			break;
		}
		this._message = "TUTORIAL_DYNAMITE_INTRO_" + this._line;
	}

	void SetupDynamiteOutro()
	{
		this._numLines = 1;
		switch (this._line)
		{
		case 0:
			this.ChooseCrystal();
			break;
		}
		this._message = "TUTORIAL_DYNAMITE_OUTRO_" + this._line;
	}
	
	void SetupFreezeIntro()
	{
		this._numLines = 2;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		case 1:
			this.ChooseCrystal();
			break;
		}
		this._message = "TUTORIAL_FREEZE_INTRO_" + this._line;
	}

	void SetupFreezeOutro()
	{
		this._numLines = 2;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		case 1:
			this.ChooseCrystal();
			break;
		}
		this._message = "TUTORIAL_FREEZE_OUTRO_" + this._line;
	}
	
	void SetupScore2xIntro()
	{
		this._numLines = 2;
		switch (this._line)
		{
		case 0:
			this.ShowHand(this.ScoreHand);
			this.ChooseRockford();
			break;
		case 1:
			this.HideHand(this.ScoreHand);
			this.ChooseRockford();
			break;
		}
		this._message = "TUTORIAL_SCORE2X_INTRO_" + this._line;
	}

	void SetupSpyglassIntro()
	{
		this._numLines = 1;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		}
		this._message = "TUTORIAL_SPYGLASS_INTRO_" + this._line;
	}

	void SetupDigIntro()
	{
		this._numLines = 1;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		}
		this._message = "TUTORIAL_DIG_INTRO_" + this._line;
	}

	void SetupGrabIntro()
	{
		this._numLines = 1;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		}
		this._message = "TUTORIAL_GRAB_INTRO_" + this._line;
	}

	void SetupGrabOutro()
	{
		this._numLines = 1;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		}
		this._message = "TUTORIAL_GRAB_OUTRO_" + this._line;
	}

	void SetupRamps()
	{
		this._numLines = 1;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		}
		this._message = "TUTORIAL_RAMPS_" + this._line;
	}

	void SetupTokens()
	{
		ScreenHUD hud = UIController.GetInstance().GetHud();

		this._numLines = 2;
		switch (this._line)
		{
		case 0:
			this.ChooseCrystal();
			break;
		case 1:
			this.ChooseRockford();
			hud.EmphasizeTreasureChests();
			this.ChestHand.gameObject.SetActive(true);
			break;
		}
		this._message = "TUTORIAL_TOKENS_" + this._line;
	}

	void SetupDragon()
	{
		this._numLines = 2;
		switch (this._line)
		{
		case 0:
			this.ChooseRockford();
			break;
		case 1:
			this.ChooseDragon();
			break;
		}
		this._message = "TUTORIAL_DRAGON_" + this._line;
	}

	void SetupOni()
	{
		this._numLines = 3;
		switch (this._line)
		{
		case 0:
			this.ChooseOni();
			break;
		case 1:
			this.ChooseRockford();
			break;
		case 2:
			this.ChooseOni();
			break;
		}
		this._message = "TUTORIAL_ONI_" + this._line;
	}
	
	/// <summary>
	/// Stores the name key and the portrait file; the texture is loaded only in PlayLine.
	/// </summary>
	void ChooseCharacter(string name, string file)
	{
		this._name = name;
		this._nextCharacter = file;
	}
	
	void ChooseRockford()
	{
		this.ChooseCharacter("STR_ROCKFORD", "Rockford");
	}
	
	void ChooseCrystal()
	{
		this.ChooseCharacter("STR_CRYSTAL", "Crystal");
	}
	
	void ChooseFirefly()
	{
		this.ChooseCharacter("STR_FIREFLY", "firefly");
	}
	
	void ChooseDragon()
	{
		this.ChooseCharacter("STR_DRAGON", "dragon");
	}

	void ChooseOni()
	{
		this.ChooseCharacter("STR_ONI", "oni");
	}

	void PlayLine()
	{
		// Localization.Get turns the keys chosen by the setup methods into displayed text.
		this.Name.text = Localization.Get(this._name);
		this.Message.text = Localization.Get(this._message);
		
		if (this._currentCharacter != this._nextCharacter)
		{
			// The old portrait is released before a new one is loaded. When the same speaker has
			// consecutive lines, both the release and the load are skipped.
			if (Character.mainTexture != null)
			{
				Resources.UnloadAsset(Character.mainTexture);
			}

			// The path joins the resolution folder and the speaker file, for example
			// DE_Default/Tutorial/<resolution>/Rockford, and the result is cast to Texture2D.
			Texture2D texture = (Texture2D)Resources.Load("DE_Default/Tutorial/" + ResolutionSwitchController.GameResolution + "/" + this._nextCharacter, typeof(Texture2D));
			this.Character.mainTexture = texture;
			this._currentCharacter = this._nextCharacter;
			this._nextCharacter = null;
		}
		
		// Restarting the message tweens replays the text animation for every line.
		UITweener[] tweeners = Message.GetComponents<UITweener>();
		for (int i=0; i<tweeners.Length; i++)
		{
			tweeners[i].ResetToBeginning();
			tweeners[i].PlayForward();
		}
	
		// With 3 lines, only index 2 shows Play; indices 0 and 1 show Next.
		if (this._line == this._numLines - 1)
		{
			this.Next.text = Localization.Get("STR_PLAY");
		}
		else
		{
			this.Next.text = Localization.Get("STR_NEXT");
		}
	}
	
	void ShowHand(TutorialHand hand)
	{
		hand.gameObject.SetActive(true);
		UITweener[] tweeners = hand.GetComponents<UITweener>();
		for (int i=0; i<tweeners.Length; i++)
		{
			tweeners[i].ResetToBeginning();
			tweeners[i].PlayForward();
		}
	}
	
	void HideHand(TutorialHand hand)
	{
		hand.gameObject.SetActive(false);
	}

    void OnDestroy()
	{
	    InputManager.backPressedEvent -= new InputManager.BackPressedDelegate(this.ActionOk);
	}
}
