// Stand-in for UnityEngine's Animator: no animation is played. Parameters (bool, int, float) are stored and
// read back; triggers stay set until ResetTrigger (IsTriggerSet reads them, a stand-in addition for tests).
// Animation events are data: the prefab lists them in `events`. When a trigger, a bool turned on or a Play state is set,
// each event listed for that name is sent as gameObject.SendMessage(function, DontRequireReceiver) (or
// SendMessageUpwards when `upwards`) once `delay` seconds of scaled game time have passed while the animator
// is enabled and active. The count-down runs in a small hidden MonoBehaviour (AnimatorEventPump) that the
// animator adds to its object when it first has an event to send, since the runtime updates MonoBehaviours
// only. Even a delay of 0 waits for that Update, so an event never runs inside the SetTrigger call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimatorEvent
	{
		public string trigger;
		public string function;
		public float delay;
		public bool upwards;
	}

	public class Animator : Behaviour
	{
		public List<AnimatorEvent> events = new List<AnimatorEvent>();

		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly HashSet<string> _triggers = new HashSet<string>();

		public void SetBool(string name, bool value) { bool old = GetBool(name); _bools[name] = value; if (value && !old) QueueEvents(name); }
		public bool GetBool(string name) { bool v; return _bools.TryGetValue(name, out v) && v; }
		public void SetInteger(string name, int value) { _ints[name] = value; }
		public int GetInteger(string name) { int v; return _ints.TryGetValue(name, out v) ? v : 0; }
		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { float v; return _floats.TryGetValue(name, out v) ? v : 0f; }

		public void SetTrigger(string name)
		{
			_triggers.Add(name);
			QueueEvents(name);
		}

		public void ResetTrigger(string name) { _triggers.Remove(name); }
		public bool IsTriggerSet(string name) { return _triggers.Contains(name); }

		public void Play(string stateName) { QueueEvents(stateName); }

		void QueueEvents(string name)
		{
			if (events == null || gameObject == null) return;
			foreach (AnimatorEvent e in events)
			{
				if (e == null || e.trigger != name || string.IsNullOrEmpty(e.function)) continue;
				AnimatorEventPump pump = gameObject.GetComponent<AnimatorEventPump>();
				if (pump == null) pump = gameObject.AddComponent<AnimatorEventPump>();
				AnimatorEventPump.Pending.Add(new AnimatorEventPump.Item { animator = this, evt = e, remaining = e.delay });
			}
		}
	}

	// Internal helper of Animator (see above): counts the pending events of the animators on its object down.
	public class AnimatorEventPump : MonoBehaviour
	{
		internal class Item
		{
			public Animator animator;
			public AnimatorEvent evt;
			public float remaining;
		}

		// All pending events of all animators; each pump handles the ones of its own object.
		internal static readonly List<Item> Pending = new List<Item>();

		void Update()
		{
			List<Item> due = null;
			for (int i = Pending.Count - 1; i >= 0; i--)
			{
				Item item = Pending[i];
				if (item.animator == null) { Pending.RemoveAt(i); continue; }
				if (item.animator.gameObject != gameObject || !item.animator.enabled) continue;
				item.remaining -= Time.deltaTime;
				if (item.remaining > 1e-4f) continue;
				Pending.RemoveAt(i);
				if (due == null) due = new List<Item>();
				due.Insert(0, item);
			}
			if (due == null) return;
			foreach (Item item in due)
			{
				if (item.evt.upwards) gameObject.SendMessageUpwards(item.evt.function, SendMessageOptions.DontRequireReceiver);
				else gameObject.SendMessage(item.evt.function, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
