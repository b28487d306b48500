/*
 * Plays a rewarded video ad: Start shows the token count, saves the music volume, mutes music and
 * starts the ad if one is available, with ad sound on if either music or effects volume is above
 * zero. The viewed-event handler acts only once: it restores music and grants one reward token
 * when at least 80% was watched. Otherwise it shows a popup whose dismissal leaves the screen, and
 * the ad handlers are removed on back and on destroy.
 */
using UnityEngine;

public class ScreenVideoPlayer : ScreenBase 
{
	/// <summary>
	/// Compared with watched / length: 24 of 30 seconds gives 0.8 and qualifies, while 23 gives
	/// about 0.77 and does not.
	/// </summary>
	private const double _minimumForAward = 0.8; // Percentage of watched video
	
	public	UILabel Tokens;	

	private int mNumTokens;
	private float _musicVolume;
	/// <summary>
	/// Set by the first viewed event so that any later ones are ignored and the reward cannot be
	/// granted twice.
	/// </summary>
	private	bool _eventLock;
	
	// Use this for initialization
	void Start () 
	{
		_eventLock = false;

		RetrieveTokens();

		// Saved so onVideoViewEvent can restore it after music is muted for the ad.
		_musicVolume = SoundManager.GetMusicVolume();
		float sfxVolume = SoundManager.GetSfxVolume();

		Vungle.onAdEndedEvent += onAdEndEvent;
		Vungle.onAdViewedEvent += onVideoViewEvent;

		if (VungleListener.IsVideoAvailable())
		{
			bool soundOn = ((_musicVolume > 0f) || (sfxVolume > 0f));

			VungleListener.SetSoundEnabled(soundOn);
			SoundManager.SetMusicVolume(0f);
			VungleListener.PlayIncentivizedAd();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	void ActionBack()
	{
		Vungle.onAdEndedEvent -= onAdEndEvent;
		Vungle.onAdViewedEvent -= onVideoViewEvent;

		MoveBackward();
	}

	void onAdEndEvent()
	{
		Debug.Log("onAdEndEvent");
	}

	void OnDestroy()
	{
		Vungle.onAdEndedEvent -= onAdEndEvent;
		Vungle.onAdViewedEvent -= onVideoViewEvent;
	}

	void onVideoViewEvent(double watched, double length)
	{
		if (_eventLock == false)
		{
			_eventLock = true;
			Debug.Log("onVideoViewEvent. watched: " + watched + ", length: " + length);
			SoundManager.SetMusicVolume(_musicVolume);

			if ((watched / length) >= _minimumForAward)
			{
				FlurryListener.VungleAwardGiven();
				VungleListener.LogRewardGiven();
				InventoryManager.GetInstance().AddItem(TileId.Token_Reward, 1);
				
				MoveBackward();
			}
			else
			{
				UIController.GetInstance().LoadPopup("STR_VIDEO_ABORT_TITLE", "STR_VIDEO_ABORT_TEXT", "STR_OK", null, PopupDismiss);
			}
		}
	}

	void PopupDismiss(bool whocares)
	{
		MoveBackward();
	}
	
	void RetrieveTokens()
	{
		mNumTokens = GachaManager.GetInstance().TotalTokens();
		Tokens.text = mNumTokens.ToString();
	}



}
