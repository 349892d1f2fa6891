/*
 * Fills the UI slot items in order from the server's battle slot list: slot i shows entry i, and
 * slots past the end of that list are reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusSlotController : Singleton <BonusSlotController>
{
	public List <BonusSlotItem> Slots = new List <BonusSlotItem> ();

	public void UpdateSlots (List <ServerSyncManager.BattleInventorySetupItem> battleSlots)
	{
		for (int i = 0; i < Slots.Count; i++) {
						if (i < battleSlots.Count) {
								Slots [i].Setup (battleSlots [i]);
						} else {
								Slots [i].Reset ();
						}
				}
	}
}
