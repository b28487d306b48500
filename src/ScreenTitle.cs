/*
 * Shows the title screen: Start loads a logo texture for the current resolution, moves the logo's
 * tween path down 50 units, and caches an interstitial unless ads are turned off. Pressing OK
 * plays a sound and moves forward, and back opens an exit confirmation that quits the app on yes.
 * OnDestroy detaches and unloads the logo.
 */
using UnityEngine;

public class ScreenTitle : ScreenBase 
{
	public	UITexture 	Logo;	
	public	UIWidget	LogoContainer;
	public	UIWidget	Premium;
	
	private Texture2D _logo;
	
	private string ForwardSound = "UI/SFX/Select";

	void Start()
	{
		Premium.gameObject.SetActive(false);
		TweenPosition tween = LogoContainer.GetComponent<TweenPosition>();
		// Both ends move by the same amount, so the animation keeps its motion and only sits
		// lower.
		tween.to -= Vector3.up * 50f;
		tween.from -= Vector3.up * 50f;

		// We're forcing the logo based on the aspect ratio
		_logo = Resources.Load<Texture2D>("UI/Preview/" + ResolutionSwitchController.GameResolution + "/BD_Logo");

		Logo.mainTexture = _logo;

		if (StoreKitListener.TurnOffAds == false) 
		{
			ChartboostAndroid.cacheInterstitial("BootFlow");
		}

		InputManager.backPressedEvent += ActionBack;
	}

	void Update() 
	{
		if (InputManager.GetButtonDown("OK"))
		{
			// Consuming the input stops the same press from being read again elsewhere, and
			// PowerupGreen is consumed along with it.
			InputManager.Consume("OK");
			InputManager.Consume("PowerupGreen");
			OnClick();
		}
	}


	void OnClick()
	{
		SoundManager.PlaySfx(ForwardSound);
		MoveForward(string.Empty);
	}


	void OnDestroy()
	{
		// The texture is detached from the widget before UnloadAsset frees it.
		Logo.mainTexture = null;
		Resources.UnloadAsset(_logo);
		_logo = null;

		InputManager.backPressedEvent -= ActionBack;
	}
	
	void ActionBack()
	{
		UIController.GetInstance().LoadPopup(string.Empty, "STR_EXIT_GAME", "STR_YES", "STR_NO", ExitApp);
	}
	
	void ExitApp(bool exit)
	{
		if (exit)
		{
			Application.Quit();
		}
	}
}
