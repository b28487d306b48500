/*
 * A one-shot tutorial trigger that any mover can pass through. The first player to enter it starts
 * the tutorial and removes it. Its debug visual is hidden outside the editor.
 */
using UnityEngine;

public class TileTutorialTrigger : TileDynamic
{
	public GameObject DebugVisual;
	
	protected override void Start() {
		base.Start ();
		if (DebugVisual != null && !Controller.GetInstance().InEditor()) {
			DebugVisual.SetActive(false);
		}
	}
	
	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		return true;
	}
	/// <summary>
	/// Public entry point that other code can call to pass a collision to the handler.
	/// </summary>
	public void TriggerEnter(Collider other)
	{
		OnTriggerEnter (other);
	}
	void OnTriggerEnter(Collider other)
	{
		var player = other.gameObject.GetComponent<TilePlayer> ();
		if (player != null) {
			UIController.GetInstance().TriggerTutorial();
			Suicide();
		}
	}
}
