/*
 * Works out the platform by searching for substrings of SystemInfo.operatingSystem, in the order
 * Windows, Mac, Android, iPhone. Only Android and iPhone set touch control on. An operating system
 * that matches none of them leaves platformName null and isTouchedControl at its inspector value.
 */
using UnityEngine;

public class Device : MonoBehaviour 
{
	public bool isTouchedControl = false;

	private string platformName;

	void Awake()
	{
		Debug.Log(SystemInfo.deviceName);
		Debug.Log(SystemInfo.deviceType);
		Debug.Log(SystemInfo.operatingSystem);

		if(SystemInfo.operatingSystem.Contains("Windows"))
		{
			// Any Windows string that does not contain "64bit" is treated as 32-bit.
			if(SystemInfo.operatingSystem.Contains("64bit"))
			{
				Debug.Log("Win 64bit");
				platformName = "Win 64bit";
			}
			else
			{
				Debug.Log("Win 32bit");
				platformName = "Win 32bit";
			}

			isTouchedControl = false;
		}
		else if(SystemInfo.operatingSystem.Contains("Mac"))
		{
			Debug.Log("Mac");
			platformName = "Mac";

			isTouchedControl = false;
		}
		else if(SystemInfo.operatingSystem.Contains("Android"))
		{
			Debug.Log("Android");
			platformName = "Android";
			
			isTouchedControl = true;
		}
		else if(SystemInfo.operatingSystem.Contains("iPhone"))
		{
			Debug.Log("iOS");
			platformName = "iOS";
			
			isTouchedControl = true;
		}
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	    
	}

	public string PlatformName { get { return platformName; } }

    void OnDestroy()
    {
        Debug.Log("Device.OnDestroy() -------------------------------------------");
    }
}
