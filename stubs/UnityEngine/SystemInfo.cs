// Stand-in for UnityEngine's SystemInfo: a fixed description of an Android phone (the platform the code
// was built for). The host may change the values.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceName { get; set; } = "Stand-in Phone";
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
		public static string deviceUniqueIdentifier { get; set; } = "00000000-0000-0000-0000-000000000000";
		public static string operatingSystem { get; set; } = "Android OS (stand-in)";
	}
}
