// Stand-in for UnityEngine's GameObject: name, tag, layer, active state (OnEnable/OnDisable cascade as on the
// engine), its components (Transform first), the GetComponent family, SendMessage/SendMessageUpwards/
// BroadcastMessage, Find of active live objects, and the Unity 4 shortcut properties (renderer, audio, ...).
// A prefab template (Resources) is a GameObject outside the live scene: never updated, never found.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool template;
		internal bool activeSelfRaw = true;
		readonly Transform _transform;

		/// <summary>
		/// Any string is stored as the tag here, whereas Unity throws for a tag not defined in the
		/// project's tag list.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here, whereas Unity accepts only 0 to 31 and reports an
		/// error otherwise.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool template)
		{
			this.name = name;
			this.template = template;
			_transform = new Transform();
			_transform.gameObjectRaw = this;
			this.components.Add(_transform);
			if (!template) Runtime.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfRaw; } }

		// Active in the live scene: itself and all its parents active, and not part of a prefab template.
		public bool activeInHierarchy
		{
			get
			{
				for (GameObject g = this; g != null; )
				{
					if (!g.activeSelfRaw || g.template || g.destroyed) return false;
					Transform p = g._transform.parentRaw;
					g = ReferenceEquals(p, null) ? null : p.gameObject;
				}
				return true;
			}
		}

		// Itself and all its parents active (templates included): the engine's "active" for the GetComponent family.
		internal bool activeChain
		{
			get
			{
				for (Transform t = _transform; !ReferenceEquals(t, null); t = t.parentRaw)
					if (!t.gameObject.activeSelfRaw) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfRaw) return;
			bool was = activeInHierarchy;
			activeSelfRaw = value;
			bool now = activeInHierarchy;
			if (was && !now) Lifecycle.DeactivateTree(this);
			else if (!was && now) Lifecycle.ActivateTree(this);
		}

		// ---- components

		internal Component AddComponentRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRaw = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: not a component type: " + type);
				return null;
			}
			if (type == typeof(Transform)) return _transform;
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type req = ((RequireComponent)a).requiredType;
				if (req != null && GetComponent(req) == null) AddComponent(req);
			}
			Component c = AddComponentRaw(type);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy) Lifecycle.Wake(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components) { T t = c as T; if (t != null && !c.destroyed) list.Add(t); }
			return list.ToArray();
		}

		// Depth first over itself and its children; only active objects unless includeInactive.
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		internal Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeChain) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in _transform.children)
			{
				if (!includeInactive && !child.gameObject.activeSelfRaw) continue;
				c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component { return GetComponentInChildren(typeof(T), false) as T; }

		internal Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			if (includeInactive || activeChain) CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			foreach (Transform child in _transform.children)
				if (includeInactive || child.gameObject.activeSelfRaw) child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), false), c => (T)c);
		}

		internal Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; !ReferenceEquals(t, null); t = t.parentRaw)
			{
				if (!t.gameObject.activeChain) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>() where T : Component { return GetComponentInParent(typeof(T)) as T; }

		// ---- Unity 4 shortcut properties
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		// ---- messages (not sent to inactive objects; disabled behaviours receive them, as on the engine)

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Runtime.NoReceiver(methodName, this, options, Runtime.SendTo(this, methodName, null, false));
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Runtime.NoReceiver(methodName, this, options, Runtime.SendTo(this, methodName, value, true));
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { Upwards(methodName, null, false, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Upwards(methodName, value, true, options); }

		void Upwards(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = _transform; !ReferenceEquals(t, null); t = t.parentRaw)
				if (Runtime.SendTo(t.gameObject, methodName, value, hasValue)) any = true;
			Runtime.NoReceiver(methodName, this, options, any);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			List<GameObject> tree = new List<GameObject>();
			Runtime.Collect(this, tree);
			bool any = false;
			foreach (GameObject g in tree) if (Runtime.SendTo(g, methodName, null, false)) any = true;
			Runtime.NoReceiver(methodName, this, options, any);
		}

		// ---- finding live objects

		// An active object in the live scene by name, or by a path "a/b" from a root.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0)
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in Runtime.objects)
				{
					if (g.destroyed || g.name != parts[0] || !ReferenceEquals(g._transform.parentRaw, null)) continue;
					Transform t = parts.Length > 1 ? g._transform.Find(parts[1]) : g._transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject g in Runtime.objects)
				if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}
}
