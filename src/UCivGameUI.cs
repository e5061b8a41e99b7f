/*
 * Runs the in-game UI root and its link with the native core. Views are prefabs loaded by name on
 * first use and cached in mViews. m_sCurrentView tracks the view on screen, so a switch can close
 * the old view and record it as lastView. Each frame, Update applies flags set by the game thread
 * and dismisses the timed unit info. It also turns gamepad input into virtual keys for the top
 * visible view. Selection state drives unit moves and city combat. The core binds through
 * UCiv_Create, is called through CppMethods, and calls back through _CppDelegates, whose HUD
 * callbacks Post routes to the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using UnityEngine;

/// <summary>
/// The UI root: loads and switches the views by name (Resources/UI/&lt;name&gt;), routes touch
/// listeners and gamepad keys, keeps the map selection state, and bridges the UI to the native core.
/// </summary>
public class UCivGameUI : UCivCppMonoBehaviour
{
	/// <summary>
	/// Set in Awake. Every ViewRef and every static callback goes through it, so a newer UCivGameUI
	/// replaces the older one for all of them.
	/// </summary>
	public static UCivGameUI instance;
	/// <summary>
	/// Stays iPad until Start copies the mode from the UIScreenMode component.
	/// </summary>
	public static UI.Mode screenMode = UI.Mode.iPad;

	public enum BGList { MenuBG, MapBG }
	/// <summary>How the next selection came about; anything but NoCameraChange moves the camera to the unit.</summary>
	public enum EUnitSelectScheme { kDefault, kByActiveUnitButton, NoCameraChange }
	/// <summary>
	/// CityCombat is left again through CityCombatMode(false), which UnitCityCombat also calls.
	/// </summary>
	public enum PickTileMode { Normal, CityCombat }

	/// <summary>
	/// A typed handle to a view by name. Every GetView goes through the instance cache, so the
	/// handle holds no view and still works after a view is destroyed and reloaded.
	/// </summary>
	public class ViewRef<T> where T : UCivUIBaseView
	{
		readonly string mName;
		public ViewRef(string name) { mName = name; }
		/// <summary>The view, loaded (and left closed) on first use; null when it is not in the project.</summary>
		public T GetView() { return instance.GetView(mName) as T; }
	}

	/// <summary>
	/// Handles for the views the code reaches by type; each one loads on its first GetView.
	/// </summary>
	public class ViewGroup
	{
		public ViewRef<UCivUIGameView> GameView = new ViewRef<UCivUIGameView>("GameView");
		public ViewRef<UCivUIAdvisorView> AdvisorView = new ViewRef<UCivUIAdvisorView>("AdvisorView");
		public ViewRef<UCivUISpaceShipView> SpaceShipView = new ViewRef<UCivUISpaceShipView>("SpaceShipView");
	}

	/// <summary>A downloaded tournament or challenge event as the poster and result panel show it.</summary>
	public class PosterInfo
	{
		public string name;
		public string description;
		public string rule;
		public string startTime;
		public string endTime;
		/// <summary>The score of the game just ended, for its result.</summary>
		public int score;
	}

	/// <summary>
	/// _CppMethodsImp implements each method as one native call with the bound pointer. Boolean
	/// results come back through a ref argument.
	/// </summary>
	public interface CppMethods
	{
		void SetGameMapInfo(int mapMode, string mapID, bool isEvent);
		void SetShowTutorial(bool show);
		bool NeedShowTechPanel();
		void ShowFaceBookLoginIcon(bool show);
		bool CanDisplayContinueGameButton();
		void SendTutorialEvent(int tutorialType);
		bool IsInTutorial();
		void SendGameViewEvent(int eventType, int param);
		void SendMainMenuEvent(int eventType, int param1, int param2, int param3, int param4);
		void SendSettingEvent(int eventType, int param);
		void SendCityCombatEvent(int cityIndex);
		void ListItemPress(int listId, int value);
	}

	/// <summary>
	/// These calls need CppBinding to have set the native pointer first.
	/// </summary>
	public CppMethods cpp = new _CppMethodsImp();
	public ViewGroup viewGroup = new ViewGroup();

	public GameObject anchor;
	public GameObject debugButton;
	public Camera uiBGCamera;
	public GameObject terrainIconContainer;
	public GameObject descriptionPanel;
	public GameObject longPressCircle;
	public GameObject terrainInfoPanel;
	public GameObject unitListPanel;
	public UCivUITopDisplayView topDisplayPanel;
	/// <summary>Indexed by BGList.</summary>
	public GameObject[] backgrounds;
	public GameObject returnButton;
	/// <summary>Map overlays hidden while a full-screen view is up.</summary>
	public GameObject[] topLevelPanels;
	public GameObject howToWinButton;
	/// <summary>Blocks the map from the end of a turn until the next one begins.</summary>
	public GameObject eventMask;
	public GameObject selectMoveButton;
	public GameObject combatPanel;

	[NonSerialized] public UnitListGrid unitList;
	[NonSerialized] public UCivCityControl control;
	/// <summary>
	/// UCivGameReport's static callbacks write their information states and report rows into this
	/// object.
	/// </summary>
	[NonSerialized] public UCivGameReport cityReport = new UCivGameReport();
	[NonSerialized] public List<int> cityControlListItem = new List<int>();
	[NonSerialized] public int[] costArray = new int[0];

	/// <summary>
	/// Holds the name of the view last shown through ShowView. It starts empty and becomes the
	/// lastView of each newly shown view.
	/// </summary>
	[NonSerialized] public string m_sCurrentView = string.Empty;
	/// <summary>
	/// Every SelectUnit reads this and resets it to kDefault, so setting it affects only the next
	/// selection.
	/// </summary>
	[NonSerialized] public EUnitSelectScheme unitSelectScheme = EUnitSelectScheme.kDefault;
	[NonSerialized] public PickTileMode pickMode = PickTileMode.Normal;
	/// <summary>
	/// When autoDismissUnitInfo is set, Update hides the unit info once kUnitInfoShowTime seconds
	/// of real time have passed since autoDismissUnitInfoStartTime.
	/// </summary>
	[NonSerialized] public bool autoDismissUnitInfo;
	[NonSerialized] public float autoDismissUnitInfoStartTime;
	[NonSerialized] public UCivTileInteraction terrainIconCenterTile;
	[NonSerialized] public UCivTileInteraction currentTerrain;
	[NonSerialized] public bool combatMode;
	[NonSerialized] public bool bChooseATech;
	[NonSerialized] public bool bCityControlWorkerNeedUpdate;
	[NonSerialized] public bool bIsPopExitTip;
	[NonSerialized] public bool showEndTurnSandglass;
	// Set from the game thread, polled in Update.
	[NonSerialized] public volatile bool showEventMask;
	[NonSerialized] public volatile bool closeEventMask;
	[NonSerialized] public volatile bool showHowToWinButton;

	const float kUnitInfoShowTime = 3f;
	/// <summary>
	/// A hold of kKeyHoldTime seconds makes a long press. A stick tilt beyond ±kStickPress counts
	/// as a direction press, and analog values within ±kStickDeadZone are not sent.
	/// </summary>
	const float kKeyHoldTime = 1f;
	const float kStickPress = 0.5f;
	const float kStickDeadZone = 0.2f;

	static UCivUILoadingControl sLoadingControl;

	/// <summary>
	/// Caches loaded views by prefab name. GetView reloads any entry whose view has been destroyed.
	/// </summary>
	readonly Dictionary<string, UCivUIBaseView> mViews = new Dictionary<string, UCivUIBaseView>();
	/// <summary>
	/// Holds only the panels HideTopLevelPanels turned off, so a restore never shows panels that
	/// were already hidden.
	/// </summary>
	readonly List<GameObject> mHiddenPanels = new List<GameObject>();
	string mNextView;
	/// <summary>
	/// Starts true and changes only through AllowUserTouch(bool).
	/// </summary>
	bool mAllowUserTouch = true;
	bool mUnitInfoOn;
	UCivUnit mSelectedUnit;
	UCivUnit mSelectMoveUnit;
	UCivTileInteraction mMoveTargetTile;
	/// <summary>
	/// Indexed by EVirtualKey value, so every key passed to UpdateKey must be below 20.
	/// </summary>
	readonly bool[] mKeyDown = new bool[20];
	readonly float[] mKeyTime = new float[20];

	void Awake()
	{
		instance = this;
		// The shared visible-view list is emptied, so virtual keys never go to views listed before
		// this instance woke.
		UCivUIBaseView.visibleViews.Clear();
		unitList = unitListPanel.GetComponent<UnitListGrid>();
		control = new UCivCityControl();
		AddClickListener(howToWinButton, OnHowToWinButton);
		AddClickListener(selectMoveButton, OnSelectMove);
		// The loading control outlives a scene reload, so only the first scene makes it.
		if (!sLoadingControl)
			ToggleLoadingView(true);
	}

	void Start()
	{
		// The UI Root's UIScreenMode (before this component) has set the mode by now.
		screenMode = GetComponent<UIScreenMode>().mode;
	}

	void Update()
	{
		// This is the main-thread side of the volatile flags. The show flag is handled before the
		// close flag, so if both are set in one frame the mask ends hidden and the end-turn widget
		// shown.
		if (showEventMask)
		{
			showEventMask = false;
			NGUITools.SetActive(eventMask, true);
		}
		if (closeEventMask)
		{
			closeEventMask = false;
			NGUITools.SetActive(eventMask, false);
			ShowEndturnWidget(true);
		}
		if (showHowToWinButton)
		{
			showHowToWinButton = false;
			ActiveHowToWinButton(true);
		}
		// realtimeSinceStartup ignores time scale, so the three seconds run out even while the
		// game is paused or slowed.
		if (mUnitInfoOn && autoDismissUnitInfo && Time.realtimeSinceStartup - autoDismissUnitInfoStartTime > kUnitInfoShowTime)
			unitInfoOn = false;
		PollGamepad();
	}

	#region views
	/// <summary>Instantiates Resources/UI/&lt;name&gt;; a missing one is reported and null returned.</summary>
	public static GameObject LoadUIObject(string name)
	{
		// A missing prefab logs a warning and returns null instead of throwing. A found object is
		// renamed to exactly name and given the game font.
		GameObject go = Tk.LoadGameObject("UI/" + name);
		if (!go)
		{
			Tk.LogWarning("UI object " + name + " is not in the project");
			return null;
		}
		go.name = name;
		Language.ApplyGameFont(go);
		return go;
	}

	/// <summary>
	/// A cached view is reused only while its Unity object is alive. Otherwise the prefab is loaded
	/// again, parented under anchor, cached, initialised and then deactivated, so loading alone
	/// never opens a view.
	/// </summary>
	UCivUIBaseView GetView(string name)
	{
		UCivUIBaseView view;
		if (mViews.TryGetValue(name, out view) && view)
			return view;
		GameObject go = LoadUIObject(name);
		if (!go)
			return null;
		view = go.GetComponent<UCivUIBaseView>();
		Tk.SetParent(go, anchor);
		mViews[name] = view;
		view.Init(go);
		go.SetActive(false);
		return view;
	}

	/// <summary>
	/// Only looks in the cache and never loads; it gives null for a null name, an unknown name or a
	/// destroyed view.
	/// </summary>
	UCivUIBaseView LoadedView(string name)
	{
		UCivUIBaseView view;
		return name != null && mViews.TryGetValue(name, out view) && view ? view : null;
	}

	void ShowView(UCivUIBaseView view, string name, bool play)
	{
		// lastView is set before m_sCurrentView changes, so it names the view shown before this
		// one. play selects the animated open.
		view.lastView = m_sCurrentView;
		m_sCurrentView = name;
		if (play)
			view.PlayOpen();
		else
			view.Open();
	}

	public void OpenView(string name)
	{
		UCivUIBaseView view = GetView(name);
		if (view)
			ShowView(view, name, false);
	}

	/// <summary>Closes the current view and opens name; if name is missing the current view stays (or reopens).</summary>
	public void SwitchPanel(string name)
	{
		// The current view is found before the target loads. If the target is missing and the
		// current view was closed, the current view is reopened so the screen is not left without
		// a view.
		UCivUIBaseView current = LoadedView(m_sCurrentView);
		UCivUIBaseView view = GetView(name);
		if (!view)
		{
			if (current && !current.gameObject.activeSelf)
				current.Open();
			return;
		}
		// Switching to the view already current skips the close. ShowView then records that view
		// as its own lastView.
		if (current && current != view && current.gameObject.activeSelf)
			current.Close();
		ShowView(view, name, false);
	}

	/// <summary>Opens or closes an overlay on top of the current view.</summary>
	public void ToggleView(string name, bool show)
	{
		// Showing loads the view when needed, while hiding only looks in the cache, so hiding a
		// never-loaded view loads nothing. m_sCurrentView is left unchanged either way.
		UCivUIBaseView view = show ? GetView(name) : LoadedView(name);
		if (!view)
			return;
		if (show)
		{
			view.lastView = m_sCurrentView;
			view.Open();
		}
		else
			view.Close();
	}

	public void CloseView(string name)
	{
		UCivUIBaseView view = LoadedView(name);
		if (view)
			view.Close();
	}

	/// <summary>Plays the current view's close animation, which opens name through OpenNextView.</summary>
	public void PlaySwitchPanel(string name)
	{
		// The target is loaded first, so a missing view returns before mNextView changes. Without
		// an active current view, the next view opens at once instead of after a close animation.
		if (!GetView(name))
			return;
		mNextView = name;
		UCivUIBaseView current = LoadedView(m_sCurrentView);
		if (current && current.gameObject.activeSelf)
			current.PlayClose();
		else
			OpenNextView();
	}

	public void OpenNextView()
	{
		// Opens, with animation, whatever name PlaySwitchPanel stored last.
		UCivUIBaseView view = GetView(mNextView);
		if (view)
			ShowView(view, mNextView, true);
	}

	public static void ToggleLoadingView(bool show, int mode = -1)
	{
		// The loading control is created once and afterwards only shown or hidden. Each show
		// resets the progress to 0.
		if (show && !sLoadingControl)
		{
			GameObject go = LoadUIObject("LoadingControl");
			sLoadingControl = go ? go.GetComponent<UCivUILoadingControl>() : null;
		}
		if (!sLoadingControl)
			return;
		sLoadingControl.gameObject.SetActive(show);
		if (show)
			SetLoadingProgress(0);
	}

	public static void SetLoadingProgress(float progress)
	{
		// Does nothing when there is no loading control or loading view.
		if (sLoadingControl && sLoadingControl.loadingView)
			sLoadingControl.loadingView.SetProgress(progress);
	}

	public static void SetCurrentCityIndex(int index)
	{
		UCivCity.SetCurrentCityIndexWithIndex(index);
	}

	public void SetBG(bool show, BGList bg)
	{
		NGUITools.SetActive(backgrounds[(int)bg], show);
	}

	public void SetReturnButton(bool show, UIEventListener.VoidDelegate onReturn)
	{
		// Hiding also clears the click handler. The handler is assigned, not added, so only the
		// latest onReturn fires.
		UIEventListener.Get(returnButton).onClick = show ? onReturn : null;
		returnButton.SetActive(show);
	}

	public void HideTopLevelPanels()
	{
		foreach (GameObject go in topLevelPanels)
		{
			// Only panels active right now are recorded. A second call before a restore therefore
			// adds nothing for panels it hid the first time.
			if (go && go.activeSelf)
			{
				mHiddenPanels.Add(go);
				go.SetActive(false);
			}
		}
	}

	public void RestoreTopLevelPanels()
	{
		foreach (GameObject go in mHiddenPanels)
		{
			if (go)
				go.SetActive(true);
		}
		// Destroyed panels are skipped. Clearing the list makes each hide pair with exactly one
		// restore.
		mHiddenPanels.Clear();
	}

	public void ActiveHowToWinButton(bool active)
	{
		NGUITools.SetActive(howToWinButton, active);
	}

	void OnHowToWinButton(GameObject go)
	{
		// The core is told of the tap first, with param -1, and then the overlay opens.
		SendGameViewEvent(UCivUIEvent.GameViewEvent.HowToWin, -1);
		ToggleView("HowToWinView", true);
	}

	public void ShowEndturnWidget(bool show)
	{
		// Does nothing until a game view exists.
		if (UCivUIGameView.mInstance)
			NGUITools.SetActive(UCivUIGameView.mInstance.endturnWidget, show);
	}

	public PosterInfo GetPosterInfo(string dataDir, string id, bool checkIntegrity)
	{
		// dataDir and id are joined with no separator, so dataDir must end with one. A missing id,
		// a missing directory or a failed integrity check (when checkIntegrity is set) gives null.
		// Start and end times come from the Extra file when GetExtraInfo yields one. Name,
		// Description and Rule are read from Info.xml and must be present there.
		string path = dataDir + id;
		UCivNetwork network = UCivGame.instance.network;
		if (string.IsNullOrEmpty(id) || !Directory.Exists(path) || (checkIntegrity && !network.IsDataIntegral(path, id)))
		{
			Tk.LogWarning("No event data for " + id + " in " + dataDir);
			return null;
		}
		UCivNetwork.ExtraInfo extra;
		network.GetExtraInfo(path + "/Extra", out extra);
		PosterInfo info = new PosterInfo();
		if (extra != null)
		{
			info.startTime = extra.StartTime;
			info.endTime = extra.EndTime;
		}
		XmlDocument doc = new XmlDocument();
		doc.Load(path + "/Info.xml");
		info.name = doc.DocumentElement["Name"].InnerText;
		info.description = doc.DocumentElement["Description"].InnerText;
		info.rule = doc.DocumentElement["Rule"].InnerText;
		return info;
	}

	/// <summary>Shows an event's poster or result in the "ResultView" overlay.</summary>
	public void OpenResultPanel(PosterInfo info, bool isTournament, bool showScore, bool newRecord, int rank)
	{
		// A null info, as GetPosterInfo returns for missing data, shows nothing. ToggleView loads
		// ResultView first, so the LoadedView lookup below finds it.
		if (info == null)
			return;
		ToggleView("ResultView", true);
		((UCivUIResultView)LoadedView("ResultView")).Show(info, isTournament, showScore, newRecord, rank);
	}

	/// <summary>The core ended an event game: its result is sent, then shown with the player's rank.</summary>
	void EndEventGame(int score, int turns, int stars)
	{
		UCivNetwork network = UCivGame.instance.network;
		string id = UCivGame.instance.selectedMapID;
		bool isTournament = UCivGame.instance.mapMode == MapMode.Tournament;
		int best;
		// A result is a new record when no score is stored for this map or the new score beats the
		// stored one. For example, with a stored 120, a score of 120 gives false and 121 gives
		// true. The stored best is read before the new result is sent.
		bool newRecord = !(isTournament ? network.GetTournamentScore(id, out best) : network.GetChallengeScore(id, out best)) || score > best;
		if (isTournament)
			network.SendTournamentResultInfo(score, turns);
		else
			network.SendChallengeResultInfo(score, stars);
		// The result is sent even when the poster data is missing; only the display is skipped.
		PosterInfo info = GetPosterInfo(isTournament ? UCivNetwork.TournamentDataDir : UCivNetwork.ChallengeDataDir, id, true);
		if (info != null)
		{
			info.score = score;
			StartCoroutine(CoShowResult(info, isTournament, newRecord));
		}
	}

	/// <summary>The rank is asked once the result's own request has had time to be answered.</summary>
	IEnumerator CoShowResult(PosterInfo info, bool isTournament, bool newRecord)
	{
		yield return new WaitForSeconds(1f);
		// If ProcessPlayerRank returns false, the panel opens at once with rank -1. Otherwise its
		// callback opens the panel with own.rank when the reply decodes, and with -1 when it does
		// not.
		if (!UCivGame.instance.network.ProcessPlayerRank((text, t, type) => OpenResultPanel(info, isTournament, true, newRecord,
			TkJson.Decode(out UILeaderboard.Entry own, text) ? own.rank : -1), isTournament, UILeaderboard.LeaderboardType.Brief))
			OpenResultPanel(info, isTournament, true, newRecord, -1);
	}

	/// <summary>A result still in flight is kept as pending when the game is paused or quit.</summary>
	void OnApplicationPause(bool paused)
	{
		if (paused)
			UCivGame.instance.network.RecordPendingResultInfo();
	}

	void OnApplicationQuit()
	{
		UCivGame.instance.network.RecordPendingResultInfo();
	}

	/// <summary>Shows the poster of a newly downloaded event once (PlayerPrefs Tournament/ChallengePosterID).</summary>
	public void ShowPoster()
	{
		// Tournament is checked before challenge, and at most one poster is shown per call. A key
		// whose data is missing or fails the integrity check stays stored for a later call.
		for (int i = 0; i < 2; ++i)
		{
			string key = i == 0 ? "TournamentPosterID" : "ChallengePosterID";
			string id = PlayerPrefs.GetString(key, string.Empty);
			if (id == string.Empty)
				continue;
			PosterInfo info = GetPosterInfo(i == 0 ? UCivNetwork.TournamentDataDir : UCivNetwork.ChallengeDataDir, id, true);
			if (info != null)
			{
				OpenResultPanel(info, i == 0, false, false, -1);
				// The key goes only once the poster is up.
				PlayerPrefs.DeleteKey(key);
				return;
			}
		}
	}
	#endregion

	#region input
	/// <summary>
	/// These helpers add to existing handlers with += and ignore a null object.
	/// </summary>
	public void AddClickListener(GameObject go, UIEventListener.VoidDelegate callback)
	{
		if (go)
			UIEventListener.Get(go).onClick += callback;
	}

	public void AddPressListener(GameObject go, UIEventListener.BoolDelegate callback)
	{
		if (go)
			UIEventListener.Get(go).onPress += callback;
	}

	public void AddDragListener(GameObject go, UIEventListener.VectorDelegate callback)
	{
		if (go)
			UIEventListener.Get(go).onDrag += callback;
	}

	public bool AllowUserTouch()
	{
		return mAllowUserTouch;
	}

	/// <summary>Sets the input lock and returns the previous value, so callers can restore it.</summary>
	public bool AllowUserTouch(bool allow)
	{
		// For example, bool old = AllowUserTouch(false); followed later by AllowUserTouch(old);
		// brings back the earlier state, even if touch was already locked.
		bool old = mAllowUserTouch;
		mAllowUserTouch = allow;
		return old;
	}

	// Gamepad: JoystickButton0-11 = A B X Y LB RB Select Start DUp DDown DLeft DRight; axes Horizontal/Vertical = left stick, RightStickX/RightStickY = right stick.
	static readonly KeyCode[] kJoystickButtons = {
		KeyCode.JoystickButton0, KeyCode.JoystickButton1, KeyCode.JoystickButton2, KeyCode.JoystickButton3,
		KeyCode.JoystickButton4, KeyCode.JoystickButton5, KeyCode.JoystickButton6, KeyCode.JoystickButton7,
		KeyCode.JoystickButton8, KeyCode.JoystickButton9, KeyCode.JoystickButton10, KeyCode.JoystickButton11 };

	/// <summary>
	/// Every frame, the twelve buttons and four left-stick directions go through UpdateKey. The raw
	/// axis values of both sticks are sent separately, without press tracking.
	/// </summary>
	void PollGamepad()
	{
		// The first twelve EVirtualKeys are in button order.
		for (int i = 0; i < kJoystickButtons.Length; ++i)
			UpdateKey((EVirtualKey)i, Input.GetKey(kJoystickButtons[i]));
		float lx = Input.GetAxis("Horizontal");
		float ly = Input.GetAxis("Vertical");
		// A tilt beyond 0.5 counts as a press. For example, ly = 0.7 presses LJoyUp, while ly =
		// -0.3 presses nothing.
		UpdateKey(EVirtualKey.LJoyUp, ly > kStickPress);
		UpdateKey(EVirtualKey.LJoyDown, ly < -kStickPress);
		UpdateKey(EVirtualKey.LJoyLeft, lx < -kStickPress);
		UpdateKey(EVirtualKey.LJoyRight, lx > kStickPress);
		// Analog values are sent on every frame they stay outside the dead zone, each time as a
		// new down event carrying the amount.
		SendStick(EVirtualKey.LJoyX, lx);
		SendStick(EVirtualKey.LJoyY, ly);
		SendStick(EVirtualKey.RJoyX, Input.GetAxis("RightStickX"));
		SendStick(EVirtualKey.RJoyY, Input.GetAxis("RightStickY"));
	}

	/// <summary>Press, then hold once the key stays down kKeyHoldTime, then release (long-pressed if it was held).</summary>
	void UpdateKey(EVirtualKey key, bool down)
	{
		// Example with kKeyHoldTime 1. On the first frame down, a press is sent and the timer
		// reset. Each held frame adds deltaTime until the timer reaches 1, which sends one long
		// press, and the timer then stops growing. Letting go sends a release whose longPress flag
		// tells whether the hold reached 1.
		int k = (int)key;
		if (down && !mKeyDown[k])
		{
			mKeyDown[k] = true;
			mKeyTime[k] = 0;
			SendVirtualKey(key, true, false, 0);
		}
		else if (down && mKeyTime[k] < kKeyHoldTime)
		{
			mKeyTime[k] += Time.deltaTime;
			if (mKeyTime[k] >= kKeyHoldTime)
				SendVirtualKey(key, true, true, 0);
		}
		else if (!down && mKeyDown[k])
		{
			mKeyDown[k] = false;
			SendVirtualKey(key, false, mKeyTime[k] >= kKeyHoldTime, 0);
		}
	}

	void SendStick(EVirtualKey key, float amount)
	{
		if (Mathf.Abs(amount) > kStickDeadZone)
			SendVirtualKey(key, true, false, amount);
	}

	/// <summary>The key goes to the top visible view only.</summary>
	void SendVirtualKey(EVirtualKey key, bool down, bool longPress, float amount)
	{
		// Destroyed views are removed from the shared list first, and the last entry counts as the
		// top view. A top view that is inactive in the hierarchy swallows the key instead of
		// passing it to the view below.
		List<UCivUIBaseView> views = UCivUIBaseView.visibleViews;
		views.RemoveAll(v => !v);
		if (views.Count == 0)
			return;
		UCivUIBaseView top = views[views.Count - 1];
		if (!top.gameObject.activeInHierarchy)
			return;
		VirtualKeyEvent e = new VirtualKeyEvent();
		e.key = key;
		e.bDown = down;
		e.bLongPress = longPress;
		e.amount = amount;
		top.OnPressVirtualKey(e);
	}
	#endregion

	#region game
	public UCivUnit selectedUnit
	{
		get { return mSelectedUnit; }
	}

	/// <summary>Shows or hides the unit info panel for the selected unit.</summary>
	public bool unitInfoOn
	{
		get { return mUnitInfoOn; }
		set
		{
			// Turning this on shows the selected unit, which may be null; turning it off passes
			// null to the list.
			mUnitInfoOn = value;
			if (unitList)
				unitList.ShowUnit(value ? mSelectedUnit : null);
		}
	}

	/// <summary>The tile tapped once as a move target; a new one stops the old one being a target.</summary>
	public UCivTileInteraction moveTargetTile
	{
		get { return mMoveTargetTile; }
		set
		{
			// The old tile loses its target flag only when a different tile, or null, replaces it.
			// The new tile's flag is not set here.
			if (mMoveTargetTile && mMoveTargetTile != value)
				mMoveTargetTile.isMoveTarget = false;
			mMoveTargetTile = value;
		}
	}

	/// <summary>Selects u (null deselects) with the pending unitSelectScheme, which then resets.</summary>
	public void SelectUnit(UCivUnit u)
	{
		// Any move target is dropped first. The old unit is told of deselection before the new
		// unit is told of selection, both with the same scheme. Reselecting the current unit skips
		// the deselect call, and selecting null also hides the unit info.
		UCivUnit old = mSelectedUnit;
		mSelectedUnit = u;
		moveTargetTile = null;
		if (old && old != u)
			old.OnSelected(false, unitSelectScheme);
		if (u)
			u.OnSelected(true, unitSelectScheme);
		else
			unitInfoOn = false;
		unitSelectScheme = EUnitSelectScheme.kDefault;
	}

	/// <summary>Selects the human player's unit with this index.</summary>
	public void SelectUnitWithIndex(int unitIndex)
	{
		SelectUnit(UCivUnit.allUnits[(int)UCivCivType.HUMAN, unitIndex]);
	}

	/// <summary>Selects the human unit shown on the tile, if any, and returns the layer GetActiveUnit gives.</summary>
	public int SelectTile(UCivTileInteraction tile)
	{
		int layer;
		UCivUnit unit = tile.GetActiveUnit(out layer);
		// Only a human unit that is not already selected gets selected, and the camera stays
		// still. The layer is returned in every case, including when there is no unit.
		if (unit && unit.attributes.who == (int)UCivCivType.HUMAN && unit != mSelectedUnit)
		{
			unitSelectScheme = EUnitSelectScheme.NoCameraChange;
			SelectUnit(unit);
		}
		return layer;
	}

	public void MoveUnit(UCivTileInteraction tile)
	{
		// The target and the path highlight are cleared before the request, so they go even when
		// no unit is selected.
		moveTargetTile = null;
		tile.isMoveTarget = false;
		UCivTileInteraction.ClearMovePathHighlight();
		if (mSelectedUnit)
			mSelectedUnit.RequestMove(tile.tile.x, tile.tile.y);
	}

	public void UnitCityCombat(UCivTileInteraction tile)
	{
		// Clears the target like MoveUnit does. CityCombatMode(false) afterwards clears the path
		// highlight and returns to normal picking.
		moveTargetTile = null;
		tile.isMoveTarget = false;
		if (mSelectedUnit)
			mSelectedUnit.RequestCityCombat(tile.tile.x, tile.tile.y);
		CityCombatMode(false);
	}

	/// <summary>Shows or hides the combat preview of the tile.</summary>
	public void ShowCombatUI(bool show, bool animate, UCivTileInteraction tile)
	{
		NGUITools.SetActive(combatPanel, show);
	}

	/// <summary>With a unit, offers to select it (selectMoveButton) instead of moving onto its tile; null hides it.</summary>
	public void ShowSelectMove(UCivTileInteraction tile, UCivUnit unit, int layer)
	{
		// The offered unit is kept until OnSelectMove uses it or a later call replaces it.
		mSelectMoveUnit = unit;
		NGUITools.SetActive(selectMoveButton, unit != null);
	}

	void OnSelectMove(GameObject go)
	{
		// Selecting the offered unit leaves the camera still, and the offer is withdrawn either
		// way.
		if (mSelectMoveUnit)
		{
			unitSelectScheme = EUnitSelectScheme.NoCameraChange;
			SelectUnit(mSelectMoveUnit);
		}
		ShowSelectMove(null, null, 0);
	}

	public void CityCombatMode(bool show)
	{
		// Leaving the mode resets pickMode, the move target, the path highlight and the cancel
		// button. Entering the mode changes none of these and only tells the game view.
		if (!show)
		{
			pickMode = PickTileMode.Normal;
			moveTargetTile = null;
			UCivTileInteraction.ClearMovePathHighlight();
			topDisplayPanel.ShowCancelButton(null);
		}
		viewGroup.GameView.GetView().CityCombatMode(show);
	}

	public void MoveCameraToCurrentCity()
	{
		int i = UCivCity.GetCurrentCityIndex();
		// A negative or out-of-range current city index leaves the camera where it is.
		if (i >= 0 && i < UCivCity.allCities.Count)
			UCivGame.instance.camCtrl.MoveToFocus(UCivCity.allCities[i].transform.position);
	}

	public bool IsInTutorial()
	{
		return cpp.IsInTutorial();
	}

	public void SendGameViewEvent(UCivUIEvent.GameViewEvent e, int param)
	{
		// The Send methods pass the UI enums to the core as ints, and optional parameters left
		// unset go as -1.
		cpp.SendGameViewEvent((int)e, param);
	}

	public void SendMainMenuEvent(UCivUIEvent.MainMenuEvent e, int param1 = -1, int param2 = -1, int param3 = -1, int param4 = -1)
	{
		cpp.SendMainMenuEvent((int)e, param1, param2, param3, param4);
	}

	public void SendSettingEvent(UCivUIEvent.SettingEvent e, int param = -1)
	{
		cpp.SendSettingEvent((int)e, param);
	}

	public void SendCityCombatEvent(int cityIndex)
	{
		cpp.SendCityCombatEvent(cityIndex);
	}

	/// <summary>A choice in a native list (10 = research); the tech label plays its animation on the next update.</summary>
	public void ListItemPress(int listId, int value)
	{
		// The flag is set before the core is told, so it is already in place if the core reacts
		// during the call.
		bChooseATech = true;
		cpp.ListItemPress(listId, value);
	}
	#endregion

	#region native bridge
	[UCivCppExport]
	static void UCiv_Create(IntPtr cpp)
	{
		// Binds the native object to the existing instance, so Awake must already have set
		// instance.
		instance.CppBinding(cpp);
	}

	[UCivCppExport]
	void OnCppDestroy()
	{
	}

	/// <summary>Runs a callback now, or queues it to the main thread when it comes from the game thread.</summary>
	static void Post(long objId, Action<UCivGameUI> call)
	{
		// CppBinding issues ids from 1 upward, so 0 is dropped. From the game thread the call is
		// queued without waiting, and it checks that the UI still exists when it runs. On any
		// other thread it runs at once if the UI exists.
		if (objId == 0)
			return;
		UCivGameUI ui = _cppObjDict[objId];
		if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
			UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsUICallback, false, (Action)(() => { if (ui) call(ui); }));
		else if (ui)
			call(ui);
	}

	/// <summary>UIObjective.Start clears the objective, so it is set a frame later, after a just-opened game view started.</summary>
	IEnumerator CoSetObjective(string proposal)
	{
		yield return null;
		UIObjective objective = gameView.objectivePanel.GetComponent<UIObjective>();
		// A null or empty proposal hides the panel. Otherwise the text is set and the panel is
		// shown.
		bool has = !string.IsNullOrEmpty(proposal);
		objective.SetProposalText(proposal);
		objective.HasObjective(has);
		objective.gameObject.SetActive(has);
	}

	UCivUIGameView gameView
	{
		// Loads the game view on first use, so HUD callbacks work even before the view has been
		// opened.
		get { return viewGroup.GameView.GetView(); }
	}

	public override long CppObjId()
	{
		return _cppObjId;
	}

	public override void CppBinding(IntPtr cppPtr)
	{
		base.CppBinding(cppPtr);
		((_CppMethodsImp)cpp)._cppPtr_ = cppPtr;
		// Ids count up from 1 across all instances and are not reused. The core receives the id so
		// that its callbacks can name this instance, which Post then finds in _cppObjDict.
		_cppObjId = ++_cppLastUsedObjId;
		_cppObjDict[_cppObjId] = this;
		CsToCpp_UCivGameUI_SetObjId(cppPtr, _cppObjId);
	}

	static Dictionary<long, UCivGameUI> _cppObjDict = new Dictionary<long, UCivGameUI>();
	static long _cppLastUsedObjId = 0;
	long _cppObjId = 0;

	class _CppMethodsImp : CppMethods
	{
		/// <summary>
		/// Set by CppBinding; every call below passes it as the first argument.
		/// </summary>
		public IntPtr _cppPtr_;

		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SetGameMapInfo(IntPtr _cppPtr_, int mapMode, string mapID, bool isEvent);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SetShowTutorial(IntPtr _cppPtr_, bool show);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_NeedShowTechPanel(IntPtr _cppPtr_, ref bool _retVal_);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_ShowFaceBookLoginIcon(IntPtr _cppPtr_, bool show);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_CanDisplayContinueGameButton(IntPtr _cppPtr_, ref bool _retVal_);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SendTutorialEvent(IntPtr _cppPtr_, int tutorialType);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_IsInTutorial(IntPtr _cppPtr_, ref bool _retVal_);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SendGameViewEvent(IntPtr _cppPtr_, int eventType, int param);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SendMainMenuEvent(IntPtr _cppPtr_, int eventType, int param1, int param2, int param3, int param4);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SendSettingEvent(IntPtr _cppPtr_, int eventType, int param);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SendCityCombatEvent(IntPtr _cppPtr_, int cityIndex);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_ListItemPress(IntPtr _cppPtr_, int listId, int value);

		public void SetGameMapInfo(int mapMode, string mapID, bool isEvent)
		{
			CsToCpp_UCivGameUI_SetGameMapInfo(_cppPtr_, mapMode, mapID, isEvent);
		}
		public void SetShowTutorial(bool show)
		{
			CsToCpp_UCivGameUI_SetShowTutorial(_cppPtr_, show);
		}
		public bool NeedShowTechPanel()
		{
			// The result starts as false, and that is what the caller gets if the core writes
			// nothing.
			bool _retVal_ = false;
			CsToCpp_UCivGameUI_NeedShowTechPanel(_cppPtr_, ref _retVal_);
			return _retVal_;
		}
		public void ShowFaceBookLoginIcon(bool show)
		{
			CsToCpp_UCivGameUI_ShowFaceBookLoginIcon(_cppPtr_, show);
		}
		public bool CanDisplayContinueGameButton()
		{
			bool _retVal_ = false;
			CsToCpp_UCivGameUI_CanDisplayContinueGameButton(_cppPtr_, ref _retVal_);
			return _retVal_;
		}
		public void SendTutorialEvent(int tutorialType)
		{
			CsToCpp_UCivGameUI_SendTutorialEvent(_cppPtr_, tutorialType);
		}
		public bool IsInTutorial()
		{
			bool _retVal_ = false;
			CsToCpp_UCivGameUI_IsInTutorial(_cppPtr_, ref _retVal_);
			return _retVal_;
		}
		public void SendGameViewEvent(int eventType, int param)
		{
			CsToCpp_UCivGameUI_SendGameViewEvent(_cppPtr_, eventType, param);
		}
		public void SendMainMenuEvent(int eventType, int param1, int param2, int param3, int param4)
		{
			CsToCpp_UCivGameUI_SendMainMenuEvent(_cppPtr_, eventType, param1, param2, param3, param4);
		}
		public void SendSettingEvent(int eventType, int param)
		{
			CsToCpp_UCivGameUI_SendSettingEvent(_cppPtr_, eventType, param);
		}
		public void SendCityCombatEvent(int cityIndex)
		{
			CsToCpp_UCivGameUI_SendCityCombatEvent(_cppPtr_, cityIndex);
		}
		public void ListItemPress(int listId, int value)
		{
			CsToCpp_UCivGameUI_ListItemPress(_cppPtr_, listId, value);
		}
	}

	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SetObjId(IntPtr cpp, long objId);
	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameUI_SetDelegates(_CppDelegates d);

	/// <summary>Callbacks from the core; the HUD ones forward to the game view's methods of the same name.</summary>
	struct _CppDelegates
	{
		public delegate void CppToCsDelegate_UCiv_Create(IntPtr cpp);
		/// <summary>
		/// Many callbacks share the Id, Bool and Int shapes: the object id, then at most one value.
		/// </summary>
		public delegate void CppToCsDelegate_Id(long _objId_);
		public delegate void CppToCsDelegate_Bool(long _objId_, bool b);
		public delegate void CppToCsDelegate_Int(long _objId_, int i);
		public delegate void CppToCsDelegate_UpdateTechInfo(long _objId_, int index, int targetValue, int currentValue, int finishTurn);
		public delegate void CppToCsDelegate_UpdateProductionInfo(long _objId_, UCiv_CppToCsArray<int> currentTurnInfo);
		public delegate void CppToCsDelegate_SetActiveUnitNum(long _objId_, int activeUnitNum, bool showArrow);
		public delegate void CppToCsDelegate_SetObjectiveTurn(long _objId_, int num, string text);
		public delegate void CppToCsDelegate_SetObjective(long _objId_, string proposal);
		public delegate void CppToCsDelegate_EndEventGame(long _objId_, int score, int turns, int stars);

		/// <summary>
		/// The struct is marshalled field by field in declaration order, so these fields must stay
		/// in the order the core expects.
		/// </summary>
		public CppToCsDelegate_UCiv_Create UCiv_Create;
		public CppToCsDelegate_Id OnCppDestroy;
		public CppToCsDelegate_UpdateTechInfo UpdateTechInfo;
		public CppToCsDelegate_UpdateProductionInfo UpdateProductionInfo;
		public CppToCsDelegate_SetActiveUnitNum SetActiveUnitNum;
		public CppToCsDelegate_Bool ShowEndturn;
		public CppToCsDelegate_Bool ShowEndTurnSandglass;
		public CppToCsDelegate_SetObjectiveTurn SetObjectiveTurn;
		public CppToCsDelegate_Bool CombatMode;
		public CppToCsDelegate_Bool PlayEndTurnAnimation;
		public CppToCsDelegate_Int ActiveTutorialWidget;
		public CppToCsDelegate_Int ShowTutorial;
		public CppToCsDelegate_Int SelectUnitWithIndex;
		public CppToCsDelegate_SetObjective SetObjective;
		public CppToCsDelegate_EndEventGame EndEventGame;

		public void _Init_()
		{
			UCiv_Create = CppToCs_UCiv_Create;
			OnCppDestroy = CppToCs_OnCppDestroy;
			UpdateTechInfo = CppToCs_UpdateTechInfo;
			UpdateProductionInfo = CppToCs_UpdateProductionInfo;
			SetActiveUnitNum = CppToCs_SetActiveUnitNum;
			ShowEndturn = CppToCs_ShowEndturn;
			ShowEndTurnSandglass = CppToCs_ShowEndTurnSandglass;
			SetObjectiveTurn = CppToCs_SetObjectiveTurn;
			CombatMode = CppToCs_CombatMode;
			PlayEndTurnAnimation = CppToCs_PlayEndTurnAnimation;
			ActiveTutorialWidget = CppToCs_ActiveTutorialWidget;
			ShowTutorial = CppToCs_ShowTutorial;
			SelectUnitWithIndex = CppToCs_SelectUnitWithIndex;
			SetObjective = CppToCs_SetObjective;
			EndEventGame = CppToCs_EndEventGame;
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UCiv_Create))]
		static void CppToCs_UCiv_Create(IntPtr cpp)
		{
			UCivGameUI.UCiv_Create(cpp);
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_Id))]
		static void CppToCs_OnCppDestroy(long _objId_)
		{
			// Ignores id 0 like Post does, but runs at once on the calling thread with no queuing.
			if (_objId_ == 0)
				return;
			_cppObjDict[_objId_].OnCppDestroy();
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UpdateTechInfo))]
		static void CppToCs_UpdateTechInfo(long _objId_, int index, int targetValue, int currentValue, int finishTurn)
		{
			Post(_objId_, ui => ui.gameView.UpdateTechInfo(index, targetValue, currentValue, finishTurn));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UpdateProductionInfo))]
		static void CppToCs_UpdateProductionInfo(long _objId_, UCiv_CppToCsArray<int> currentTurnInfo)
		{
			// The native array lives only during the call, so it is copied here on every thread.
			int[] info = currentTurnInfo.ToCsArray();
			// The cost array and the refresh run together on the main thread, so the view reads
			// the new array.
			Post(_objId_, ui => { ui.control.CurrentTurnInfo = info; ui.gameView.UpdateProductionInfo(); });
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetActiveUnitNum))]
		static void CppToCs_SetActiveUnitNum(long _objId_, int activeUnitNum, bool showArrow)
		{
			Post(_objId_, ui => ui.gameView.SetActiveUnitNum(activeUnitNum, showArrow));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_Bool))]
		static void CppToCs_ShowEndturn(long _objId_, bool b)
		{
			Post(_objId_, ui => ui.gameView.ShowEndturn(b));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_Bool))]
		static void CppToCs_ShowEndTurnSandglass(long _objId_, bool b)
		{
			Post(_objId_, ui => ui.gameView.ShowEndTurnSandglass(b));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetObjectiveTurn))]
		static void CppToCs_SetObjectiveTurn(long _objId_, int num, string text)
		{
			Post(_objId_, ui => ui.gameView.SetObjectiveTurn(num, text));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_Bool))]
		static void CppToCs_CombatMode(long _objId_, bool b)
		{
			Post(_objId_, ui => ui.gameView.CombatMode(b));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_Bool))]
		static void CppToCs_PlayEndTurnAnimation(long _objId_, bool b)
		{
			Post(_objId_, ui => ui.gameView.PlayEndTurnAnimation(b));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_Int))]
		static void CppToCs_ActiveTutorialWidget(long _objId_, int i)
		{
			Post(_objId_, ui => ui.gameView.ActiveTutorialWidget(i));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_Int))]
		static void CppToCs_ShowTutorial(long _objId_, int i)
		{
			Post(_objId_, ui => ui.topDisplayPanel.ShowTutorial(i));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_Int))]
		static void CppToCs_SelectUnitWithIndex(long _objId_, int i)
		{
			Post(_objId_, ui => ui.SelectUnitWithIndex(i));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetObjective))]
		static void CppToCs_SetObjective(long _objId_, string proposal)
		{
			// The coroutine starts on the main thread, because Unity coroutines must be started
			// there.
			Post(_objId_, ui => ui.StartCoroutine(ui.CoSetObjective(proposal)));
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_EndEventGame))]
		static void CppToCs_EndEventGame(long _objId_, int score, int turns, int stars)
		{
			// Posted like the HUD callbacks, so sending the result and opening its panel both
			// start on the main thread.
			Post(_objId_, ui => ui.EndEventGame(score, turns, stars));
		}
	}

	static _CppDelegates _cppDelegates;

	public static void _CppInitDelegates()
	{
		// The static _cppDelegates keeps the delegates referenced for as long as the core may call
		// them.
		_cppDelegates._Init_();
		CsToCpp_UCivGameUI_SetDelegates(_cppDelegates);
	}
	#endregion
}
