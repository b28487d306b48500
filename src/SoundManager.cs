/*
 * Keeps all audio state in statics set up by this component's Awake. Awake finds the music and SFX
 * AudioSources by scene object name and gives the SFX source to NGUITools. It loads the UI clip
 * and the end-game loop and preloads a table of effects keyed by resource path. Awake must run
 * before any static call, since the lookups and the preload table are null until then. Music works
 * as a state machine: PlayMusic maps each state to a clip and loop flag, and Update moves the
 * one-shot stinger states on to their looping follow-ups once playback stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public enum Music
    {
        NONE,
        MENU,
        START_GAME,
        GAME,
        END_GAME,
        RESULTS
    }

    public enum Sfx
    {
        BACK = 0
    }

    private static AudioSource MusicSource;
	private static AudioSource SfxSource;

    /// <summary>
    /// CurrentState is both the last requested state and what Update switches on. PlayMusic ignores
    /// a request for the current state, so repeated calls do not restart a track.
    /// </summary>
    private static Music CurrentState;
    private static AudioClip CurrentClip;

	/// <summary>
	/// Indexed by Sfx enum values, so slot 0 must stay the clip for Sfx.BACK.
	/// </summary>
	public static AudioClip[] UISfx;

    /// <summary>
    /// Loaded once in Awake so RESULTS reuses it instead of calling Resources.Load each time.
    /// </summary>
    private static AudioClip _endGameMusic = null;

    /// <summary>
    /// Keys are the exact resource path strings passed to PreloadClip. PlaySfx(string) needs the
    /// same string, e.g. "UI/SFX/Cancel".
    /// </summary>
    private static Dictionary<string, AudioClip> _preloadClips;

	void Awake()
	{
        // Restores the saved music setting with a default of 1.
        musicVolume = PlayerPrefs.GetFloat("Music", 1);

        // Reset so the first PlayMusic call always differs from the current state and takes
        // effect.
        CurrentState = Music.NONE;

		GameObject soundManager = GameObject.Find ("Audio (Music)");
		if(soundManager != null)
		{
			MusicSource = soundManager.GetComponent<AudioSource>();
		}
		if(MusicSource == null)
		{
			Debug.LogError("SoundManager cannot find the AudioSource for music!");
		}
			

		soundManager = GameObject.Find ("Audio (SFX)");
		if(soundManager != null)
		{
			SfxSource = soundManager.GetComponent<AudioSource>();
		}
		if(SfxSource == null)
		{
			Debug.LogError("SoundManager cannot find the AudioSource for sound effects!");
		}

		// The PlaySfx overloads go through NGUITools.PlaySound, and from here on that uses this
		// SFX source.
		NGUITools.SoundSource = SfxSource;

		UISfx = new AudioClip[1];
		UISfx[0] = (AudioClip)Resources.Load("UI/SFX/Select",typeof(AudioClip));

		if (UISfx[0] == null) 
		{
			Debug.Log("Cannot load sound effect!");
		}

		_endGameMusic = (AudioClip)Resources.Load("DE_Default/Music/BDAud_WinLoop", typeof(AudioClip));

        _preloadClips = new Dictionary<string, AudioClip>();

        // A clip that fails to load still adds its key, with a null value, so ContainsKey in
        // PlaySfx still succeeds for it.
        PreloadClip("DE_Default/SFX/BDAud_Freeze");
        PreloadClip("DE_Default/SFX/BDAud_Thaw");
        PreloadClip("DE_Default/SFX/DE_Multi_Twinkle");
        PreloadClip("DE_Default/SFX/BDAud_Dragon_Move_01");
        PreloadClip("DE_Default/SFX/BDAud_Dragon_Move_02");
        PreloadClip("DE_Default/SFX/BDAud_Dragon_Move_03");
        PreloadClip("DE_Default/SFX/BDAud_Dragon_Move_04");
        PreloadClip("DE_Default/SFX/BDAud_Dragon_Move_05");
        PreloadClip("DE_Default/SFX/BDAud_Dragon_Move_06");
        PreloadClip("DE_Default/SFX/BDAud_Dragon_Move_07");
        PreloadClip("DE_Default/SFX/BDAud_GemsOnGems01");
        PreloadClip("DE_Default/SFX/BDAud_GemsOnGems02");
        PreloadClip("DE_Default/SFX/BDAud_GemsOnGems03");
        PreloadClip("DE_Default/SFX/BDAud_GemsOnGems04");
        PreloadClip("DE_Default/SFX/BDAud_GemsOnGems05");
        PreloadClip("DE_Default/SFX/BDAud_GemAppear01");
        PreloadClip("DE_Default/SFX/BDAud_GemAppear02");
        PreloadClip("DE_Default/SFX/BDAud_GemAppear03");
        PreloadClip("DE_Default/SFX/BDAud_GemAppear04");
        PreloadClip("DE_Default/SFX/BDAud_Gem_Hit_Dirt_01");
        PreloadClip("DE_Default/SFX/DE_PickUp_Simple007-03");
        PreloadClip("DE_Default/SFX/DE_PickUp_Simple007-04");
        PreloadClip("DE_Default/SFX/DE_PickUp_Simple007-05");
        PreloadClip("DE_Default/SFX/DE_PickUp_Simple007-06");
        PreloadClip("DE_Default/SFX/DE_PickUp_Simple007-M001");
        PreloadClip("DE_Default/SFX/DE_PickUp_Simple007-M002");
        PreloadClip("DE_Default/SFX/DE_DigDirt_001");
        PreloadClip("DE_Default/SFX/DE_DigDirt_002");
        PreloadClip("DE_Default/SFX/DE_DigDirt_003");
        PreloadClip("DE_Default/SFX/DE_DigDirt_004");
        PreloadClip("DE_Default/SFX/DE_DigDirt_005");
        PreloadClip("DE_Default/SFX/DE_DigDirt_006");
        PreloadClip("DE_Default/SFX/DE_DigDirt_007");
        PreloadClip("DE_Default/SFX/DE_DigDirt_008");
        PreloadClip("DE_Default/SFX/DE_DigDirt_009");
        PreloadClip("DE_Default/SFX/DE_DigDirt_010");
        PreloadClip("DE_Default/SFX/BDAud_SumoImpact");
        PreloadClip("DE_Default/SFX/BDAud_Miasma_Rise_01");
        PreloadClip("DE_Default/SFX/BDAud_MagicWall");
        PreloadClip("DE_Default/SFX/BDAud_MagicWall_Magic");
        PreloadClip("DE_Default/SFX/BDAud_Teleport");
        PreloadClip("DE_Default/SFX/BDAud_Boulder_Hit_Boulder_03");
        PreloadClip("DE_Default/SFX/BDAud_Boulder_Slide_Start");
        PreloadClip("DE_Default/SFX/AB_Grow");
        PreloadClip("DE_Default/SFX/AB_ToGems");
        PreloadClip("DE_Default/SFX/AB_ToRocks");
        PreloadClip("DE_Default/SFX/AB_Loop");
        PreloadClip("DE_Default/SFX/BDAud_FireFlyDeath");
        PreloadClip("DE_Default/SFX/BDAud_DragonHeadDeath3");
        PreloadClip("DE_Default/SFX/BDAud_Miasma_Squish");
        PreloadClip("DE_Default/SFX/BDAud_OniDeath_02");
        PreloadClip("DE_Default/SFX/BDAud_SumoDeath_02");
        PreloadClip("DE_Default/SFX/BDAud_ChestAppear");
        PreloadClip("DE_Default/SFX/BDAud_ChestOpen");
        PreloadClip("DE_Default/SFX/BDAud_Exit_Open");
        PreloadClip("DE_Default/SFX/BDAud_TimeUpBell");
        PreloadClip("DE_Default/SFX/BDAud_LevelComplete01");
        PreloadClip("DE_Default/SFX/BDAud_ExitWoot01");
        PreloadClip("DE_Default/SFX/DE_Die_002");
        PreloadClip("DE_Default/SFX/BDAud_Star2");
        PreloadClip("DE_Default/SFX/BDAud_Star3");
        PreloadClip("DE_Default/SFX/DY_Explode");
        PreloadClip("DE_Default/SFX/BDAud_CountUp01");
        PreloadClip("DE_Default/SFX/BDAud_CountUp02");
        PreloadClip("DE_Default/SFX/BDAud_CountUp03");
        PreloadClip("DE_Default/SFX/BDAud_PowerUpTrigger");

        PreloadClip("UI/SFX/Select");
        PreloadClip("UI/SFX/Cancel");
        PreloadClip("UI/SFX/Locked");
	}

	void Start () 
	{	
	}
	
	void Update () 
    {
		// Only the two stinger states do anything here. MENU, GAME and RESULTS loop, so nothing
		// needs to advance them.
		switch (CurrentState) 
        {
            case Music.MENU:

                break;

            case Music.GAME:

                break;

            case Music.RESULTS:

                break;

            case Music.START_GAME:
                // The stinger is non-looping, so isPlaying turns false when it ends and the
                // looping game track starts. With music volume at zero, PlayMusic never calls
                // Play, so the next frame jumps straight to GAME.
                if (!MusicSource.isPlaying)
                {
                    PlayMusic(Music.GAME);
                }
                break;

            case Music.END_GAME:
                if (!MusicSource.isPlaying)
                {
                    PlayMusic(Music.RESULTS);
                }
                break;
		}
	}

    public static void SetSfxVolume(float volume)
    {
        NGUITools.soundVolume = volume;
        // Applied to NGUITools globally and saved under "Sound".
        PlayerPrefs.SetFloat("Sound", volume);
    }

    /// <summary>
    /// Within this class only its comparison with zero matters: PlayMusic and SetMusicVolume use it
    /// to decide between playing and not playing.
    /// </summary>
    private static float musicVolume = 1;
    
    public static void SetMusicVolume(float volume)
    {
        musicVolume = volume;
        PlayerPrefs.SetFloat("Music", volume);
        // Every positive value calls Play, and zero or below stops. A slider that stays above zero
        // therefore calls Play on every change.
        if (volume > 0)
        {
            SoundManager.MusicSource.Play();
        }
        else
        {
            SoundManager.MusicSource.Stop();            
        }
    }

    public static float GetSfxVolume()
    {
        return NGUITools.soundVolume;
    }

    public static float GetMusicVolume()
    {
        return musicVolume;
    }

	public static void PlaySfx(AudioClip clip)
	{
        NGUITools.PlaySound(clip);
	}
	
	public static void PlaySfx(AudioClip clip, float volume)
	{
        NGUITools.PlaySound(clip, volume);
	}

    /// <summary>
    /// Unknown keys are ignored silently rather than loaded on demand.
    /// </summary>
    public static void PlaySfx(string clip, float volume)
    {
        if (_preloadClips.ContainsKey(clip))
        {
            NGUITools.PlaySound(_preloadClips[clip], volume);
        }
    }

    public static void PlaySfx(string clip)
    {
        if (_preloadClips.ContainsKey(clip))
        {
            NGUITools.PlaySound(_preloadClips[clip]);
        }
    }

    public static void PlaySfxById(Sfx sfx)
    {
        // Only BACK is handled. It indexes UISfx by the enum's integer value.
        switch(sfx)
        {
            case Sfx.BACK:
                PlaySfx(UISfx[(int)sfx]);
                break;
        }
    }

    public static void PlayMusic(Music music)
    {
        if (music != CurrentState)
        {
            string clipPath = null;
            bool loop = false;
            bool setClip = false;

            // Assigned before the switch, so NONE still becomes the current state. It sets no clip
            // path, so the source keeps its current clip and playback.
            CurrentState = music;

            switch (music)
            {
                case Music.MENU:
                    clipPath = "DE_Default/Music/BDAud_IntroLoop_v002";
                    loop = true;
                    break;

                case Music.START_GAME:
                    clipPath = "DE_Default/SFX/DE_GoStinger";
                    loop = false;
                    break;

                case Music.GAME:
                    clipPath = "DE_Default/Music/BDAud_InGameMus_Loop_001";
                    loop = true;
                    break;

                case Music.END_GAME:
                    clipPath = "DE_Default/SFX/DE_WinBuild";
                    loop = false;
                    break;

                case Music.RESULTS:
                    clipPath = "DE_Default/Music/BDAud_WinLoop";
                    loop = true;
                    // clipPath is set only to pass the null check below. setClip stops the clip
                    // being loaded again.
                    CurrentClip = _endGameMusic;
                    setClip = true;
                    break;

                default:
                    break;
            }

        if (clipPath != null)
        {
            if(!setClip)
            {
                // States other than RESULTS reload their clip on every state change.
                CurrentClip = (AudioClip)Resources.Load(clipPath, typeof(AudioClip));
            }
            

            MusicSource.clip = CurrentClip;

            MusicSource.loop = loop;

            // Clip and loop are assigned even when muted, so a later SetMusicVolume above zero
            // plays the right track.
            if (SoundManager.musicVolume > 0)
            {
                MusicSource.Play();
            }
        }
        }
    }

    private static void PreloadClip(string clipPath)
    {
        // Assigning by index replaces an existing entry instead of throwing on a duplicate path.
        _preloadClips[clipPath] = (AudioClip)Resources.Load(clipPath, typeof(AudioClip));
    }

    public static float GetVolumeAttenuation(float distance, float distanceForMaxAudio, float distanceForMinAudio, float minVolume)
    {
        float attenuationFactor = 1.0f;

        if (distance < distanceForMaxAudio)
        {
            attenuationFactor = 1.0f;
        }
        else
        {
            // Falls linearly from 1 at distanceForMaxAudio to 0 at distanceForMinAudio, which must
            // be the larger. For example, with max 2, min 10 and distance 6, the result is 1 - 4/8
            // = 0.5.
            attenuationFactor = 1.0f - ((distance - distanceForMaxAudio)) / (distanceForMinAudio - distanceForMaxAudio);
        }

        // Min clamping
        if (attenuationFactor < minVolume)
        {
            attenuationFactor = minVolume;
        }

        return attenuationFactor;
    }
}
