/*
 * Drives the in-game HUD: the slide-out system, information and tech panels, the active-unit /
 * end-turn button, the era, gold and tech readouts, and gamepad input while the map is the only
 * view shown. Touch input arrives through listeners registered in Init, and gamepad input through
 * OnPressVirtualKey, which mostly calls the same handlers. Both paths end in UCivGameUI events or
 * panel switches. Update polls the press timers set by the press handlers to detect long presses
 * and to time the end-turn tip. The active-unit count from SetActiveUnitNum decides whether that
 * button acts as "next unit" or as the end-turn prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UCivUIGameView : UCivUIBaseView
{
	/// <summary>
	/// Set in Awake, so it refers to whichever instance woke last.
	/// </summary>
	public static UCivUIGameView mInstance;

	public GameObject backButton;
	public GameObject systemMenuButton;
	public GameObject advisorMenuButton;
	public GameObject activeUnitButton;
	public GameObject cityControlButton;
	public GameObject techListButton;
	public GameObject techBgButton;
	public GameObject saveGameButton;
	public GameObject loadGameButton;
	public GameObject achievementButton;
	public UISlideBtn quitButton;
	public GameObject mQuickBtnBg;
	public GameObject musicButton;
	public GameObject soundButton;
	public UISlideSetting musicSlider;
	public UISlideSetting soundSlider;
	//System Slide Panel
	public GameObject cityReportButton;
	//Tips Slide Panel
	public GameObject howToWinButton;
	public GameObject diplomacyButton;
	public GameObject spaceProjectButton;
	public GameObject changeGovernmentButton;
	//Information Slide Panel
	public GameObject civilopediaButton;
	public GameObject informationButton;

	public GameObject cityControlWidget;
	public GameObject cityInfoContainer;
	public GameObject eraLabel;
	public GameObject totalGoldLabel;
	public GameObject turnTechLabel;

	public GameObject techListPanel;
	public UILabel techLabel;
	public UILabel techLabel2;
	public UISprite techIcon;
	public UISlider techProgress;

	public GameObject techPanel;
	public GameObject informationPanel;
	public GameObject settingPanel;
	public GameObject objectivePanel;
	public GameObject endturnWidget;
	public UILabel endturnLabel;
	public GameObject endturnSandglass;
	public GameObject endturnTip;
	public float endTurnTipShowTime = 5.0f;
	
	public UILabel objectiveTurnLabel;

	public GameObject inGameMask;

	// tech tree
	public GameObject techTreeButton;

	/// <summary>
	/// Press state for the tech list items. OnListItemPressEvent and OnListItemDragEvent set it,
	/// Update advances the timer, and the release resets it.
	/// </summary>
	private float pressedTime = 0;
	private bool isLongPress = false;
	private bool isDragged = false;
	private bool isPressed = false;

	/// <summary>
	/// Press state for the active-unit button, kept apart from the tech-item state so both can be
	/// tracked at once. bShowEndturnArrow records whether the button is showing the end-turn
	/// prompt.
	/// </summary>
	private bool bActiveUnitPressed = false;
	private bool bActiveUnitLongPress = false;
	private float activeunitpressedTime = 0;
	private bool bShowEndturnArrow = false;
	private bool bShowEndturnTip = false;

	/// <summary>
	/// Seconds counted while the end-turn arrow is up with no active units. It is reset to 0 by
	/// every ShowEndturnTip call and while the tutorial is shown.
	/// </summary>
	private float endTurnTipTimer = 0;

	private bool isShowTurnTip = false;

	/// <summary>
	/// Maps a generated item's GameObject name ("TechItem" + tech value) to that tech value. Press
	/// and click handlers look items up by name. Entries are overwritten, never cleared.
	/// </summary>
	private Dictionary<string,int> m_mapListItemIndex;
	/// <summary>
	/// Maps a tech value to its position in the last list built. It is cleared on every rebuild, so
	/// stale techs return -1 from GetListIndexForTechItem.
	/// </summary>
	private Dictionary<int,int> m_mapListOrderIndex;
	
	public GameObject mEndTurnBtn;
	
	[SerializeField]
	private UISprite m_endTurnIcon;
	[SerializeField]
	private UISprite m_endTurnBk;
	
	// left system menu
	[SerializeField]
	private UIGrid m_sysGrid;
	[SerializeField]
	private UISprite m_sysBg;
	/// <summary>
	/// Counted by OnSystemMenu, which counts only non-null, active entries to size the system menu
	/// background.
	/// </summary>
	[SerializeField]
	private GameObject[] m_sysItems = null;

	[SerializeField]
	private UIGrid mInfoGrid;
	[SerializeField]
	private UISprite mInfoBg;

	// for tutorial
	[HideInInspector]
	public GameObject m_tutorialTechItem = null;

	[SerializeField]
	private GameObject mTechGrid;

	private float mDoubleClickTime;
	/// <summary>
	/// Starts at 0, so the first UpdateProductionInfo call with a non-zero year plays the era
	/// animation.
	/// </summary>
	private int mLastEra;
	/// <summary>
	/// Last count passed to SetActiveUnitNum. Zero switches the active-unit button into its
	/// end-turn role.
	/// </summary>
	private int m_activeUnitNum;

	/// <summary>
	/// Gamepad bindings. Some bindings share a key and differ only in their action kind, such as Y
	/// for the tech planner, unit control and heal, and B for end turn and unit activation.
	/// </summary>
	[System.SerializableAttribute]
	public class KeyBinding
	{
		public KeySetting systemPanel = new KeySetting { key = EVirtualKey.Select, action = EKeyAction.Up };
		public KeySetting infoPanel = new KeySetting { key = EVirtualKey.Start, action = EKeyAction.Up };
		public KeySetting techPanel = new KeySetting { key = EVirtualKey.LB, action = EKeyAction.Up };
		public KeySetting techPlanner = new KeySetting { key = EVirtualKey.Y, action = EKeyAction.Up };
		public KeySetting endTurn = new KeySetting { key = EVirtualKey.B, action = EKeyAction.Hold };
		public KeySetting unitControl = new KeySetting { key = EVirtualKey.Y, action = EKeyAction.QuickUp };
		public KeySetting unitHeal = new KeySetting { key = EVirtualKey.Y, action = EKeyAction.Hold };
		public KeySetting showObjective = new KeySetting { key = EVirtualKey.X, action = EKeyAction.Hold };
		public KeySetting activateUnit = new KeySetting { key = EVirtualKey.B, action = EKeyAction.QuickUp };
		public KeySetting activateUnitPrev = new KeySetting { key = EVirtualKey.DUp, action = EKeyAction.Up };
		public KeySetting activateUnitNext = new KeySetting { key = EVirtualKey.DDown, action = EKeyAction.Up };
		public KeySetting activateUnitLeft = new KeySetting { key = EVirtualKey.DLeft, action = EKeyAction.Up };
		public KeySetting activateUnitRight = new KeySetting { key = EVirtualKey.DRight, action = EKeyAction.Up };
		public KeySetting cityControl = new KeySetting { key = EVirtualKey.RB, action = EKeyAction.Up };
	}
	/// <summary>
	/// Serialized per instance, so the inspector can override the defaults above.
	/// </summary>
	private KeyBinding keyBinding = new KeyBinding();

	/// <summary>
	/// Publishes the static instance before any Init or Open call made by other views.
	/// </summary>
	void Awake()
	{
		mInstance = this;
	}

	private enum NRES {
		FOOD=0,
		RESOURCE,
		SCIENCE ,
		GOLD,
		CULTURE,
		TRADE,
		NRES
	}

	/// <summary>
	/// Must run before updateTechListPanel or GetListIndexForTechItem, because those use the
	/// dictionaries created here. Missing button references are only logged. The hide calls further
	/// down still dereference their buttons.
	/// </summary>
	public override void Init(GameObject panel)
	{
		base.Init(panel);
		if (backButton == null) Tk.Log("BackButton is null!");
		if (systemMenuButton == null) Tk.Log("SystemMenuButton is null!");
		if (advisorMenuButton == null) Tk.Log("AdvisorMenuButton is null!");
		if (activeUnitButton == null) Tk.Log("ActiveUnitButton is null!");
		if (cityControlButton == null) Tk.Log("cityListButton is null!");

		// Tech list and tech background both route to OnTechList. The quit handler is attached to
		// mQuickBtnBg, not to quitButton.
		UCivGameUI.instance.AddClickListener(systemMenuButton, OnSystemMenu);
		UCivGameUI.instance.AddClickListener(backButton, OnBack);
		UCivGameUI.instance.AddPressListener(activeUnitButton, OnPressActiveUnit);
		UCivGameUI.instance.AddClickListener(techListButton, OnTechList);
		UCivGameUI.instance.AddClickListener(techBgButton, OnTechList);
		UCivGameUI.instance.AddClickListener(cityControlButton, OnCityControl);
		UCivGameUI.instance.AddClickListener(saveGameButton, OnSaveGame);
		UCivGameUI.instance.AddClickListener(loadGameButton, OnLoadGame);
		UCivGameUI.instance.AddClickListener(achievementButton, OnAchievement);
		UCivGameUI.instance.AddClickListener(mQuickBtnBg, OnQuit);
		UCivGameUI.instance.AddClickListener(techTreeButton, OnTechTree);

		if (cityReportButton == null) Tk.Log("cityReportButton is null!");
		UCivGameUI.instance.AddClickListener(cityReportButton, OnCityReport);

		if (howToWinButton == null) Tk.Log("howToWinButton is null!");
		UCivGameUI.instance.AddClickListener(howToWinButton, OnHowToWin);

		if (spaceProjectButton == null) Tk.Log("spaceProjectButton is null!");
		UCivGameUI.instance.AddClickListener(spaceProjectButton, OnSpaceProject);

		if (diplomacyButton == null) Tk.Log("diplomacyButton is null!");
		UCivGameUI.instance.AddClickListener(diplomacyButton, OnDiplomacy);
		
		if (changeGovernmentButton == null) Tk.Log("changeGovernmentButton is null!");
		UCivGameUI.instance.AddClickListener(changeGovernmentButton, OnChangeGovernment);

		UCivGameUI.instance.AddClickListener(civilopediaButton, OnCivilopedia);

		if (informationButton == null) Tk.Log("informationButton is null!");
		UCivGameUI.instance.AddClickListener(informationButton, OnClickInformationButton);

		// These four information entries start hidden. OnClickInformationButton re-shows them from
		// the game's item state each time the panel is opened.
		howToWinButton.SetActive(false);
		diplomacyButton.SetActive(false);
		spaceProjectButton.SetActive(false);
		changeGovernmentButton.SetActive(false);

		endturnSandglass.SetActive(false);
		endturnWidget.transform.Find("BackLabel").gameObject.SetActive(false);

		ShowEndturnTip(false);

		// Created here rather than at declaration, so a re-Init discards previous mappings.
		m_mapListItemIndex = new Dictionary<string, int>();
		m_mapListOrderIndex = new Dictionary<int,int>();

		HideTutorialWidget();
		
		// Only the English build swaps to the _En end-turn sprites. Other languages keep the
		// prefab's sprites.
		if( UCivGame.language == UCivLanguage.ENU )
		{
			m_endTurnIcon.spriteName = "EndTurnBG_B_En";
			m_endTurnBk.spriteName = "EndTurnBG_En";
		}
	}

	/// <summary>
	/// Gamepad dispatcher. Panel-toggle keys are handled whenever touch is allowed and only this
	/// view is visible. Map, unit and end-turn keys are ignored while any sliding panel is open.
	/// </summary>
	public override void OnPressVirtualKey(VirtualKeyEvent vkEvent)
	{
		base.OnPressVirtualKey(vkEvent);
		if( !UCivGameUI.instance.AllowUserTouch() ) return;
		if( visibleViews.Count > 1 ) return; // make sure we're in main view

		// check if any panel is open
		bool techPanelOpen = techPanel.activeInHierarchy
			&& techPanel.GetComponent<UISlideToggleWidget>().status == UISlideToggleWidget.PanelStatus.Open;
		// A panel counts as open only when it is active and its slide widget reports Open. A panel
		// still animating does not block map input.
		bool settingPanelOpen = settingPanel.activeInHierarchy
			&& settingPanel.GetComponent<UISlideToggleWidget>().status == UISlideToggleWidget.PanelStatus.Open;
		bool informationPanelOpen = informationPanel.activeInHierarchy
			&& informationPanel.GetComponent<UISlideToggleWidget>().status == UISlideToggleWidget.PanelStatus.Open;
		bool panelOpen = techPanelOpen || settingPanelOpen || informationPanelOpen;

		// key input that is always handled
		if( techPanelOpen && vkEvent.Triggered( keyBinding.techPlanner ) ) OnTechTree( null );

		// Each toggle key first clicks the slide toggle button to move the panel, then runs the
		// click handler. That handler checks the new slide status to decide whether to register a
		// navigation list.
		if( vkEvent.Triggered( keyBinding.techPanel ) ) {
			techListButton.GetComponent<UISlideToggleButton>().OnClick();
			OnTechList( null );
		}

		if( vkEvent.Triggered( keyBinding.systemPanel ) ) {
			systemMenuButton.GetComponent<UISlideToggleButton>().OnClick();
			OnSystemMenu( null );
		}

		if( vkEvent.Triggered( keyBinding.infoPanel ) ) {
			informationButton.GetComponent<UISlideToggleButton>().OnClick();
			OnClickInformationButton( null );
		}

		// key input that cannot be processed when a panel is open
		if( panelOpen ) return;
		// An else-if chain, so at most one map or unit action runs per event. Order matters where
		// keys overlap: a B hold is tested as endTurn before the B quick release is tested as
		// activateUnit.
		if( vkEvent.key == EVirtualKey.A )
		{
			if( UCivTileInteraction.currentTile && !vkEvent.bLongPress )
				UCivGameUI.instance.longPressCircle.GetComponent<UILongPressMove>().OnPress( vkEvent.bDown, UCivTileInteraction.currentTile );
		}
		else if( vkEvent.key == EVirtualKey.LJoyX )
		{
			// The signed axis is split into a direction and a positive magnitude. For example,
			// amount -0.4 on LJoyX moves the cursor tile by (-1, 0) with amount 0.4.
			if( vkEvent.amount > 0 ) UCivTileInteraction.MoveCurrentTile( 1, 0, vkEvent.amount );
			else UCivTileInteraction.MoveCurrentTile( -1, 0, -vkEvent.amount );
		}
		else if( vkEvent.key == EVirtualKey.LJoyY )
		{
			if( vkEvent.amount > 0 ) UCivTileInteraction.MoveCurrentTile( 0, 1, vkEvent.amount );
			else UCivTileInteraction.MoveCurrentTile( 0, -1, -vkEvent.amount );
		}
		else if( vkEvent.key == EVirtualKey.RJoyX )
		{
			UCivGame.instance.camCtrl.MoveDelta( Vector3.right, vkEvent.amount );
		}
		else if( vkEvent.key == EVirtualKey.RJoyY )
		{
			UCivGame.instance.camCtrl.MoveDelta( -Vector3.forward, vkEvent.amount );
		}
		else if( vkEvent.Triggered( keyBinding.endTurn ) )
		{
			// End turn is never requested directly. Only the confirm delegate calls
			// RequestEndTurn, and cancelling passes null.
			UCivUITopDisplayView.mInstance.ShowConfirmBox("Proceed to next turn?",
				"Confirm", "Cancel", delegate() { UCivGame.instance.RequestEndTurn(); }, null );
		}
		else if( vkEvent.Triggered( keyBinding.unitControl ) )
		{
			// false runs the normal unit command and true (the Y hold) runs the heal variant.
			UnitListItem.mInstance.OnExecUnitControl(false);
		}
		else if( vkEvent.Triggered( keyBinding.unitHeal ) )
		{
			UnitListItem.mInstance.OnExecUnitControl(true);
		}
		else if( vkEvent.Triggered( keyBinding.showObjective ) )
		{
			objectivePanel.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
		}
		else if( vkEvent.Triggered( keyBinding.activateUnitPrev ) )
		{
			OnActiveUnit( null, false );
		}
		else if( vkEvent.Triggered( keyBinding.activateUnitNext )
			|| vkEvent.Triggered( keyBinding.activateUnit ) )
		{
			// Down on the d-pad and the B quick release both step forward through active units. Up
			// steps back.
			OnActiveUnit( null, true );
		}
		else if( vkEvent.Triggered( keyBinding.activateUnitLeft ) )
		{
			UCivGameUI.instance.unitList.OnSelectPrevUnit( null );
		}
		else if( vkEvent.Triggered( keyBinding.activateUnitRight ) )
		{
			UCivGameUI.instance.unitList.OnSelectNextUnit( null );
		}
		else if( vkEvent.Triggered( keyBinding.cityControl ) )
		{
			OnCityControl( null );
		}




	}
	/// <summary>
	/// Timers use RealTime.deltaTime, so they keep running when game time is scaled.
	/// </summary>
	public override void Update()
	{
		base.Update();
		// the long press to show description panel
		if (isPressed && !isDragged)
		{
			// The threshold is tested before the increment. The description appears on the first
			// frame after 0.5 s of holding, and isLongPress stops it being re-triggered.
			if (pressedTime > 0.5f && !isLongPress)
			{
				UCivGameUI.instance.descriptionPanel.SetActive(true);
				isLongPress = true;
			}
			pressedTime += RealTime.deltaTime;
		}


		if (bActiveUnitPressed) 
		{
			// Holding the active-unit button for 0.3 s shows the end-turn arrow. The release then
			// takes the long-press path and does not activate a unit.
			if( activeunitpressedTime > 0.3f && !bActiveUnitLongPress && !bShowEndturnArrow)
			{
				bActiveUnitLongPress = true;
				ShowEndturnArrow(true);
			}
			activeunitpressedTime += RealTime.deltaTime;

		}
		
		// With the default endTurnTipShowTime of 5, the tip appears about 5 s after the arrow
		// shows with no active units. Time spent in the tutorial resets the count.
		if( m_activeUnitNum == 0 && bShowEndturnArrow)
		{
			if(endTurnTipTimer > endTurnTipShowTime && !isShowTurnTip)
				ShowEndturnTip(true);
			else
				if(!TutorialWidget.mInstance.mIsShowTutorial)
					endTurnTipTimer += RealTime.deltaTime;
				else
					endTurnTipTimer = 0;
		}
		
	}

	/// <summary>
	/// Opening is exclusive: each of the three panels is set open only if it is the target, so
	/// opening one closes the others. Closing affects only the given panel.
	/// </summary>
	public void OpenCloseSlidingPanel(GameObject panel, bool open, bool needsAnim)
	{
		if (open)
		{
			settingPanel.GetComponent<UISlideToggleWidget>().SetOpen( (panel == settingPanel), needsAnim );
			informationPanel.GetComponent<UISlideToggleWidget>().SetOpen( (panel == informationPanel), needsAnim );
			techPanel.GetComponent<UISlideToggleWidget>().SetOpen( (panel == techPanel), needsAnim );
		}
		else
		{
			// Closing any panel drops the current navigation list, even if another panel
			// registered it.
			panel.GetComponent<UISlideToggleWidget>().SetOpen(false, needsAnim);
			ClearNavigationList();
		}
	}

	public void OnDragMap()
	{
		ShowEndturnTip(false);
	}

	/// <summary>
	/// Resets the HUD each time the view opens. The settings and information panels snap shut
	/// without animation, and the end-turn tip is hidden.
	/// </summary>
	public override void Open()
	{
		base.Open();
		OpenCloseSlidingPanel(settingPanel, false, false);
		OpenCloseSlidingPanel(informationPanel, false, false);
		// The tech panel shows if the core asks for it, or if an advisor menu exists with a
		// non-zero chooseTech.
		SetTechPanelVisibility(
			UCivGameUI.instance.cpp.NeedShowTechPanel()
			|| (UCivAdvisorMenu.mInstance && UCivAdvisorMenu.mInstance.m_contents.chooseTech != 0));
		UCivGameUI.instance.AllowUserTouch(true);

		ShowEndturnTip(false);

		// Tournament, challenge and local games cannot save or load, and Back is relabelled
		// "Suspend". The tutorial hides save and load but keeps the label.
		if (UCivGame.instance.mapMode == MapMode.Tournament 
			|| UCivGame.instance.mapMode == MapMode.Challenge
		    || UCivGame.instance.mapMode == MapMode.Local)
		{
			saveGameButton.SetActive(false);
			loadGameButton.SetActive(false);
			UI.SetChildLabelText(backButton, "Name", UCivGame.LocalizeText("Suspend"));
		}
        else if (UCivGameUI.instance.IsInTutorial())
        {
            saveGameButton.SetActive(false);
            loadGameButton.SetActive(false);
        }

        // The mask is created once, centred under the UI anchor, and then hidden on every Open.
        // OnAchievement and OnCivilopedia turn it on.
        if (!inGameMask)
        {
			inGameMask = UCivGameUI.LoadUIObject("InGameMask");
			inGameMask.transform.parent = UCivGameUI.instance.anchor.transform;
			inGameMask.transform.localPosition = Vector3.zero;
			inGameMask.transform.localRotation = Quaternion.identity;
        }

		inGameMask.SetActive(false);
    }

    /// <summary>
    /// Coroutine that re-evaluates tech panel visibility after 0.5 s of scaled time. It uses only
    /// NeedShowTechPanel, without the advisor check in Open.
    /// </summary>
    public IEnumerator _Delay()
    {
        yield return new WaitForSeconds(0.5f);
        SetTechPanelVisibility(UCivGameUI.instance.cpp.NeedShowTechPanel());
    }

	/// <summary>
	/// Also serves as the system-panel key handler. It resizes the background to the visible items
	/// and, while the panel is opening or open, registers the gamepad list for it.
	/// </summary>
	public void OnSystemMenu(GameObject go)
	{
		if (!UCivGameUI.instance.debugButton.activeSelf && !UCivGame.distributionBuild) 
		{
			UCivGameUI.instance.debugButton.SetActive(true);
		}
	
		// Counts only non-null, active items, so hidden items such as save and load shrink the
		// background.
		int count =0;
		foreach (GameObject item in m_sysItems)
		{
			if (item != null && NGUITools.GetActive(item))
			{
				count ++;
			}
		}

		int topBorder = 135;
		int btnHeight = 90;

		if (UCivGameUI.screenMode == UI.Mode.iPhone) 
		{
			topBorder = 135;
			btnHeight = 105;
		}
		
		// For example, 4 visible items on iPhone give 4*105+135 = 555. Elsewhere they give
		// 4*90+135 = 495.
		m_sysBg.height = count*btnHeight + topBorder;
		
		// Any half-revealed quit control is collapsed, and the old navigation list is dropped
		// before a new one may be registered.
		quitButton.Reset();
		ClearNavigationList();
		UISlideToggleWidget slideWidget = settingPanel.GetComponent<UISlideToggleWidget>();
		// When the toggle has just closed the panel, no list is registered, so the gamepad falls
		// back to map input.
		if( slideWidget.status == UISlideToggleWidget.PanelStatus.IsOpenning || slideWidget.status == UISlideToggleWidget.PanelStatus.Open )
		{
			NavigationList navList = new NavigationList();
			navList.navVertJoyKey = defaultNavVertJoyKeys;
			navList.navHoriJoyKey = defaultNavHoriJoyKeys;
			navList.actionKeys = defaultActionKeys;
			navList.objects = new GameObject[]{ achievementButton, saveGameButton, loadGameButton,
				backButton, musicButton, soundButton };
			// The action key is matched by reference against the array positions: 0 achievements,
			// 1 save, 2 load, 3 quit prompt, 4 and 5 toggle the music and sound sliders.
			navList.onActionKeyPressed = delegate( EVirtualKey key, GameObject pressedGO ) {
				if( pressedGO == navList.objects[0] )
					OnAchievement( null );
				else if( pressedGO == navList.objects[1] )
					OnSaveGame( null );
				else if( pressedGO == navList.objects[2] )
					OnLoadGame( null );
				else if( pressedGO == navList.objects[3] )
					OnQuit( null );
				else if( pressedGO == navList.objects[4] )
					musicSlider.Toggle();
				else if( pressedGO == navList.objects[5] )
					soundSlider.Toggle();
			};

			RegisterNavigationList( navList );
		}
	}


	/// <summary>
	/// Leaves the game: it sends BackToMainMenu and then ends the game.
	/// </summary>
	protected void OnBack(GameObject go)
	{
		quitButton.Reset();
		// Normal maps send -1 as the event argument. Every other map mode sends 0.
		if (UCivGame.instance.mapMode == MapMode.Normal)
		{
			
			UCivGameUI.instance.SendSettingEvent(UCivUIEvent.SettingEvent.BackToMainMenu,-1 );
		}
		else
		{
			UCivGameUI.instance.SendSettingEvent(UCivUIEvent.SettingEvent.BackToMainMenu,0 );
		}
		UCivGame.instance.OnEndGame();
	}
	
	/// <summary>
	/// Touch handler for the active-unit button. Press only sets the flag for Update to time.
	/// Release decides between activating a unit and prompting end turn.
	/// </summary>
	protected void OnPressActiveUnit(GameObject go, bool pressed) 
	{
		
		bActiveUnitPressed = pressed;
		if (!pressed)
		{
			// A short release, with no long press and no arrow shown, activates the next unit.
			if (!bActiveUnitLongPress && !bShowEndturnArrow) 
			{
				OnActiveUnit(go, true);
			}
			// The arrow is removed only while units remain. With zero units it stays up as the
			// end-turn prompt.
			if (bShowEndturnArrow && m_activeUnitNum!= 0)
				ShowEndturnArrow(false);
			bActiveUnitPressed = false;
			bActiveUnitLongPress = false;
			activeunitpressedTime = 0;

			// With no units left and the arrow up, the release shows the end-turn tip, pointing
			// the tutorial at this button first when the tutorial is showing.
			if( m_activeUnitNum == 0 && bShowEndturnArrow)
			{
				// Display tutorial widget for first-time endturn
				if (TutorialWidget.mInstance.mIsShowTutorial)
					UCivUITopDisplayView.mInstance.OnTutorial(activeUnitButton);
				ShowEndturnTip(true);
			}
		
		}
		// Runs on both press and release, so touching the button always stops the pulsing end-turn
		// animation.
		PlayEndTurnAnimation(false);

	}

	/// <summary>
	/// Marks the selection as driven by this button, then sends ActiveUnit with 1 for forward and 0
	/// for backward.
	/// </summary>
	protected void OnActiveUnit(GameObject go, bool forward)
	{
		UCivGameUI.instance.unitSelectScheme = UCivGameUI.EUnitSelectScheme.kByActiveUnitButton;
		UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.ActiveUnit, forward ? 1 : 0);
	}

	/// <summary>
	/// Refreshes the tech list from cityControlListItem after requesting the city control list with
	/// (0, 6), so the list is rebuilt each time the panel is toggled.
	/// </summary>
	protected void OnTechList(GameObject go)
	{
		UCivGameUI.instance.control.GetCityControlList(0, 6);
		updateTechListPanel( UCivGameUI.instance.cityControlListItem );
		// When the toggle is closing the panel, the list just registered by updateTechListPanel is
		// dropped.
		if( techPanel.GetComponent<UISlideToggleWidget>().status == UISlideToggleWidget.PanelStatus.IsClosing )
			ClearNavigationList();
	}

	/// <summary>
	/// Enters city control for the qualifying city nearest the world point under the screen centre.
	/// </summary>
	protected void OnCityControl(GameObject go)
	{
		// enter city control
		// select city closest to screen center
		UnityEngine.Vector3 worldCenter; 
		UCivTileInteraction.GetScreenCenterTile( out worldCenter );
		int index = -1;
		float minDist = float.MaxValue;
		for( int i = 0; i < UCivCity.allCities.Count; i++ )
		{
			var c = UCivCity.allCities[i];
			// Only cities with civ 0 and a positive population qualify.
			if( c.civ != 0 || c.cityInfo.cityInfo.pop <= 0 ) continue;
			// Squared distance gives the same ordering as distance without a square root. The
			// strict < keeps the earliest city on ties.
			float dist = (UCivCity.allCities[i].transform.position - worldCenter).sqrMagnitude;
			if( dist < minDist )
			{
				index = i;
				minDist = dist;
			}
		}

		// If no city qualifies, nothing changes: no event, no camera move.
		if( index < 0 ) return; // no city to switch to

		// The event carries the city's own index, not its position in allCities.
		UCivCity.SetCurrentCityIndexWithIndex( index );
		UCivGameUI.instance.SendGameViewEvent( UCivUIEvent.GameViewEvent.EnterCityControl, UCivCity.allCities[index].cityInfo.cityInfo.index );
		UCivGameUI.instance.MoveCameraToCurrentCity();

		// update allocation panel
		UCivGameUI.instance.bCityControlWorkerNeedUpdate = true;
	}
	
	/// <summary>
	/// The save, load, achievement and menu handlers below do nothing while the end-turn drag is
	/// held.
	/// </summary>
	protected void OnSaveGame(GameObject go)
	{
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed)
			return;
		OpenCloseSlidingPanel(settingPanel , false, true);
		Close();
		UCivGameUI.instance.SwitchPanel("SaveGameView");
		UCivGameUI.instance.SendSettingEvent(UCivUIEvent.SettingEvent.EnterSaveView,-1 );
	}

	/// <summary>
	/// On gamepad-capable setups, quitting always goes through a confirm box that calls OnBack.
	/// Otherwise it only reveals the quit control.
	/// </summary>
	protected void OnQuit(GameObject go)
	{
		if( Tk.GameControllerSupported() )
		{
			string msg = UCivGame.LocalizeText("Do you want to quit game and return to main menu?")
				+ " " + UCivGame.LocalizeText("Unsaved progress will be lost.");
			UCivUITopDisplayView.mInstance.ShowConfirmBox( msg, "Confirm", "Cancel", delegate(){
				OnBack( null );
			}, null );
			return;
		}
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		// The touch path acts only when the settings panel is fully open, not while it is sliding.
		if( settingPanel.GetComponent<UISlideToggleWidget>().status != UISlideToggleWidget.PanelStatus.Open ) return;
		quitButton.Hide( true );
	}
	
	protected void OnLoadGame(GameObject go)
	{
		if(EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		OpenCloseSlidingPanel(settingPanel, false, true);
		Close();
		UCivGameUI.instance.SwitchPanel("LoadGameView");
		UCivGameUI.instance.SendSettingEvent(UCivUIEvent.SettingEvent.EnterLoadView, -1);
	}

	/// <summary>
	/// Unlike save and load, achievements and Civilopedia show the in-game mask behind the new
	/// panel.
	/// </summary>
	protected void OnAchievement(GameObject go)
	{
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		Close();
		OpenCloseSlidingPanel(settingPanel, false, true);
		UCivGameUI.instance.SwitchPanel("AchievementsView");
		inGameMask.SetActive(true);
	}

	protected void OnCivilopedia(GameObject go)
	{
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		Close();
		OpenCloseSlidingPanel(informationPanel, false, true);
		UCivGameUI.instance.SwitchPanel("CivilopediaView");
		inGameMask.SetActive(true);
	}
	
	/// <summary>
	/// City report is toggled on as an overlay view rather than switched to, and this view is not
	/// closed.
	/// </summary>
	protected void OnCityReport(GameObject go)
	{
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.CityReport, -1);
		OpenCloseSlidingPanel(informationPanel, false, true);
		UCivGameUI.instance.ToggleView("CityReportView", true);
	}
	
	/// <summary>
	/// Normal maps open the how-to-win view. Any other mode opens the result panel for the selected
	/// map, using the tournament data dir only in Tournament mode and the challenge dir otherwise.
	/// </summary>
	protected void OnHowToWin(GameObject go)
	{
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.HowToWin, -1);
		OpenCloseSlidingPanel(informationPanel, false, true);
		
		if( UCivGame.instance.mapMode == MapMode.Normal )
			UCivGameUI.instance.ToggleView("HowToWinView", true );
		else
		{
			bool isTournament = ( UCivGame.instance.mapMode == MapMode.Tournament );
			string dataDir = isTournament ? UCivNetwork.TournamentDataDir : UCivNetwork.ChallengeDataDir;
			UCivGameUI.PosterInfo info = UCivGameUI.instance.GetPosterInfo( dataDir, UCivGame.instance.selectedMapID, true );
			UCivGameUI.instance.OpenResultPanel( info, isTournament, false, false, -1 );
		}
	}

	protected void OnDiplomacy(GameObject go)
	{
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.HowToWin, -1);
		UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.GoDiplomacy, -1);
		OpenCloseSlidingPanel(informationPanel, false, true);
	}
	
	protected void OnSpaceProject(GameObject go)
	{
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		UCivGame.instance.ShowSpaceStation();
		OpenCloseSlidingPanel(informationPanel, false, true);
	}
	
	protected void OnChangeGovernment(GameObject go)
	{
		if (EndTurnDrag.instance && EndTurnDrag.instance.mPressed) return;
		UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.ChangeGovernment, -1);
		OpenCloseSlidingPanel(informationPanel, false, true);
	}

	/// <summary>
	/// Closes all three sliding panels. Each close also clears the navigation list.
	/// </summary>
	public void CloseSlidingMenus(bool needAnim)
	{
		OpenCloseSlidingPanel(settingPanel, false, needAnim);
		OpenCloseSlidingPanel(informationPanel, false, needAnim);
		OpenCloseSlidingPanel(techPanel, false, needAnim);
	}

	/// <summary>
	/// Rebuilds the information menu from the state reported after the GetInfoItemState event, then
	/// sizes the background and registers gamepad navigation.
	/// </summary>
	public void OnClickInformationButton(GameObject go)
	{
		UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.GetInfoItemState, -1);
		// Positions 0 to 4 map to diplomacy, city report, how to win, government and space
		// project. A positive value shows the entry, and the array needs at least five entries.
		int[] items  = UCivGameUI.instance.cityReport.informationItemState;

		diplomacyButton.SetActive(false);
		cityReportButton.SetActive(false);
		howToWinButton.SetActive(false);
		changeGovernmentButton.SetActive(false);
		spaceProjectButton.SetActive(false);
		int count =0;
		if (items[0] > 0)
		{
			diplomacyButton.SetActive(true);
			count ++;
		}

		if (items[1] > 0)
		{
			cityReportButton.SetActive(true);
			count ++;
		}

		if (items[2] > 0)
		{
			howToWinButton.SetActive(true);
			count ++;
		}

		if (items[3] > 0)
		{
			changeGovernmentButton.SetActive(true);
			count ++;
		}

		if (items[4] > 0)
		{
			spaceProjectButton.SetActive(true);
			count ++;
		}

		mInfoGrid.Reposition();

		int topBorder = 135;
		int btnHeight = 90;

		if (UCivGameUI.screenMode == UI.Mode.iPhone) 
		{
			topBorder = 135;
			btnHeight = 105;
		}

		// The +1 covers the Civilopedia entry, which this method never hides. For example, two
		// shown items give (2+1)*90+135 = 405, or 450 on iPhone.
		mInfoBg.height = (count + 1)*btnHeight + topBorder;

		ClearNavigationList();
		// The list includes every entry, hidden ones too. Action dispatch matches by array
		// position, as in OnSystemMenu.
		UISlideToggleWidget slideWidget = informationPanel.GetComponent<UISlideToggleWidget>();
		if( slideWidget.status == UISlideToggleWidget.PanelStatus.IsOpenning || slideWidget.status == UISlideToggleWidget.PanelStatus.Open )
		{
			NavigationList navList = new NavigationList();
			navList.navVertJoyKey = defaultNavVertJoyKeys;
			navList.navHoriJoyKey = defaultNavHoriJoyKeys;
			navList.actionKeys = defaultActionKeys;
			navList.objects = new GameObject[]{ civilopediaButton, diplomacyButton, cityReportButton,
				howToWinButton, changeGovernmentButton, spaceProjectButton };
			navList.onActionKeyPressed = delegate( EVirtualKey key, GameObject pressedGO ) {
				if( pressedGO == navList.objects[0] )
					OnCivilopedia( null );
				else if( pressedGO == navList.objects[1] )
					OnDiplomacy( null );
				else if( pressedGO == navList.objects[2] )
					OnCityReport( null );
				else if( pressedGO == navList.objects[3] )
					OnHowToWin( null );
				else if( pressedGO == navList.objects[4] )
					OnChangeGovernment( null );
				else if( pressedGO == navList.objects[5] )
					OnSpaceProject( null );
			};

			RegisterNavigationList( navList );
		}
	}

	/// <summary>
	/// Closes this view and any open description before switching to the full tech tree.
	/// </summary>
	protected void OnTechTree(GameObject go) 
	{
		Close();
		UCivGameUI.instance.descriptionPanel.SetActive(false);
		UCivGameUI.instance.SwitchPanel("TechTreeView");
	}
	
	public void SetTechPanelVisibility(bool isVisible)
	{
		techPanel.SetActive(isVisible);
	}

	/// <summary>
	/// Rebuilds the tech list from scratch, one item per tech value. costArray is read at the same
	/// position as listItems, so it must hold at least as many entries.
	/// </summary>
	public void updateTechListPanel(List<int> listItems)
	{
		UIGrid grid = mTechGrid.GetComponent<UIGrid>();
		if (grid == null) NGUIDebug.Log("grid is null");
		UI.DestroyChildren(mTechGrid);

		// Only the order map is cleared. Name entries for items no longer listed remain in
		// m_mapListItemIndex.
		m_mapListOrderIndex.Clear();

		if (listItems.Count != 0)
		{
			List<GameObject> techButtons = new List<GameObject>(8);
			int listIndex = 0;
			foreach(int iTechValue in listItems)
			{
				GameObject mItem = UCivGameUI.LoadUIObject("TechItem");
				mItem.name = "TechItem"+iTechValue;
				techButtons.Add( mItem );
				UCivCityControl control = UCivGameUI.instance.control;
				
				// A negative cost shows "(delayed)". A cost up to 1 uses the singular "turn" and
				// anything larger uses "turns", so 3 gives "Name (3 turns) " and 0 gives "Name (0
				// turn) ".
				if (UCivGameUI.instance.costArray[listIndex] < 0)
				{
					UI.SetChildLabelText(mItem, "Root/Label", 
					                     control.TechListInfo[iTechValue].ListName + " " + UCivGame.LocalizeText("(delayed)") + " ");
				}
				else if (UCivGameUI.instance.costArray[listIndex] <= 1)
				{
					UI.SetChildLabelText(mItem, "Root/Label", 
					                     control.TechListInfo[iTechValue].ListName 
					                     + " (" + UCivGameUI.instance.costArray[listIndex] + " "
					                     + UCivGame.LocalizeText("turn") + ") ");
				}
				else
				{
					UI.SetChildLabelText(mItem, "Root/Label", 
					                     control.TechListInfo[iTechValue].ListName 
					                     + " (" + UCivGameUI.instance.costArray[listIndex] + " "
					                     + UCivGame.LocalizeText("turns") + ") ");
				}
				UI.SetChildSprite(mItem, "Root/TechPic", UCivGameReport.GetItemInfo(UCivGameReport.ItemInfoType.Tech, iTechValue).iconResourceName);
				mItem.transform.parent = mTechGrid.transform;
				mItem.transform.localPosition = Vector3.zero;
				// Items keep unit scale in the default screen mode and are scaled by 1.3 in every
				// other mode.
				if(UCivGameUI.screenMode == default(UI.Mode))
				{
					mItem.transform.localScale = Vector3.one;
				}
				else
				{
					mItem.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
				}
				
				// The item's own UIPanel is removed so the item renders under the grid's panel.
				NGUITools.Destroy(mItem.GetComponent<UIPanel>());
				UCivGameUI.instance.AddPressListener(mItem, OnListItemPressEvent);
				UCivGameUI.instance.AddDragListener(mItem, OnListItemDragEvent);

				// Ends up referring to the last item built. The tutorial uses it as its target.
				m_tutorialTechItem = mItem;
				
				// A click sends the tech value, or its list position to the advisor menu while the
				// advisor is up, however the list was built. The description is looked up by the same
				// tech value.
				m_mapListItemIndex[mItem.name] = iTechValue;
				m_mapListOrderIndex[iTechValue] = listIndex;
				
				++listIndex;

			}

			// Gamepad selection runs the same path as a tap. With an empty list, nothing is
			// cleared or registered here.
			ClearNavigationList();

			NavigationList navList = new NavigationList();
			navList.navVertJoyKey = defaultNavVertJoyKeys;
			navList.navHoriJoyKey = defaultNavHoriJoyKeys;
			navList.actionKeys = defaultActionKeys;
			navList.objects = techButtons.ToArray();
			navList.onActionKeyPressed = delegate( EVirtualKey key, GameObject go ) {
				OnListItemClickEvent( go ); };
			RegisterNavigationList(navList);
		}

		// The grid is repositioned even for an empty list, and the tech tree button is hidden in
		// the tutorial.
		grid.repositionNow = true;

		// hide tech tree button when in-tutorial
		NGUITools.SetActive( techTreeButton, !UCivGameUI.instance.IsInTutorial() );
	}

	/// <summary>
	/// Returns -1 for a tech not in the last built list.
	/// </summary>
	public int GetListIndexForTechItem( int techValue )
	{
		// The lookup is by tech value into the order map from the last updateTechListPanel call.
		if( m_mapListOrderIndex.ContainsKey( techValue ) )
			return m_mapListOrderIndex[techValue];
		return -1;
	}


	/// <summary>
	/// Gamepad version of a tech item tap. It does the same as a short touch release, and either
	/// way it then closes the tech panel.
	/// </summary>
	protected void OnListItemClickEvent(GameObject go)
	{
		UCivUIAdvisorView advisorGroup = UCivGameUI.instance.viewGroup.AdvisorView.GetView();
		if (advisorGroup.gameObject.activeSelf)
		{
			GameObject.Find("UCivAdvisorMenu").GetComponent<UCivAdvisorMenu>().SendAdvisorMenuEvent(GetListIndexForTechItem(m_mapListItemIndex[go.name]));
			UCivGameUI.instance.CloseView("AdvisorView");
		}
		else
		{
			UCivGameUI.instance.ListItemPress(10, m_mapListItemIndex[go.name]);
			
		}
		OpenCloseSlidingPanel(techPanel, false, true);
	}

	/// <summary>
	/// Touch handler for tech items. Press loads the description text and Update reveals it after
	/// 0.5 s. Release picks the tech only if the press was neither long nor dragged.
	/// </summary>
	protected void OnListItemPressEvent(GameObject go, bool isPressed)
	{
		mDoubleClickTime = Time.realtimeSinceStartup;

		this.isPressed = isPressed;
		// The description is filled on press but stays hidden until the long-press threshold in
		// Update.
		if (isPressed)
		{
			UI.SetChildLabelText(UCivGameUI.instance.descriptionPanel, "Label", 
			                     UCivGameUI.instance.control.TechListInfo[m_mapListItemIndex[go.name]].ListDes);
		}
		else
		{
			// This branch is the same choice as OnListItemClickEvent, kept inline for the touch
			// path.
			if (!isLongPress && !isDragged)
			{
				UCivUIAdvisorView advisorGroup = UCivGameUI.instance.viewGroup.AdvisorView.GetView();
				if (advisorGroup.gameObject.activeSelf)
				{
					GameObject.Find("UCivAdvisorMenu").GetComponent<UCivAdvisorMenu>().SendAdvisorMenuEvent(GetListIndexForTechItem(m_mapListItemIndex[go.name]));
					UCivGameUI.instance.CloseView("AdvisorView");
				}
				else
				{
					UCivGameUI.instance.ListItemPress(10, m_mapListItemIndex[go.name]);
				}
				OpenCloseSlidingPanel(techPanel, false, true);
			}

			// The state is reset on every release, so the next press starts from zero.
			isDragged = false;
			isLongPress = false;
			pressedTime = 0;
			UCivGameUI.instance.descriptionPanel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Any drag cancels selection for this press and hides the description at once.
	/// </summary>
	protected void OnListItemDragEvent(GameObject go, Vector2 vec)
	{
		UCivGameUI.instance.descriptionPanel.SetActive(false);
		isDragged = true;
	}

	/// <summary>
	/// Refreshes both tech labels, the icon and the progress bar. An index of 0 or less shows "No
	/// Tech Available" with empty progress.
	/// </summary>
	public void UpdateTechInfo(int index, int targetValue, int currentValue, int finishTurn)
	{
		UCivCityControl control = UCivGameUI.instance.control;

		if (index <= 0)
		{
			techLabel.text = UCivGame.LocalizeText("No Tech Available");
			techLabel2.text = UCivGame.LocalizeText("No Tech Available");
			techProgress.value = 0;
			techIcon.spriteName = string.Empty;
		}
		else if (index > 0)
		{
			// A positive finishTurn shows the turn count, 0 shows "(completed)" and a negative
			// value shows "(delayed)".
			if (finishTurn > 0)
			{
				techLabel.text = control.TechListInfo[index].ListName + " (" + finishTurn + ")";
				techLabel2.text = control.TechListInfo[index].ListName + " (" + finishTurn + ")";
			}
			else if (finishTurn == 0)
			{
				techLabel.text = control.TechListInfo[index].ListName + " " + UCivGame.LocalizeText("(completed)");
				techLabel2.text = control.TechListInfo[index].ListName + " " + UCivGame.LocalizeText("(completed)");
			}
			else
			{
				techLabel.text = control.TechListInfo[index].ListName + " " + UCivGame.LocalizeText("(delayed)");
				techLabel2.text = control.TechListInfo[index].ListName + " " + UCivGame.LocalizeText("(delayed)");
			}

			// bChooseATech is a one-shot flag: it is consumed here to play the label's scale
			// animation once.
			if (UCivGameUI.instance.bChooseATech) 
			{
				UCivGameUI.instance.bChooseATech = false;
				var t = techLabel.transform;
				t.animation["WidgetScale"].wrapMode = WrapMode.Once;                               
				t.animation.Play();
			}


			techIcon.spriteName = UCivGameReport.GetItemInfo(UCivGameReport.ItemInfoType.Tech, index).iconResourceName;
			// For example, current 30 of target 120 gives 0.25. The int operands are converted to
			// float first, so a target of 0 gives infinity or NaN rather than an exception.
			techProgress.value = (float)currentValue / targetValue;
		}
	}

	/// <summary>
	/// Refreshes the turn readouts from CurrentTurnInfo: entries 2 and 1 form the gold text, 0 the
	/// year, 3 the tech figure and 4 the era label colour.
	/// </summary>
	public void UpdateProductionInfo()
	{
		UCivCityControl control = UCivGameUI.instance.control;
		// For example, entries {.., 40, 5, ..} display as "+5/40".
		UI.SetLabelText(totalGoldLabel, "+"+control.CurrentTurnInfo[2] +"/"+control.CurrentTurnInfo[1]);

		string color = string.Empty;
		// The tag chosen here is prepended after localization, so it wraps the whole era text.
		if( control.CurrentTurnInfo[4] > 0 )
		    color = "[ADADAD]";
		else
		    color = "[ffffff]";
		// Negative years are shown positive with BC, so -3000 yields the "@NUM BC" text with 3000.
		if (control.CurrentTurnInfo[0] < 0)
		{
			UI.SetLabelText(eraLabel, UCivGame.LocalizeTextParamInt("@NUM BC",-control.CurrentTurnInfo[0]));
		}
		else
		{
			UI.SetLabelText(eraLabel, UCivGame.LocalizeTextParamInt("@NUM AD",control.CurrentTurnInfo[0]));
		}

		eraLabel.GetComponent<UILabel>().text = color + eraLabel.GetComponent<UILabel>().text; 

		// The scale animation plays only when the year differs from the last one shown.
		if (mLastEra != control.CurrentTurnInfo[0])
		{
			mLastEra = control.CurrentTurnInfo[0];
			
			eraLabel.GetComponent<Animation>()["WidgetScale"].wrapMode = WrapMode.Once;                               
			eraLabel.GetComponent<Animation>().Play();
		}
		if(control.CurrentTurnInfo[3] == 0)
			UI.SetLabelText(turnTechLabel, "0");
		else
			UI.SetLabelText(turnTechLabel, "+" +control.CurrentTurnInfo[3].ToString()); 
	}
	
	public void UpdateCityInfoPanel() 
	{
	}

	/// <summary>
	/// The button's enabled look follows show, and the collider is left enabled either way. Hiding
	/// also removes the end-turn arrow.
	/// </summary>
	public void ShowEndturn(bool show)
	{
		activeUnitButton.collider.enabled = !show;

		activeUnitButton.GetComponent<UIImageButton>().isEnabled = show;
		activeUnitButton.collider.enabled = true;
		if (bShowEndturnArrow && !show)
			ShowEndturnArrow(false);

	}

	/// <summary>
	/// Shows or hides the end-turn tip. Showing also plays the notification sound.
	/// </summary>
	public void ShowEndturnTip(bool show)
	{
		isShowTurnTip = show;
		if( show ) TkAudioSystem.PlayResource( "Audio/Source/UI/End_Turn_Notif" );

		// The alpha fade runs only when the tip object is active. The EndTurnScale child below is
		// switched either way.
		if( NGUITools.GetActive( endturnTip ) )
			TweenAlpha.Begin( endturnTip.gameObject, 0.3f, show ? 1 : 0 );

		endturnWidget.transform.Find("EndTurnScale").gameObject.SetActive( show );
		// Every call, show or hide, restarts the tip timer that Update counts.
		endTurnTipTimer = 0;
	}

	/// <summary>
	/// Switches the active-unit button's end-turn prompt. Hiding it also hides the tip.
	/// </summary>
	public void ShowEndturnArrow(bool show)
	{

		bShowEndturnArrow = show;
		endturnWidget.transform.Find("BackLabel").gameObject.SetActive(show);
		if (!show)
			ShowEndturnTip(false);

		// Play animation for  EndTurn key when there is no more idle unit
		if( show && m_activeUnitNum == 0 && !TutorialWidget.mInstance.bEndTurnAnim)
		{
			// The pulse also needs zero active units and the tutorial's bEndTurnAnim to be false.
			// Every other case stops it.
			PlayEndTurnAnimation(true);
		}
		else
			PlayEndTurnAnimation(false);
	}
	
	/// <summary>
	/// Zero units shows the arrow only when bShowArrow is set, and otherwise leaves it as it was.
	/// Any positive count hides it.
	/// </summary>
	public void SetActiveUnitNum(int ActiveUnitNum,bool bShowArrow)
	{
		m_activeUnitNum = ActiveUnitNum;

		 endturnLabel.text = "" + ActiveUnitNum;

		if (ActiveUnitNum == 0 && bShowArrow) 
		{
			ShowEndturnArrow(true);
		}
	
		if (ActiveUnitNum > 0)
		{
			ShowEndturnArrow(false);
		}
	}

	/// <summary>
	/// Keeps UCivGameUI's sandglass flag in step with the widget.
	/// </summary>
	public void ShowEndTurnSandglass(bool show)
	{
		UCivGameUI.instance.showEndTurnSandglass = show;
		endturnSandglass.SetActive(show);
	}
	
	/// <summary>
	/// The number goes to the turn label and the text to the objective panel.
	/// </summary>
	public void SetObjectiveTurn(int num, string text)
	{
		objectiveTurnLabel.text = num.ToString();
		objectivePanel.GetComponent<UIObjective>().SetTurnsText( text );
	}

	/// <summary>
	/// Hides this whole view while in combat, closing menus instantly first. This applies only when
	/// GameView is current and not in city-combat pick mode. The combat flag is recorded
	/// regardless.
	/// </summary>
	public void CombatMode(bool show)
	{
		if (UCivGameUI.instance.m_sCurrentView == "GameView"
			&& UCivGameUI.instance.pickMode != UCivGameUI.PickTileMode.CityCombat)
		{

			if (show)
				CloseSlidingMenus(false);
			base.gameObject.SetActive(!show);
		}
		UCivGameUI.instance.combatMode = show;
	}

	/// <summary>
	/// Same show/hide as CombatMode, but without the pick-mode check and without setting any flag.
	/// </summary>
	public void CityCombatMode(bool show)
	{
		if (UCivGameUI.instance.m_sCurrentView == "GameView")
		{
			if (show)
				CloseSlidingMenus(false);
			base.gameObject.SetActive(!show);
		}
	}

	public void PlayEndTurnAnimation(bool isPlay)
	{
		if (isPlay)
		{
			activeUnitButton.GetComponent<Animation>().Play();
		}
		else
		{
			if(activeUnitButton.GetComponent<Animation>().isPlaying)
			{
				activeUnitButton.GetComponent<Animation>().Stop();
				// The animation moves the button, so stopping it snaps the button back to its
				// local origin.
				activeUnitButton.transform.localPosition = Vector3.zero;
			}
		}
	}

	#region tutorial
	[SerializeField]
	private GameObject[] mTutorialWidgets;

	/// <summary>
	/// Used only in the tutorial: hides every tutorial widget, resets the tutorial and turns off
	/// tile pick-up on the camera.
	/// </summary>
	private void HideTutorialWidget()
	{
		if( UCivGameUI.instance.IsInTutorial() )
		{
			foreach( GameObject go in mTutorialWidgets )
				NGUITools.SetActive( go, false );
			TutorialWidget.mInstance.Reset();

			//disable tile-pick-up feature
			UCivGame.instance.camCtrl.enableTilePickUp = false;
		}
	}

	/// <summary>
	/// The index is into mTutorialWidgets. An index outside the array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void ActiveTutorialWidget( int index )
	{
		NGUITools.SetActive( mTutorialWidgets[index], true );
	}






	#endregion

}
