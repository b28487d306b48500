/*
 * End-of-level results. SetStats fills the title, level name, score, high score, star sprites and
 * unlock notice, and updates leaderboards and achievements; on a loss it hides the stats, the next
 * button and the stars. Update counts the shown score up to its target, treats OK as next level
 * and runs a deferred interstitial. Exits go through ExitScreen, which may show a rate prompt,
 * defer to an interstitial, or fade to the screen kept in _whereTo. The star counter excludes
 * stars whose animations are still pending.
 */
using UnityEngine;

public class ScreenResults : ScreenBase {
	public UILabel Title;
	public UILabel Level;
	public UILabel Score;
	public UILabel HighScore;
	public UILabel HighScoreLabel;
	public UILabel NewHighScore;
	public UIWidget NewUnlock;
	public UILabel NewUnlockLabel;
	public UIWidget Stats;
	public UISprite Star1;
	public UISprite Star2;
	public UISprite Star3;
	public UISprite Next;
	public UILabel StarCount;
		
	private string StarSFXA = "DE_Default/SFX/BDAud_Star2";
	private string StarSFXB = "DE_Default/SFX/BDAud_Star3";	
	/// <summary>
	/// Base count-up rate in points per second, scaled by the score in SetStats.
	/// </summary>
	private int scoreIncrement = 10;
	private int scoreTarget;
	private int scoreCurrent;
	
	/// <summary>
	/// Saved by SetStats for ActionNextLevel and the rate-prompt check.
	/// </summary>
	private bool _lastAvailableLevel;
	private bool _lastLevelInWorld;
	private bool _firstWin;
	
	/// <summary>
	/// Stars still animating, subtracted from the total shown until OnStarTweenDone counts them
	/// down.
	/// </summary>
	private int _starAnimsPending;
	
	private bool _showInterstitial;	
	private string _whereTo;
	

	private void Start() {
		_showInterstitial = false;
	
		// The interstitial is cached early, unless ads are turned off, so it may be ready when
		// ExitScreen wants it.
		if (!StoreKitListener.TurnOffAds) {
			FlurryListener.fetchAndCacheAd("BD Interstitial - Android", AdLocation.FullScreen);
		}
			
		if (GetController().StarsCollected >= FlurryListener.MIN_STARS_FOR_ADS) {
			FlurryListener.AllowAds();
			FlurryListener.fetchAndDisplayAd("BD Banner - Android", AdLocation.BannerBottom);	
		}
		
		// Back from results goes to level select.
		InputManager.backPressedEvent += ActionLevelSelect;
	}
	
	public void SetStats(bool win, int level, int stars, int score, int highscore, int tokens, string newUnlock, bool lastAvailableLevel, bool lastLevelInWorld, bool firstWin) {
		_lastAvailableLevel = lastAvailableLevel;
		_lastLevelInWorld = lastLevelInWorld;
		_firstWin = firstWin;
		
		if (win) {
			Star1.transform.localScale = Vector3.zero;
			Star2.transform.localScale = Vector3.zero;
			Star3.transform.localScale = Vector3.zero;
			
			// The pending count equals the stars won. Any other count takes the default branch,
			// which leaves the star sprites unchanged and uses an empty title key.
			_starAnimsPending = stars;
			string message;
			switch (stars) {
				case 3:
					Star1.gameObject.SetActive(true);
					Star2.gameObject.SetActive(true);
					Star3.gameObject.SetActive(true);
					message = "STR_PERFECT";
					break;
				case 2:
					Star1.gameObject.SetActive(true);
					Star2.gameObject.SetActive(true);
					Star3.gameObject.SetActive(false);
					message = "STR_AWESOME";
					break;
				case 1:
					Star1.gameObject.SetActive(true);
					Star2.gameObject.SetActive(false);
					Star3.gameObject.SetActive(false);
					message = "STR_GREAT";
					break;
				case 0:
					Star1.gameObject.SetActive(false);
					Star2.gameObject.SetActive(false);
					Star3.gameObject.SetActive(false);
					message = "STR_GOOD";
					break;
				default:
					message = string.Empty;
					break;
			}
			
			// Totals are refreshed first, then the counter is drawn minus pending animations. For
			// example, StarsCollected 20 with 3 pending shows 17.
			GetController().RefreshTotalStars();
			RefreshTotalStarCount();
			
			Title.text = Localization.Get(message);
			WorldsInfo worlds = WorldsInfo.Load();
			Level.text = worlds.FormatCaveName(GetController().GetLevelFlow().name, level);
			
			Score.text = "0";
			scoreCurrent = 0;
			scoreTarget = score;
			
			// For a score of 400: 400/20 = 20, so the increment becomes 10*20 = 200 per second.
			// For a score of 15: 0.75 truncates to 0, and the increment is clamped to 1.
			float scorePercent = scoreTarget / 20.0f;
			scoreIncrement *= (int)scorePercent;
			if (scoreIncrement < 1) {
				scoreIncrement = 1;
			}
			
			// A score equal to the high score counts as a new high score.
			if (score < highscore) {
				NewHighScore.gameObject.SetActive(false);
				HighScore.gameObject.SetActive(true);
				HighScoreLabel.gameObject.SetActive(true);
				HighScore.text = highscore.ToString();
			} else {
				NewHighScore.gameObject.SetActive(true);
				HighScore.gameObject.SetActive(false);
				HighScoreLabel.gameObject.SetActive(false);
			}
			
			// A null newUnlock means nothing was unlocked. The tween is reset so the notice
			// animates again.
			bool isNewUnlock = (newUnlock != null);
			NewUnlock.gameObject.SetActive(isNewUnlock);
			UITweener tween = NewUnlock.GetComponent<UITweener>();
			tween.ResetToBeginning();
			
			if (isNewUnlock) {
				NewUnlockLabel.text = Localization.Get("STR_NEW_WORLD_UNLOCK") + " " + Localization.Get(newUnlock);
			}			
			
			UpdateAchievementsAndLeaderboards(level, stars, score, highscore, tokens, newUnlock, lastAvailableLevel, lastLevelInWorld, firstWin);
			
		} else {
			Title.text = "TRY AGAIN";
			Stats.enabled = false;
			Next.gameObject.SetActive(false);
			Star1.enabled = false;
			Star2.enabled = false;
			Star3.enabled = false;
			NewUnlock.gameObject.SetActive(false);	
		}
		
		
	}
	
