// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: the owning gameObject/transform, the
// GetComponent family and SendMessage forwarded to it, enabled (OnEnable/OnDisable), coroutines, and the
// life cycle the engine runs (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy; message
// methods of any access level are found by reflection).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Like Unity, these forward to their GameObject and to Lifecycle, but isActiveAndEnabled is
	/// internal here while Unity makes it public. MonoBehaviour offers only
	/// StartCoroutine(IEnumerator), StartCoroutine(string) and StopCoroutine(string), and lacks
	/// Unity's Invoke family, StopAllCoroutines and the other coroutine overloads.
	/// </summary>
	public class Component : Object
	{
		internal GameObject gameObjectRaw;

		public GameObject gameObject { get { return gameObjectRaw; } }
		public Transform transform { get { return ReferenceEquals(gameObjectRaw, null) ? null : gameObjectRaw.transform; } }

		public override string name
		{
			// A component with no object keeps a name of its own here, while in Unity a component
			// always belongs to a GameObject and shares its name.
			get { return ReferenceEquals(gameObjectRaw, null) ? base.name : gameObjectRaw.name; }
			set { if (ReferenceEquals(gameObjectRaw, null)) base.name = value; else gameObjectRaw.name = value; }
		}


		public Component GetComponent(Type type) { return gameObjectRaw.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObjectRaw.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return gameObjectRaw.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObjectRaw.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObjectRaw.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObjectRaw.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() where T : Component { return gameObjectRaw.GetComponentInParent<T>(); }

		// Unity 4 shortcut properties.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SendMessage(string methodName, SendMessageOptions options) { gameObjectRaw.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectRaw.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObjectRaw.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { gameObjectRaw.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObjectRaw.BroadcastMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledRaw = true;

		public bool enabled
		{
			get { return enabledRaw; }
			set
			{
				if (enabledRaw == value) return;
				enabledRaw = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null || destroyed || !mb.awoken || !gameObjectRaw.activeInHierarchy) return;
				if (value) Lifecycle.Enable(mb); else Lifecycle.Disable(mb);
			}
		}

		internal bool isActiveAndEnabled { get { return enabledRaw && !destroyed && gameObjectRaw.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled;
		internal Action updateCall, lateUpdateCall;
		internal bool callsLooked;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			System.Reflection.MethodInfo m = Runtime.NoArgMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e = (IEnumerator)Runtime.Invoke(this, m, null);
			return e == null ? null : Coroutines.Start(this, e, methodName);
		}

		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }
	}

	// Internal: the engine's life-cycle calls.
	internal static class Lifecycle
	{
		// Awake (once) then OnEnable, for a behaviour on an active object.
		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Runtime.behaviours.Add(mb);
				Runtime.CallNoArg(mb, "Awake");
			}
			if (mb.enabledRaw && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
		}

		internal static void Enable(MonoBehaviour mb)
		{
			if (mb.onEnableCalled) return;
			mb.onEnableCalled = true;
			Runtime.CallNoArg(mb, "OnEnable");
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Runtime.CallNoArg(mb, "OnDisable");
		}

		// The object (and what is below it) has just become active in the scene.
		internal static void ActivateTree(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && go.activeInHierarchy) Wake(mb);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfRaw) ActivateTree(child.gameObject);
		}

		// The object (and what is below it) has just stopped being active: OnDisable, and coroutines stop.
		internal static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				Coroutines.StopAll(mb);
				Disable(mb);
			}
			foreach (Transform child in go.transform.children.ToArray()) DeactivateTree(child.gameObject);
		}

		static void LookUpCalls(MonoBehaviour mb)
		{
			mb.callsLooked = true;
			System.Reflection.MethodInfo u = Runtime.NoArgMethod(mb.GetType(), "Update");
			if (u != null) mb.updateCall = () => Runtime.Invoke(mb, u, null);
			System.Reflection.MethodInfo l = Runtime.NoArgMethod(mb.GetType(), "LateUpdate");
			if (l != null) mb.lateUpdateCall = () => Runtime.Invoke(mb, l, null);
		}

		// A behaviour whose object (or a parent) was destroyed earlier in this frame gets no more Update.
		static bool BeingDestroyed(MonoBehaviour mb)
		{
			foreach (KeyValuePair<Object, double> p in Runtime.pendingDestroys)
			{
				if (p.Value > Time.timeD + 1e-9) continue;
				if (ReferenceEquals(p.Key, mb)) return true;
				for (Transform t = mb.transform; t != null; t = t.parent)
					if (ReferenceEquals(p.Key, t.gameObject)) return true;
			}
			return false;
		}

		// One frame of Start / Update / coroutines / LateUpdate over the behaviours awake at its beginning.
		internal static void RunFrame()
		{
			Runtime.behaviours.RemoveAll(b => b.destroyed);
			MonoBehaviour[] all = Runtime.behaviours.ToArray();
			// A frame here runs only Start, Update, coroutines and LateUpdate; Unity's loop also
			// calls FixedUpdate and OnGUI, which this stub never calls.
			foreach (MonoBehaviour mb in all)
			{
				if (mb.started || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				Runtime.CallNoArg(mb, "Start");
			}
			foreach (MonoBehaviour mb in all)
			{
				if (!mb.started || !mb.isActiveAndEnabled || BeingDestroyed(mb)) continue;
				if (!mb.callsLooked) LookUpCalls(mb);
				if (mb.updateCall != null) mb.updateCall();
			}
			Coroutines.RunFrame();
			foreach (MonoBehaviour mb in all)
			{
				if (!mb.started || !mb.isActiveAndEnabled) continue;
				if (!mb.callsLooked) LookUpCalls(mb);
				if (mb.lateUpdateCall != null) mb.lateUpdateCall();
			}
		}
	}
}
