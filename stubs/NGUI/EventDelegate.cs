// Stand-in for NGUI's EventDelegate: a target behaviour and the name of one of its parameterless methods (public
// or not), set in a prefab (so serializable, copied with its prefab); Execute calls it. Used by UIEventTrigger.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public void Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName)) return;
		MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (m == null) Debug.LogError("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
		else m.Invoke(target, null);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}
