using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The diplomacy overlay the core opens when it answers GoDiplomacy: one UIDiplomacyItem per civ slot
/// it sent (a civ not met hides its row).
/// </summary>
public class UCivUIDiplomacyView : UCivUIPlainView
{
	public GameObject grid;

	public override void Open()
	{
		base.Open();
		List<Action<UIDiplomacyItem>> rows = UCivGameUI.instance.cityReport.diplomacyRows;
		FillRows<UIDiplomacyItem>(grid, "DiplomacyItem", rows.Count, (row, i) => rows[i](row));
		rows.Clear();
	}
}
