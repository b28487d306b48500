using UnityEngine;

/// <summary>
/// The effect of one power-up. PowerUpManager begins it, ticks it every frame while its time lasts
/// and ends it. The time counts in scaled seconds, so it holds while the game is paused (Spyglass
/// ramps its fisheye during the paused free-float screen and ends after play resumes).
/// </summary>
public class PowerupDef {

	public TileId PowerUpType;

	/// <summary>
	/// Seconds the effect lasts.
	/// </summary>
	protected float _duration = 5.0f;

	private float _timeLeft;
	private bool _running = false;

	public float Duration {
		get { return _duration; }
	}

	public bool IsFinished {
		get { return _timeLeft <= 0.0f; }
	}

	/// <summary>
	/// Starts the effect, or starts it again with a fresh time when it is already running.
	/// </summary>
	public void Begin(float duration) {
		_timeLeft = duration;
		_running = true;
		OnPowerUpStart();
	}

	public void Tick(float deltaTime) {
		if (!_running) {
			return;
		}
		OnPowerUpUpdate();
		_timeLeft -= deltaTime;
	}

	public void End() {
		if (!_running) {
			return;
		}
		_running = false;
		_timeLeft = 0.0f;
		OnPowerUpEnd();
	}

	/// <summary>
	/// Seconds the current character's bonus of this powerType ("freeze", "score2x", as the
	/// character screen shows it) adds; 0 for other characters.
	/// </summary>
	protected static float CharacterBonus(string powerType) {
		Character.CharacterInfo info = CharacterManager.GetInstance().CurCharacterInfo;
		return info.powerType == powerType ? float.Parse(info.powerValue) : 0.0f;
	}

	protected virtual void OnPowerUpStart() {
	}

	protected virtual void OnPowerUpUpdate() {
	}

	protected virtual void OnPowerUpEnd() {
	}
}
