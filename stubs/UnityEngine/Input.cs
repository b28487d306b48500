// Stand-in for UnityEngine's Input, Touch and TouchPhase: keys, mouse buttons, mouse position and one touch,
// as the host sets them through EngineHost (SetKey, SetMouseButton, SetMousePosition, SetTouch, ReleaseTouch).
// Down/Up are true during the one frame after the change. A touch also moves the mouse and holds button 0,
// as the engine does on a phone. Axes "Horizontal"/"Vertical" follow the arrow keys (and WASD).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _pendDown = new HashSet<KeyCode>(), _pendUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
		static Vector3 _mouse;

		// The touch as the host set it, and as this frame reports it.
		static bool _touchHeld, _touchBegan, _touchEnded;
		static Vector2 _touchPos, _lastTouchPos;
		static Touch[] _touches = new Touch[0];

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

		public static bool anyKey { get { return _held.Count > 0; } }
		public static bool anyKeyDown { get { return _down.Count > 0; } }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static Vector3 mousePosition { get { return _mouse; } }

		public static int touchCount { get { return _touches.Length; } }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		public static float GetAxisRaw(string axisName)
		{
			if (axisName == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical") return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
			return 0f;
		}

		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		static float Axis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }

		// ---- host side (through EngineHost)

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down) { if (_held.Add(key)) _pendDown.Add(key); }
			else if (_held.Remove(key)) _pendUp.Add(key);
		}

		internal static void SetMousePosition(float x, float y) { _mouse = new Vector3(x, y, 0f); }

		internal static void SetTouch(float x, float y)
		{
			if (!_touchHeld) { _touchHeld = true; _touchBegan = true; _lastTouchPos = new Vector2(x, y); }
			_touchPos = new Vector2(x, y);
			SetMousePosition(x, y);
			SetKey(KeyCode.Mouse0, true);
		}

		internal static void ReleaseTouch()
		{
			if (!_touchHeld) return;
			_touchHeld = false;
			_touchEnded = true;
			SetKey(KeyCode.Mouse0, false);
		}

		// Start of a frame: the changes since the last frame become this frame's Down/Up and touch phase.
		internal static void BeginFrame()
		{
			_down = new HashSet<KeyCode>(_pendDown);
			_up = new HashSet<KeyCode>(_pendUp);
			_pendDown.Clear();
			_pendUp.Clear();
			if (_touchHeld || _touchEnded || _touchBegan)
			{
				TouchPhase phase = _touchBegan ? TouchPhase.Began : _touchEnded ? TouchPhase.Ended
					: _touchPos == _lastTouchPos ? TouchPhase.Stationary : TouchPhase.Moved;
				Touch t = new Touch { fingerId = 0, position = _touchPos, deltaPosition = _touchPos - _lastTouchPos,
					deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = phase };
				_touches = new[] { t };
				_lastTouchPos = _touchPos;
				_touchBegan = false;
				if (phase == TouchPhase.Ended) _touchEnded = false;
			}
			else _touches = new Touch[0];
		}

		internal static void Reset()
		{
			_held.Clear(); _pendDown.Clear(); _pendUp.Clear(); _down.Clear(); _up.Clear();
			_mouse = Vector3.zero;
			_touchHeld = _touchBegan = _touchEnded = false;
			_touches = new Touch[0];
		}
	}
}
