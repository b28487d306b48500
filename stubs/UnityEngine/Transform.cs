// Stand-in for UnityEngine's Transform: the parent/child tree (reparenting keeps the world position, and
// changes of active-in-hierarchy run OnEnable/OnDisable), local and world position, rotation and scale,
// Find/FindChild by name or "a/b" path (inactive children included), and enumeration of the children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform>();

		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;
		Vector3 _euler;
		bool _eulerValid = true;

		internal Transform() { }

		internal void CopyLocal(Transform src)
		{
			_localPosition = src._localPosition;
			_localRotation = src._localRotation;
			_localScale = src._localScale;
			_euler = src._euler;
			_eulerValid = src._eulerValid;
		}

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; _eulerValid = false; }
		}

		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		// The angles last set are read back as set (as the engine does), else derived from the rotation.
		public Vector3 localEulerAngles
		{
			get { return _eulerValid ? _euler : _localRotation.eulerAngles; }
			set { _euler = value; _eulerValid = true; _localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parentRaw, null) ? _localPosition : parentRaw.TransformPoint(_localPosition); }
			set { _localPosition = ReferenceEquals(parentRaw, null) ? value : parentRaw.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(parentRaw, null) ? _localRotation : parentRaw.rotation * _localRotation; }
			set { localRotation = ReferenceEquals(parentRaw, null) ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return ReferenceEquals(parentRaw, null) ? localEulerAngles : rotation.eulerAngles; }
			set { if (ReferenceEquals(parentRaw, null)) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Internal here, though Unity exposes lossyScale publicly; the same holds for
		/// TransformPoint and InverseTransformPoint below.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return ReferenceEquals(parentRaw, null) ? _localScale : Vector3.Scale(parentRaw.lossyScale, _localScale); }
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = _localRotation * Vector3.Scale(p, _localScale) + _localPosition;
			return ReferenceEquals(parentRaw, null) ? q : parentRaw.TransformPoint(q);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = ReferenceEquals(parentRaw, null) ? p : parentRaw.InverseTransformPoint(p);
			q = Quaternion.Inverse(_localRotation) * (q - _localPosition);
			return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		// ---- hierarchy

		public Transform parent
		{
			get { return parentRaw; }
			set { SetParent(value, true); }
		}

		/// <summary>
		/// Internal in this stub, while Unity's SetParent is public and has a one-argument overload
		/// that keeps the world position, so code using this stub can reparent only through the
		/// parent property.
		/// </summary>
		internal void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, null) ? ReferenceEquals(parentRaw, null) : ReferenceEquals(newParent, parentRaw)) return;
			for (Transform t = newParent; !ReferenceEquals(t, null); t = t.parentRaw)
				if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: a transform cannot be its own ancestor."); return; }
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (!ReferenceEquals(parentRaw, null)) parentRaw.children.Remove(this);
			parentRaw = newParent;
			if (!ReferenceEquals(newParent, null)) newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = ReferenceEquals(newParent, null) ? Vector3.one : newParent.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool nowActive = go.activeInHierarchy;
			if (wasActive && !nowActive) Lifecycle.DeactivateTree(go);
			else if (!wasActive && nowActive) Lifecycle.ActivateTree(go);
		}

		// A child by name, or a descendant by path "a/b/c"; inactive ones included.
		public Transform Find(string name)
		{
			// A null name gives null in this stub, unlike Unity, which throws
			// ArgumentNullException.
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.children) if (c.gameObject.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
