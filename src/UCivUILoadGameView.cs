/*
 * Shows the save slots as a vertical drag-scroll list and loads the slot the player picks. Init
 * builds one item per slot and maps each item's name to its slot number. UpdateView, UpdateLeader
 * and LoadSlot all find slots through that map, and UpdateView also expects the list's children to
 * sit in slot order. The centered item is the current choice: a press stops its shine, and a
 * finished drag restarts the shine and refreshes the advisor model. Open turns off tile
 * interaction and camera movement and Close turns them back on, so the two calls must stay paired.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class UCivUILoadGameView : UCivUIBaseView
{
	public GameObject loadListPanel;
	/// <summary>
	/// Maps an item's GameObject name, built as the panel name plus the slot number, to its slot
	/// index; a lookup with a name that isn't in the map throws.
	/// </summary>
	Dictionary<string, int> m_mapListItemIndex;
	/// <summary>
	/// Items in creation order, so a list position equals the slot number; controller navigation
	/// steps through this list.
	/// </summary>
	List<GameObject> m_itemList = new List<GameObject>();
	
	/// <summary>
	/// Slot chosen by the last LoadSlot call; it is stored before the range check runs.
	/// </summary>
	int m_iCurrentLoadSlot;

	public static UCivUILoadGameView mInstance;

	[SerializeField]
	UILabel mTipContent;

	[SerializeField]
	UISprite mTipBg;

	public override void Init(GameObject panel)
	{
		base.Init(panel);

		UCivGameUI.instance.AddPressListener(loadListPanel, OnListPress);

		m_mapListItemIndex = new Dictionary<string, int>();
		// Builds the items and makes the first one centered before the drag finish callback is
		// attached, so onDragFinished and Open always find a centered object.
		updateLoadListPanel();

		loadListPanel.GetComponent<UIDragScrollPanel>().onDragFinished = onDragFinished;
	}

	public override void Open()
	{
		base.Open();

		UCivGameUI.instance.HideTopLevelPanels();
		UCivGameUI.instance.SetReturnButton(true, OnReturn);
		UCivGameUI.instance.SetBG(true, UCivGameUI.BGList.MenuBG);

		UCivTileInteraction.allowInteraction = false;
		UCivGame.instance.camCtrl.allowUserMove = false;
		if (loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject != null)
		{
			loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject.GetComponent<UILoadItem>().startShining(true);	
		}

		UCivGameUI.instance.uiBGCamera.enabled = true;

		UpdateView();
	}

	public override void UpdateView()
	{
		base.UpdateView();

		// Refreshes the slot data first, then writes slot i into child i, which relies on
		// updateLoadListPanel having created the children in slot order.
		UCivSaveData.UpdateData();
		for (int i = 0; i < UCivSaveData.slotCount; i++)
		{
			UI.SetChildLabelText(loadListPanel.transform.GetChild(i).gameObject, "SaveTimeLabel", UCivSaveData.data[i].saveTime);
			// A slot with no difficulty text shows a numbered slot label instead; for example,
			// slot 2 gets "Slot @NUM" with 2 filled in.
			if (UCivSaveData.data[i].difficulty != string.Empty)
				UI.SetChildLabelText(loadListPanel.transform.GetChild(i).gameObject, "DifficultyLabel", UCivSaveData.data[i].difficulty);
			else
				UI.SetChildLabelText(loadListPanel.transform.GetChild(i).gameObject, "DifficultyLabel", UCivGame.LocalizeTextParamInt("Slot @NUM", i));
			UI.SetChildLabelText(loadListPanel.transform.GetChild(i).gameObject, "AgeLabel", UCivSaveData.data[i].age);
			UI.SetChildLabelText(loadListPanel.transform.GetChild(i).gameObject, "LeaderNameLabel", UCivSaveData.data[i].leaderName);
			UI.SetChildLabelText(loadListPanel.transform.GetChild(i).gameObject, "GameModeLabel", UCivSaveData.data[i].gameMode);
			UCivGameReport.ItemInfo info = UCivGameReport.GetItemInfo(UCivGameReport.ItemInfoType.Leader, UCivSaveData.data[i].civ);
			UI.SetChildSprite(loadListPanel.transform.GetChild(i).gameObject, "Icon", info.iconResourceName);
		}

		// Shows the advisor model for the civilization of the currently centered slot.
		UpdateLeader(loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject);
	}

	void Awake()
	{
		mInstance = this;
	}

	public override void Close()
	{
		if (UCivGame.inGame)
		{
			UCivGameUI.instance.uiBGCamera.enabled = false;
			UCivGameUI.instance.terrainIconContainer.SetActive(true);
		}

		base.Close();

		UCivGameUI.instance.SetReturnButton(false, OnReturn);
		UCivGameUI.instance.SetBG(false, UCivGameUI.BGList.MenuBG);
		UCivGameUI.instance.RestoreTopLevelPanels();
		UCivTileInteraction.allowInteraction = true;
		UCivGame.instance.camCtrl.allowUserMove = true;
	}

	protected void OnReturn(GameObject go)
	{
		loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject.GetComponent<UILoadItem>().startShining(false);
		Close();
		UCivGameUI.instance.SwitchPanel(UCivGame.inGame ? "GameView" : "MainMenuView");

		if (UCivGame.inGame)
		{
			UCivUIAdvisorView.ShowAdvisorModel(UCivAdvisor.COUNT, false);
		}

		// The view object is destroyed after the panel switch, so any later visit works on a new
		// instance.
		Destroy(this.gameObject);
	}

	protected void OnConfirm(GameObject go, bool pressed)
	{	
		if (pressed == false)
		{
			LoadSlot(loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject);
		}
	}

	void updateLoadListPanel()
	{	
		UIGrid grid = loadListPanel.GetComponent<UIGrid>();
		if (grid == null) { NGUIDebug.Log("grid is null"); }

		// Removes the old items and clears the list, so names, indices and positions all start
		// again from zero.
		UI.DestroyChildren(loadListPanel);
		m_itemList.Clear();

		int index = 0;

		// iPhone bug fix
		if (UCivGameUI.screenMode == UI.Mode.iPhone)
			loadListPanel.transform.localPosition = Vector3.zero;

		for (int i = 0; i < UCivSaveData.slotCount; ++i)
		{
			GameObject go = UCivGameUI.LoadUIObject("LoadItem");
			go.name = loadListPanel.name + " " + i;

			m_itemList.Add(go);

			UI.SetChildLabelText(go, "DifficultyLabel", UCivGame.LocalizeTextParamInt("Slot @NUM", i));

			go.transform.parent = loadListPanel.transform;
			// Stacks items 250 units apart going down: slot 0 sits at y=0 and slot 2 at y=-500.
			go.transform.localPosition = new Vector3(0, -i * 250);
			go.transform.localScale = new Vector3(1, 1, 1);

			UCivGameUI.instance.AddClickListener(go, OnLoadClick);
			UCivGameUI.instance.AddPressListener(go, OnLoadPress);

			if (i == 0)
			{
				go.GetComponent<UILoadItem>().startShining(true);	
				loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject = go;
			}

			// index advances together with i, so the map stores the same slot numbers as the loop.
			m_mapListItemIndex[go.name] = index++;
		}

		updateLoadItemOffset();
	}

	void updateLoadItemOffset()
	{
		for (int i = 0, imax = loadListPanel.transform.childCount; i < imax; ++i)
		{
			Transform t = loadListPanel.transform.GetChild(i);
			// Each item's scroll offset is set to its resting y, and UpdateView(0) places it with
			// no drag applied.
			t.gameObject.GetComponent<UIDragScrollObject>().mOffset = t.localPosition.y;
			t.gameObject.GetComponent<UIDragScrollObject>().UpdateView(0.0f);
		}
	}
	
	public void LoadSlot(GameObject go)
	{
		m_iCurrentLoadSlot = m_mapListItemIndex[go.name];

		// An empty leader name marks an unused slot; such a slot is ignored and the view stays
		// open.
		if (m_iCurrentLoadSlot < 0 || m_iCurrentLoadSlot > UCivSaveData.data.Length || UCivSaveData.data[m_iCurrentLoadSlot].leaderName == string.Empty)
			return;

		Close();

		UpdateLeader(go);
		Tk.Log("Load slot " + m_iCurrentLoadSlot);

		UCivGameUI.instance.ActiveHowToWinButton(false);

		// From the main menu the load event is sent at once. From a running game, the slot is
		// stored in persistent data before the game returns to the main menu and ends.
		if (lastView == "MainMenuView")
		{
			UCivGameUI.instance.cpp.SetGameMapInfo(0, string.Empty, false);
			UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, m_iCurrentLoadSlot);
		}
		else
		{
			UCivGame.persistentData.pendingLoadSlot = m_iCurrentLoadSlot;
			UCivGameUI.instance.SendSettingEvent(UCivUIEvent.SettingEvent.BackToMainMenu);
			UCivGame.instance.OnEndGame();
		}
	}

	void OnLoadClick(GameObject go)
	{
		bool inGame = UCivGame.inGame;

		// In a game with controller support, a confirm box asks first. With touch in a game, the
		// first tap shows the warning tip and the item's confirmation state, and a tap while that
		// state is set loads the slot. Outside a game the slot loads at once. The sound plays on
		// every click.
		if (Tk.GameControllerSupported() && inGame)
		{
			UCivUITopDisplayView.mInstance.ShowConfirmBox("Do you want to abandon current progress and load a game?", "Confirm", "Cancel",
			() => {
				LoadSlot(go);
			},null);
		}

		else if (go.GetComponent<UILoadItem>().mIsShowConfirmation == false && inGame == true)
		{
			ShowTip(true, UCivGame.LocalizeText("Tap again to confirm")+"\n"+UCivGame.LocalizeText("Unsaved progress will be lost"));

			go.GetComponent<UILoadItem>().ShowConfirmation("Load Game");
		}
		else
			LoadSlot(go);

		TkAudioSystem.PlayResource("Audio/Source/UI/Advance_confirm");
	}

	void OnLoadPress(GameObject go, bool pressed)
	{
		if (pressed) 
		{
			// Pressing an item stops the centered item's shine; onDragFinished turns it back on
			// for whichever item ends up centered.
			loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject.GetComponent<UILoadItem>().startShining(false);
			
			TkAudioSystem.PlayResource("Audio/Source/UI/ButtonSelect");
		}		
	}

	void onDragFinished()
	{
		loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject.GetComponent<UILoadItem>().startShining(true);
		UpdateLeader(loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject);
	}
	
	void OnListPress(GameObject go, bool pressed)
	{
		if (pressed)
		{
			loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject.GetComponent<UILoadItem>().startShining(false);
		}
	}

	void UpdateLeader(GameObject go)
	{
		int index = m_mapListItemIndex[go.name];
		int civ = UCivSaveData.data[index].civ;
		// A civ index is shifted into the advisor enum by ADVISOR_OFF_SET, so civ 3 becomes
		// (UCivAdvisor)(3 + ADVISOR_OFF_SET); a negative civ falls back to BronzeAdvisor.
		UCivAdvisor advisorID = civ >= 0 ? (UCivAdvisor)(civ + UCiv_AdvisorButton.ADVISOR_OFF_SET) : UCivAdvisor.BronzeAdvisor;

		// No advisor model is shown in iPhone screen mode; an advisor ID equal to COUNT is
		// replaced by DomesticAdvisor.
		if (UCivGameUI.screenMode != UI.Mode.iPhone)
		{
			if (advisorID != UCivAdvisor.COUNT)
				UCivUIAdvisorView.ShowAdvisorModel(advisorID, false, "HappyIdle");
			else
				UCivUIAdvisorView.ShowAdvisorModel(UCivAdvisor.DomesticAdvisor, false, "HappyIdle");
		}
	}

	public void ShowTip(bool show, string txt)
	{
		mTipContent.text = txt;
		// Both tip parts fade over 0.3 s to full or zero alpha; the text is replaced even when the
		// tip is being hidden.
		TweenAlpha.Begin(mTipContent.gameObject, 0.3f, show?1:0);
		TweenAlpha.Begin(mTipBg.gameObject, 0.3f, show?1:0);
	}

	override public void OnPressVirtualKey(VirtualKeyEvent vkEvent)
	{
		base.OnPressVirtualKey(vkEvent);
		// Only the first short press of a key acts; long presses are ignored.
		if (vkEvent.bDown && vkEvent.bLongPress == false)
			switch (vkEvent.key)
			{
			case EVirtualKey.A:
				OnLoadClick(loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject);
				break;
			case EVirtualKey.DUp:
			case EVirtualKey.DLeft:
			case EVirtualKey.LJoyUp:
			case EVirtualKey.LJoyLeft:
				int index = m_itemList.IndexOf(loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject);
				// Navigation stops at the ends of the list. If the centered object isn't in
				// m_itemList, IndexOf returns -1, so up does nothing and down recenters on slot 0.
				if (index > 0)
					loadListPanel.GetComponent<UIDragScrollPanel>().RecenterOn(index - 1);
				break;
			case EVirtualKey.DDown:
			case EVirtualKey.DRight:
			case EVirtualKey.LJoyDown:
			case EVirtualKey.LJoyRight:
				int index2 = m_itemList.IndexOf(loadListPanel.GetComponent<UIDragScrollPanel>().centeredObject);
				if (index2 < (m_itemList.Count - 1))
					loadListPanel.GetComponent<UIDragScrollPanel>().RecenterOn(index2 + 1);
				break;
			}
	}
}
