/*
 * Binds UCivGame to the native library in both directions. Calls into native code go through the
 * cpp interface, whose implementation passes the bound native pointer and reads results back
 * through ref arguments. Calls from native code arrive at static callbacks gathered in a delegate
 * struct that _CppInitDelegates hands over; callbacks for instance methods carry an object id that
 * CppBinding registers in a static dictionary. Language setup, localisation, Java calls and
 * logging live here as well. UCivGame_CppStaticInit must run before CppBinding, and Awake follows
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

public partial class UCivGame : UCivCppMonoBehaviour
{
	/// <summary>
	/// Returns the native game object that Awake binds this instance to.
	/// </summary>
	[DllImport("TkNativeDll")] static extern IntPtr CsToCpp_UCivGame_GetInstance();
    [DllImport("TkNativeDll")] static extern void CsToCpp_SwitchLanguage(int newLanguage, bool bAdjustChinese);
    [DllImport("TkNativeDll")] static extern void CsToCpp_UCivLocalizeText(ref UCiv_CppString refText);
    [DllImport("TkNativeDll")] static extern void CsToCpp_UCivLocalizeTextParamInt(ref UCiv_CppString refText, int param);
    /// <summary>
    /// Passes the persistent data path and the Android asset manager to native code; InitLanguage
    /// calls it once.
    /// </summary>
    [DllImport("TkNativeDll")] static extern void InitAndroidEnv(string persistentDataPath, IntPtr assetManager);

	/// <summary>
	/// Native game methods callable from C#; the cpp field below is created as _CppMethodsImp.
	/// </summary>
	public interface CppMethods
	{
		void Start();
		void Stop();
		void Update(float deltaTime);
		bool NeedAuthentication();
		bool IsMarketingBuild();
		bool IsDistributionBuild();
		void ShowMoreGames();
		void ShowSpaceStation();
		void SendGameTime(float time);
		void UpdateURLAddress();
		void UpdatePlayerConnection();
		void TestLineUpUnits();
		void TestMapGeneration();
		void TestObjectiveStartTurn(int i, int start, int interval);
		void TestURLAddress(string url);
		int GetMemoryUsage();
		int GetCurrentTurn();
		string GetAppVersion();
	}

	/// <summary>
	/// Forwards every call together with _cppPtr_, the pointer set by CppBinding. Native functions
	/// return values by writing into a ref argument, so each getter starts from a default (false, 0
	/// or an empty native string) that is returned as is if nothing is written.
	/// </summary>
	private class _CppMethodsImp : CppMethods
	{
		/// <summary>
		/// Zero until CppBinding runs, and zero again after OnEndGame unbinds.
		/// </summary>
		public IntPtr _cppPtr_;

		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_Start(IntPtr _cppPtr_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_Stop(IntPtr _cppPtr_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_Update(IntPtr _cppPtr_, float deltaTime);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_NeedAuthentication(IntPtr _cppPtr_, ref bool _retVal_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_IsMarketingBuild(IntPtr _cppPtr_, ref bool _retVal_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_IsDistributionBuild(IntPtr _cppPtr_, ref bool _retVal_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_ShowMoreGames(IntPtr _cppPtr_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_ShowSpaceStation(IntPtr _cppPtr_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_SendGameTime(IntPtr _cppPtr_, float time);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_UpdateURLAddress(IntPtr _cppPtr_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_UpdatePlayerConnection(IntPtr _cppPtr_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_TestLineUpUnits(IntPtr _cppPtr_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_TestMapGeneration(IntPtr _cppPtr_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_TestObjectiveStartTurn(IntPtr _cppPtr_, int i, int start, int interval);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_TestURLAddress(IntPtr _cppPtr_, string url);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_GetMemoryUsage(IntPtr _cppPtr_, ref int _retVal_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_GetCurrentTurn(IntPtr _cppPtr_, ref int _retVal_);
		[DllImport("TkNativeDll")] extern static void CsToCpp_UCivGame_GetAppVersion(IntPtr _cppPtr_, ref UCiv_CppString _retVal_);

		public void Start()
		{
			CsToCpp_UCivGame_Start(_cppPtr_);
		}
		public void Stop()
		{
			CsToCpp_UCivGame_Stop(_cppPtr_);
		}
		public void Update(float deltaTime)
		{
			CsToCpp_UCivGame_Update(_cppPtr_, deltaTime);
		}
		public bool NeedAuthentication()
		{
			bool _retVal_ = false;
			CsToCpp_UCivGame_NeedAuthentication(_cppPtr_, ref _retVal_);
			return _retVal_;
		}
		public bool IsMarketingBuild()
		{
			bool _retVal_ = false;
			CsToCpp_UCivGame_IsMarketingBuild(_cppPtr_, ref _retVal_);
			return _retVal_;
		}
		public bool IsDistributionBuild()
		{
			bool _retVal_ = false;
			CsToCpp_UCivGame_IsDistributionBuild(_cppPtr_, ref _retVal_);
			return _retVal_;
		}
		public void ShowMoreGames()
		{
			CsToCpp_UCivGame_ShowMoreGames(_cppPtr_);
		}
		public void ShowSpaceStation()
		{
			CsToCpp_UCivGame_ShowSpaceStation(_cppPtr_);
		}
		public void SendGameTime(float time)
		{
			CsToCpp_UCivGame_SendGameTime(_cppPtr_, time);
		}
		public void UpdateURLAddress()
		{
			CsToCpp_UCivGame_UpdateURLAddress(_cppPtr_);
		}
		public void UpdatePlayerConnection()
		{
			CsToCpp_UCivGame_UpdatePlayerConnection(_cppPtr_);
		}
		public void TestLineUpUnits()
		{
			CsToCpp_UCivGame_TestLineUpUnits(_cppPtr_);
		}
		public void TestMapGeneration()
		{
			CsToCpp_UCivGame_TestMapGeneration(_cppPtr_);
		}
		public void TestObjectiveStartTurn(int i, int start, int interval)
		{
			CsToCpp_UCivGame_TestObjectiveStartTurn(_cppPtr_, i, start, interval);
		}
		public void TestURLAddress(string url)
		{
			CsToCpp_UCivGame_TestURLAddress(_cppPtr_, url);
		}
		public int GetMemoryUsage()
		{
			int _retVal_ = 0;
			CsToCpp_UCivGame_GetMemoryUsage(_cppPtr_, ref _retVal_);
			return _retVal_;
		}
		public int GetCurrentTurn()
		{
			int _retVal_ = 0;
			CsToCpp_UCivGame_GetCurrentTurn(_cppPtr_, ref _retVal_);
			return _retVal_;
		}
		/// <summary>
		/// Native code writes into a native string created here; ToCsStringAndDelete converts it
		/// and deletes the native one, so each call frees what it creates.
		/// </summary>
		public string GetAppVersion()
		{
			UCiv_CppString _retVal_ = UCiv_CppString.Create("");
			CsToCpp_UCivGame_GetAppVersion(_cppPtr_, ref _retVal_);
			return _retVal_.ToCsStringAndDelete();
		}
	}

	/// <summary>
	/// Created with the object, but calls only reach a native game after CppBinding sets its
	/// pointer.
	/// </summary>
	public CppMethods cpp = new _CppMethodsImp();

    /// <summary>
    /// Current game language, changed by SetLanguage when native code reports a switch; ENU until
    /// then.
    /// </summary>
    public static UCivLanguage language = UCivLanguage.ENU;
    /// <summary>
    /// Guards InitLanguage so the Java and native setup runs only once.
    /// </summary>
    static bool langInited = false;
    /// <summary>
    /// Read from the EnableAllLanguages preference in InitLanguage; while it is off, Chinese
    /// systems get English.
    /// </summary>
    public static bool bEnableAllLanguages = false;

    /// <summary>
    /// Set by Init; OnGUI calls Init only while this is false.
    /// </summary>
    private bool bInit = false;
    /// <summary>
    /// Read by Update to skip the native step; only PauseCpp writes it.
    /// </summary>
    private bool mPauseCpp = false;

    /// <summary>
    /// True from OnBeginGame until OnEndGame; OnEndGame reports play time only while it is set.
    /// </summary>
    public static bool inGame = false;
    /// <summary>
    /// Set by OnEndGame to the async load of scene 0 and cleared by Update once that load is done.
    /// </summary>
    private static AsyncOperation loadLevelAsyncOp = null;

	/// <summary>
	/// Maps the object ids handed to native code back to instances. Entries are only ever added
	/// here, so every id issued stays mapped.
	/// </summary>
	private static Dictionary<long, UCivGame> _cppObjDict = new Dictionary<long, UCivGame>();
	/// <summary>
	/// Last id issued; ids start at 1, which leaves 0 to mean no object.
	/// </summary>
	private static long _cppLastUsedObjId = 0;
	private long _cppObjId = 0;
	/// <summary>
	/// Holds one delegate field per native-to-C# callback. The struct is passed whole to native
	/// code, so field order and signatures must match what the native side reads.
	/// </summary>
	private struct _CppDelegates
	{
		public delegate void CppToCsDelegate_Log(string msg);
		public CppToCsDelegate_Log Log;

		public delegate void CppToCsDelegate_LogWarning(string msg);
		public CppToCsDelegate_LogWarning LogWarning;

		public delegate void CppToCsDelegate_LogError(string msg);
		public CppToCsDelegate_LogError LogError;

		public delegate void CppToCsDelegate_SetLanguage(int newLanguage);
		public CppToCsDelegate_SetLanguage SetLanguage;

		public delegate void CppToCsDelegate_InMainThread(ref bool _retVal_);
		public CppToCsDelegate_InMainThread InMainThread;

		public delegate void CppToCsDelegate_InGameThread(ref bool _retVal_);
		public CppToCsDelegate_InGameThread InGameThread;

		/// <summary>
		/// Callbacks that take _objId_ target a bound UCivGame instance; the others map to static
		/// methods.
		/// </summary>
		public delegate void CppToCsDelegate_OnCppDestroy(long _objId_);
		public CppToCsDelegate_OnCppDestroy OnCppDestroy;

		public delegate void CppToCsDelegate_OnCreateUnit(IntPtr cpp, IntPtr cppAttributes, int gender);
		public CppToCsDelegate_OnCreateUnit OnCreateUnit;

		public delegate void CppToCsDelegate_OnCreateCity(IntPtr cpp, int civIndex, int x, int y, int style, int nameit, int settlerIndex);
		public CppToCsDelegate_OnCreateCity OnCreateCity;

		public delegate void CppToCsDelegate_OnCreateResource(IntPtr cpp, int type, int x, int y);
		public CppToCsDelegate_OnCreateResource OnCreateResource;

		/// <summary>
		/// Results come back through ref parameters, as in the C#-to-native direction.
		/// </summary>
		public delegate void CppToCsDelegate_RunSpaceStation(long _objId_, ref bool _retVal_, int civ, int iPart, int x, int y);
		public CppToCsDelegate_RunSpaceStation RunSpaceStation;

		/// <summary>
		/// The int array arrives in a native wrapper, and the callback converts it with ToCsArray.
		/// </summary>
		public delegate void CppToCsDelegate_UpdateSpaceStationData(long _objId_, UCiv_CppToCsArray<int> numPart, string title, string etaText, string powerText, string weightText, string travelTimeText, string colonistsText, string progressText, float progress, bool canLaunch);
		public CppToCsDelegate_UpdateSpaceStationData UpdateSpaceStationData;

		public delegate void CppToCsDelegate_MoveCamera(long _objId_, int x, int y, int wait, float tolerance);
		public CppToCsDelegate_MoveCamera MoveCamera;

		public delegate void CppToCsDelegate_PlaySound(string name);
		public CppToCsDelegate_PlaySound PlaySound;

		public delegate void CppToCsDelegate_StopSound(string name);
		public CppToCsDelegate_StopSound StopSound;

		public delegate void CppToCsDelegate_SetPlayerCount(int count);
		public CppToCsDelegate_SetPlayerCount SetPlayerCount;

		public delegate void CppToCsDelegate_SetTeam(int civ, int team);
		public CppToCsDelegate_SetTeam SetTeam;

		public delegate void CppToCsDelegate_SethighWayUrbanInfrastructure(int civ, int research);
		public CppToCsDelegate_SethighWayUrbanInfrastructure SethighWayUrbanInfrastructure;

		public delegate void CppToCsDelegate_SetEra(int civ, int era);
		public CppToCsDelegate_SetEra SetEra;

		public delegate void CppToCsDelegate_SetLoadingProgress(long _objId_, float progress);
		public CppToCsDelegate_SetLoadingProgress SetLoadingProgress;

		public delegate void CppToCsDelegate_GameSleep(long _objId_, float sec);
		public CppToCsDelegate_GameSleep GameSleep;

		public delegate void CppToCsDelegate_OnBeginGame(long _objId_);
		public CppToCsDelegate_OnBeginGame OnBeginGame;

		public delegate void CppToCsDelegate_OnEndGame(long _objId_);
		public CppToCsDelegate_OnEndGame OnEndGame;

		public delegate void CppToCsDelegate_OnBeginTurn(long _objId_);
		public CppToCsDelegate_OnBeginTurn OnBeginTurn;

		public delegate void CppToCsDelegate_OnEndTurn(long _objId_);
		public CppToCsDelegate_OnEndTurn OnEndTurn;

		public delegate void CppToCsDelegate_InitializeUnitTypeArray(long _objId_, IntPtr cppData);
		public CppToCsDelegate_InitializeUnitTypeArray InitializeUnitTypeArray;

		public delegate void CppToCsDelegate_UpdateUnitTypeArrayRealTime(long _objId_, int unitIndex, IntPtr cppData);
		public CppToCsDelegate_UpdateUnitTypeArrayRealTime UpdateUnitTypeArrayRealTime;

		public delegate void CppToCsDelegate_OnShowEndTurnMask(long _objId_, bool isShow);
		public CppToCsDelegate_OnShowEndTurnMask OnShowEndTurnMask;

		public delegate void CppToCsDelegate_SetRateCame(long _objId_, bool isShow);
		public CppToCsDelegate_SetRateCame SetRateCame;

		/// <summary>
		/// Points each field at its static callback; this must run before the struct is handed to
		/// native code.
		/// </summary>
		public void _Init_()
		{
			Log = CppToCs_Log;
			LogWarning = CppToCs_LogWarning;
			LogError = CppToCs_LogError;
			SetLanguage = CppToCs_SetLanguage;
			InMainThread = CppToCs_InMainThread;
			InGameThread = CppToCs_InGameThread;
			OnCppDestroy = CppToCs_OnCppDestroy;
			OnCreateUnit = CppToCs_OnCreateUnit;
			OnCreateCity = CppToCs_OnCreateCity;
			OnCreateResource = CppToCs_OnCreateResource;
			RunSpaceStation = CppToCs_RunSpaceStation;
			UpdateSpaceStationData = CppToCs_UpdateSpaceStationData;
			MoveCamera = CppToCs_MoveCamera;
			PlaySound = CppToCs_PlaySound;
			StopSound = CppToCs_StopSound;
			SetPlayerCount = CppToCs_SetPlayerCount;
			SetTeam = CppToCs_SetTeam;
			SethighWayUrbanInfrastructure = CppToCs_SethighWayUrbanInfrastructure;
			SetEra = CppToCs_SetEra;
			SetLoadingProgress = CppToCs_SetLoadingProgress;
			GameSleep = CppToCs_GameSleep;
			OnBeginGame = CppToCs_OnBeginGame;
			OnEndGame = CppToCs_OnEndGame;
			OnBeginTurn = CppToCs_OnBeginTurn;
			OnEndTurn = CppToCs_OnEndTurn;
			InitializeUnitTypeArray = CppToCs_InitializeUnitTypeArray;
			UpdateUnitTypeArrayRealTime = CppToCs_UpdateUnitTypeArrayRealTime;
			OnShowEndTurnMask = CppToCs_OnShowEndTurnMask;
			SetRateCame = CppToCs_SetRateCame;
		}

		/// <summary>
		/// MonoPInvokeCallback marks each method for ahead-of-time compiled platforms, where native
		/// code can call only static methods; instance calls therefore go through the id lookup.
		/// </summary>
		[MonoPInvokeCallback(typeof(CppToCsDelegate_Log))]
		static void CppToCs_Log(string msg)
		{
			UCivGame.Log(msg);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_LogWarning))]
		static void CppToCs_LogWarning(string msg)
		{
			UCivGame.LogWarning(msg);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_LogError))]
		static void CppToCs_LogError(string msg)
		{
			UCivGame.LogError(msg);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_SetLanguage))]
		static void CppToCs_SetLanguage(int newLanguage)
		{
			UCivGame.SetLanguage(newLanguage);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_InMainThread))]
		static void CppToCs_InMainThread(ref bool _retVal_)
		{
			_retVal_ = UCivGame.InMainThread();
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_InGameThread))]
		static void CppToCs_InGameThread(ref bool _retVal_)
		{
			_retVal_ = UCivGame.InGameThread();
		}

		/// <summary>
		/// Id 0 means unbound and is ignored. An id not found in _cppObjDict makes the indexer
		/// throw KeyNotFoundException. Every instance callback below uses the same check.
		/// </summary>
		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnCppDestroy))]
		static void CppToCs_OnCppDestroy(long _objId_)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].OnCppDestroy();
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnCreateUnit))]
		static void CppToCs_OnCreateUnit(IntPtr cpp, IntPtr cppAttributes, int gender)
		{
			UCivGame.OnCreateUnit(cpp, cppAttributes, gender);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnCreateCity))]
		static void CppToCs_OnCreateCity(IntPtr cpp, int civIndex, int x, int y, int style, int nameit, int settlerIndex)
		{
			UCivGame.OnCreateCity(cpp, civIndex, x, y, style, nameit, settlerIndex);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnCreateResource))]
		static void CppToCs_OnCreateResource(IntPtr cpp, int type, int x, int y)
		{
			UCivGame.OnCreateResource(cpp, type, x, y);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_RunSpaceStation))]
		static void CppToCs_RunSpaceStation(long _objId_, ref bool _retVal_, int civ, int iPart, int x, int y)
		{
			// With id 0, the ref result keeps whatever value the native caller passed in.
			if (_objId_ == 0)
			{
				return;
			}
			_retVal_ = _cppObjDict[_objId_].RunSpaceStation(civ, iPart, x, y);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_UpdateSpaceStationData))]
		static void CppToCs_UpdateSpaceStationData(long _objId_, UCiv_CppToCsArray<int> numPart, string title, string etaText, string powerText, string weightText, string travelTimeText, string colonistsText, string progressText, float progress, bool canLaunch)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].UpdateSpaceStationData(numPart.ToCsArray(), title, etaText, powerText, weightText, travelTimeText, colonistsText, progressText, progress, canLaunch);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_MoveCamera))]
		static void CppToCs_MoveCamera(long _objId_, int x, int y, int wait, float tolerance)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].MoveCamera(x, y, wait, tolerance);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_PlaySound))]
		static void CppToCs_PlaySound(string name)
		{
			UCivGame.PlaySound(name);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_StopSound))]
		static void CppToCs_StopSound(string name)
		{
			UCivGame.StopSound(name);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_SetPlayerCount))]
		static void CppToCs_SetPlayerCount(int count)
		{
			UCivGame.SetPlayerCount(count);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_SetTeam))]
		static void CppToCs_SetTeam(int civ, int team)
		{
			UCivGame.SetTeam(civ, team);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_SethighWayUrbanInfrastructure))]
		static void CppToCs_SethighWayUrbanInfrastructure(int civ, int research)
		{
			UCivGame.SethighWayUrbanInfrastructure(civ, research);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_SetEra))]
		static void CppToCs_SetEra(int civ, int era)
		{
			UCivGame.SetEra(civ, era);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_SetLoadingProgress))]
		static void CppToCs_SetLoadingProgress(long _objId_, float progress)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].SetLoadingProgress(progress);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_GameSleep))]
		static void CppToCs_GameSleep(long _objId_, float sec)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].GameSleep(sec);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnBeginGame))]
		static void CppToCs_OnBeginGame(long _objId_)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].OnBeginGame();
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnEndGame))]
		static void CppToCs_OnEndGame(long _objId_)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].OnEndGame();
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnBeginTurn))]
		static void CppToCs_OnBeginTurn(long _objId_)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].OnBeginTurn();
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnEndTurn))]
		static void CppToCs_OnEndTurn(long _objId_)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].OnEndTurn();
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_InitializeUnitTypeArray))]
		static void CppToCs_InitializeUnitTypeArray(long _objId_, IntPtr cppData)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].InitializeUnitTypeArray(cppData);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_UpdateUnitTypeArrayRealTime))]
		static void CppToCs_UpdateUnitTypeArrayRealTime(long _objId_, int unitIndex, IntPtr cppData)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].UpdateUnitTypeArrayRealTime(unitIndex, cppData);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_OnShowEndTurnMask))]
		static void CppToCs_OnShowEndTurnMask(long _objId_, bool isShow)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].OnShowEndTurnMask(isShow);
		}

		[MonoPInvokeCallback(typeof(CppToCsDelegate_SetRateCame))]
		static void CppToCs_SetRateCame(long _objId_, bool isShow)
		{
			if (_objId_ == 0)
			{
				return;
			}
			_cppObjDict[_objId_].SetRateCame(isShow);
		}
	}

	/// <summary>
	/// Reached from native code as the Log callback; it forwards to Tk logging, as do the warning
	/// and error variants.
	/// </summary>
	[UCivCppExport]
    private static void Log(string msg)
    {
        Tk.Log(msg);
    }

	[UCivCppExport]
    private static void LogWarning(string msg)
    {
        Tk.LogWarning(msg);
    }

	[UCivCppExport]
    private static void LogError(string msg)
    {
        Tk.LogError(msg);
    }

	/// <summary>
	/// Asks native code to change the language; bAdjustChinese is passed through unchanged.
	/// </summary>
	public static void SwitchLanguage(UCivLanguage newLanguage, bool bAdjustChinese)
    {
        CsToCpp_SwitchLanguage((int)newLanguage, bAdjustChinese);
    }

    /// <summary>
    /// Returns 0 when cpp is null, otherwise the native current turn; unitMoveSpeedFactor reads it.
    /// </summary>
    public int GetCurrentTurn()
    {
        return cpp == null ? 0 : cpp.GetCurrentTurn();
    }

    /// <summary>
    /// Called by native code after a language change: records the new language and swaps the game
    /// font to match.
    /// </summary>
    [UCivCppExport]
    public static void SetLanguage(int newLanguage)
    {
        Tk.Log("Switch language from " + language + " to " + (UCivLanguage)newLanguage);

        language = (UCivLanguage)newLanguage;

        Language.ReplaceGameFont(newLanguage);
    }

    /// <summary>
    /// Runs once per process. It gets the current Android activity's asset manager through JNI and
    /// passes it, with the persistent data path, to native code. It then maps the system language
    /// to a game language and switches native code to it. Unlisted languages get ENU.
    /// </summary>
    public static void InitLanguage()
    {
        if (langInited) return;

        langInited = true;

        // UnityPlayer.currentActivity is the running activity; getAssets is then called on it with
        // no arguments.
        IntPtr clazz = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
        IntPtr fieldID_activity = AndroidJNI.GetStaticFieldID(clazz, "currentActivity", "Landroid/app/Activity;");
        IntPtr activity = AndroidJNI.GetStaticObjectField(clazz, fieldID_activity);
        IntPtr activityClass = AndroidJNI.GetObjectClass(activity);

        IntPtr methodID_getAssets = AndroidJNI.GetMethodID(activityClass, "getAssets", "()Landroid/content/res/AssetManager;");
        jvalue[] j = new jvalue[2];
        IntPtr assetManager = AndroidJNI.CallObjectMethod(activity, methodID_getAssets, j);

        InitAndroidEnv(Application.persistentDataPath, assetManager);
        
        bEnableAllLanguages = PlayerPrefs.GetInt("EnableAllLanguages", 0) != 0;

        SystemLanguage systemLanguage = Application.systemLanguage;
        Debug.Log("System Language: " + systemLanguage);

        UCivLanguage gameLanguage;
        switch (systemLanguage)
        {
        case SystemLanguage.Chinese:
            gameLanguage = UCivLanguage.CHS;
            { // traditional Chinese
                // Chinese defaults to CHS and becomes CHT only when the Java locale name is
                // exactly "zh_TW".
                string lang = UCivGame.CallJavaMethodT<string>("GetLocaleName", true);
			    if (lang == "zh_TW")
				    gameLanguage = UCivLanguage.CHT;
            }
            break;
        case SystemLanguage.French:
            gameLanguage = UCivLanguage.FRA;
            break;
        case SystemLanguage.German:
            gameLanguage = UCivLanguage.DEU;
            break;
        case SystemLanguage.Italian:
            gameLanguage = UCivLanguage.ITA;
            break;
        case SystemLanguage.Japanese:
            gameLanguage = UCivLanguage.JPN;
            break;
        case SystemLanguage.Korean:
            gameLanguage = UCivLanguage.KOR;
            break;
        case SystemLanguage.Russian:
            gameLanguage = UCivLanguage.RUS;
            break;
        case SystemLanguage.Spanish:
            gameLanguage = UCivLanguage.ESP;
            break;
        default:
            gameLanguage = UCivLanguage.ENU;
            break;
        }

        // Overrides both Chinese choices above whenever all languages are not enabled.
        if (!bEnableAllLanguages && systemLanguage == SystemLanguage.Chinese)
        {
            gameLanguage = UCivLanguage.ENU;
        }

        CsToCpp_SwitchLanguage((int)gameLanguage, true);
    }

    /// <summary>
    /// Runs language setup first, then lets native code rewrite the text in place inside a native
    /// string; the conversion back deletes that native string.
    /// </summary>
    public static string LocalizeText(string text)
    {
        InitLanguage();
		UCiv_CppString refText = UCiv_CppString.Create(text);
		CsToCpp_UCivLocalizeText(ref refText);
		return refText.ToCsStringAndDelete();
    }

    /// <summary>
    /// Same as LocalizeText, with an integer parameter passed to native code.
    /// </summary>
    public static string LocalizeTextParamInt(string text, int param)
    {
        InitLanguage();
		UCiv_CppString refText = UCiv_CppString.Create(text);
		CsToCpp_UCivLocalizeTextParamInt(ref refText, param);
		return refText.ToCsStringAndDelete();
    }

    /// <summary>
    /// Calls a Java method on the activity class: a static call when bStatic is set, otherwise a
    /// call on currentActivity, which is disposed afterwards. Any exception is logged as a warning
    /// and default(T) is returned (null for string), so callers must handle that value.
    /// </summary>
    public static T CallJavaMethodT<T>(string method, bool bStatic, params object[] args)
    {
        T retval = default(T);
		try
		{
			using (AndroidJavaClass javaClass = new AndroidJavaClass(androidPackageName + ".UnityPlayerNativeActivity"))
			{
				if (bStatic) {
					retval = javaClass.CallStatic<T>(method, args);
				} else {
					AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
	                try
					{
						retval = activity.Call<T>(method, args);
	                }
	                finally
					{
	                    if (activity != null)
	                    {
						    activity.Dispose();
	                    }
					}
				}
			}
		}
		catch (Exception e)
		{
			Tk.LogWarning("CallJavaMethodT Error [" + method + "]: " + e.Message);
		}
        return retval;
    }

    /// <summary>
    /// Fire-and-forget Java call on currentActivity. From the game thread it is queued as
    /// CsCallJavaMethod with the method name placed first, so ("Foo", 1, 2) becomes ["Foo", 1, 2].
    /// Errors are logged, not thrown.
    /// </summary>
    public static void CallJavaMethod(string method, params object[] args)
	{
		string debugMsg = "CallJavaMethod: " + method;
		foreach (object arg in args)
		{
			debugMsg += ", " + arg;
		}
		UCivThreadUtil.LogMT(debugMsg);
		if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
		{
            object[] newArgs = new object[args.Length + 1];
            newArgs[0] = method;
            args.CopyTo(newArgs, 1);
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsCallJavaMethod, false, newArgs);
            return;
        }
        try
		{
			using (AndroidJavaClass javaClass = new AndroidJavaClass(androidPackageName + ".UnityPlayerNativeActivity"))
			{
				AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
	            try
				{
					activity.Call(method, args);
	            }
	            finally
				{
					if (activity != null)
					{
						activity.Dispose();
					}
				}
			}
		}
		catch (Exception e)
		{
			Tk.LogWarning("CallJavaMethod Error [" + method + "]: " + e.Message);
		}
	}

    /// <summary>
    /// Set in Awake and null before that.
    /// </summary>
    private static UCivGame _instance;

    public static UCivGame instance
    {
        get
        {
            return _instance;
        }
    }

	/*
	 * Native methods
	 */
	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGame_SetObjId(IntPtr cpp, long objId);
	/// <summary>
	/// Hands the whole delegate struct to native code in one call.
	/// </summary>
	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGame_SetDelegates(_CppDelegates d);

	/// <summary>
	/// Registers the native callbacks of every bound class, this one included; Awake calls it
	/// before CppBinding.
	/// </summary>
	public override void UCivGame_CppStaticInit()
	{
		UCivAchievement._CppInitDelegates();
		UCivAdvisorMenu._CppInitDelegates();
		UCivCheat._CppInitDelegates();
		UCivCity._CppInitDelegates();
		UCivCityControl._CppInitDelegates();
		UCivCivilopedia._CppInitDelegates();
		UCivCombatDisplay._CppInitDelegates();
		UCivExampleClass._CppInitDelegates();
		UCivGame._CppInitDelegates();
		UCivGameReport._CppInitDelegates();
		UCivGameUI._CppInitDelegates();
		UCivLocalyticsAgent._CppInitDelegates();
		UCivNetwork._CppInitDelegates();
		UCivObjective._CppInitDelegates();
		UCivResource._CppInitDelegates();
		UCivTerrain._CppInitDelegates();
		UCivUnit._CppInitDelegates();
	}

	public override long CppObjId()
	{
		return _cppObjId;
	}

	/// <summary>
	/// Every call, including the unbind with IntPtr.Zero, takes a new id: the first binding gets 1,
	/// and the one in OnEndGame gets 2. Old ids stay in _cppObjDict pointing at this object, and
	/// the new id is sent to the native object.
	/// </summary>
	public override void CppBinding(IntPtr cppPtr)
	{
		base.CppBinding(cppPtr);
		((_CppMethodsImp)cpp)._cppPtr_ = cppPtr;
		_cppObjId = ++_cppLastUsedObjId;
		_cppObjDict[_cppObjId] = this;
		CsToCpp_UCivGame_SetObjId(cppPtr, _cppObjId);
	}

	/// <summary>
	/// Kept in a static field so the delegates stay reachable after being passed to native code.
	/// </summary>
	private static _CppDelegates _cppDelegates;
    public static void _CppInitDelegates()
	{
		_cppDelegates._Init_();
		CsToCpp_UCivGame_SetDelegates(_cppDelegates);
	}
}
