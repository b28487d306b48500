// Stand-in for NGUI's UICamera: the UI camera and the input state src reads and writes.
// Host-facing part: Tap, Press, Drag and Notify deliver touches to an object as NGUI did (by SendMessage),
// each message only when onCustomInput (if set) returns true for it.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The game's local change: the input gate returns whether input is processed.
	public delegate bool CustomInput();

	public static CustomInput onCustomInput;
	public static GameObject selectedObject;

	public bool allowMultiTouch = true;

	// Sends funcName (with param, if any) to go when input is let through.
	public static void Notify(GameObject go, string funcName, object param)
	{
		if (go == null || (onCustomInput != null && !onCustomInput()))
			return;
		if (param == null)
			go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else
			go.SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}

	public static void Press(GameObject go, bool pressed)
	{
		Notify(go, "OnPress", pressed);
	}

	// A tap: OnPress(true), OnPress(false), OnClick.
	public static void Tap(GameObject go)
	{
		Press(go, true);
		Press(go, false);
		Notify(go, "OnClick", null);
	}

	public static void Drag(GameObject go, Vector2 delta)
	{
		Notify(go, "OnDrag", delta);
	}
}
