using UnityEngine;

/// <summary>
/// The ten slots as the load view shows them; tapping one (or A on the centred one) saves the running
/// game into it through the core, and the view returns to the game.
/// </summary>
public class UCivUISaveGameView : UCivUILoadGameView
{
	public override void Init(GameObject panel)
	{
		base.Init(panel);
		for (int i = 0; i < loadListPanel.transform.childCount; ++i)
		{
			int slot = i;
			UIEventListener.Get(loadListPanel.transform.GetChild(i).gameObject).onClick = go => Save(slot);
		}
	}

	void Save(int slot)
	{
		TkAudioSystem.PlayResource("Audio/Source/UI/Advance_confirm");
		UCivGameUI.instance.SendSettingEvent(UCivUIEvent.SettingEvent.SaveGame, slot);
		OnReturn(null);
	}

	public override void OnPressVirtualKey(VirtualKeyEvent vkEvent)
	{
		if (vkEvent.key == EVirtualKey.A && vkEvent.bDown && !vkEvent.bLongPress)
			loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		else
			base.OnPressVirtualKey(vkEvent);
	}
}
