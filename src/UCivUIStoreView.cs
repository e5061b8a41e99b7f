using UnityEngine;

/// <summary>
/// The store, opened after the main menu's animated close. Its billing service is not in this build, so it offers
/// nothing and nothing is bought; return plays the menu back in.
/// </summary>
public class UCivUIStoreView : UCivUIBaseView
{
	public override void Open()
	{
		base.Open();
		UCivGameUI.instance.SetReturnButton(true, OnReturn);
		Tk.Log("Store: nothing on offer in this build");
	}

	public override void Close()
	{
		base.Close();
		UCivGameUI.instance.SetReturnButton(false, OnReturn);
	}

	void OnReturn(GameObject go)
	{
		UCivGameUI.instance.PlaySwitchPanel(lastView);
	}
}
