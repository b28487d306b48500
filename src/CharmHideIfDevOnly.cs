/*
 * Hides its GameObject at start when the charm named by CharmId has a dev-only type.
 */
using UnityEngine;

public class CharmHideIfDevOnly : MonoBehaviour
{
	public string CharmId;

	private void Start()
	{
		MysteryBox.CharmInfo charmInfo = GachaManager.GetInstance().GetInfo(this.CharmId);
		if (MysteryBox.IsDevOnly((int)charmInfo.type))
		{
			base.gameObject.SetActive(false);
		}
	}
}
