using UnityEngine;
using System.Collections.Generic;

// The game's inputs on top of UnityEngine.Input, as named buttons and axes. Keyboard map:
//   OK: Return, Space       Grab: G, LeftShift       Pause: P       back key: Escape
//   PowerupBlue: 1    PowerupYellow: 2    PowerupRed: 3    PowerupGreen: 4
//   Horizontal: LeftArrow or A = -1, RightArrow or D = +1
//   Vertical:   DownArrow or S = -1, UpArrow or W = +1
// The slide controls read the first finger on the screen through GetInstance().
// While inputs are disabled every query reads as nothing pressed and the back key is ignored.

public class InputManager : MonoBehaviour
{
	public delegate void BackPressedDelegate();

	static readonly Dictionary<string, KeyCode[]> _buttons = new Dictionary<string, KeyCode[]>()
	{
		{ "OK", new KeyCode[] { KeyCode.Return, KeyCode.Space } },
		{ "Grab", new KeyCode[] { KeyCode.G, KeyCode.LeftShift } },
		{ "Pause", new KeyCode[] { KeyCode.P } },
		{ "PowerupBlue", new KeyCode[] { KeyCode.Alpha1 } },
		{ "PowerupYellow", new KeyCode[] { KeyCode.Alpha2 } },
		{ "PowerupRed", new KeyCode[] { KeyCode.Alpha3 } },
		{ "PowerupGreen", new KeyCode[] { KeyCode.Alpha4 } },
	};

	static InputManager _instance;
	static bool _inputEnabled = true;
	static BackPressedDelegate _backPressed;

	// Buttons consumed during the frame _consumedFrame.
	static HashSet<string> _consumed = new HashSet<string>();
	static int _consumedFrame = -1;

	/// <summary>
	/// Raised once when the back key (Escape) goes down, for the most recent subscriber only (the
	/// screen or popup on top); once it unsubscribes, the one before it gets the key again.
	/// Subscribers must unsubscribe in OnDestroy.
	/// </summary>
	public static event BackPressedDelegate backPressedEvent
	{
		add
		{
			// Something must watch the back key each frame.
			GetInstance();
			_backPressed += value;
		}
		remove
		{
			_backPressed -= value;
		}
	}

	/// <summary>
	/// The per-frame object. One is made on a hidden object if the scene holds none.
	/// </summary>
	public static InputManager GetInstance()
	{
		if (_instance == null)
		{
			GameObject obj = new GameObject("InputManager");
			_instance = obj.AddComponent<InputManager>();
		}
		return _instance;
	}

	/// <summary>
	/// A new instance (a new scene) starts with nothing consumed.
	/// </summary>
	protected void Awake()
	{
		_instance = this;
		_consumed.Clear();
		_consumedFrame = -1;
	}

	void Update()
	{
		if (_instance == this && _inputEnabled && Input.GetKeyDown(KeyCode.Escape) && _backPressed != null)
		{
			System.Delegate[] subscribers = _backPressed.GetInvocationList();
			((BackPressedDelegate)subscribers[subscribers.Length - 1])();
		}
	}

	public static void EnableInputs()
	{
		_inputEnabled = true;
		GetInstance();
	}

	public static void DisableInputs()
	{
		_inputEnabled = false;
	}

	public static bool InputEnabled()
	{
		return _inputEnabled;
	}

	public static bool GetKey(KeyCode key)
	{
		return _inputEnabled && Input.GetKey(key);
	}

	public static bool GetButton(string buttonName)
	{
		return ButtonKeys(buttonName, false);
	}

	public static bool GetButtonDown(string buttonName)
	{
		return ButtonKeys(buttonName, true);
	}

	/// <summary>
	/// The button reads as not pressed for the rest of this frame, so later readers do not act on
	/// the same press.
	/// </summary>
	public static void Consume(string buttonName)
	{
		if (_consumedFrame != Time.frameCount)
		{
			_consumed.Clear();
			_consumedFrame = Time.frameCount;
		}
		_consumed.Add(buttonName);
	}

	/// <summary>
	/// -1, 0 or 1 from the keys of "Horizontal" or "Vertical".
	/// </summary>
	public static float GetAxis(string axisName)
	{
		if (!_inputEnabled)
		{
			return 0f;
		}

		float axis = 0f;
		if (axisName == "Horizontal")
		{
			if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
				axis -= 1f;
			if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
				axis += 1f;
		}
		else if (axisName == "Vertical")
		{
			if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
				axis -= 1f;
			if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
				axis += 1f;
		}
		return axis;
	}

	static bool ButtonKeys(string buttonName, bool down)
	{
		KeyCode[] keys;
		if (!_inputEnabled || !_buttons.TryGetValue(buttonName, out keys))
		{
			return false;
		}
		if (_consumedFrame == Time.frameCount && _consumed.Contains(buttonName))
		{
			return false;
		}
		for (int i = 0; i < keys.Length; i++)
		{
			if (down ? Input.GetKeyDown(keys[i]) : Input.GetKey(keys[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A finger is on the screen.
	/// </summary>
	public bool Touching
	{
		get
		{
			if (!_inputEnabled || Input.touchCount == 0)
			{
				return false;
			}
			TouchPhase phase = Input.GetTouch(0).phase;
			return phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
		}
	}

	/// <summary>
	/// The finger touched down this frame.
	/// </summary>
	public bool Pressed
	{
		get { return Touching && Input.GetTouch(0).phase == TouchPhase.Began; }
	}

	/// <summary>
	/// Where the finger is, in screen pixels.
	/// </summary>
	public Vector2 TouchPosition
	{
		get { return Touching ? Input.GetTouch(0).position : Vector2.zero; }
	}
}
