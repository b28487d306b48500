// Stand-in for UnityEngine's ParticleSystem: no particles, only the timing the code reads back. Play and Stop
// act on the system and the systems below it. After Play a system is alive until Stop, or, when not
// looping, until duration + startLifetime have passed in game time (a burst and its last particles).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 1f;
		public float startLifetime { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public bool loop { get; set; }

		bool _playing;
		float _startedAt;

		public bool isPlaying { get { return _playing && (loop || Time.time - _startedAt < duration); } }

		public void Play()
		{
			foreach (ParticleSystem ps in All()) { ps._playing = true; ps._startedAt = Time.time; }
		}

		public void Stop()
		{
			foreach (ParticleSystem ps in All()) ps._playing = false;
		}

		public bool IsAlive(bool withChildren)
		{
			if (!withChildren) return SelfAlive();
			foreach (ParticleSystem ps in All()) if (ps.SelfAlive()) return true;
			return false;
		}

		bool SelfAlive() { return _playing && (loop || Time.time - _startedAt < duration + startLifetime); }

		ParticleSystem[] All()
		{
			ParticleSystem[] all = gameObject != null ? gameObject.GetComponentsInChildren<ParticleSystem>() : null;
			return all != null && all.Length > 0 ? all : new[] { this };
		}
	}
}
