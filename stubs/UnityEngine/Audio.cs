// Stand-in for UnityEngine's AudioSource and AudioClip. No sound is made. A source plays from Play until
// Stop; a looping source keeps playing, a non-looping one stops by itself once its clip's length has
// passed in real time. Art has no files, so loaded clips are blank with length 0: a one-shot source
// reports isPlaying false at once, a looping one true until Stop. Clip length may be set (tests, prefabs).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		bool _playing;
		float _startedAt;

		public bool isPlaying
		{
			get
			{
				if (!_playing) return false;
				if (loop) return true;
				float length = clip != null ? clip.length : 0f;
				return Time.realtimeSinceStartup - _startedAt < length;
			}
		}

		public void Play()
		{
			_playing = true;
			_startedAt = Time.realtimeSinceStartup;
		}

		public void Stop() { _playing = false; }

		// A sound laid over whatever plays; nothing to track here.
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
