using UnityEngine;

/// <summary>
/// One UICivilopediaItem per entry the core offers; opened from the main menu and from the game.
/// </summary>
public class UCivUICivilopediaView : UCivUIPlainView
{
	public GameObject grid;
	public UIAtlas iconAtlas;

	public override void Open()
	{
		base.Open();
		FillRows<UICivilopediaItem>(grid, "CivilopediaItem", UCivCivilopedia.GetCount(), (row, i) =>
		{
			UCivCivilopedia.Entry e = UCivCivilopedia.GetEntry(i);
			row.SetInfo(e.name, iconAtlas, e.spriteName);
		});
	}
}
