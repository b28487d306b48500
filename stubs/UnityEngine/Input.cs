// Stand-in for UnityEngine's Input, Touch and TouchPhase: held keys and one touch, as the host sets them
// through EngineHost (SetKey, SetTouch, ReleaseTouch). GetKeyDown is true during the one frame after the
// press; a touch reports Began in the frame after it starts, then Moved/Stationary, and Ended once after release.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _pendDown = new HashSet<KeyCode>();
		static HashSet<KeyCode> _down = new HashSet<KeyCode>();

		// The touch as the host set it, and as this frame reports it.
		static bool _touchHeld, _touchBegan, _touchEnded;
		static Vector2 _touchPos, _lastTouchPos;
		static Touch[] _touches = new Touch[0];

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }

		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		// ---- host side (through EngineHost)

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down) { if (_held.Add(key)) _pendDown.Add(key); }
			else _held.Remove(key);
		}

		internal static void SetTouch(float x, float y)
		{
			if (!_touchHeld) { _touchHeld = true; _touchBegan = true; _lastTouchPos = new Vector2(x, y); }
			_touchPos = new Vector2(x, y);
		}

		internal static void ReleaseTouch()
		{
			if (!_touchHeld) return;
			_touchHeld = false;
			_touchEnded = true;
		}

		// Start of a frame: the changes since the last frame become this frame's key downs and touch phase.
		internal static void BeginFrame()
		{
			_down = new HashSet<KeyCode>(_pendDown);
			_pendDown.Clear();
			if (_touchHeld || _touchEnded || _touchBegan)
			{
				TouchPhase phase = _touchBegan ? TouchPhase.Began : _touchEnded ? TouchPhase.Ended
					: _touchPos == _lastTouchPos ? TouchPhase.Stationary : TouchPhase.Moved;
				_touches = new[] { new Touch { position = _touchPos, deltaPosition = _touchPos - _lastTouchPos, phase = phase } };
				_lastTouchPos = _touchPos;
				_touchBegan = false;
				if (phase == TouchPhase.Ended) _touchEnded = false;
			}
			else _touches = new Touch[0];
		}

		internal static void Reset()
		{
			_held.Clear(); _pendDown.Clear(); _down.Clear();
			_touchHeld = _touchBegan = _touchEnded = false;
			_touches = new Touch[0];
		}
	}
}
