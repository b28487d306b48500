/*
 * Needs a BoxCollider on the same object; its Start and Update hooks do nothing.
 */
using UnityEngine;

[RequireComponent (typeof(BoxCollider))]
public class StopColliderOnPremium : MonoBehaviour 
{
	void Start ()
	{
	}
	
	void Update ()
	{
	
	}
}
