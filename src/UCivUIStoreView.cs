using UnityEngine;

/// <summary>
/// The store, opened after the main menu's animated close. Its billing service is not in this build, so it offers
/// nothing and nothing is bought; return plays the menu back in.
/// </summary>
public class UCivUIStoreView : UCivUIPlainView
{
	public override void Open()
	{
		base.Open();
		Tk.Log("Store: nothing on offer in this build");
	}

	protected override void OnReturn(GameObject go)
	{
		UCivGameUI.instance.PlaySwitchPanel(lastView);
	}
}
