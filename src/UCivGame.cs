/*
 * Runs the game session on the Unity side as a singleton MonoBehaviour bound to a native game
 * object through cpp. Awake binds the native side and sets up the camera, UI, persistent data and
 * network. Start applies the audio settings and starts the data downloads, and OnGUI calls Init
 * once authentication and the download wait are done, which opens the main menu or a pending save.
 * Native code calls the exported methods: when CanSubmitThreadRequestFromGameThread is true they
 * queue a matching Cs request on mainThreadRequests and return, otherwise they act on Unity
 * objects directly. Player actions travel the other way through gameThreadRequests.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

public partial class UCivGame : UCivCppMonoBehaviour
{
//----------------------------------------------------------------
// Constants
//----------------------------------------------------------------
    public const string adx_clientId = "YOUR_ADX_CLIENT_ID";
    public const string adx_iTunesId = "YOUR_ITUNES_APP_ID";
    public const string adx_urlScheme = "YOUR_ADX_URL_SCHEME";

//----------------------------------------------------------------
// Properties
//----------------------------------------------------------------
    float startTime;
	/// <summary>
	/// Prefix of the Java activity class that CallJavaMethodT and CallJavaMethod look up.
	/// </summary>
	public static string androidPackageName = "com.belnorio.civrev2";

    public const float unitBaseMoveSpeed = 5.0f;
    public float unitMovementSoundStopTime = 0.5f;
    /// <summary>
    /// Speed multiplier for unit movement that grows with the turn number. It is 1.1 when no curve
    /// is set. Otherwise the turn is clamped to 0..100 and scaled to 0..1, evaluated on
    /// unitMoveSpeedCurve, and the result lerps from 1.1 to 1.8. For example, turn 50 gives 0.5,
    /// and if the curve returns 0.5 there the factor is 1.45. Turns past 100 count as 100.
    /// </summary>
    public float unitMoveSpeedFactor
    {
        get
        {
            if (unitMoveSpeedCurve == null)
            {
                return 1.1f;
            }
            int turn = TkMath.Clamp(GetCurrentTurn(), 0, 100);
            float per = unitMoveSpeedCurve.Evaluate(turn / 100.0f);
            // Mathf.Lerp clamps per to 0..1, so a curve value outside that range still yields a
            // factor between 1.1 and 1.8.
            return Mathf.Lerp(1.1f, 1.8f, per);
        }
    }

    public CameraController camCtrl;
    public Camera gameCamera;
    public UCivTerrain terrain;
    public UCivGameUI ui;
    public UCivSpaceShipScene spaceShip;
    public UCivLocalyticsAgent localytics;

    /// <summary>
    /// Set by DownloadComplete or when DownloadDelay ends. It is static, so it keeps its value
    /// across the scene reload in OnEndGame, and a later Start then skips the download wait.
    /// </summary>
    private static bool bDownloadDelayFinished = false;
    /// <summary>
    /// Longest time, in seconds, that DownloadDelay waits for the network download.
    /// </summary>
    const float downloadDelayTime = 10;

    /// <summary>
    /// Ends the download wait early; OnGUI then calls Init on its next pass once authentication is
    /// done.
    /// </summary>
    public static void DownloadComplete()
    {
        bDownloadDelayFinished = true;
    }

	/// <summary>
	/// Touch control variants; COUNT comes last and equals the number of real schemes.
	/// </summary>
	public enum EControlScheme
    {
        LongPressMove,
		SelectByBoth,
		SelectByIcon,
		SelectByHold,

        COUNT
    }

	public static EControlScheme dbgControlSolution = EControlScheme.SelectByBoth;
	public static bool debugPauseGameUpdate = false;
    /// <summary>
    /// Both build flags are overwritten in Awake with the values reported by the native side; OnGUI
    /// reads them to decide whether to show the debug button.
    /// </summary>
    public static bool marketingBuild = false;
	public static bool distributionBuild = true;

    public static int gameSeed = -1;
    public static bool forceBlockLiveEvent = false;

    MapMode _mapMode;
    public MapMode mapMode
    {
        get
        {
            return _mapMode;
        }
        set
        {
            _mapMode = value;
        }
    }

    string _selectedMapID;
    public string selectedMapID
    {
        get
        {
            return _selectedMapID;
        }
        set
        {
            _selectedMapID = value;
        }
    }

    /// <summary>
    /// Found or created in Awake; it holds the audio flags, the pending load slot and the password
    /// state used throughout this class.
    /// </summary>
    public static UCivPersistentData persistentData;

    public UCivNetwork network;
    public StrategicView strategicView;

    public bool unlockNewLeader = false;

    /// <summary>
    /// Filled in Awake from the Java GetVersionName call, or set to "9.9.9" when that call fails or
    /// returns empty.
    /// </summary>
    public static string gameVersion;

    //----------------------------------------------------------------
    // Persitent Live Events
    //----------------------------------------------------------------
    static bool bEnterLiveEvents = false;

    /// <summary>
    /// Sets a one-shot flag that Init reads: when set, Init opens CommunityView instead of
    /// MainMenuView and clears the flag.
    /// </summary>
    public static void EnterLiveEvents()
    {
        bEnterLiveEvents = true;
    }

    public static void ExitLiveEvents()
    {
        bEnterLiveEvents = false;
    }

    //----------------------------------------------------------------
    // Properties
    //----------------------------------------------------------------
    public int indicatorLayerId;
    /// <summary>
    /// Written by SetPlayerCount, which asserts 2 &lt;= count &lt; UCivType.COUNT.
    /// </summary>
    public static int playerCount = 5; // Will be changed through cpp
    public const int CIV_COUNT = 6;
	/// <summary>
	/// Per-civ tables indexed by civ number and written from native code through SetTeam, SetEra
	/// and SethighWayUrbanInfrastructure.
	/// </summary>
	public static UCivType[] teamMap = new UCivType[CIV_COUNT];
    public static UCivEraType[] eraMap = new UCivEraType[CIV_COUNT];
    public int tutorialGameSeed;
    public UCivType tutorialLeader;
	public static int[] highWayUrbanInfrastructure = new int[CIV_COUNT];

    /// <summary>
    /// Maps turn progress 0..1 to the 0..1 blend used by unitMoveSpeedFactor; leaving it unset
    /// fixes the factor at 1.1.
    /// </summary>
    public AnimationCurve unitMoveSpeedCurve;
    public bool bHasActivatedUnit;
    public Font defaultFont;

    //----------------------------------------------------------------
    // Global Unit Info Array
    //----------------------------------------------------------------
    public static List<UCivUnitPrefab> unitTypes = new List<UCivUnitPrefab>(53);

    /// <summary>
    /// Indexed by unit type; UpdateUnitTypeArrayRealTime writes entries 0..46 and ignores other
    /// indexes, while unitTypes above is refilled with 53 prefabs by InitializeUnitTypeArray.
    /// </summary>
    public static UCivUnitTypeInfoRealTime[] unitTypesInfoRealTime = new UCivUnitTypeInfoRealTime[47];

    //----------------------------------------------------------------
    // Lifecycle
    //----------------------------------------------------------------
    void Awake()
    {
        Playhaven.OpenRequest();
        Playhaven.ContentRequest("init_boot");
        // Audio switches ask OnAudioSwitch for the era and country names.
        TkAudioSystem.onSwitch = OnAudioSwitch;
        // The singleton is set first; instance returns null until Awake reaches this line.
        _instance = this;
        InitLanguage();
        Tk.Assert(cpp != null, "UCivGame.cpp is null!");
        // Registers every class's native callbacks before this object is bound. The build flag
        // queries and cpp.Start below need cpp to hold the native pointer set by CppBinding, so
        // this order must be kept.
        UCivGame_CppStaticInit();
        // CppBinding stores the native pointer in cpp and gives this object an id that native
        // callbacks use to find it.
        CppBinding(CsToCpp_UCivGame_GetInstance());
        marketingBuild = cpp.IsMarketingBuild();
        distributionBuild = cpp.IsDistributionBuild();
        cpp.Start();
        indicatorLayerId = LayerMask.NameToLayer("CivIndicator");
        // Without a main camera in the scene, one is loaded and kept across scene loads, so the
        // reload in OnEndGame does not lose it.
        if (Camera.main == null)
        {
            GameObject cameraObject = Tk.LoadGameObject("Main Camera");
            DontDestroyOnLoad(cameraObject);
        }
        camCtrl = Camera.main.GetComponent<CameraController>();
        // The game camera is optional; gameCamera stays null when the child is missing.
        Transform gameCameraTransform = Camera.main.transform.FindChild("Game Camera");
        if (gameCameraTransform)
        {
            gameCamera = gameCameraTransform.camera;
        }
        ui = UCivGameUI.instance;
        // Reuses an existing UCivPersistentData if one exists, otherwise creates one on a new
        // GameObject.
        persistentData = FindObjectOfType(typeof(UCivPersistentData)) as UCivPersistentData;
        if (!persistentData)
        {
            GameObject go = new GameObject("UCivPersistentData");
            persistentData = go.AddComponent<UCivPersistentData>();
            Tk.Log("Create persistent data.");
        }
        // The space ship scene component is added on demand, because RunSpaceStation and
        // UpdateSpaceStationData use spaceShip without a null check.
        spaceShip = GetComponent<UCivSpaceShipScene>();
        if (spaceShip == null)
        {
            spaceShip = gameObject.AddComponent<UCivSpaceShipScene>();
        }
        localytics = GetComponent<UCivLocalyticsAgent>();
        // CallJavaMethodT returns default(T), which is null for string, when the Java call throws;
        // the fallback below covers that case.
        gameVersion = CallJavaMethodT<string>("GetVersionName", true);
        if (string.IsNullOrEmpty(gameVersion))
        {
            gameVersion = "9.9.9";
        }
        Tk.Log("Game Version: " + gameVersion);
        network = GetComponent<UCivNetwork>();
        // network must be a component on this same object; Start uses it right away.
        network.Init();
        UCivCity.defaultLayer = LayerMask.NameToLayer("UCivCity");
        UCivUnit.defaultLayer = LayerMask.NameToLayer("UCivUnit");
        UCivUnit.GetStaticAttributesOfType(UCivUnitType.Settler);
        UCivThreadUtil.Init();
    }

    /// <summary>
    /// Applies the saved audio settings, decides whether OnGUI must show the password prompt, and
    /// starts the data download unless an earlier run already finished the wait.
    /// </summary>
    void Start()
    {
        // MuteBGM and MuteSound also write the flags back, here with the values they already hold.
        MuteBGM(!persistentData.enableMusic);
        MuteSound(!persistentData.enableSound);
        TkAudioSystem.StopAll(false);
        // When the native side needs authentication and it has not been given yet, the debug
        // button stays hidden until OnGUI accepts the password. Otherwise the state is marked
        // authenticated, so OnGUI goes straight to Init.
        if (cpp.NeedAuthentication() && !persistentData.mEnterpriseAuthenticated)
        {
            ui.debugButton.SetActive(false);
        }
        else
        {
            persistentData.mEnterpriseAuthenticated = true;
        }
        // On the first run this starts the downloads and the timed wait; after a scene reload the
        // flag is already set and the network is simply marked finished.
        if (!bDownloadDelayFinished)
        {
            network.DownloadAvailableData(null);
            network.DownloadRequestedChallengeData("4thJuly_Dom_Chal_Sav");
            StartCoroutine(DownloadDelay());
        }
        else
        {
            network.SetStatus(UCivNetwork.EStatus.FinishDownload);
        }
    }

    /// <summary>
    /// Waits one frame at a time until the network reports the download finished or about
    /// downloadDelayTime seconds pass (at 30 frames per second, roughly 300 frames). It then lets
    /// OnGUI go on to Init.
    /// </summary>
    IEnumerator DownloadDelay()
    {
        float timeLeft = downloadDelayTime;
        while (!network.IsDownloadFinished() && timeLeft >= 0)
        {
            yield return null;
            timeLeft -= Time.deltaTime;
        }
        bDownloadDelayFinished = true;
    }

    /// <summary>
    /// Runs once, from OnGUI, setting bInit first so later GUI passes skip it. A pending save slot
    /// switches to the game view, sends the LoadGame event and resets the slot to -1 so it loads
    /// only once. Otherwise the loading view closes, the title music plays, and either the
    /// live-events view or the main menu opens.
    /// </summary>
    void Init()
    {
        bInit = true;
        UCivGameUI.instance.cpp.SetGameMapInfo(0, "", false);
        if (persistentData.pendingLoadSlot >= 0)
        {
            UCivGameUI.instance.SwitchPanel("GameView");
            UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, persistentData.pendingLoadSlot, -1, -1, -1);
            persistentData.pendingLoadSlot = -1;
        }
        else
        {
            UCivGameUI.ToggleLoadingView(false);
            TkAudioSystem.PlayResource("Audio/Source/BGM/TitleMusic");
            if (bEnterLiveEvents)
            {
                bEnterLiveEvents = false;
                ui.OpenView("CommunityView");
            }
            else
            {
                ui.OpenView("MainMenuView");
            }
        }
        UCivGameUI.instance.cpp.SetShowTutorial(false);
    }

    /// <summary>
    /// Native code queries these two through its InMainThread and InGameThread callbacks to learn
    /// which thread it is running on.
    /// </summary>
    [UCivCppExport]
    public static bool InMainThread()
    {
        return UCivThreadUtil.InMainThread();
    }

    [UCivCppExport]
    public static bool InGameThread()
    {
        return UCivThreadUtil.InGameThread();
    }

    /// <summary>
    /// Reports async scene-load progress until the load is done. When multithreading is disabled,
    /// the native game is stepped here with a delta of 0, unless PauseCpp paused it or
    /// debugPauseGameUpdate is set.
    /// </summary>
    void Update()
    {
        if (loadLevelAsyncOp != null)
        {
            UCivGameUI.SetLoadingProgress(loadLevelAsyncOp.progress);
            if (loadLevelAsyncOp.isDone)
            {
                loadLevelAsyncOp = null;
            }
        }
        if (debugPauseGameUpdate)
        {
            return;
        }
        if (UCivThreadUtil.bDisableMT && !mPauseCpp)
        {
            cpp.Update(0);
        }
    }

    /// <summary>
    /// Gives the game thread its per-frame update through UCivThreadUtil unless that thread is
    /// suspended.
    /// </summary>
    void LateUpdate()
    {
        UCivThreadUtil.UpdateGameThreadIfNotSuspended();
    }

    /// <summary>
    /// Acts only on resume, when pauseStatus is false. The compatibility check is sent only when
    /// the network is reachable, while the launch report goes out either way.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Tk.Log("OnApplicationPause " + pauseStatus);
        Tk.Log("Internet Status:" + Application.internetReachability);
        if (!pauseStatus && Application.internetReachability != NetworkReachability.NotReachable)
        {
            network.GetCompatibilityFromServer();
        }
        if (!pauseStatus)
        {
            Game_LaunchOrResume();
        }
    }

    /// <summary>
    /// Called on each resume from OnApplicationPause; reports an app open and sends a Launch event
    /// using the adx constants.
    /// </summary>
    public void Game_LaunchOrResume()
    {
        Tk.Log("Game_LaunchOrResume()");
        AdXTracking.reportAppOpen(adx_clientId, adx_iTunesId, adx_urlScheme);
        SendAdXEvent("Launch", "", "");
    }

    /// <summary>
    /// Quitting ends the game the same way a native OnEndGame call does.
    /// </summary>
    void OnApplicationQuit()
    {
        OnEndGame();
    }

    public static void ShowMoreGames()
    {
        instance.cpp.ShowMoreGames();
    }

    /// <summary>
    /// Native teardown saves the persistent data to disk and shuts down the thread helpers.
    /// </summary>
    [UCivCppExport]
    public void OnCppDestroy()
    {
        persistentData.SaveToDisk();
        UCivThreadUtil.Quit();
    }

    /// <summary>
    /// Builds the Unity unit for a new native unit: the attribute struct is read from native
    /// memory, and the new UCivUnit is bound to the native pointer. When called from the game
    /// thread, the call is queued with the same arguments instead.
    /// </summary>
    [UCivCppExport]
    public static void OnCreateUnit(IntPtr cpp, IntPtr cppAttributes, int gender)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsCreateUnit, false, cpp, cppAttributes, gender);
            return;
        }
        UCivUnitAttributes attributes = TkReflection.PtrToStructure<UCivUnitAttributes>(cppAttributes);
        UCivUnit.Create(attributes, false, gender, true).CppBinding(cpp);
    }

    /// <summary>
    /// Same pattern as OnCreateUnit for cities: the city is created at tile x, y and bound to its
    /// native pointer.
    /// </summary>
    [UCivCppExport]
    public static void OnCreateCity(IntPtr cpp, int civIndex, int x, int y, int style, int nameit, int settlerIndex)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsCreateCity, false, cpp, civIndex, x, y, style, nameit, settlerIndex);
            return;
        }
        UCivCity.Create(civIndex, x, y, style, nameit, settlerIndex).CppBinding(cpp);
    }

    /// <summary>
    /// Same pattern for map resources, with type cast to UCivResourceType.
    /// </summary>
    [UCivCppExport]
    public static void OnCreateResource(IntPtr cpp, int type, int x, int y)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsCreateResource, false, cpp, type, x, y);
            return;
        }
        UCivResource.Create((UCivResourceType)type, x, y).CppBinding(cpp);
    }

    //----------------------------------------------------------------
    // Actions
    //----------------------------------------------------------------
    public void ShowSpaceStation()
    {
        // Runs in the opposite direction to the exported methods: from the main thread the request
        // is queued for the game thread as CppShowSpaceStation, otherwise the native call is made
        // directly.
        if (UCivThreadUtil.CanSubmitThreadRequestFromMainThread())
        {
            UCivThreadUtil.gameThreadRequests.SubmitRequest(EThreadRequestType.CppShowSpaceStation, false);
        }
        else
        {
            cpp.ShowSpaceStation();
        }
    }

	/// <summary>
	/// Only civ UCivType.Infinity is queued from the game thread. The queued request has not run
	/// yet at return, so the returned bLaunched is the value from before this call. Other civs show
	/// the part at once.
	/// </summary>
	[UCivCppExport]
	public bool RunSpaceStation(int civ, int iPart, int x, int y)
	{
        if (civ == (int)UCivType.Infinity && UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsRunSpaceStation, false, civ, iPart, x, y);
			return spaceShip.bLaunched;
        }

		spaceShip.OnShow(iPart, x, y);
		return spaceShip.bLaunched;
	}
    /// <summary>
    /// The ship scene receives only the part counts plus whether progress is non-negative (-1 gives
    /// false). The space ship UI view receives every field.
    /// </summary>
    [UCivCppExport]
    public void UpdateSpaceStationData(int[] numPart, string title, string etaText, string powerText, string weightText, string travelTimeText, string colonistsText, string progressText, float progress, bool canLaunch)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsUpdateSpaceStationData, false, numPart, title, etaText, powerText, weightText, travelTimeText, colonistsText, progressText, progress, canLaunch);
            return;
        }
        spaceShip.UpdateSSData(numPart, progress >= 0);
        UCivUISpaceShipView spView = UCivGameUI.instance.viewGroup.SpaceShipView.GetView();
        spView.UpdateSSData(numPart, title, etaText, powerText, weightText, travelTimeText, colonistsText, progressText, progress, canLaunch);
    }

    /// <summary>
    /// Queues or starts CoMoveCamera; in both cases the game thread is resumed when the coroutine
    /// ends.
    /// </summary>
    [UCivCppExport]
    public void MoveCamera(int x, int y, int wait, float tolerance)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsMoveCamera, false, x, y, wait, tolerance);
        }
        else
        {
            StartCoroutine(CoMoveCamera(x, y, wait, tolerance));            
        }
    }

    /// <summary>
    /// With wait nonzero, user touch is disabled while the camera moves to the tile within
    /// tolerance, and the previous touch setting is then restored. With wait 0, the move starts and
    /// the coroutine does not wait for it. A missing tile skips the move but still reaches
    /// ResumeGameThread, which every path calls.
    /// </summary>
    public IEnumerator CoMoveCamera(int x, int y, int wait, float tolerance)
    {
        UCivTileInteraction tile = UCivTileInteraction.GetTile(x, y);
        if (tile)
        {
            if (wait != 0)
            {
                bool oldAllow = UCivGameUI.instance.AllowUserTouch(false);
                yield return StartCoroutine(camCtrl.MoveToFocusAndWait(tile.transform.position, tolerance));
                UCivGameUI.instance.AllowUserTouch(oldAllow);
            }
            else
            {
                UCivGame.instance.camCtrl.MoveToFocus(tile.transform.position);
			}
        }
        UCivThreadUtil.ResumeGameThread();
    }

    //----------------------------------------------------------------
    // Sound 
    //----------------------------------------------------------------
    [UCivCppExport]
    public static void PlaySound(string name)
    {
        // Plays a resource under Audio/Source/; for example, "UI/End_Turn_Confirm" plays
        // "Audio/Source/UI/End_Turn_Confirm".
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
			UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsPlaySound, false, name);
		}
		else
        {
            TkAudioSystem.PlayResource("Audio/Source/" + name);
        }
    }

    [UCivCppExport]
    public static void StopSound(string name)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
			UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsStopSound, false, name);
        }
        else
        {
            // name is not used here: stopping clears the BGM, SFX and VFX buses and leaves AMBIENT
            // playing.
            AudioStopAllButAmbient();
        }
    }

    public static void AudioStopAllButAmbient()
    {
        TkAudioSystem.StopBus("BGM");
        TkAudioSystem.StopBus("SFX");
        TkAudioSystem.StopBus("VFX");
    }

    /// <summary>
    /// Stores the inverse as enableMusic in persistentData, from which Start reapplies it.
    /// </summary>
    public static void MuteBGM(bool mute)
    {
        persistentData.enableMusic = !mute;
        TkAudioSystem.MuteBus("BGM", mute);
    }

    /// <summary>
    /// Sound effects cover the VFX, SFX and AMBIENT buses, all driven by the single enableSound
    /// flag.
    /// </summary>
    public static void MuteSound(bool mute)
    {
        persistentData.enableSound = !mute;
        TkAudioSystem.MuteBus("VFX", mute);
        TkAudioSystem.MuteBus("SFX", mute);
        TkAudioSystem.MuteBus("AMBIENT", mute);
    }

    //----------------------------------------------------------------
    // Game Parameters
    //----------------------------------------------------------------

    [UCivCppExport]
    public static void SetPlayerCount(int count)
    {
        // Valid counts run from 2 to UCivType.COUNT - 1.
        Tk.Assert(count >= 2 && count < (int)UCivType.COUNT, "[SetPlayerCount] Invalid count: " + count);
        UCivGame.playerCount = count;
    }
    [UCivCppExport]
    public static void SetTeam(int civ, int team)
    {
        Tk.Assert(civ >= 0 && civ < (int)UCivType.COUNT, "[SetTeam] Invalid civ: " + civ);
        // team may equal UCivType.Infinity_Team, the highest value allowed; it is stored as a
        // UCivType.
        Tk.Assert(team >= 0 && team <= (int)UCivType.Infinity_Team, "[SetTeam] Invalid team: " + team);
        UCivGame.teamMap[civ] = (UCivType)team;
        Tk.Log(string.Format("[SetTeam] {0} -> {1}", civ, team));
    }
    [UCivCppExport]
	public static void SethighWayUrbanInfrastructure(int civ, int research)
	{
		Tk.Assert(civ >= 0 && civ < (int)UCivType.COUNT, "[highWay] Invalid civ: " + civ);
		UCivGame.highWayUrbanInfrastructure[civ] = research;
	}

    /// <summary>
    /// Records a civ's era and notifies that civ's units and cities when it changes; a call with
    /// the same era only logs. From the game thread the whole call is queued, asserts included.
    /// </summary>
    [UCivCppExport]
    public static void SetEra(int civ, int era)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsChangeEra, false, civ, era);
        }
        else
        {
            Tk.Assert(civ >= 0 && civ < (int)UCivType.COUNT, "[ChangeEra] Invalid civ: " + civ);
            Tk.Assert(era >= 0 && era < (int)UCivEraType.COUNT, "[ChangeEra]: Invalid era: " + era);

            Tk.Log(string.Format("[SetEra] civ: {0}, era: {1} -> {2}", civ, eraMap[civ], era));

            if (eraMap[civ] != (UCivEraType)era)
            {
                eraMap[civ] = (UCivEraType)era;

                // Only the iteration where ownerCiv equals civ does any work, so only that civ's
                // row of allUnits is visited; empty slots are skipped.
                for (int ownerCiv = 0; ownerCiv < (int)UCivType.COUNT; ++ownerCiv)
                {
                    if (ownerCiv != civ)
                    {
                        continue;
                    }
                    for (int u = 0; u < UCivUnit.MAX_UNITS; ++u)
                    {
                        UCivUnit unit = UCivUnit.allUnits[ownerCiv, u];
                        if (unit)
                        {
                            unit.OnEraChange((UCivEraType)era);
                        }
                    }
                }

		    	// Cities of every civ share one list, so each city is filtered by its civ field.
		    	for (int i = 0; i < UCivCity.allCities.Count; ++i)
		    	{
		    		UCivCity city = UCivCity.allCities[i];
		    		if (city && city.civ == civ)
		    		{
		    			city.OnEraChange((UCivEraType)era);
		    		}
		    	}
	        }
        }
    }

    /// <summary>
    /// Forwards loading progress to the UI, queued when called from the game thread.
    /// </summary>
    [UCivCppExport]
    public void SetLoadingProgress(float progress)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsSetLoadingProgress, false, progress);
		}
		else
        {
            UCivGameUI.SetLoadingProgress(progress);
        }
    }

    /// <summary>
    /// Resumes the game thread after sec seconds of scaled game time, so a native GameSleep call
    /// ends when this wait does.
    /// </summary>
    IEnumerator CoGameSleep(float sec)
    {
        yield return new WaitForSeconds(sec);
        UCivThreadUtil.ResumeGameThread();
    }

    [UCivCppExport]
    public void GameSleep(float sec)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsGameSleep, false, sec);
		}
		else
        {
            StartCoroutine(CoGameSleep(sec));
        }
    }

    /// <summary>
    /// Takes effect only when multithreading is disabled, because only then does Update step the
    /// native game; otherwise the call changes nothing.
    /// </summary>
    public void PauseCpp(bool b)
    {
        if (UCivThreadUtil.bDisableMT)
            mPauseCpp = b;
    }

    /// <summary>
    /// Switches from loading to the in-game view. It hides the UI background camera and both
    /// backgrounds, fills the loading bar, stops all audio except ambient, sets inGame, and records
    /// startTime, which OnEndGame uses to report play time.
    /// </summary>
    [UCivCppExport]
    public void OnBeginGame()
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsOnBeginGame, false);
        }
        else
        {
            UCivGameUI.instance.uiBGCamera.enabled = false;
            UCivGameUI.SetLoadingProgress(1);

            UCivGameUI.ToggleLoadingView(false);
            UCivGameUI.instance.SwitchPanel("GameView");
            inGame = true;
            UCivGameUI.instance.SetBG(false, UCivGameUI.BGList.MenuBG);
            UCivGameUI.instance.SetBG(false, UCivGameUI.BGList.MapBG);
            AudioStopAllButAmbient();

		    startTime = Time.time;
		}
    }

    /// <summary>
    /// Shuts the session down in this order: report the play time if a game was running, clear
    /// cities and units, stop and unbind the native game, hide the UI and unit-test objects, stop
    /// the thread helpers, then reload scene 0 asynchronously while Update shows progress. It is
    /// not queued, so it runs on whichever thread calls it.
    /// </summary>
    [UCivCppExport]
    public void OnEndGame()
    {
		if (inGame)
		{
			cpp.SendGameTime(Time.time - startTime);
		}
		DestroyLevel();
        inGame = false;
        cpp.Stop();
        // Unbinding also goes through CppBinding, which gives this object a new id as well.
        CppBinding(IntPtr.Zero);

        UnitTestManager.instance.gameObject.SetActive(false);
		UCivGameUI.instance.gameObject.SetActive(false);
        UCivGameUI.ToggleLoadingView(true, persistentData.pendingLoadSlot >= 0 ? 2 : -1);
        UCivThreadUtil.Quit();
        loadLevelAsyncOp = Application.LoadLevelAsync(0);
    }

    /// <summary>
    /// At turn start the event mask is flagged to close, and the native game is unpaused if
    /// PauseCpp had paused it.
    /// </summary>
    [UCivCppExport]
    public void OnBeginTurn()
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsOnBeginTurn, false);
        }
        else
        {
            UCivGameUI.instance.closeEventMask = true;
            UCivGame.instance.PauseCpp(false);
        }
    }

    /// <summary>
    /// The two UI flags are set before the thread check, so they are set on whichever thread calls;
    /// only closing the sliding menus is queued.
    /// </summary>
    [UCivCppExport]
    public void OnEndTurn()
    {
        UCivGameUI.instance.showHowToWinButton = true;
        UCivGameUI.instance.showEventMask = true;
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsOnEndTurn, false);
        }
        else
        {
            UCivUIGameView.mInstance.CloseSlidingMenus(true);
        }
    }

    /// <summary>
    /// Player-side end of turn. From the main thread it resets the selection and widgets, unloads
    /// unused assets and queues CppEndTurn for the game thread. Otherwise it pauses the native game
    /// and sends the EndTurn event to the UI.
    /// </summary>
    public void RequestEndTurn()
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromMainThread())
        {
            UCivGameUI.instance.unitInfoOn = false;
            UCivGameUI.instance.ShowEndturnWidget(false);
            UCivGameUI.instance.ActiveHowToWinButton(true);
            UCivGameUI.instance.SelectUnit(null);
            TkAudioSystem.PlayResource("Audio/Source/UI/End_Turn_Confirm");
            Resources.UnloadUnusedAssets();
            UCivThreadUtil.gameThreadRequests.SubmitRequest(EThreadRequestType.CppEndTurn, false);
        }
        else
        {
            PauseCpp(true);
            UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.EndTurn, -1);
        }
    }

    /// <summary>
    /// Same split as RequestEndTurn, here for opening city control of cityIndex.
    /// </summary>
    public void RequestCityControl(int cityIndex)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromMainThread())
        {
            UCivThreadUtil.gameThreadRequests.SubmitRequest(EThreadRequestType.CppCityControl, false, cityIndex);
        }
        else
        {
            PauseCpp(true);
            UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.EnterCityControl, cityIndex);
        }
    }

    /// <summary>
    /// Text typed into the OnGUI password field, kept between GUI passes.
    /// </summary>
    private string mInputedEnterprisePassword = "";

    /// <summary>
    /// Before authentication, draws a password prompt sized in screen fractions; on 1920x1080, for
    /// example, the label starts at (96, 270) and is 672 wide. A match with the stored password
    /// authenticates, and the debug button is shown only in builds that are neither marketing nor
    /// distribution. After authentication, Init is called once the download wait is over.
    /// </summary>
    void OnGUI()
    {
        if (!persistentData.mEnterpriseAuthenticated)
        {
            string text = "Enter password:";
            GUI.Label(new Rect(Screen.width * 0.05f, Screen.height * 0.25f, Screen.width * 0.35f, Screen.height * 0.04f), text);
            mInputedEnterprisePassword = GUI.TextField(new Rect(Screen.width * 0.05f, Screen.height * 0.3f, Screen.width * 0.35f, Screen.height * 0.15f), mInputedEnterprisePassword);
            if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.5f, Screen.width * 0.35f, Screen.height * 0.15f), "OK"))
            {
                if (mInputedEnterprisePassword == persistentData.mEnterprisePassword)
                {
                    ui.debugButton.SetActive(!marketingBuild && !distributionBuild);
                    persistentData.mEnterpriseAuthenticated = true;
                }
            }
        }
        else
        {
            if (!bInit && bDownloadDelayFinished)
            {
                Init();
            }           
        }
    }

    /// <summary>
    /// Used by OnEndGame before the reload: empties the city list, resets the current city index to
    /// -1 and sets every allUnits slot to null.
    /// </summary>
    public void DestroyLevel()
    {
        UCivCity.allCities.Clear();
        UCivGameUI.SetCurrentCityIndex(-1);
        Tk.SetArrayElement<UCivUnit>(UCivUnit.allUnits, null);
    }

    /// <summary>
    /// Rebuilds unitTypes from a native block of 53 entries. Each step moves the pointer past one
    /// UCivUnitTypeInfo plus 32 * 4 more bytes, so the native block must be laid out at exactly
    /// that stride. Inserting at index i into the cleared list keeps the entries in order.
    /// </summary>
    [UCivCppExport]
    void InitializeUnitTypeArray(IntPtr cppData)
    {
        IntPtr ptr = cppData;
        unitTypes.Clear();

        int unitTypeSize = Marshal.SizeOf(typeof(UCivUnitTypeInfo));
        
        for (int i = 0; i < 53; ++i)
        {
            UCivUnitPrefab unitPrefab = new UCivUnitPrefab(ptr, i);
			unitTypes.Insert(i, unitPrefab);

            Tk.AddPtr(ref ptr, unitTypeSize + 32 * 4);
        }
    }

    /// <summary>
    /// Copies a fresh struct for one unit type out of native memory; indexes outside 0..46 are
    /// ignored.
    /// </summary>
    [UCivCppExport]
    void UpdateUnitTypeArrayRealTime(int unitIndex, IntPtr cppData)
    {
        if (unitIndex >= 0 && unitIndex < 47)
        {
            unitTypesInfoRealTime[unitIndex] = TkReflection.PtrToStructure<UCivUnitTypeInfoRealTime>(cppData);
        }        
    }

    /// <summary>
    /// Turning it on loads a DownSample object under this game object; turning it off destroys the
    /// child named "DownSample(Clone)". Setting the value it already has does nothing, so repeated
    /// sets never load a second copy.
    /// </summary>
    bool enableDownSample_ = false;
    public bool enableDownSample
    {
        get
        {
            return enableDownSample_;
        }
        set
        {
            if (enableDownSample_ == value) return;
            enableDownSample_ = value;
            if (enableDownSample_)
            {
                GameObject go = Tk.LoadGameObject("DownSample");
                if (go)
                {
                    go.transform.parent = instance.transform;
                }
            }
            else
            {
                Transform t = instance.transform.FindChild("DownSample(Clone)");
                if (t)
                {
                    GameObject.Destroy(t.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Sends a named event together with the adx client id.
    /// </summary>
    public static void SendAdXEvent(string eventname, String valuestr, String currency)
    {
        AdXTracking.SendAdXEvent(adx_clientId, eventname, valuestr, currency);
    }

    /// <summary>
    /// Answers audio switch queries. "Era" returns civ 0's era name. "Country" returns the first
    /// four characters of the UCivType name obtained from the last advisor id minus
    /// ADVISOR_OFF_SET. Any other type returns null.
    /// </summary>
    public string OnAudioSwitch(Component comp, string switchType)
    {	
        switch (switchType)
        {
            case "Era":
                return eraMap[0].ToString();
            case "Country":
                return ((UCivType)UCivAdvisorMenu.mLastAdvisor - UCiv_AdvisorButton.ADVISOR_OFF_SET).ToString().Substring(0, 4);
            default:
                return null;
        }
    }

    /// <summary>
    /// Shows or hides the end-turn mask, and does nothing when the top display view does not exist;
    /// game-thread calls are queued as CsBreakEndTurn.
    /// </summary>
    [UCivCppExport]
    public void OnShowEndTurnMask(bool isShow)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsBreakEndTurn, false, isShow);
        }
        else
        {
            if (UCivUITopDisplayView.mInstance)
            {
                UCivUITopDisplayView.mInstance.endTurnMask.HideMask(!isShow);
            }
        }
    }
    [UCivCppExport]
    public void SetRateCame(bool isShow)
    {
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsSetRateGame, false, isShow);
        }
        else
        {
            // Stores the flag as 1 or 0 under the bCivRevRateThisGame preference and saves it at
            // once.
            PlayerPrefs.SetInt("bCivRevRateThisGame", isShow ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// If no rate panel exists yet, loads one under the UI anchor with an identity local transform.
    /// It then activates the panel through RateController.instance, which the loaded object is
    /// expected to set.
    /// </summary>
    public void OpenRateGame()
    {
        if (!RateController.instance)
        {
            GameObject goAnchor = UCivGameUI.LoadUIObject("RateThisGame");
            goAnchor.transform.parent = UCivGameUI.instance.anchor.transform;
            goAnchor.transform.localScale = Vector3.one;
            goAnchor.transform.localPosition = Vector3.zero;
            goAnchor.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        NGUITools.SetActive(RateController.instance.gameObject, true);
    }
}
