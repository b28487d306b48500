// Stand-in for NGUI's UIRoot: the top of a UI hierarchy. Broadcast sends a message to every object under
// every enabled UIRoot.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in list.ToArray()) {
			if (root != null)
				root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
