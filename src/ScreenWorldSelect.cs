/*
 * Builds the world select screen: Start loads the world info and runs CheckForUnlocks, which
 * unlocks caves earned by charms or stars and updates the star label. It then creates one panel
 * per cave, skipping dev-only caves, and gives each its lock state, purchase state and star
 * totals. The scroll offset is restored from PlayerPrefs, and each action that leaves the screen
 * saves the offset first, so the list comes back where it was. The gacha and character buttons
 * animate when tokens or a new character are available, and the boot interstitial is shown once
 * per controller unless ads are off.
 */
using UnityEngine;

public class ScreenWorldSelect : ScreenBase 
{
	public	UIGrid ScrollContent;
	public	UIScrollView ScrollView;
	public	UIWidget GachaButton;
	public	UIWidget CharacterButton;
	public	UISprite LeftArrow;
	public	UISprite RightArrow;
	public	UIWidget StoreButton;
	public	UILabel StarCount;

	private WorldsInfo _info;

	private GameObject _prefab;
	private GameObject[] _panels;

	void Start()
	{
		// Initialize panels
		_prefab = (GameObject)Resources.Load("UI/Prefabs/World Container", typeof(GameObject));
		_info = WorldsInfo.Load();
		// There is one slot per cave, and a skipped dev-only cave leaves its slot null.
		_panels = new GameObject[_info.caves.Length];

		// Does this CAVE apply?
		CheckForUnlocks();

		// Next iterate on caves, for every one create a panel
		for (int i = 0; i < _panels.Length; i++) 
		{
			bool isOkay = true;
			
			if (isOkay && CaveInfo.IsDevOnly(_info.caves[i].type)) 
			{
				continue;
			}
			
			string cavename = _info.caves[i].name;
			_panels[i] = NGUITools.AddChild(ScrollContent.gameObject, _prefab);
			WorldPanel panel = _panels[i].GetComponent<WorldPanel>();
			panel.SetParent(this);

			LevelFlow manifest = LevelFlow.Load(cavename);

			// A cave that is not a paid unlock always counts as purchased.
			bool isPurchased = ((!CaveInfo.IsPaidUnlock(_info.caves[i].type)) || (WorldsInfo.IsPurchased(cavename)));
			// A cave is locked only when all three hold: it is not unlocked by default, the world
			// info says it is locked, and it has not been purchased.
			bool isLocked = ((!CaveInfo.IsUnlockedByDefault(_info.caves[i].type)) 
			                 && (_info.IsLocked(cavename)) 
			                 && (!WorldsInfo.IsPurchased(cavename))	// NOTE, here it's featless because we're purchasing and need to trigger the star count incrementation
			                 );
			// Each level is worth three stars, so a cave with 12 levels has a maximum of 36.
			int maxStars = manifest.GetNumLevels() * 3;

			int stars = 0;
			for (int level = 0; level < manifest.GetNumLevels(); level++)
			{
				stars += manifest.GetNumStars(level);
			}
			
			// Set values on the panel.
			panel.SetWorld(_info.caves[i], isLocked, isPurchased, stars, maxStars);
		}
		
		// Reposition panels
		ScrollContent.Reposition();
		// The list is reset first so that the saved offset applied next is measured against the
		// laid-out content.
		ScrollView.ResetPosition();

		if (PlayerPrefs.HasKey("WorldSelectOffset"))
		{
			// RememberPosition saved the scroll bar's value, which is a fraction of the scroll
			// range, not a pixel offset.
			ScrollView.horizontalScrollBar.value = PlayerPrefs.GetFloat("WorldSelectOffset");
			ScrollView.UpdatePosition();
		}

		// Enable rotating gacha icon if we have tokens
		if (GachaManager.GetInstance().TotalTokens() > 0)
		{
			GachaButton.gameObject.GetComponent<TweenRotation>().enabled = true;
			GachaButton.gameObject.GetComponent<TweenScale>().enabled = true;
		}

		if (CharacterManager.GetInstance().NewCharacterAvailable)
		{
			CharacterButton.gameObject.GetComponent<TweenRotation>().enabled = true;
			CharacterButton.gameObject.GetComponent<TweenScale>().enabled = true;
		}

		// Interstitial goes here
		if ((GetController().BootInterstitialShown == false) && 
		    (StoreKitListener.TurnOffAds == false)
		    ) 
		{
			// The flag lives on the controller, which outlasts this screen, so coming back here
			// does not show the interstitial again.
			ChartboostAndroid.showInterstitial("BootFlow");
			GetController().BootInterstitialShown = true;
		}

		InputManager.backPressedEvent += ActionBack;
	}

