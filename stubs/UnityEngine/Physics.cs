// Stand-in for UnityEngine's Collider, BoxCollider and Rigidbody, and the trigger detection of the physics
// engine: each frame, when the world boxes of two enabled colliders on active objects start to overlap
// (strictly: touching faces do not count) and one of them has a Rigidbody on its object or a parent,
// OnTriggerEnter(Collider other) is sent to both objects (disabled behaviours included, as on the engine).
// Boxes are axis-aligned: center and size scaled by the lossy scale, placed by the transform (rotation ignored).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal virtual bool WorldBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool WorldBox(out Vector3 min, out Vector3 max)
		{
			Transform t = transform;
			Vector3 c = t.TransformPoint(center);
			Vector3 s = Vector3.Scale(size, t.lossyScale);
			Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
			min = c - half;
			max = c + half;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
	}

	internal static class Triggers
	{
		const float Eps = 1e-4f;
		static readonly HashSet<long> _touching = new HashSet<long>();

		internal static void Reset() { _touching.Clear(); }

		struct Box { public Collider c; public Vector3 min, max; public bool body; }

		internal static void Check()
		{
			List<Box> boxes = new List<Box>();
			foreach (GameObject go in Runtime.objects.ToArray())
			{
				if (go.destroyed || go.components.Count < 2 || !go.activeInHierarchy) continue;
				foreach (Component comp in go.components)
				{
					Collider c = comp as Collider;
					if (c == null || !c.enabled || c.destroyed) continue;
					Box b = new Box { c = c };
					if (!c.WorldBox(out b.min, out b.max)) continue;
					b.body = go.GetComponentInParent(typeof(Rigidbody)) != null;
					boxes.Add(b);
				}
			}
			HashSet<long> now = new HashSet<long>();
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < boxes.Count; i++)
			{
				Box a = boxes[i];
				if (!a.body) continue;
				for (int j = 0; j < boxes.Count; j++)
				{
					Box b = boxes[j];
					if (i == j || (b.body && j < i) || ReferenceEquals(a.c.gameObject, b.c.gameObject)) continue;
					if (!(a.min.x < b.max.x - Eps && b.min.x < a.max.x - Eps && a.min.y < b.max.y - Eps && b.min.y < a.max.y - Eps
						&& a.min.z < b.max.z - Eps && b.min.z < a.max.z - Eps)) continue;
					long key = Key(a.c, b.c);
					now.Add(key);
					if (!_touching.Contains(key)) entered.Add(new KeyValuePair<Collider, Collider>(a.c, b.c));
				}
			}
			_touching.Clear();
			_touching.UnionWith(now);
			foreach (var p in entered)
			{
				if (p.Key.destroyed || p.Value.destroyed) continue;
				Runtime.SendTo(p.Key.gameObject, "OnTriggerEnter", p.Value, true);
				if (p.Key.destroyed || p.Value.destroyed) continue;
				Runtime.SendTo(p.Value.gameObject, "OnTriggerEnter", p.Key, true);
			}
		}

		static long Key(Collider a, Collider b)
		{
			long x = a.id, y = b.id;
			return x < y ? (x << 32) | y : (y << 32) | x;
		}
	}
}
