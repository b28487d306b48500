using UnityEngine;

/// <summary>
/// The effect of one power-up. PowerUpManager begins it, ticks it every frame while its time lasts
/// and ends it. The time counts in scaled seconds, so it holds while the game is paused (Spyglass
/// ramps its fisheye during the paused free-float screen and ends after play resumes).
/// </summary>
public class PowerupDef {

	public TileId PowerUpType;

	/// <summary>
	/// Seconds the effect lasts when used from the inventory; a pickup tile passes its own.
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

	protected virtual void OnPowerUpStart() {
	}

	protected virtual void OnPowerUpUpdate() {
	}

	protected virtual void OnPowerUpEnd() {
	}
}
