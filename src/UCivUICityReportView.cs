using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city report overlay: one UICityReportItem per own city, from the core's answer to the CityReport
/// event that opening it follows.
/// </summary>
public class UCivUICityReportView : UCivUIPlainView
{
	public GameObject grid;

	public override void Open()
	{
		base.Open();
		List<Action<UICityReportItem>> rows = UCivGameUI.instance.cityReport.cityReportRows;
		FillRows<UICityReportItem>(grid, "CityReportItem", rows.Count, (row, i) => rows[i](row));
		rows.Clear();
	}
}
