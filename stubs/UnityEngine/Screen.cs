// Stand-in for UnityEngine's Screen: the window size in pixels (default 1280x720) and dpi (0 = unknown,
// as the engine reports it when it cannot tell). Only the host changes them, through Set (host-facing).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static float dpi { get; private set; } = 0f;

		// Host-facing.
		public static void Set(int w, int h, float dotsPerInch = 0f)
		{
			width = w;
			height = h;
			dpi = dotsPerInch;
		}
	}
}
