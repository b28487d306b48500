using UnityEngine;

public class VFX_TokenCollect : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		// Removes only this component, not its GameObject; for example, a duration of 1 plus a
		// start lifetime of 2 gives 3 seconds.
		Destroy(this, particleSystem.duration + particleSystem.startLifetime);
	}
}
