/*
 * Stats screen. PopulateCharms adds a stat container to the grid for each charm whose type flags
 * include a cave or skin unlock. Start logs the screen opening and attaches the back-button
 * handler, which OnDestroy detaches.
 */
using UnityEngine;

public class ScreenStats : ScreenBase {
	public UIGrid Grid;
	
	private GameObject[] _panels;
	
	private void Start () {
		PopulateCharms();
		FlurryListener.onStatsOpen();
		InputManager.backPressedEvent += ActionBack;
	}
	
	private void PopulateCharms() {
		GameObject prefab = (GameObject)Resources.Load("UI/Prefabs/Stat Container", typeof(GameObject));
		MysteryBox.CharmInfo[] _charms = GachaManager.GetInstance().GetCharms();
		// Sized to all charms but filled only up to j, so trailing entries stay null when charms
		// are skipped.
		_panels = new GameObject[_charms.Length];
		
		int j = 0;
		for (int i=0; i<_panels.Length; i++) {
			bool show = false;
			
			// Type is a bit-flag set; either unlock flag is enough to list the charm.
			if ((_charms[i].type & MysteryBox.BoxAttribute.UNLOCKCAVE) != 0) {
				show = true;	
			}
			
			if ((_charms[i].type & MysteryBox.BoxAttribute.UNLOCKSKIN) != 0) {
				show = true;	
			}
			
			if (show) {
				_panels[j] = NGUITools.AddChild(Grid.gameObject, prefab);
				StatContainer charmPanel = _panels[j].GetComponent<StatContainer>();
				// j is the position among the listed charms, not the charm's index i.
				charmPanel.SetCollection(j, _charms[i].reward);
				j++;
			}
		}
	}
	
	public void ActionBack() {
		MoveBackward();
	}
	
	public void ActionStore() {
		MoveForward("store");
	}
	
	private void OnDestroy() {
		InputManager.backPressedEvent -= ActionBack;
	}
}
