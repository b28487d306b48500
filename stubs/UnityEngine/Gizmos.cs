// Stand-in for UnityEngine's Gizmos: editor drawing, nothing to draw here.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}
}
