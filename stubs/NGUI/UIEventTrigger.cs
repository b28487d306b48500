// Stand-in for NGUI's UIEventTrigger: turns the OnPress(bool) that UICamera sends to its object into the prefab's
// onPress (pressed) or onRelease (let go) delegates. Only these two lists: the HUD's grab button needs them.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		if (enabled) EventDelegate.Execute(pressed ? onPress : onRelease);
	}
}