	void OnDestroy()
	{
		_panels = null;
		_prefab = null;

		InputManager.backPressedEvent -= ActionBack;
	}

	void Update() 
	{
		UpdateScrollButtons();
	}
	
	public void ActionWorldSelect(string cave, string world)
	{
		GetController().SetLevelFlow(cave, world);
		// "level", "options" and the other strings in these actions are destination names passed
		// to MoveForward.
		CleanupAndMoveForward("level");
	}
	
	public void ActionBack()
	{
		CleanupAndMoveBackward();
	}
	
	public void ActionOptions()
	{
		CleanupAndMoveForward("options");
	}
	
	public void ActionCharacter()
	{
		CleanupAndMoveForward("character");
	}

	public void ActionGacha()
	{
		CleanupAndMoveForward("gacha");
	}

	public void ActionStore()
	{
		CleanupAndMoveForward("store");
	}

	public void ActionStats()
	{
		CleanupAndMoveForward("stats");
	}

	void CleanupAndMoveForward(string whereTo)
	{
		RememberPosition();
		MoveForward(whereTo);
	}

	void CleanupAndMoveBackward()
	{
		RememberPosition();

		MoveBackward();

	}

	/// <summary>
	/// The totals are refreshed first so that StarsCollected is current. A charm cave unlocks when
	/// the collected count of its charm reaches totalAvailable, and a star cave unlocks when
	/// StarsCollected reaches its requirement, so 30 collected unlocks a cave that needs 30.
	/// </summary>
	public void CheckForUnlocks()
	{
		GetController().RefreshTotalStars();
		
		int stars = GetController().StarsCollected;

		foreach (CaveInfo cave in _info.caves)
		{
			// Is this the right type of cave for unlocking?
			if (CaveInfo.IsCharmUnlock(cave.type))
			{
				GachaManager gacha = GachaManager.GetInstance();
				MysteryBox.CharmInfo info = gacha.GetInfoForReward(cave.name);

				if (gacha.GetCharmsCollected(info.ID) >= info.totalAvailable)
				{
					// This is owed
					WorldsInfo.Unlock(cave.name);
				}

			}
			else if (CaveInfo.IsStarUnlock(cave.type))
			{
				if (stars >= cave.GetStarsRequired())
				{
					WorldsInfo.Unlock(cave.name);
				}
			}
		}
		
		StarCount.text = GetController().StarsCollected.ToString() + "/" + GetController().StarsAvailable;
	}

	public void UpdateScrollButtons()
	{
		// Uses the same 0.05 and 0.95 thresholds as the store screen.
		UIScrollBar bar = ScrollView.horizontalScrollBar as UIScrollBar;
		LeftArrow.enabled = bar.value > 0.05f;
		RightArrow.enabled = bar.value < 0.95f;

		// Adding the line to recheck the position, for old times sake.
		ScrollView.UpdatePosition();
	}


	/// <summary>
	/// Called by every leave action, and the value is read back in Start.
	/// </summary>
	void RememberPosition()
	{
		UIScrollBar bar = ScrollView.horizontalScrollBar as UIScrollBar;
		PlayerPrefs.SetFloat("WorldSelectOffset", bar.value);
	}
}
