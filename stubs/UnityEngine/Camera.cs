// Stand-in for UnityEngine's Camera: the projection settings as stored values, Camera.main, and the
// screen <-> world conversions done for real (orthographic or perspective) from Screen.width/height and
// the camera's transform. Screen points are pixels from the bottom-left; their z is the distance in
// front of the camera, which looks along its local +z.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;

		float _aspect;

		static readonly List<Camera> _all = new List<Camera>();

		public Camera() { _all.Add(this); }

		// Width over height of the screen unless set.
		public float aspect
		{
			get { return _aspect > 0f ? _aspect : (float)Screen.width / Math.Max(1, Screen.height); }
			set { _aspect = value; }
		}

		// The enabled camera in the live scene tagged "MainCamera", else the first one named "Main Camera".
		public static Camera main
		{
			get
			{
				_all.RemoveAll(c => c == null);
				Camera named = null;
				foreach (Camera c in _all)
				{
					if (!c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (named == null && c.gameObject.name == "Main Camera") named = c;
				}
				return named;
			}
		}

		// Half the view height at distance d (d is ignored when orthographic).
		float HalfHeight(float d)
		{
			return orthographic ? orthographicSize : d * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hh = HalfHeight(local.z);
			float hw = hh * aspect;
			float sx = hw == 0f ? 0f : local.x / hw;
			float sy = hh == 0f ? 0f : local.y / hh;
			return new Vector3((sx + 1f) * 0.5f * Screen.width, (sy + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float hh = HalfHeight(position.z);
			float hw = hh * aspect;
			Vector3 local = new Vector3(
				(position.x / Screen.width * 2f - 1f) * hw,
				(position.y / Screen.height * 2f - 1f) * hh,
				position.z);
			return transform.position + transform.rotation * local;
		}
	}
}
