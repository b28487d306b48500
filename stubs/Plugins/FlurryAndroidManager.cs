// Stand-in for the Flurry Android plug-in's ad callbacks: the events FlurryListener subscribes to, each carrying the
// ad space name. The FlurryAndroid stand-in raises only the no-fill ones (spaceDidFailToReceiveAdEvent,
// adNotAvailableForSpaceEvent, onRenderFailedEvent); the others are declared because src subscribes to them.
using System;

public class FlurryAndroidManager
{
	public static Action<string> adAvailableForSpaceEvent;
	public static Action<string> adNotAvailableForSpaceEvent;
	public static Action<string> onAdClosedEvent;
	public static Action<string> onApplicationExitEvent;
	public static Action<string> onRenderFailedEvent;
	public static Action<string> spaceDidFailToReceiveAdEvent;
	public static Action<string> spaceDidReceiveAdEvent;
	public static Action<string> onAdClickedEvent;
	public static Action<string> onAdOpenedEvent;
	public static Action<string> onVideoCompletedEvent;

	internal static void Raise(Action<string> handlers, string adSpace)
	{
		if (handlers != null)
		{
			handlers(adSpace);
		}
	}

	// Test-facing: drop every subscriber (call before building a scene).
	public static void TestReset()
	{
		adAvailableForSpaceEvent = adNotAvailableForSpaceEvent = onAdClosedEvent = onApplicationExitEvent = null;
		onRenderFailedEvent = spaceDidFailToReceiveAdEvent = spaceDidReceiveAdEvent = null;
		onAdClickedEvent = onAdOpenedEvent = onVideoCompletedEvent = null;
	}
}
