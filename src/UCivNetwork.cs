/*
 * Keeps the game in touch with an HTTP event server and stores event data on the device. Init
 * builds a base URL from an IP address supplied by native code, or from a PlayerPrefs override,
 * and then starts a version check. The download methods fetch zipped tournament and challenge
 * packages into per-id folders and mark each folder as valid with empty files named after MD5
 * hashes. Game results are posted to the server. Results that fail to post, or are made offline,
 * go into local files of length-prefixed, zipped BinaryFormatter records, and SendPlayerGameResult
 * resends them when native code flags a sync that Update then handles. Native code calls in
 * through a delegate table and finds the bound object by an id kept in _cppObjDict.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// UCiv network.
/// Inherit from MonoBehavior.
/// This is a singleton class and exist until the application ends.
/// This class is mainly used to communicate with server using JSON. 
/// Requests for JSON data are sent using coroutines.
/// Response JSON data is stored locally and can be read to show 
/// in timeline, leaderboard and player record UIs.
/// </summary>
public class UCivNetwork : UCivCppMonoBehaviour
{
    /// <summary>
    /// Creates the wrapper for calls into native code. Its native pointer is only filled in by
    /// CppBinding, so the calls through cpp in Init depend on binding having happened first.
    /// </summary>
    public UCivNetwork()
    {
        cpp = new _CppMethodsImp();
    }

    //---------------------------------------------
    #region usage_by_Cpp

    public CppMethods cpp;

    /// <summary>
    /// Calls from C# into native code. _CppMethodsImp sends each one to an exported native function
    /// along with the pointer stored by CppBinding.
    /// </summary>
    public interface CppMethods
    {
        /// <summary>
        /// Called first in Init, before ipAddress is read to build urlAddress.
        /// </summary>
        void UpdateURLAddress();

        /// <summary>
        /// Called second in Init. Inside this class, playerID and sessionID change only through
        /// SetPlayerID and SetSessionID.
        /// </summary>
        void UpdatePlayerConnection();

        void UpdateFriendIDList(int type);
        /// <summary>
        /// The implementation hands the native side a string holder and converts what it gets back
        /// into a C# string.
        /// </summary>
        string GetFriendAliasFromID(int type, string id);

        void SetLoadAchiVDict(string ids, int steps);

        void SyscAchievements();
    }

    #endregion Usage_by_cpp
    //---------------------------------------------

    public enum EStatus{ NoDownload, Downloading, FinishDownload }
    /// <summary>
    /// Starts as NoDownload, the enum's default value. Only DownloadAvailableData, DownloadCallback
    /// and external SetStatus calls change it.
    /// </summary>
    private EStatus currentStatus;

    /// <summary>
    /// Used as the record file name when results are stored with no usable player id.
    /// SendPlayerGameResult later resends that file as the current player's results.
    /// </summary>
    public const string DefaultPlayerID = "temp";
    /// <summary>
    /// A record file named simpleID + this suffix holds the best result the server has accepted,
    /// and local ranking reads it. The same name without the suffix is the queue of results still
    /// waiting to be sent.
    /// </summary>
    public const string RankFileSuffix = ".ca";

    /// <summary>
    /// Set from native code through SetURLAddress. Init may replace it with the "IP Address"
    /// PlayerPrefs value before building urlAddress.
    /// </summary>
    public static string ipAddress;
    /// <summary>
    /// Chooses the scheme in Init: true gives https, false gives http. It is read from PlayerPrefs
    /// "isSafe" with a default of 1.
    /// </summary>
    public static bool isSafe;

    private static string _urlAddress;
    public static string urlAddress
    {
        get { return _urlAddress; }
        set { _urlAddress = value; }
    }
    /// <summary>
    /// Identity fields are static, so every instance shares them. Requests read them through
    /// GetPlayerID and GetSessionID when a request object is built, not when it is sent.
    /// </summary>
    private static string playerID;
    private static string sessionID;
    private static string myToken;
    private static string nickName;
    private static string recentPlayerAlias;

    /// <summary>
    /// Holds a result from the moment it is built until the server answers. If no answer comes,
    /// RecordPendingResultInfo writes it to a local file.
    /// </summary>
    private TournamentResult PendingTournamentResult;
    private ChallengeResult PendingChallengeResult;

    public static string GetPlayerID(){ return playerID; }
    public static string GetSessionID(){ return sessionID; }
    public static string GetToken() { return myToken; }
    public static void SetToken(string token) {
        Debug.Log("SetToken");
        myToken = token; }
    public static string GetNickName() { return nickName; }
    public static void SetNickName(string name)
    {
        Debug.Log("SetNickName: " + name);
        nickName = name;
    }
    public static string GetRecentPlayerAlias(){ return recentPlayerAlias; }
    /// <summary>
    /// Authenticated requests need both ids. HasPlayerLogin needs only playerID, which is enough to
    /// choose per-player local file names.
    /// </summary>
    public static bool HasValidPlayerConnectionInfo(){ return !String.IsNullOrEmpty(playerID) && !String.IsNullOrEmpty(sessionID); }
    bool HasPlayerLogin() { return !String.IsNullOrEmpty(playerID); }


    #region DataRoute
    /// <summary>
    /// All three paths are set in Awake, so they are null until Awake has run.
    /// </summary>
    public static string OnlineDataDir { get; private set; }
    public static string TournamentDataDir { get; private set; }
    public static string ChallengeDataDir { get; private set; }

    #endregion

    /// <summary>
    /// Fixes the local data layout: OnlineData holds event history files, and its Tournament and
    /// Challenge subfolders hold per-id package folders and result record files.
    /// </summary>
    void Awake ()
    {
        OnlineDataDir = Application.persistentDataPath + "/OnlineData/";
        TournamentDataDir = Application.persistentDataPath + "/OnlineData/Tournament/";
        ChallengeDataDir = Application.persistentDataPath + "/OnlineData/Challenge/";

        // Set here in Awake so the variable is in place before ObjectPackage first uses
        // BinaryFormatter.
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }

    public void SetStatus(EStatus status)
    {
        currentStatus = status;
    }

    public EStatus GetStatus()
    {
        return currentStatus;
    }

    /// <summary>
    /// Becomes true only when the single-id DownloadRequestedChallengeData finishes for the one id
    /// it compares against, on any of its paths. Nothing in this class sets it back to false.
    /// </summary>
    static bool bInitChallengeDownload = false;

    public bool IsDownloadFinished()
    {
        // Needs both the general status and that one challenge flag. A finished
        // DownloadAvailableData alone is not enough.
        return (GetStatus() == EStatus.FinishDownload && bInitChallengeDownload);
    }

    public enum ELocalRank {None, Tournament, Challenge} 
    /// <summary>
    /// Set by ProcessPlayerRank when it sends a stored record instead of bare connection info.
    /// Nothing in this class sets it back to None.
    /// </summary>
    private ELocalRank LocalRanking = ELocalRank.None;

    public bool IsUsingLocalRanking(ELocalRank rank)
    {
        return (LocalRanking == rank);
    }

    /// <summary>
    /// Filled one entry at a time by AddFriendIDList from native code. It is never cleared here, so
    /// repeated calls keep duplicates, and all entries go into the friends leaderboard request.
    /// </summary>
    private List<string> friendIDList = new List<string>();

    /// <summary>
    /// Order matters: native code is asked to refresh the address and the player connection before
    /// ipAddress is read and urlAddress is built. The compatibility request then uses that new
    /// urlAddress.
    /// </summary>
    public void Init ()
    {
        cpp.UpdateURLAddress();
        cpp.UpdatePlayerConnection();

		// A non-empty PlayerPrefs "IP Address" overrides the address from native code and is also
		// passed to the game's native TestURLAddress.
		string testAddr = UnityEngine.PlayerPrefs.GetString ("IP Address", string.Empty);
		if (testAddr != string.Empty)
		{
			Tk.Log ("Change ip address:" + ipAddress + " -> " + testAddr);
			UCivGame.instance.cpp.TestURLAddress(testAddr);
			ipAddress = testAddr;
		}

        isSafe = (PlayerPrefs.GetInt("isSafe", 1) == 1);
        string connectType = isSafe ? "https" : "http";

        urlAddress = string.Format("{0}://{1}:8080/", connectType, ipAddress);
        Tk.Log ("urlAddress: " + urlAddress);

        // Runs without waiting. bCompatible keeps its previous value until a decodable answer
        // arrives.
        GetCompatibilityFromServer();
    }

    /// <summary>
    /// Starts as true, so live-event features stay available when the server cannot be reached or
    /// its answer cannot be decoded.
    /// </summary>
    static bool bCompatible = true;

    public static bool IsLiveEventAccessible()
    {
        return bCompatible;
    }

    /// <summary>
    /// Posts the encoded game version to "?act=version" and overwrites bCompatible only when the
    /// reply is non-null and decodes. It does nothing if urlAddress is still empty.
    /// </summary>
    public void GetCompatibilityFromServer()
    {
        //Version Check
        if (!string.IsNullOrEmpty(urlAddress))
        {
            GameVersion v = new GameVersion(UCivGame.gameVersion);
            string send_version = TkJson.Encode(v);
            StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=version", send_version,
                (infoText) => {
                    GameVersionState versionState;
                    if (infoText != null &&
                        TkJson.Decode(out versionState, infoText))
                    {
                        bCompatible = versionState.compatible;
                    }
                }));
        }
    }

    // Download all the available tournament / challenge data.
    public void DownloadAvailableData(System.Action<bool> DownloadEnd = null)
    {
        // Asks "?act=events_available" for the open events and downloads any package whose local
        // folder fails IsDataFileValid. DownloadEnd, or DownloadCallback by default, is called
        // exactly once: right away for a null reply, an undecodable reply or no events, otherwise
        // when the last item is done.
        StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=events_available",
                (jsonText) =>
                {
                    // Set first, so every early exit leaves the status finished. It switches to
                    // Downloading below only when there is something to fetch.
                    SetStatus(EStatus.FinishDownload);

                    if (DownloadEnd == null)
                        DownloadEnd = DownloadCallback;

                    if (jsonText == null)
                    {
                        DownloadEnd(false);
                        return;
                    }

                    EventResource availableEvents;
                    if (TkJson.Decode(out availableEvents, jsonText))
                    {
                        // The tournament adds at most 1, because only its first entry is used, and
                        // each challenge adds 1. For 1 tournament and 3 challenges, count is 4,
                        // and the callback fires on the fourth RemoveRef.
                        int count = 0;
                        if (availableEvents.tournments != null)
                        {
                            count += (availableEvents.tournments.Length > 0) ? 1 : 0;
                        }
                        if (availableEvents.challenges != null)
                        {
                            count += availableEvents.challenges.Length;
                        }

                        if (count == 0)
                        {
                            DownloadEnd(true);
                            return;
                        }

                        UCivGame.instance.localytics.cpp.TagEvent("Download Times");
                        // The callback always receives the default value true, whether each
                        // download returned bytes or null. A failed item is still counted off, so
                        // the wait always ends.
                        RefCheck<bool> rc = new RefCheck<bool>(count, DownloadEnd ?? DownloadCallback, true);
                        if (availableEvents.tournments != null && availableEvents.tournments.Length > 0)
                        {
                            SetStatus(EStatus.Downloading);
                            Tk.Assert(availableEvents.tournments.Length == 1, "Tournament Limitation is 1");
                            OnlineResource res = availableEvents.tournments[0];

                            // A folder counts as valid only when both marker files exist. Valid
                            // folders skip the download and only have their Extra open and end
                            // times refreshed.
                            if (!IsDataFileValid(TournamentDataDir + res.id, res.id, res.checksum))
                            {
                                StartCoroutine(UCivNetworkUtil.instance.GetResponse(Uri.EscapeUriString(res.url),
                                    (byte[] fileDataBytes) =>
                                    {
                                        if (fileDataBytes != null)
                                        {
                                            GenerateDataFromBytes(TournamentDataDir + res.id, res.id, fileDataBytes, true, res.open, res.end, res.checksum);

                                            // Marks that fresh content arrived, for
                                            // HasNewDownload. It is set only when bytes were
                                            // received, not for cached folders.
                                            hasNewDownload = true;
                                            UnityEngine.PlayerPrefs.SetString("TournamentPosterID", res.id);
                                        }

                                        rc.RemoveRef();
                                    }));
                            }
                            else
                            {
                                // The Extra file is written inside the existing folder. That works
                                // here because IsDataFileValid just found its marker files in that
                                // folder.
                                UpdateExtraInfo(TournamentDataDir + res.id, res.open, res.end);
                                rc.RemoveRef();
                            }

                            // delete outdated files in tournament dir.
                            string currentTourID = res.id;
                            // Deletes every subfolder except the current tournament's. This runs
                            // right away, while that tournament's download may still be in
                            // progress. Record files such as "temp" or "<id>.ca" are plain files,
                            // so GetDirectories leaves them alone.
                            var tournamentDir = new System.IO.DirectoryInfo(TournamentDataDir);
                            if (tournamentDir.Exists)
                            {
                                foreach (var item in tournamentDir.GetDirectories())
                                {
                                    if (item.Name != currentTourID)
                                    {
                                        System.IO.Directory.Delete(item.FullName, true);
                                    }
                                }
                            }
                        }

                        // Challenges are never pruned here, so folders of closed challenges stay
                        // on disk.
                        if (availableEvents.challenges != null && availableEvents.challenges.Length > 0)
                        {
                            SetStatus(EStatus.Downloading);

                            for (int i = 0; i < availableEvents.challenges.Length; i++)
                            {
                                // res is declared inside the loop body, so each download callback
                                // captures its own challenge and not the last one in the loop.
                                OnlineResource res = availableEvents.challenges[i];

                                if (!IsDataFileValid(ChallengeDataDir + res.id, res.id, res.checksum))
                                {
                                    StartCoroutine(UCivNetworkUtil.instance.GetResponse(Uri.EscapeUriString(res.url), (byte[] fileDataBytes) =>
                                    {
                                        if (fileDataBytes != null)
                                        {
                                            GenerateDataFromBytes(ChallengeDataDir + res.id, res.id, fileDataBytes, false, res.open, res.end, res.checksum);

                                            hasNewDownload = true;
                                            // Remembers the most recently downloaded challenge. If
                                            // several download, whichever finishes last wins.
                                            UnityEngine.PlayerPrefs.SetString("ChallengePosterID", res.id);
                                        }

                                        rc.RemoveRef();
                                    }));
                                }
                                else
                                {
                                    UpdateExtraInfo(ChallengeDataDir + res.id, res.open, res.end);
                                    rc.RemoveRef();
                                }
                            }

                        }
                    }
                    else
                    {
                        DownloadEnd(true);
                    }
                }));
    }

    /// <summary>
    /// Default completion handler. It ignores the success flag and only marks the status finished.
    /// </summary>
    void DownloadCallback(bool succeeded)
    {
        SetStatus(UCivNetwork.EStatus.FinishDownload);
    }

    /// <summary>
    /// Asks "?act=challenge_info" for one challenge and downloads its package if the local folder
    /// fails the marker checks. For the one compared id, the init flag is set on every outcome:
    /// after the download callback (even when it got no bytes), after a cache refresh, or on a
    /// missing, undecodable or url-less reply.
    /// </summary>
    public void DownloadRequestedChallengeData(string id)
    {
        ChallengeID idInfo = new ChallengeID(id);
        string send_id = TkJson.Encode(idInfo);

        StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=challenge_info", send_id,
                (infoText) =>
                {
                    if (infoText != null)
                    {
                        ChallengeResource info;
                        if (TkJson.Decode(out info, infoText))
                        {
                            if (info.url != null)
                            {
                                if (!IsDataFileValid(ChallengeDataDir + id, id, info.checksum))
                                {
                                    StartCoroutine(UCivNetworkUtil.instance.GetResponse(Uri.EscapeUriString(info.url), (byte[] fileDataBytes) =>
                                    {
                                        if (fileDataBytes != null)
                                        {
                                            GenerateDataFromBytes(ChallengeDataDir + id, id, fileDataBytes, false, info.open, info.end, info.checksum);
                                        }
                                        if (id == "4thJuly_Dom_Chal_Sav")
                                        {
                                            bInitChallengeDownload = true;
                                        }
                                    }));
                                }
                                else
                                {
                                    UpdateExtraInfo(ChallengeDataDir + id, info.open, info.end);
                                    if (id == "4thJuly_Dom_Chal_Sav")
                                    {
                                        bInitChallengeDownload = true;
                                    }
                                }
                                // Returning here keeps the flag at the end from being set before
                                // the download callback has run.
                                return;
                            }
                        }
                    }

                    if (id == "4thJuly_Dom_Chal_Sav")
                    {
                        bInitChallengeDownload = true;
                    }
                }));
    }

    /// <summary>
    /// Asks "?act=multi_challenge_info" for several challenges and downloads each invalid package
    /// without tracking completion. Nothing signals when all items are done, and entries with no
    /// url are skipped.
    /// </summary>
    public void DownloadRequestedChallengeData(string[] ids)
    {
        ChallengeMultiID idList = new ChallengeMultiID();
        idList.challenge_id_list = ids;
        string send_idList = TkJson.Encode(idList);

        StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=multi_challenge_info", send_idList,
                (infoText) =>
                {
                    ChallengeMultiResource challengeList;
                    if (TkJson.Decode(out challengeList, infoText))
                    {
                        if (challengeList.challenges != null)
                        {
                            foreach (var res in challengeList.challenges)
                            {
                                if (res.url != null)
                                {
                                    if (!IsDataFileValid(ChallengeDataDir + res.id, res.id, res.checksum))
                                    {
                                        StartCoroutine(UCivNetworkUtil.instance.GetResponse(Uri.EscapeUriString(res.url), (byte[] fileDataBytes) =>
                                        {
                                            if (fileDataBytes != null)
                                            {
                                                GenerateDataFromBytes(ChallengeDataDir + res.id, res.id, fileDataBytes, false, res.open, res.end, res.checksum);
                                            }
                                        }));
                                    }
                                    else
                                    {
                                        UpdateExtraInfo(ChallengeDataDir + res.id, res.open, res.end);
                                    }
                                }
                            }
                        }
                    }
                }));
    }

    /// <summary>
    /// Downloads every challenge listed by "?act=challenge_history" that is not valid locally and
    /// calls DownloadEnd exactly once. That happens right away on a null reply, an undecodable
    /// reply or an empty list, otherwise when the shared countdown reaches zero.
    /// </summary>
    public void GetChallengeHistoryData(System.Action DownloadEnd)
    {
        StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=challenge_history", 
                (infoText) =>
                {
                    if (infoText == null)
                    {
                        DownloadEnd();
                        return;
                    }

                    ChallengeMultiResource challengeList;
                    if (TkJson.Decode(out challengeList, infoText))
                    {
                        if (challengeList.challenges != null && challengeList.challenges.Length > 0)
                        {
                            // The countdown is a captured local shared by every callback. Example:
                            // 3 challenges with 1 already valid goes 3 → 2 in the loop, then 1 and
                            // 0 as the two downloads finish, and DownloadEnd runs at 0. If all are
                            // valid, DownloadEnd runs inside the loop on the last item.
                            int challengeNum = challengeList.challenges.Length;

                            for (int i = 0; i < challengeList.challenges.Length; i++)
                            {
                                OnlineResource res = challengeList.challenges[i];
                                if (IsDataFileValid(ChallengeDataDir + res.id, res.id, res.checksum))
                                {
                                    if (--challengeNum == 0)
                                    {
                                        DownloadEnd();
                                    }
                                    continue;
                                }
                                // Download challenge list package.
                                StartCoroutine(UCivNetworkUtil.instance.GetResponse(Uri.EscapeUriString(res.url),
                                    (byte[] fileDataBytes) =>
                                    {
                                        if (fileDataBytes != null)
                                        {
                                            GenerateDataFromBytes(ChallengeDataDir + res.id, res.id, fileDataBytes, false, res.open, res.end, res.checksum);
                                        }
                                        if (--challengeNum == 0)
                                        {
                                            DownloadEnd();
                                        }
                                    }));
                            }
                        }
                        else
                        {
                            DownloadEnd();
                        }
                    }
                    else
                    {
                        DownloadEnd();
                    }
                }));
    }

    #region LocalDataManagement

    private const int LocalDataVersion = 0;

    /// <summary>
    /// Order matters. Unpacking writes the content-hash marker, Extra is then written into that
    /// folder, and the server checksum marker comes last, so IsDataFileValid only passes once every
    /// step has completed.
    /// </summary>
    private void GenerateDataFromBytes(string pathPrefix, string id, byte[] dataBytes, bool bTournament, string beginTime, string endTime, string checksum)
    {
        CreateOrReplaceLocalDataFromBytes(pathPrefix, id, dataBytes, bTournament);
        UpdateExtraInfo(pathPrefix, beginTime, endTime);
        // When the server gives no checksum, no marker is written, and validity rests only on the
        // content hash.
        if (!string.IsNullOrEmpty(checksum))
            File.Create(pathPrefix + "/" + checksum).Close();
    }

    /// <summary>
    /// Unpacks the zip into pathPrefix, then creates an empty file named after the hash of the id
    /// plus the three key files. That file's existence later shows the unpacked content has not
    /// changed.
    /// </summary>
    private void CreateOrReplaceLocalDataFromBytes(string pathPrefix, string id, byte[] dataBytes, bool bTournament)
    {
        MemoryStream ms = new MemoryStream(dataBytes);
        CreateDataFromStream(pathPrefix, ms);

        string[] checkFiles = new string[] { "Info.xml", "CivGame.civscen", "CivGame.txt" };
        File.Create(pathPrefix + "/" + GetHashFromFiles(pathPrefix, id, checkFiles)).Close();
    }

    /// <summary>
    /// Reads the existing Extra before FileMode.Create truncates it, so an existing SaveCheck
    /// survives a change of dates. The folder must already exist, or opening the stream throws.
    /// </summary>
    private void UpdateExtraInfo(string pathPrefix, string beginTime, string endTime)
    {
        var extraPath = pathPrefix + "/Extra";
        ExtraInfo info;
        GetExtraInfo(extraPath, out info);

        using (FileStream fs = new FileStream(extraPath, FileMode.Create))
        {
            if (info == null)
            {
                ExtraInfo extraInfo = new ExtraInfo(beginTime, endTime);
                ObjectPackage.WriteObjectToFileEnd(extraInfo, fs);
            }
            else
            {
                info.StartTime = beginTime;
                info.EndTime = endTime;
                ObjectPackage.WriteObjectToFileEnd(info, fs);
            }
        }
    }

    /// <summary>
    /// Returns null in info when the file is missing or holds no records. Only the first record is
    /// used, and any record that is not an ExtraInfo also gives null.
    /// </summary>
    public void GetExtraInfo(string filePath, out ExtraInfo info)
    {
        info = null;
        if (File.Exists(filePath))
        {
            using (FileStream fsr = new FileStream(filePath, FileMode.Open))
            {
                object[] result = ObjectPackage.ReadObjectsFromFile(fsr);
                if (result.Length > 0)
                {
                    info = result[0] as ExtraInfo;
                }
            }
        }
    }

    /// <summary>
    /// Stored through BinaryFormatter, so renaming the type or its members stops existing Extra
    /// files from loading.
    /// </summary>
    [System.Serializable]
    public class ExtraInfo
    {
        public string StartTime { get; set; }
        public string EndTime { get; set; }

        /// <summary>
        /// Hash of the saved game file, recorded by UpdateExtraFile. Null means no verified save is
        /// expected, and CheckSaveFile deletes any save file it finds in that case.
        /// </summary>
        public string SaveCheck;

        public ExtraInfo(string start, string end)
        {
            StartTime = start;
            EndTime = end;
            SaveCheck = null;
        }
    }

    /// <summary>
    /// Builds id followed by the text of each listed file that exists, in the given order, hashes
    /// the UTF-8 bytes with MD5, and returns 32 lowercase hex characters (16 bytes, two each). A
    /// missing file is skipped, so it hashes the same as an empty file.
    /// </summary>
    private string GetHashFromFiles(string pathPrefix, string id, string[] filesNames)
    {
        StringBuilder totalString = new StringBuilder();
        totalString.Append(id);

        foreach (var fn in filesNames)
        {
            if (File.Exists(pathPrefix + "/" + fn))
            {
                totalString.Append(File.ReadAllText(pathPrefix + "/" + fn));
            }
        }

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(totalString.ToString()));

        StringBuilder sBuilder = new StringBuilder();
        foreach (var item in hashBytes)
        {
            sBuilder.Append(item.ToString("x2"));
        }   

        return sBuilder.ToString();
    }

    /// <summary>
    /// Recomputes the content hash and checks that a marker with that name exists. Any edit to the
    /// three key files changes the name and fails the check.
    /// </summary>
    public bool IsDataIntegral(string pathPrefix, string id)
    {
        string[] checkFiles = new string[] { "Info.xml", "CivGame.civscen", "CivGame.txt" };
        string hashName = GetHashFromFiles(pathPrefix, id, checkFiles);
        return File.Exists(pathPrefix + "/" + hashName);
    }

    /// <summary>
    /// Checks the server checksum marker only when the server supplied a checksum, then always
    /// checks the content-hash marker.
    /// </summary>
    private bool IsDataFileValid(string pathPrefix, string id, string checksum)
    {
        if (!string.IsNullOrEmpty(checksum))
        {
            if (!File.Exists(pathPrefix + "/" + checksum))
            {
                return false;
            }
        }

        if (!IsDataIntegral(pathPrefix, id))
        {
            return false;
        }

        return true;
    }

    #endregion

    #region postData

    /// <summary>
    /// JSON body for authenticated requests. Its field names are the keys the server receives.
    /// </summary>
    private class PlayerConnectInfo
    {
        public string player_id;
        public string session_id;

        public PlayerConnectInfo(string pid, string sid)
        {
            player_id = pid;
            session_id = sid;
        }

        public bool IsValid()
        {
            return !String.IsNullOrEmpty(player_id) && !String.IsNullOrEmpty(session_id);
        }
    }


    #region kit
    /// <summary>
    /// Returns false only for a null stream, and the caller ignores the result. Existing files are
    /// overwritten entry by entry, and files not in the zip are left in place.
    /// </summary>
    private bool CreateDataFromStream(string pathPrefix, Stream dataStream)
    {
        if (dataStream != null)
        {
            if (!Directory.Exists(pathPrefix))
            {
                Directory.CreateDirectory(pathPrefix);
            }

            ZipHelper.UnZipStreamToFile(dataStream, pathPrefix + "/");
            return true;
        }
        return false;
    }

    /// <summary>
    /// An invalid folder is deleted entirely, so the next download fetches it again. Result senders
    /// call this first, so results for tampered or incomplete packages are dropped.
    /// </summary>
    public bool CheckDataDirValidity(string pathPrefix, string id)
    {
        if (!IsDataIntegral(pathPrefix, id))
        {
            Tk.Log("invalid dir:" + pathPrefix);
            if (Directory.Exists(pathPrefix))
            {
                Directory.Delete(pathPrefix, true);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Set by SyncronizePlayerData from native code and cleared by Update after one round of work,
    /// so the work runs on the main thread in the next frame.
    /// </summary>
    static bool bSyncronize = false;

    /// <summary>
    /// Order: first schedule removal of stale rank files, then request fresh history, then resend
    /// queued results.
    /// </summary>
    void Update()
    {
        if (bSyncronize)
        {
            CheckCacheFileValidity();
            // Local tournament result would affect the download constraints.
            // Need to get the info and other player records before sending.
            ProcessHistoryData(OnGetRecordOfHistory);
            SendPlayerGameResult();


            bSyncronize = false;
        }
    }

    class ZipHelper
    {
        /// <summary>
        /// Writes each zip entry straight into targetDir.
        /// </summary>
        public static void UnZipStreamToFile(Stream stream, string targetDir)
        {
            ZipInputStream s = new ZipInputStream(stream);
            ZipEntry theEntry;

            // The trailing separator keeps the prefix test exact: with base "…/abc/", an entry
            // that resolves into a sibling "…/abcX/" does not match.
            string baseDir = Path.GetFullPath(targetDir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }

            while ((theEntry = s.GetNextEntry()) != null)
            {
                string entryPath = Path.GetFullPath(Path.Combine(targetDir, theEntry.Name));
                // Entries whose full path falls outside the target folder, for example through
                // "../" segments, are skipped and not written.
                if (!entryPath.StartsWith(baseDir, StringComparison.Ordinal))
                {
                    continue;
                }

                FileStream streamWriter = new FileStream(entryPath, FileMode.Create, FileAccess.Write);
                int size = 0;
                byte[] data = new byte[512];
                // Copies in 512-byte chunks until Read returns 0. The last write has a length of
                // zero and writes nothing.
                do
                {
                    size = s.Read(data, 0, data.Length);
                    streamWriter.Write(data, 0, size);
                }
                while (size > 0);

                streamWriter.Close();
            }

            s.Close();
        }
    }

    /// <summary>
    /// Stores the hash of CivGame0.txt, keyed by the selected map id, in the folder's Extra file.
    /// It does nothing in MapMode.Version or when Extra is missing. dirPath must end with a
    /// separator, because "Extra" is appended directly.
    /// </summary>
    [UCivCppExport]
    void UpdateExtraFile(string dirPath)
    {
        if (UCivGame.instance.mapMode != MapMode.Version)
        {
            if (Directory.Exists(dirPath))
            {
                string extraFile = dirPath + "Extra";
                ExtraInfo info;
                GetExtraInfo(extraFile, out info);
                if (info != null)
                {
                    using (FileStream fs = new FileStream(extraFile, FileMode.Create))
                    {
                        string gameFile = "CivGame0.txt";
                        string[] checkFiles = new string[] { gameFile };
                        // The id must match the one later passed to CheckSaveFile, or the hashes
                        // never agree.
                        string fileHash = GetHashFromFiles(dirPath, UCivGame.instance.selectedMapID, checkFiles);

                        info.SaveCheck = fileHash;

                        ObjectPackage.WriteObjectToFileEnd(info, fs);
                    }
                }
            }
        }
    }

    // Check whether the save file is correct using SaveCheck
    public void CheckSaveFile(string dirPath, string id)
    {
        if (Directory.Exists(dirPath))
        {
            string extraFile = dirPath + "Extra";
            string gameFile = dirPath + "CivGame0.txt";
            ExtraInfo info;
            GetExtraInfo(extraFile, out info);
            if (info != null)
            {
                if (info.SaveCheck != null)
                {
                    bool bDeleted = false;
                    if (File.Exists(gameFile))
                    {
                        string[] checkFiles = new string[] { "CivGame0.txt" };
                        string fileHash = GetHashFromFiles(dirPath, id, checkFiles);
                        if (info.SaveCheck != fileHash)
                        {
                            Tk.Log("invalid file: " + gameFile);
                            File.Delete(gameFile);
                            bDeleted = true;
                        }
                    }
                    else
                    {
                        bDeleted = true;
                    }

                    if (bDeleted)
                    {
                        info.SaveCheck = null;
                        using (FileStream fs = new FileStream(extraFile, FileMode.Create))
                        {
                            ObjectPackage.WriteObjectToFileEnd(info, fs);
                        }
                    }
                }
                else if(File.Exists(gameFile))
                {
                    Tk.Log("invalid file: " + gameFile);
                    File.Delete(gameFile);
                }
            }
        }
    }

    /// <summary>
    /// Record format: a 4-byte little-endian length followed by that many bytes of a zip archive
    /// with one unnamed entry holding the BinaryFormatter bytes.
    /// </summary>
    private class ObjectPackage
    {
        // Serialization.
        private static byte[] ObjectToByteArray(object obj)
        {
            // Null objects give null, and WriteObjectToFileEnd would then fail on objBytes.Length,
            // so callers only pass non-null objects.
            if (obj == null)
                return null;

            BinaryFormatter bf = new BinaryFormatter();

            using (MemoryStream ms = new MemoryStream())
            {
                // The zip stream is disposed before ms.ToArray, so the archive is complete in the
                // returned bytes.
                using (ZipOutputStream zout = new ZipOutputStream(ms))
                {
                    ZipEntry zipEntry = new ZipEntry("");
                    zout.PutNextEntry(zipEntry);
                    bf.Serialize(zout, obj);
                }
                return ms.ToArray();
            }
        }
        // DeSerialization.
        private static object ByteArrayToObject(byte[] arrBytes)
        {
            // Returns null when the archive has no entry. The caller adds that null to its list,
            // and readers then treat it as a record of the wrong type.
            using (MemoryStream ms = new MemoryStream(arrBytes))
            {
                BinaryFormatter bf = new BinaryFormatter();
                using (ZipInputStream zin = new ZipInputStream(ms))
                {
                    ZipEntry zipEntry = zin.GetNextEntry();
                    if (zipEntry != null)
                    {
                        object obj = bf.Deserialize(zin);
                        zin.Close();
                        return obj;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Seeks to the end first. With a stream opened by FileMode.Create the record is the only
        /// one; with FileMode.OpenOrCreate it is appended after earlier records. Disposing the
        /// writer also closes fs.
        /// </summary>
        public static void WriteObjectToFileEnd(object obj, FileStream fs)
        {
            byte[] objBytes = ObjectToByteArray(obj);

            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                writer.Seek(0, SeekOrigin.End);
                writer.Write(objBytes.Length);
                writer.Write(objBytes);
            }
        }

        /// <summary>
        /// Read all the objects stored in the file.
        /// </summary>
        public static object[] ReadObjectsFromFile(FileStream fs)
        {
            List<object> objs = new List<object>();

            using (BinaryReader reader = new BinaryReader(fs))
            {
                while (reader.BaseStream.Position < fs.Length)
                {
                    int length = reader.ReadInt32();
                    object obj = ByteArrayToObject(reader.ReadBytes(length));
                    objs.Add(obj);
                }
            }
            return objs.ToArray();
        }
    }

    #endregion


    #endregion

    /// <summary>
    /// Schedules deletion of the player's accepted-result rank files rather than deleting them now.
    /// Until the delay ends, ProcessPlayerRank can still send them.
    /// </summary>
    private void CheckCacheFileValidity()
    {
        if (HasPlayerLogin())
        {
            string simpleID = GetSubStringOfPlayerID(playerID);

            string tournamentFileName = TournamentDataDir + simpleID + RankFileSuffix;
            if (System.IO.File.Exists(tournamentFileName))
            {
                StartCoroutine(WaitAndDeleteFile(tournamentFileName));
            }

            string challengeFileName = ChallengeDataDir + simpleID + RankFileSuffix;
            if (System.IO.File.Exists(challengeFileName))
            {
                StartCoroutine(WaitAndDeleteFile(challengeFileName));
            }
        }
    }

    IEnumerator WaitAndDeleteFile(string path)
    {
        // WaitForSeconds counts scaled game time. If the component is disabled or destroyed first,
        // the coroutine stops and the file stays.
        yield return new WaitForSeconds(65);
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
    }

    #region OnlineRecord

    /// <summary>
    /// Sends a finished tournament's score and turns. The civ comes from UCivGame.teamMap[0].
    /// Nothing is done outside tournament mode or when the package folder fails validation, which
    /// also deletes that folder.
    /// </summary>
    public void SendTournamentResultInfo(int score, int turn)
    {
        if (UCivGame.instance.mapMode == MapMode.Tournament)
        {
            string oID = UCivGame.instance.selectedMapID;
            if (!CheckDataDirValidity(TournamentDataDir + oID, oID))
            {
                return;
            }

            TournamentResult ts = new TournamentResult(UCivGame.gameVersion, oID, turn, score, UCivGame.teamMap[0].ToString());
            // Kept pending until the reply arrives, so RecordPendingResultInfo can save it if the
            // game is interrupted first.
            PendingTournamentResult = ts;

            if (HasValidPlayerConnectionInfo())
            {
                string send_Info = TkJson.Encode(ts);

                StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=tournment_completed", send_Info,
                       (deltaText) =>
                {
                    // A null reply or a reply with an error counts as not recorded. The result
                    // then goes to the queue file for a later resend. Otherwise it becomes the
                    // accepted ".ca" record and history is refreshed.
                    bool bRecord = true;
                    // Only save data locally on something wrong happening.
                    if (deltaText == null)
                    {
                        bRecord = false;
                    }
					else
					{
						// The reply is parsed only for its error field. Any non-null error means
						// the server rejected the result.
						ErrorMsg errorMsg = LitJson.JsonMapper.ToObject<ErrorMsg>(deltaText);
						bRecord = (errorMsg.error == null);
					}

					string simplePID = GetSubStringOfPlayerID(ts.player_id);
					if (!bRecord)
					{
						CreateOrReplaceTournamentResult(simplePID, ts);
					}
					else
					{
						CreateOrReplaceTournamentResult(simplePID + RankFileSuffix, ts);
						ProcessHistoryData(OnGetRecordOfHistory);
						Tk.Log("Send Data Finish:" + deltaText);
					}
					
					PendingTournamentResult = null;
				}));
			}
			else
			{
				// Without full connection info, the result is queued under the simple player id
				// when one exists, otherwise under DefaultPlayerID.
				if (HasPlayerLogin())
				{
					CreateOrReplaceTournamentResult(GetSubStringOfPlayerID(playerID), ts);
				}
				else
				{
					CreateOrReplaceTournamentResult(DefaultPlayerID, ts);
				}
				PendingTournamentResult = null;
			}
		}
    }

	/// <summary>
	/// Returns the first record of a tournament record file. If the file exists but is empty or its
	/// first object is not a TournamentDataLocal, it is deleted and false is returned.
	/// </summary>
	public bool GetTournamentInfoFromFile(string filePath, out TournamentInfo info)
	{
		info = null;
		if (!File.Exists(filePath))
		{
			return false;
		}

		using (FileStream fsr = new FileStream(filePath, FileMode.Open))
		{
			object[] result = ObjectPackage.ReadObjectsFromFile(fsr);

			if (result.Length > 0)
			{
				TournamentDataLocal data = result[0] as TournamentDataLocal;
				if (data != null)
				{
					info = new TournamentInfo(data.version, data.tournment_id, data.turns, data.score, data.civ);
					return true;
				}
			}
		}

		File.Delete(filePath);
		return false;
	}

    /// <summary>
    /// Resends a queued tournament result only if it belongs to the tournament that is open now. A
    /// queued result for any other tournament is deleted. On a null or error reply the file stays
    /// for the next sync.
    /// </summary>
    public void SendTournamentResultInfo(string filePath, string openingID)
    {
        if (!HasValidPlayerConnectionInfo())
        {
            return;
        }

		TournamentInfo info;
		if (GetTournamentInfoFromFile(filePath, out info))
		{
			if (info != null)
			{
				if (info.tournment_id == openingID)
				{
					TournamentResult ts = new TournamentResult(info.version, info.tournment_id, info.turns, info.score, info.civ);
					string send_Info = TkJson.Encode(ts);

					StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=tournment_completed", send_Info,
						(deltaText) =>
						{
							// Only when information is successfully send observered by server, will the tournament result be recorded and rank queried.
							if (deltaText != null)
							{
								ErrorMsg errorMsg = LitJson.JsonMapper.ToObject<ErrorMsg>(deltaText);
								if (errorMsg.error == null)
								{
									CreateOrReplaceTournamentResult(GetSubStringOfPlayerID(playerID) + RankFileSuffix, ts);
									// The queue file is removed only after the result has been
									// copied into the accepted ".ca" record.
									File.Delete(filePath);

									ProcessHistoryData(OnGetRecordOfHistory);
									Tk.Log("Send Data Finish:" + deltaText);
								}
							}
						}));
				}
				else
				{
					File.Delete(filePath);
				}
			}
		}
	}

	/// <summary>
	/// Like the tournament path, except that a failed or offline result is appended to the queue
	/// file, so several challenge results can pile up instead of only the best being kept.
	/// </summary>
	public void SendChallengeResultInfo(int score, int star)
    {
        if (UCivGame.instance.mapMode == MapMode.Challenge)
        {
            string oID = UCivGame.instance.selectedMapID;
            if (!CheckDataDirValidity(ChallengeDataDir + oID, oID))
            {
                return;
            }

            // Version, id, and star are determined by latest completed/viewed game.
            ChallengeResult cr = new ChallengeResult(UCivGame.instance.selectedMapID, score, star);
            PendingChallengeResult = cr;

            if (HasValidPlayerConnectionInfo())
            {
                string send_Info = TkJson.Encode(cr);

                StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=challenge_completed", send_Info,
                    (deltaText) =>
                    {
                        bool bRecord = true;
                        // Only save data locally on something wrong happening.
                        if (deltaText == null)
                        {
                            bRecord = false;
                        }
						else
						{
							ErrorMsg errorMsg = LitJson.JsonMapper.ToObject<ErrorMsg>(deltaText);
							bRecord = (errorMsg.error == null);
						}
                        string simplePID = GetSubStringOfPlayerID(cr.player_id);
                        if (!bRecord)
                        {
                            CreateOrAddChallengeResult(simplePID, cr);
                        }
                        else
                        {
                            CreateOrReplaceChallengeResult(simplePID + RankFileSuffix, cr);
                            ProcessHistoryData(OnGetRecordOfHistory);
                            Tk.Log("Send Data Finish:" + deltaText);
                        }

                        PendingChallengeResult = null;
                    }));
            }
            else
            {
                if (HasPlayerLogin())
                {
                    CreateOrAddChallengeResult(GetSubStringOfPlayerID(playerID), cr);
                }
                else
                {
                    CreateOrAddChallengeResult(DefaultPlayerID, cr);
                }
                PendingChallengeResult = null;
            }
        }
    }

    /// <summary>
    /// Collects every ChallengeDataLocal record in the file. A file that exists but gives no usable
    /// records is deleted. The stored count field comes back as ChallengeInfo.star, because queued
    /// records keep the star value in that field.
    /// </summary>
    public bool GetChallengeInfoFromFile(string filePath, out List<ChallengeInfo> infoList)
	{
		infoList = new List<ChallengeInfo>();
		if (!File.Exists(filePath))
		{
			return false;
		}

		using (FileStream fsr = new FileStream(filePath, FileMode.Open))
		{
			object[] result = ObjectPackage.ReadObjectsFromFile(fsr);

			foreach (object item in result)
			{
				ChallengeDataLocal data = item as ChallengeDataLocal;

				if (data != null)
				{
					ChallengeInfo info = new ChallengeInfo(data.version, data.challenge_id, data.score, data.count);
					infoList.Add(info);
				}
			}
			if (infoList.Count > 0)
			{
				return true;
			}
		}

		File.Delete(filePath);
		return false;
	}

    /// <summary>
    /// Posts every queued challenge result to "?act=multi_challenge_completed". On success it keeps
    /// the best result among those whose challenge is still open as the accepted record, then
    /// deletes the whole queue, including entries for closed challenges.
    /// </summary>
    public void SendChallengeResultInfo(string filePath, HashSet<string> openingIDs)
    {
        if (!HasValidPlayerConnectionInfo())
        {
            return;
        }

        List<ChallengeInfo> infoList;
        if (GetChallengeInfoFromFile(filePath, out infoList))
        {
            ChallengeMultiResult cr = new ChallengeMultiResult(infoList);
            string send_Info = TkJson.Encode(cr);

            StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=multi_challenge_completed", send_Info,
                (deltaText) =>
                {
                    // Only when information is successfully send observered by server, will the tournament result be recorded and rank queried.
                    if (deltaText != null)
                    {
						ErrorMsg errorMsg = LitJson.JsonMapper.ToObject<ErrorMsg>(deltaText);
						if (errorMsg.error == null)
						{
							if (infoList.Count > 0)
							{
								// Example: open ids {A, B} and a queue of [A, C, B]. C is skipped,
								// A is the first candidate, and B replaces it only if
								// ChallengeDataCompare ranks B's score and star above A's.
								int bestChallenge = -1;
								for (int i = 0; i < infoList.Count; i++)
								{
									if (openingIDs.Contains(infoList[i].challenge_id))
									{
										if (bestChallenge == -1)
										{
											bestChallenge = i;
										}
										else if (DataComparer.ChallengeDataCompare(infoList[i].score, infoList[i].star, infoList[bestChallenge].score, infoList[bestChallenge].star) > 0)
										{
											bestChallenge = i;
										}
									}
								}

								if (bestChallenge != -1)
								{
									// The star argument is never read by
									// CreateOrReplaceChallengeResult, which stores a history-based
									// count instead.
									ChallengeResult result = new ChallengeResult(infoList[bestChallenge].challenge_id, infoList[bestChallenge].score, 1);
									CreateOrReplaceChallengeResult(GetSubStringOfPlayerID(playerID) + RankFileSuffix, result);
								}
							}

							File.Delete(filePath);

							ProcessHistoryData(OnGetRecordOfHistory);
							Tk.Log("Send Data Finish:" + deltaText);
						}
					}
                }));
        }
    }

    /// <summary>
    /// Saves any result still waiting for a reply. The file name is the simple player id only with
    /// full connection info, and DefaultPlayerID otherwise, even when a player id alone exists.
    /// </summary>
    public void RecordPendingResultInfo()
    {
        string fileName = DefaultPlayerID;
        if (HasValidPlayerConnectionInfo())
        {
            fileName = GetSubStringOfPlayerID(playerID);
        }

        if (PendingTournamentResult != null)
        {
            CreateOrReplaceTournamentResult(fileName, PendingTournamentResult);
            PendingTournamentResult = null;
        }

        if (PendingChallengeResult != null)
        {
            CreateOrAddChallengeResult(fileName, PendingChallengeResult);
            PendingChallengeResult = null;
        }
    }

    /// <summary>
    /// Overwrites the record unless it holds the same tournament and the new result does not
    /// compare higher. A record for a different tournament is always replaced.
    /// </summary>
    void CreateOrReplaceTournamentResult(string fileName, TournamentResult tr)
    {
        string recordFilePath = TournamentDataDir + fileName;

        bool bRecord = true;
        if (File.Exists(recordFilePath))
        {
            using (FileStream fsr = new FileStream(recordFilePath, FileMode.Open))
            {
                object[] result = ObjectPackage.ReadObjectsFromFile(fsr);

                if (result.Length > 0)
                {
                    TournamentDataLocal info = result[0] as TournamentDataLocal;

                    // in case of the tournament opening id is changed, and info has not been sent successfully.
                    // unlikely to happen.
                    if (info != null)
                    {
                        if (tr.tournment_id == info.tournment_id &&
                            DataComparer.TournamentDataCompare(tr.score, tr.turns, info.score, info.turns) <= 0)
                        {
                            bRecord = false;
                        }
                    }
                }
            }
        }

        if (bRecord)
        {
            using (FileStream fs = new FileStream(recordFilePath, FileMode.Create))
            {
                if (tr != null)
                {
                    TournamentDataLocal info = new TournamentDataLocal(tr.version, tr.tournment_id, tr.turns, tr.score, tr.civ);
                    ObjectPackage.WriteObjectToFileEnd(info, fs);
                }
            }
        }
    }

    // if the challenge wasn't in history, then add 1,
    void CreateOrReplaceChallengeResult(string fileName, ChallengeResult cr)
    {
        string recordFilePath = ChallengeDataDir + fileName;

        int count = GetHistoryChallengeCount();
        if (count == 0 || !IsInChallengeHistory(cr.challenge_id))
        {
            count++;
        }

        bool bRecord = true;
        if (File.Exists(recordFilePath))
        {
            using (FileStream fsr = new FileStream(recordFilePath, FileMode.Open))
            {
                object[] result = ObjectPackage.ReadObjectsFromFile(fsr);

                if (result.Length > 0)
                {
                    ChallengeDataLocal info = result[0] as ChallengeDataLocal;

                    if (info != null)
                    {
                        if (DataComparer.ChallengeDataCompare(cr.score, count, info.score, info.count) <= 0)
                        {
                            bRecord = false;
                        }
                    }
                }
            }
        }

        if (bRecord)
        {
            using (FileStream fs = new FileStream(recordFilePath, FileMode.Create))
            {
                if (cr != null)
                {
                    ChallengeDataLocal info = new ChallengeDataLocal(cr.version, cr.challenge_id, cr.score, count);
                    ObjectPackage.WriteObjectToFileEnd(info, fs);
                }
            }
        }
    }

    /// <summary>
    /// Appends one record through FileMode.OpenOrCreate. The challenge's star value is stored in
    /// the count field of ChallengeDataLocal.
    /// </summary>
    void CreateOrAddChallengeResult(string fileName, ChallengeResult cr)
    {
        string recordFilePath = ChallengeDataDir + fileName;

        using (FileStream fs = new FileStream(recordFilePath, FileMode.OpenOrCreate))
        {
            if (cr != null)
            {
                ChallengeDataLocal info = new ChallengeDataLocal(cr.version, cr.challenge_id, cr.score, cr.star);
                ObjectPackage.WriteObjectToFileEnd(info, fs);
            }
        }
    }

    /// <summary>
    /// Writes the history cache only when it has a positive tournament score or a challenge
    /// dictionary. The in-memory localEventData is replaced only then, and otherwise keeps its
    /// earlier value.
    /// </summary>
    void CreateEventData(string fileName, EventData eventData)
    {
        string eventFilePath = OnlineDataDir + fileName;

        if (eventData != null)
        {
            int tScore = eventData.tournment != null ? eventData.tournment.score : 0;
            Dictionary<string, ChallengeRecord> cScores = eventData.challenge != null ? eventData.challenge.finished : null;

            if (tScore > 0 || cScores != null)
            {
                Directory.CreateDirectory(OnlineDataDir);
                using (FileStream fs = new FileStream(eventFilePath, FileMode.Create))
                {
                    localEventData = new EventLocalData(tScore, cScores);
                    ObjectPackage.WriteObjectToFileEnd(localEventData, fs);
                }
            }
        }
    }

    /// <summary>
    /// Returns true whenever the file exists, even when info ends up null. ProcessHistoryData
    /// passes the localEventData field as info, so a missing file also clears that cache.
    /// </summary>
    bool GetEventDataFromFile(string filePath, out EventLocalData info)
    {
        info = null;
        if (!File.Exists(filePath))
        {
            return false;
        }

        using (FileStream fsr = new FileStream(filePath, FileMode.Open))
        {
            object[] result = ObjectPackage.ReadObjectsFromFile(fsr);

            if (result.Length > 0)
            {
                info = result[0] as EventLocalData;
            }
        }
        return true;
    }

    /// <summary>
    // Must occur after the initial resault info recording.
    /// </summary>
    public void SendPlayerGameResult()
    {
        if (HasValidPlayerConnectionInfo())
        {
            // Get current online challenge order.
            StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=events_available",
                (jsonText) =>
                {
                    EventResource availableEvents;
                    if (jsonText != null)
                    {
                        if (TkJson.Decode(out availableEvents, jsonText))
                        {
                            string tournamentID = string.Empty;
                            if (availableEvents.tournments != null && availableEvents.tournments.Length > 0)
                            {
                                tournamentID = availableEvents.tournments[0].id;
                            }
                            HashSet<string> openChallengeIDs = new HashSet<string>();
                            if (availableEvents.challenges != null)
                            {
                                foreach (var item in availableEvents.challenges)
                                {
                                    openChallengeIDs.Add(item.id);
                                }
                            }

                            SendTournamentResultInfo(TournamentDataDir + DefaultPlayerID, tournamentID);

                            SendChallengeResultInfo(ChallengeDataDir + DefaultPlayerID, openChallengeIDs);

                            string simplePID = GetSubStringOfPlayerID(playerID);
                            SendTournamentResultInfo(TournamentDataDir + simplePID, tournamentID);

                            SendChallengeResultInfo(ChallengeDataDir + simplePID, openChallengeIDs);
                        }
                    }
                }));

        }
    }

    public int GetHistoryChallengeCount()
    {
        if (localEventData != null)
        {
            // Counts challenges in the cached history. It is 0 until history has been loaded or
            // received.
            return localEventData.GetChallengeCount();
        }
        return 0;
    }

    /// <summary>
    /// The id is not used, because the cache holds only one tournament score. It returns true only
    /// for a score above zero.
    /// </summary>
    public bool GetTournamentScore(string id, out int score)
    {
        if (localEventData != null)
        {
            score = localEventData.GetTournamentScore();
            return score > 0;
        }
        score = 0;
        return false;
    }

    public bool GetChallengeScore(string id, out int score)
    {
        if (localEventData != null)
        {
            // A challenge missing from the cache reads as 0 and returns false, the same as a zero
            // score.
            score = localEventData.GetChallengeScore(id);
            return score > 0;
        }
        score = 0;
        return false;
    }

    public bool IsInChallengeHistory(string id)
    {
        if (localEventData != null)
        {
            return localEventData.IsInChallengeHistory(id);
        }
        return false;
    }

    #endregion

    #region lb_get_rank/OnlineScore

    /// <summary>
    /// Set by the download callbacks when new bytes are unpacked. Only ResetNewDownload clears it.
    /// </summary>
    bool hasNewDownload = false;   // whether any new tournament or challenge data is downloaded.

    public bool HasNewDownload()
    {
        return hasNewDownload;
    }

    public void ResetNewDownload()
    {
        hasNewDownload = false;
    }

    class TournamentRankData
    {
        public string player_id;
        public string session_id;
        public string tournment_id;
        public int score;
        public int turns;
        public string civ;
        public TournamentRankData(string id, int s, int t, string c)
        {
            // Player and session ids are read when the object is built and are not refreshed
            // before it is encoded.
            player_id = GetPlayerID();
            session_id = GetSessionID();
            tournment_id = id;
            score = s;
            turns = t;
            civ = c;
        }
    }

    class ChallengeRankData
    {
        public string player_id;
        public string session_id;
        public string challenge_id;
        public int score;
        public int count;
        public ChallengeRankData(string id, int s, int c)
        {
            player_id = GetPlayerID();
            session_id = GetSessionID();
            challenge_id = id;
            score = s;
            count = c;
        }
    }


    /// <summary>
    /// Processes the player rank.
    /// If local record is available, no need to send request to server,
    /// but to show stored rank.
    /// </summary>
    /// <returns><c>true</c>, if send to server, <c>false</c> otherwise.</returns>
    /// <param name="PlayerRankProcess">Player rank process.</param>
    /// <param name="bTournament">If set to <c>true</c> b tournament.</param>
    public bool ProcessPlayerRank(Action<string, bool, UILeaderboard.LeaderboardType> PlayerRankProcess, bool bTournament, UILeaderboard.LeaderboardType type)
    {
        if (!bCompatible)
        {   
            return false;
        }

        PlayerConnectInfo pci = new PlayerConnectInfo(GetPlayerID(), GetSessionID());
        if (!pci.IsValid())
        {
            Tk.Log("No player Connection");
            return false;
        }

        string send_ID = string.Empty;
        string simpleID = GetSubStringOfPlayerID(GetPlayerID());

        if (bTournament)
        {
            TournamentInfo info;
            if (UCivGame.instance.network.GetTournamentInfoFromFile(TournamentDataDir + simpleID + RankFileSuffix, out info))
            {
                LocalRanking = ELocalRank.Tournament;
                TournamentRankData trd = new TournamentRankData(info.tournment_id, info.score, info.turns, info.civ);
                send_ID = TkJson.Encode(trd);
            }
            else
            {
                send_ID = TkJson.Encode(pci);
            }

            StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=ranking_tournment", send_ID, PlayerRankProcess, bTournament, type));
        }
        else
        {
            List<ChallengeInfo> info;
            if (UCivGame.instance.network.GetChallengeInfoFromFile(ChallengeDataDir + simpleID + RankFileSuffix, out info))
            {
                LocalRanking = ELocalRank.Challenge;
                // Only the first record of the rank file is used, together with the current
                // history count.
                ChallengeRankData crd = new ChallengeRankData(info[0].challenge_id, info[0].score, GetHistoryChallengeCount());
                send_ID = TkJson.Encode(crd);
            }
            else
            {
                send_ID = TkJson.Encode(pci);
            }

            StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=ranking_challenge", send_ID, PlayerRankProcess, bTournament, type));
        }
        return true;
    }

    #endregion

    #region EventInfo

    class TournamentID
    {
        public string tournment_id;
        public TournamentID(string id)
        {
            tournment_id = id;
        }
    }

    /// <summary>
    /// Posts the tournament or challenge id to the matching participants action. The reply text
    /// goes to ParticipantProcess along with the label it should fill.
    /// </summary>
    public void ProcessParticipantNumber(string id, bool bTournament, Action<string, UILabel> ParticipantProcess, UILabel textLabel)
    {
        if (bTournament)
        {
            TournamentID tournamentID = new TournamentID(id);
            string send_tID = TkJson.Encode(tournamentID);

            StartCoroutine(UCivNetworkUtil.instance.GetResponse<UILabel>(urlAddress + "?act=participants_tournment", send_tID, ParticipantProcess, textLabel));
        }
        else
        {
            ChallengeID challengeID = new ChallengeID(id);
            string send_tID = TkJson.Encode(challengeID);

            StartCoroutine(UCivNetworkUtil.instance.GetResponse<UILabel>(urlAddress + "?act=participants_challenge", send_tID, ParticipantProcess, textLabel));
        }
    }

    /// <summary>
    /// Processes the current server time.
    /// Used when there's no challenge download to get the current time.
    /// </summary>
    /// <param name="TimeProcess">Time process.</param>
    public void ProcessCurrentServerTime(Action<string> TimeProcess)
    {
        // No request body is sent, only the action.
        StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=time_sync", TimeProcess));
    }

    #endregion

    #region lb_scores

    class LeaderboardRankRequest
    {
        public string player_id;
        public string session_id;
        public int begin;
        public int end;
        public LeaderboardRankRequest(int b, int e)
        {
            player_id = GetPlayerID();
            session_id = GetSessionID();
            begin = b;
            end = e;
        }
    }

    public void ProcessGlobalLeaderboardData(Action<string, bool, UILeaderboard.LeaderboardType> LeaderboardDataProcess, bool bTournament, UILeaderboard.LeaderboardType leaderboardType, int rankBegin, int rankEnd)
    {
        // begin and end are passed through as given. No range check is done here.
        LeaderboardRankRequest lrr = new LeaderboardRankRequest(rankBegin, rankEnd);
        string type = bTournament ? "tournment" : "challenge";
        string send_info = TkJson.Encode(lrr);
        // Gives "?act=leaderboard_tournment" or "?act=leaderboard_challenge".
        string requestURL = urlAddress + "?act=leaderboard_" + type;

        StartCoroutine(UCivNetworkUtil.instance.GetResponse<bool, UILeaderboard.LeaderboardType>(requestURL, send_info, LeaderboardDataProcess, bTournament, leaderboardType));
    }


    class LeaderboardFriendRequest
    {
        public class AccountData
        {
            public string[] gamecenter;
            public string[] facebook;
        }

        public string player_id;
        public string session_id;
        public AccountData friends = new AccountData();
    }

    /// <summary>
    /// Returns false without a request when connection info is missing or the version is
    /// incompatible.
    /// </summary>
    public bool ProcessFriendsLeaderboardData(Action<string, bool, UILeaderboard.LeaderboardType> LeaderboardDataProcess, bool bTournament, UILeaderboard.LeaderboardType type)
    {
        if (!HasValidPlayerConnectionInfo() || !bCompatible)
        {
            return false;
        }

        LeaderboardFriendRequest lfr = new LeaderboardFriendRequest();
        lfr.player_id = playerID;
        lfr.session_id = sessionID;

        List<string> friends = new List<string>(8);

        // The gamecenter list combines the Google friend ids, the ids added by native code and the
        // player's own id. Facebook friends go into a separate list.
        foreach (var item in ReceiveMessage.m_googleFriends)
        {
            friends.Add(item.playerID);
        }
        friends.AddRange(friendIDList);
        // Add self.
        friends.Add(playerID);
        lfr.friends.gamecenter = friends.ToArray();

        friends.Clear();
        foreach (var item in ReceiveMessage.m_facebookFriends)
        {
            friends.Add(item.playerID);
        }
        lfr.friends.facebook = friends.ToArray();

        string rType = bTournament ? "tournment" : "challenge";
        string send_info = TkJson.Encode(lfr);
        // For example "?act=leaderboard_challenge_friends".
        string requestURL = urlAddress + "?act=leaderboard_" + rType + "_friends";

        StartCoroutine(UCivNetworkUtil.instance.GetResponse<bool, UILeaderboard.LeaderboardType>(requestURL, send_info, LeaderboardDataProcess, bTournament, type));

        return true;
    }

    #endregion

    #region ResourceData

    /// <summary>
    /// The following classes are JSON bodies and replies. Field names, including the "tournment"
    /// spelling, are the keys the server uses, so renaming them breaks the exchange.
    /// </summary>
    class GameVersion
    {
        public string version;

        public GameVersion(string ver)
        {
            version = ver;
        }
    }

    class GameVersionState
    {
        public bool compatible;
        public string version;
        public double delta;
    }

    class OnlineResource
    {
        public string id;
        public string url;
        public string checksum;
        public string open;
        public string end;
    }

    class EventResource
    {
        public OnlineResource[] challenges;
        public double delta;
        public OnlineResource[] tournments;
    }

    /// <summary>
    /// Counts outstanding items and calls RefDetachFunc with the stored value when the count drops
    /// to exactly zero. Example: created with 2, the first RemoveRef leaves 1, and the second
    /// reaches 0 and fires. Further RemoveRef calls go negative and never fire again.
    /// </summary>
    class RefCheck<T>
    {
        public Action<T> RefDetachFunc;
        private int count;
        private T returnValue;

        public RefCheck(int c, Action<T> f, T defaultValue)
        {
            count = c;
            RefDetachFunc = f;
            returnValue = defaultValue;
        }

        public void AddRef()
        {
            count++;
        }

        public void RemoveRef()
        {
            if (--count == 0 && RefDetachFunc != null)
            {
                RefDetachFunc(returnValue);
            }
        }
    }

    class ChallengeID
    {
        public string challenge_id;

        public ChallengeID(string id)
        {
            challenge_id = id;
        }
    }

    class ChallengeResource
    {
        public string url;
        public string checksum;
        public string open;
        public string end;
        public string description;
        public double delta;
    }

    class ChallengeMultiID
    {
        public string[] challenge_id_list;
    }

    class ChallengeMultiResource
    {
        public OnlineResource[] challenges;
        public double delta;
    }

    #endregion

    #region PlayerData

    class TournamentResult
    {
        public string version;
        public string player_id;
        public string session_id;
        public string tournment_id;
        public int turns;
        public int score;
        public string civ;

        public TournamentResult(string ver, string id, int t, int s, string civName)
        {
            version = ver;
            player_id = GetPlayerID();
            session_id = GetSessionID();
            tournment_id = id;
            turns = t;
            score = s;
            civ = civName;
        }
    }

    /// <summary>
    /// Public form of a stored tournament record, returned by GetTournamentInfoFromFile.
    /// </summary>
    public class TournamentInfo
    {
        public string version;
        public string tournment_id;
        public int turns;
        public int score;
        public string civ;

        public TournamentInfo(string ver, string id, int t, int s, string civName)
        {
            version = ver;
            tournment_id = id;
            turns = t;
            score = s;
            civ = civName;
        }
    }

    /// <summary>
    /// Written to disk through BinaryFormatter, so renaming the type or its fields stops existing
    /// record files from loading.
    /// </summary>
    [Serializable]
    class TournamentDataLocal
    {
        public string version;
        public string tournment_id;
        public int turns;
        public int score;
        public string civ;

        public TournamentDataLocal()
        {
        }

        public TournamentDataLocal(string ver, string id, int t, int s, string civName)
        {
            version = ver;
            tournment_id = id;
            turns = t;
            score = s;
            civ = civName;
        }
    }

    class ChallengeResult
    {
        public string version;
        public string player_id;
        public string session_id;
        public string challenge_id;
        public int score;
        public int star;

        public ChallengeResult(string id, int sc, int st)
        {
            version = UCivGame.gameVersion;
            player_id = GetPlayerID();
            session_id = GetSessionID();
            challenge_id = id;
            score = sc;
            star = st;
        }
    }

    /// <summary>
    /// When built from a stored ChallengeDataLocal, star holds that record's count field.
    /// </summary>
    public class ChallengeInfo
    {
        public string version;
        public string challenge_id;
        public int score;
        public int star;
        public ChallengeInfo(string ver, string id, int s, int c)
        {
            version = ver;
            challenge_id = id;
            score = s;
            star = c;
        }
    }

    class ChallengeMultiResult
    {
        public string player_id;
        public string session_id;
        public ChallengeInfo[] challenges;

        public ChallengeMultiResult(List<ChallengeInfo> infoList)
        {
            player_id = GetPlayerID();
            session_id = GetSessionID();
            challenges = infoList.ToArray();
        }
    }

    /// <summary>
    /// Used by both files. Queue files store the star in count, and ".ca" rank files store the
    /// history count.
    /// </summary>
    [Serializable]
    class ChallengeDataLocal
    {
        public string version;
        public string challenge_id;
        public int score;
        public int count;

        public ChallengeDataLocal()
        {
        }

        public ChallengeDataLocal(string ver, string id, int sc, int c)
        {
            version = ver;
            challenge_id = id;
            score = sc;
            count = c;
        }
    }

    /// <summary>
    /// Any reply is parsed into this type. A null error marks success.
    /// </summary>
    private class ErrorMsg
    {
        public string error;
        public double delta;
    }

    public class ChallengeRecord
    {
        public int score;
        public int star;
    }
    class ChallengeHistory
    {
        public string alias;
        public Dictionary<string, ChallengeRecord> finished;
    }

    class GeneralHistory
    {
        public string alias;
        public int count;
        public Dictionary<string, string> medals;
        public int score;
    }

    class TournamentHistory
    {
        public string alias;
        public string civ;
        public string id;
        public int score;
        public int turns;
    }

    /// <summary>
    /// Reply shape of "?act=event_data", turned into a local cache by CreateEventData.
    /// </summary>
    class EventData
    {
        public TournamentHistory tournment;
        public ChallengeHistory challenge;
        public GeneralHistory general;
        public double delta;

        public EventData()
        {
        }
    }

    /// <summary>
    /// Keeps only the tournament score and each challenge's id and score from the history. Stars
    /// and the general section are dropped.
    /// </summary>
    [Serializable]
    class EventLocalData
    {
        [Serializable]
        class ChallengeData
        {
            public string id;
            public int score;
        }

        private int tournamentScore;
        private List<ChallengeData> challengeData;

        public EventLocalData(int tScore, Dictionary<string, ChallengeRecord> cScores)
        {
            tournamentScore = tScore;

            challengeData = new List<ChallengeData>();
            if (cScores != null)
            {
                foreach (var kv in cScores)
                {
                    ChallengeData data = new ChallengeData();
                    data.id = kv.Key;
                    data.score = kv.Value.score;

                    challengeData.Add(data);
                }
            }
        }

        public int GetTournamentScore()
        {
            return tournamentScore;
        }

        /// <summary>
        /// Linear search that returns the first matching id's score, or 0 if there is none.
        /// </summary>
        public int GetChallengeScore(string id)
        {
            foreach (var data in challengeData)
            {
                if (data.id == id)
                {
                    return data.score;
                }
            }
            return 0;
        }

        public int GetChallengeCount()
        {
            return challengeData.Count;
        }

        public bool IsInChallengeHistory(string id)
        {
            foreach (var data in challengeData)
            {
                if (data.id == id)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Cache behind the history queries. It is filled from the server by CreateEventData or from
    /// disk by ProcessHistoryData when there is no connection.
    /// </summary>
    EventLocalData localEventData;
    /// <summary>
    /// To get history data and info stored in local file.
    /// </summary>
    /// <returns><c>true</c>, if processed, <c>false</c> otherwise.</returns>
    public bool ProcessHistoryData(Action<string> EventDataProcess)
    {
        if (!bCompatible)
        {
            return false;
        }

        PlayerConnectInfo pci = new PlayerConnectInfo(GetPlayerID(), GetSessionID());
        if (!pci.IsValid())
        {
            if (HasPlayerLogin())
            {
                GetEventDataFromFile(OnlineDataDir + GetSubStringOfPlayerID(playerID), out localEventData);
            }
            return false;
        }

        string send_Info = TkJson.Encode(pci);
        StartCoroutine(UCivNetworkUtil.instance.GetResponse(urlAddress + "?act=event_data", send_Info, EventDataProcess));

        return true;
    }

    /// <summary>
    /// A null reply is ignored. Otherwise the history is parsed and saved under the simple player
    /// id, which also refreshes localEventData.
    /// </summary>
    void OnGetRecordOfHistory(string eventText)
    {
        if (eventText != null)
        {
            EventData eventData = LitJson.JsonMapper.ToObject<EventData>(eventText);

            if (HasPlayerLogin())
            {
                CreateEventData(GetSubStringOfPlayerID(playerID), eventData);
            }
        }
    }
    #endregion

    #region kit

    /// <summary>
    /// Returns the text after the last ':' of the id, or the whole id if there is none. Example:
    /// "a:b:42" gives "42". A null id throws.
    /// </summary>
    public static string GetSubStringOfPlayerID(string pID)
    {
        int pos = pID.LastIndexOf(':');
        string sID = pID;
        if (pos >= 0)
        {
            sID = sID.Substring(pos + 1);
        }
        return sID;
    }

    #endregion

    /// <summary>
    /// Called from native code through the delegate table. Init reads the value the next time it
    /// builds urlAddress.
    /// </summary>
    [UCivCppExport]
    static void SetURLAddress(string url)
    {
        UCivNetwork.ipAddress = url;
    }

    [UCivCppExport]
    public static void SetPlayerID(string id)
    {
        Debug.Log("SetPlayerID: " + id);
        playerID = id;
    }

    [UCivCppExport]
    public static void SetSessionID(string id)
    {
        Debug.Log("SetSessionID");
        sessionID = id;
    }

    [UCivCppExport]
    public static void SetPlayerAlias(string alias)
    {
        recentPlayerAlias = alias;
    }

    [UCivCppExport]
    void GetPlayerRecord()
    {
        ProcessHistoryData(OnGetRecordOfHistory);
    }

    /// <summary>
    /// Only raises the flag. The sync itself runs in the next Update on the main thread.
    /// </summary>
    [UCivCppExport]
    static void SyncronizePlayerData()
    {
        bSyncronize = true;
    }

    [UCivCppExport]
    void AddFriendIDList(string IDList) 
    {
        friendIDList.Add(IDList);
    }

    [UCivCppExport]
    void SendAchievementCompletionStatus(string achivID)
    {
        ReceiveMessage.instance.UnlockAchievement(achivID);
    }

    public override long CppObjId()
    {
        return _cppObjId;
    }

    /// <summary>
    /// Gives this object a new id one higher than the last, registers it so native callbacks can
    /// find it, and tells the native side the id. Those callbacks then pass the id back with each
    /// call.
    /// </summary>
    public override void CppBinding(IntPtr cppPtr)
    {
        base.CppBinding(cppPtr);
        var _cpp = (_CppMethodsImp)cpp;

        _cpp._cppPtr_ = cppPtr;

        _cppLastUsedObjId++;
        _cppObjId = _cppLastUsedObjId;
        _cppObjDict[_cppObjId] = this;

        CsToCpp_UCivNetwork_SetObjId(cppPtr, _cppObjId);
    }


    /// <summary>
    /// Binds the UCivNetwork component already attached to UCivGame.instance's object. No new
    /// component is created.
    /// </summary>
    [UCivCppExport]
    static void UCiv_Create(IntPtr cpp)
    {
        var network = UCivGame.instance.GetComponent<UCivNetwork>();
        network.CppBinding(cpp);
    }

    [UCivCppExport]
    void OnCppDestroy()
    {
    }




    /// <summary>
    /// Maps ids from CppBinding to objects. Entries are never removed in this class.
    /// </summary>
    static Dictionary<long, UCivNetwork> _cppObjDict
    = new Dictionary<long, UCivNetwork>();
    static long _cppLastUsedObjId = 0;
    long _cppObjId = 0;

    class _CppMethodsImp : CppMethods
    {
        public IntPtr _cppPtr_;

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivNetwork_UpdateURLAddress(IntPtr _cppPtr_);

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivNetwork_UpdatePlayerConnection(IntPtr _cppPtr_);

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivNetwork_UpdateFriendIDList(IntPtr _cppPtr_, int type);

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivNetwork_GetFriendAliasFromID(IntPtr _cppPtr_, ref UCiv_CppString _retVal_, int type, string id);

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivNetwork_SetLoadAchiVDict(IntPtr _cppPtr_, string ids, int steps);

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivNetwork_SyscAchievements(IntPtr _cppPtr_);


        public _CppMethodsImp()
        {

        }

        public void UpdateURLAddress()
        {
            CsToCpp_UCivNetwork_UpdateURLAddress(_cppPtr_);
        }
        public void UpdatePlayerConnection()
        {
            CsToCpp_UCivNetwork_UpdatePlayerConnection(_cppPtr_);
        }

        public void UpdateFriendIDList(int type)
        {
            CsToCpp_UCivNetwork_UpdateFriendIDList(_cppPtr_, type);
        }

        /// <summary>
        /// Creates an empty native string holder, lets native code fill it, then converts it to a
        /// C# string. ToCsStringAndDelete also releases the holder.
        /// </summary>
        public string GetFriendAliasFromID(int type, string id)
        {
            UCiv_CppString _retVal_;
            _retVal_ = UCiv_CppString.Create(string.Empty);
            CsToCpp_UCivNetwork_GetFriendAliasFromID(_cppPtr_, ref _retVal_, type, id);
            return _retVal_.ToCsStringAndDelete();
        }

        public void SetLoadAchiVDict(string ids, int steps)
        {
            CsToCpp_UCivNetwork_SetLoadAchiVDict(_cppPtr_, ids, steps);
        }

        public void SyscAchievements()
        {
            CsToCpp_UCivNetwork_SyscAchievements(_cppPtr_);
        }
    }

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivNetwork_SetObjId(IntPtr cpp, long objId);

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivNetwork_SetDelegates(_CppDelegates d);

    /// <summary>
    /// Table of C# callbacks handed to native code. Each entry is marked MonoPInvokeCallback so it
    /// can be called from native code on AOT platforms.
    /// </summary>
    struct _CppDelegates
    {
        public delegate void CppToCsDelegate_UCiv_Create(IntPtr cpp);
        public CppToCsDelegate_UCiv_Create UCiv_Create;

        public delegate void CppToCsDelegate_OnCppDestroy(long _objId_);
        public CppToCsDelegate_OnCppDestroy OnCppDestroy;

        public delegate void CppToCsDelegate_UpdateExtraFile(long _objId_, string dirPath);
        public CppToCsDelegate_UpdateExtraFile UpdateExtraFile;

        public delegate void CppToCsDelegate_SetURLAddress(string url);
        public CppToCsDelegate_SetURLAddress SetURLAddress;

        public delegate void CppToCsDelegate_SetPlayerID(string id);
        public CppToCsDelegate_SetPlayerID SetPlayerID;

        public delegate void CppToCsDelegate_SetSessionID(string id);
        public CppToCsDelegate_SetSessionID SetSessionID;

        public delegate void CppToCsDelegate_SetPlayerAlias(string alias);
        public CppToCsDelegate_SetPlayerAlias SetPlayerAlias;

        public delegate void CppToCsDelegate_GetPlayerRecord(long _objId_);
        public CppToCsDelegate_GetPlayerRecord GetPlayerRecord;

        public delegate void CppToCsDelegate_SyncronizePlayerData();
        public CppToCsDelegate_SyncronizePlayerData SyncronizePlayerData;

        public delegate void CppToCsDelegate_AddFriendIDList(long _objId_, string IDList);
        public CppToCsDelegate_AddFriendIDList AddFriendIDList;

        public delegate void CppToCsDelegate_SendAchievementCompletionStatus(long _objId_, string achivID);
        public CppToCsDelegate_SendAchievementCompletionStatus SendAchievementCompletionStatus;


        public void _Init_()
        {
            UCiv_Create = CppToCs_UCiv_Create;
            OnCppDestroy = CppToCs_OnCppDestroy;
            UpdateExtraFile = CppToCs_UpdateExtraFile;
            SetURLAddress = CppToCs_SetURLAddress;
            SetPlayerID = CppToCs_SetPlayerID;
            SetSessionID = CppToCs_SetSessionID;
            SetPlayerAlias = CppToCs_SetPlayerAlias;
            GetPlayerRecord = CppToCs_GetPlayerRecord;
            SyncronizePlayerData = CppToCs_SyncronizePlayerData;
            AddFriendIDList = CppToCs_AddFriendIDList;
            SendAchievementCompletionStatus = CppToCs_SendAchievementCompletionStatus;
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UCiv_Create))]
        static void CppToCs_UCiv_Create(IntPtr cpp)
        {
            UCivNetwork.UCiv_Create(cpp);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_OnCppDestroy))]
        static void CppToCs_OnCppDestroy(long _objId_)
        {
            // An id of 0 means no object has been bound yet, so the call is ignored. Any other id
            // must be registered, or the lookup throws.
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].OnCppDestroy();
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UpdateExtraFile))]
        static void CppToCs_UpdateExtraFile(long _objId_, string dirPath)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].UpdateExtraFile(dirPath);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetURLAddress))]
        static void CppToCs_SetURLAddress(string url)
        {
            UCivNetwork.SetURLAddress(url);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetPlayerID))]
        static void CppToCs_SetPlayerID(string id)
        {
            UCivNetwork.SetPlayerID(id);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetSessionID))]
        static void CppToCs_SetSessionID(string id)
        {
            UCivNetwork.SetSessionID(id);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetPlayerAlias))]
        static void CppToCs_SetPlayerAlias(string alias)
        {
            UCivNetwork.SetPlayerAlias(alias);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_GetPlayerRecord))]
        static void CppToCs_GetPlayerRecord(long _objId_)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].GetPlayerRecord();
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SyncronizePlayerData))]
        static void CppToCs_SyncronizePlayerData()
        {
            UCivNetwork.SyncronizePlayerData();
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_AddFriendIDList))]
        static void CppToCs_AddFriendIDList(long _objId_, string IDList)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].AddFriendIDList(IDList);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SendAchievementCompletionStatus))]
        static void CppToCs_SendAchievementCompletionStatus(long _objId_, string achivID)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].SendAchievementCompletionStatus(achivID);
        }
    }


    /// <summary>
    /// Must run before native code calls any of the C#-side entry points. The table is kept in a
    /// static field, so the delegates stay referenced while native code holds them.
    /// </summary>
    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivNetwork_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