	private void UpdateAchievementsAndLeaderboards(int level, int stars, int score, int highscore, int tokens, string newUnlock, bool lastAvailableLevel, bool lastLevelInWorld, bool firstWin) {
		
		// The leaderboard updates on a first win or a beaten high score. Chests are added for any
		// tokens. World completion is recorded on the first win of the world's last level.
		if ((firstWin) || (score > highscore)) {
			Leaderboards.UpdateScore();
		}
		
		if (tokens > 0) {
			Leaderboards.AddChests(tokens);
		}
		
		if (firstWin && lastLevelInWorld) {
			Achievements.CompleteWorld(GetController().GetLevelFlow());
			Achievements.ShowBanner();
		}
		
		
	}
	
	public void ExitScreen(string whereTo) {
		// Priority is the rate prompt, then an interstitial when at least 26 stars are collected
		// and ads are on, then a plain fade. The interstitial branch disables input and leaves the
		// rest to Update. The prompt branch navigates nowhere here.
		if (RateThisAppManager.ShouldShowPrompt(_firstWin)) {
			RateThisAppManager.ShowPrompt();	
		} else if ((GetController().StarsCollected >= 26) && !StoreKitListener.TurnOffAds) {
			InputManager.DisableInputs();
			_showInterstitial = true;
			_whereTo = whereTo;
		} else {
			RemoveAd();
			_whereTo = whereTo;
			UIController.GetInstance().FadeToBlack(StartLoading);
		}
	}
	
	public void StartLoading() {
		MoveForward(_whereTo);
	}
	
	public void ActionTitleScreen() {
		ExitScreen("title");
	}
	
	public void ActionNextLevel() {
		// From the last available level, a first clear of the world's last level goes to
		// "firstwin" and anything else goes to level select. Otherwise the next level loads.
		if (_lastAvailableLevel) {
			if (_lastLevelInWorld && _firstWin) {
				ExitScreen("firstwin");
			} else {
				ActionLevelSelect();
			}
		} else {
			ExitScreen("next");
		}
	}
	
	public void ActionReplayLevel() {
		FlurryListener.onRestartFromResults(GameController.GetInstance().LevelName);
		ExitScreen("replay");
	}
	
	public void ActionLevelSelect() {		
		ExitScreen("level");
	}
	
	private void Update () {
		if (scoreCurrent < scoreTarget) {
			// Step = increment * deltaTime, truncated and at least 1. For example, 200 * 0.016 =
			// 3.2 adds 3 this frame, and the result is clamped to the target.
			int scoreStep = (int)(scoreIncrement * Time.deltaTime);
			if (scoreStep < 1) {
				scoreStep = 1;
			}
			scoreCurrent += scoreStep;
			if (scoreCurrent > scoreTarget) {
				scoreCurrent = scoreTarget;
			}
			Score.text = scoreCurrent.ToString();
		}
		if (InputManager.GetButtonDown("OK")) {
			// OK and PowerupGreen are both consumed so the same press triggers nothing else.
			InputManager.Consume("OK");
			InputManager.Consume("PowerupGreen");
			ActionNextLevel();
		}
		
		if (_showInterstitial) {
			// The flag is cleared first, so this block runs once per request. If no ad is
			// available, completion is called directly so navigation still happens.
			_showInterstitial = false;
			if (FlurryListener.checkIfAdIsAvailable("BD Interstitial - Android", AdLocation.FullScreen, 5)) {
				FlurryListener.AllowAds();
				FlurryListener.SetCompletionCallback(FullScreenAdCompleted);	
				FlurryListener.displayCachedAd("BD Interstitial - Android", AdLocation.FullScreen);
			} else {
				FullScreenAdCompleted();
			}
		}
	}
	
	public void OnStarTweenDone() {
		// The first sound plays while stars remain, the second for the last star. The counter then
		// grows by one.
		_starAnimsPending--;
		if (_starAnimsPending > 0) {
			SoundManager.PlaySfx(StarSFXA, 0.6f);
		} else {
			SoundManager.PlaySfx(StarSFXB, 0.6f);
		}
		RefreshTotalStarCount();
	}
	
	private void RefreshTotalStarCount() {
		int totalCollected = GetController().StarsCollected - _starAnimsPending;
		int totalAvailable = GetController().StarsAvailable;
		
		StarCount.text = totalCollected.ToString() + "/" + totalAvailable.ToString();
		
	}
	
	private void FullScreenAdCompleted() {
		// Clears the ad callback, removes ads and fades to the stored target.
		FlurryListener.SetCompletionCallback(null);
		FlurryListener.DisallowAds();			
		RemoveAd();
		UIController.GetInstance().FadeToBlack(StartLoading);
	}
	
	private void RemoveAd() {
		FlurryListener.DisallowAds();	
		FlurryListener.removeAd("BD Banner - Android");	
	}
	
	private void OnDestroy() {
		InputManager.backPressedEvent -= ActionLevelSelect;
	}
}
