// Stand-in for NGUI's NGUITools (with the game's local change: sounds play through NGUITools.SoundSource).
using UnityEngine;

public static class NGUITools
{
	// The AudioSource every UI sound plays through (set by SoundManager).
	public static AudioSource SoundSource;

	// Effects volume, kept in PlayerPrefs "Sound".
	public static float soundVolume
	{
		get { return PlayerPrefs.GetFloat("Sound", 1f); }
		set { PlayerPrefs.SetFloat("Sound", value); }
	}

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f);
	}

	// Plays clip once at volume times the effects volume; nothing plays when that is (about) 0.
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f || SoundSource == null)
			return null;
		if (!SoundSource.enabled || !GetActive(SoundSource.gameObject))
			return null;
		SoundSource.PlayOneShot(clip, volume);
		return SoundSource;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// Instantiates prefab under parent, on the parent's layer, with local position, rotation and scale reset.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null) {
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}
