// Stand-in for UnityEngine's Object: the base of everything the engine owns. A destroyed object compares equal
// to null (==, !=, Equals, implicit bool) as on the engine. Instantiate clones a GameObject hierarchy with its
// components and field values (references into the copied hierarchy are pointed at the copy); Destroy takes
// effect at the end of the frame. Also holds the internal message dispatch (Runtime) the engine uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		internal int id { get { return _id; } }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(b, null)) return !Alive(a);
			if (ReferenceEquals(a, null)) return !Alive(b);
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public override bool Equals(object other)
		{
			if (other == null) return !Alive(this);
			return ReferenceEquals(this, other);
		}
		public override int GetHashCode() { return _id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, go => { go.transform.position = position; go.transform.rotation = rotation; });
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Runtime.pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + Math.Max(0f, t)));
		}

		// Components of active objects in the live scene (templates and inactive objects are skipped).
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Runtime.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
	}

	// Internal: the live scene, message dispatch by reflection, destroy queue, exception reporting.
	internal static class Runtime
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Methods with that name on the type and its bases up to MonoBehaviour, most derived first.
		internal static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!_methods.TryGetValue(type, out byName)) _methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
			return byName[name] = list.ToArray();
		}

		internal static MethodInfo NoArgMethod(Type type, string name)
		{
			foreach (MethodInfo m in Methods(type, name)) if (m.GetParameters().Length == 0) return m;
			return null;
		}

		// Calls the named message on one behaviour; true when it has a receiver for it.
		internal static bool Call(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			MethodInfo[] ms = Methods(mb.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo pick = null;
			object[] args = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					pick = m; args = new[] { value }; break;
				}
				if (ps.Length == 0 && pick == null) pick = m;
			}
			if (pick == null) return false;
			Invoke(mb, pick, args);
			return true;
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e, mb); }
			catch (Exception e) { Report(e, mb); }
			return null;
		}

		internal static void CallNoArg(MonoBehaviour mb, string name)
		{
			MethodInfo m = NoArgMethod(mb.GetType(), name);
			if (m == null) return;
			object r = Invoke(mb, m, null);
			// Start (and Awake) may be coroutines.
			IEnumerator e = r as IEnumerator;
			// Any IEnumerator returned by a no-argument message called here is started as a
			// coroutine, Awake included, unlike Unity, where Awake cannot act as a coroutine.
			if (e != null && !mb.destroyed) mb.StartCoroutine(e);
		}

		internal static void Report(Exception e, Object context)
		{
			EngineHost.ExceptionCount++;
			Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + (ReferenceEquals(context, null) ? "" : " (in " + SafeName(context) + ")"));
			Console.Error.WriteLine(e.StackTrace);
			if (EngineHost.ExceptionHook != null) EngineHost.ExceptionHook(e);
		}

		static string SafeName(Object o)
		{
			try { return o.ToString(); } catch { return o.GetType().Name; }
		}

		internal static bool SendTo(GameObject go, string name, object value, bool hasValue)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && Call(mb, name, value, hasValue)) any = true;
			}
			return any;
		}

		internal static void NoReceiver(string name, GameObject go, SendMessageOptions options, bool any)
		{
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyObject(go); return; }
			Transform tr = obj as Transform;
			if (tr != null) { Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject."); return; }
			Component c = obj as Component;
			if (c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Lifecycle.Disable(mb);
				if (mb != null) { Coroutines.StopAll(mb); if (mb.awoken) CallNoArg(mb, "OnDestroy"); }
				c.destroyed = true;
				if (!ReferenceEquals(c.gameObject, null)) c.gameObject.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go.activeInHierarchy) Lifecycle.DeactivateTree(go);
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed) continue;
					Coroutines.StopAll(mb);
					if (mb.awoken) CallNoArg(mb, "OnDestroy");
				}
			foreach (GameObject g in tree)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			Transform parent = go.transform.parentRaw;
			if (!ReferenceEquals(parent, null)) parent.children.Remove(go.transform);
			go.transform.parentRaw = null;
			objects.RemoveAll(o => o.destroyed);
		}

		internal static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform t in go.transform.children) Collect(t.gameObject, into);
		}

		// End of frame: the destroys whose time has come.
		internal static void FlushDestroys()
		{
			for (int guard = 0; guard < 10 && pendingDestroys.Count > 0; guard++)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < pendingDestroys.Count; i++)
				{
					if (pendingDestroys[i].Value > Time.timeD + 1e-9) continue;
					due.Add(pendingDestroys[i].Key);
					pendingDestroys.RemoveAt(i--);
				}
				if (due.Count == 0) break;
				foreach (Object o in due) DestroyNow(o);
			}
		}
	}

	// Internal: Instantiate's deep copy of a GameObject hierarchy.
	internal static class Cloner
	{
		internal static Object Clone(Object original, Action<GameObject> place)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject;
			Component srcComp = original as Component;
			if (srcRoot == null && srcComp != null) srcRoot = srcComp.gameObject;
			if (srcRoot == null)
			{
				Material m = original as Material;
				// Other than a Material, a non-scene object comes back as a fresh instance of the
				// same type with only its name set. No field values are copied, unlike Unity,
				// which copies the object's serialized data into the clone.
				Object copy = m != null ? new Material(m) : (Object)Activator.CreateInstance(original.GetType(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = Build(srcRoot, map);
			root.name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
			{
				Component sc = p.Key as Component;
				if (sc != null && !(sc is Transform)) CopyFields(sc, p.Value, map);
			}
			if (place != null) place(root);
			if (root.activeInHierarchy) Lifecycle.ActivateTree(root);
			return srcComp != null ? map[srcComp] : root;
		}

		static GameObject Build(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfRaw = src.activeSelfRaw;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocal(src.transform);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc = go.AddComponentRaw(c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)nc).enabledRaw = b.enabledRaw;
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject nc = Build(child.gameObject, map);
				nc.transform.parentRaw = go.transform;
				go.transform.children.Add(nc.transform);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fs;
			if (_fields.TryGetValue(type, out fs)) return fs;
			List<FieldInfo> list = new List<FieldInfo>();
			// Every instance field is gathered, private ones without SerializeField included,
			// apart from readonly reference fields. Unity, by contrast, copies only public or
			// SerializeField fields on Instantiate. A private field set at runtime therefore
			// carries over to the clone here, while on Unity it would fall back to its
			// initializer.
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly || f.FieldType.IsValueType || f.FieldType == typeof(string)) list.Add(f);
			return _fields[type] = list.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object v = f.GetValue(src);
				bool keep;
				object nv = CopyValue(v, map, 0, out keep);
				if (!keep) f.SetValue(dst, nv);
			}
		}

		// keep = leave the copy's own (constructor) value: delegates and non-list collections are not shared.
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth, out bool keep)
		{
			keep = false;
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : v; }
			if (v is Delegate) { keep = true; return null; }
			Type t = v.GetType();
			// Any struct is copied as it stands, whether or not it is marked Serializable. Unity
			// serializes only Serializable structs and its own built-in types.
			if (t.IsValueType) return v;
			Array arr = v as Array;
			if (arr != null)
			{
				Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) { bool k; na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, out k), i); }
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v, nl = (IList)Activator.CreateInstance(t);
				foreach (object e in src) { bool k; nl.Add(CopyValue(e, map, depth + 1, out k)); }
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable) && depth < 8)
			{
				object copy;
				try { copy = Activator.CreateInstance(t, true); } catch { return v; }
				foreach (FieldInfo f in Fields(t))
				{
					bool k;
					object fv = CopyValue(f.GetValue(v), map, depth + 1, out k);
					if (!k) f.SetValue(copy, fv);
				}
				return copy;
			}
			keep = true;
			return null;
		}
	}
}
