/*
 * Builds and keeps the scene object for one city. Create names the object and hangs it under the
 * tile's object when there is one. It then loads a model for the style and the civ's era tinted
 * with the team colour, adds a banner, and appends the city to allCities. Native calls reach a
 * city through the id handed out in CppBinding and looked up in _cppObjDict. Info updates are only
 * stored, progress goes to the banner and may be queued for the main thread, and a destroy request
 * is carried out by Update. _CppInitDelegates must register the callbacks before any of these
 * arrive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// A city on the map, created by the native core through UCivGame.OnCreateCity and placed on its
/// tile; the core keeps its info (index, population) up to date.
/// </summary>
public class UCivCity : UCivCppMonoBehaviour
{
    public struct CppCityInfo
    {
        public int index;
        public int pop;
    }

    public class CityInfo
    {
        public CppCityInfo cityInfo;
    }

    /// <summary>
    /// Every created city in creation order, until its deferred removal runs in Update.
    /// </summary>
    public static List<UCivCity> allCities = new List<UCivCity>();
    public static int defaultLayer = 0;
    /// <summary>
    /// Changed only through SetCurrentCityIndexWithIndex; -1 until then.
    /// </summary>
    static int mCurrentCityIndex = -1;

    public int civ;
    public UCivTilePos pos;
    public int style;
    public UCivEraType era;
    public GameObject model;
    public CityInfo cityInfo = new CityInfo();
    public UICityInfo cityBanner;

    bool mRequestDestroy;

    /// <summary>Position in allCities of the current city (-1: none).</summary>
    public static int GetCurrentCityIndex()
    {
        return mCurrentCityIndex;
    }

    public static void SetCurrentCityIndexWithIndex(int index)
    {
        mCurrentCityIndex = index;
    }

    public static UCivCity Create(int civIndex, int x, int y, int style, int nameit, int settlerIndex)
    {
        // The object name joins civ, team and tile, e.g. civ 2 at (10, 4) gives Civ2_<team of civ
        // 2>_City(10,4), with the team from UCivGame.teamMap.
        GameObject go = new GameObject(string.Format("Civ{0}_{1}_City({2},{3})", civIndex, UCivGame.teamMap[civIndex], x, y));
        go.layer = defaultLayer;
        UCivCity city = go.AddComponent<UCivCity>();
        city.civ = civIndex;
        city.pos = new UCivTilePos(x, y);
        city.style = style;
        UCivTileInteraction tile = UCivTileInteraction.GetTile(x, y);
        // With a tile, the tile records the city, which becomes the tile's child at its origin;
        // without one, the city is placed at the world position of its tile coordinates.
        if (tile)
        {
            tile.city = city;
            go.transform.parent = tile.transform;
            go.transform.localPosition = Vector3.zero;
            // units already there move to the in-city spot
            foreach (UCivUnit u in UCivUnit.allUnits)
            {
                // Null or destroyed entries in allUnits fail the u test and are skipped.
                if (u && u.pos.x == x && u.pos.y == y)
                {
                    tile.SetUnit(u);
                }
            }
            // The forest level is refreshed after tile.city is set, here and again after it is
            // cleared in Update.
            tile.UpdateForestLevel();
        }
        else
        {
            go.transform.position = city.pos.ToWorld();
        }
        // The era comes from the civ's current entry in UCivGame.eraMap, and LoadModel stores it
        // in era.
        city.LoadModel(UCivGame.eraMap[civIndex]);
        GameObject banner = Tk.LoadGameObject("Cities/CityInfo");
        // As a child of the city, the banner moves with it and is destroyed along with it.
        banner.transform.parent = go.transform;
        city.cityBanner = banner.GetComponent<UICityInfo>();
        // The banner index is the city's position in allCities, read before the Add below, so the
        // first city gets 0.
        city.cityBanner.index = allCities.Count;
        city.cityBanner.civ = civIndex;
        // Only the banner of the HUMAN civ is marked as the player's own.
        city.cityBanner.bIsMyCity = civIndex == (int)UCivCivType.HUMAN;
        allCities.Add(city);
        Tk.Log(string.Format("City created: {0} nameit {1} settler {2}", go.name, nameit, settlerIndex));
        return city;
    }

    /// <summary>
    /// Reloads for a new era, and also for the same era when no model is present, e.g. after an
    /// earlier load found nothing.
    /// </summary>
    public void OnEraChange(UCivEraType newEra)
    {
        if (newEra != era || !model)
        {
            LoadModel(newEra);
        }
    }

    /// <summary>Model Cities/City&lt;style&gt;_&lt;era&gt;; without one the old model stays.</summary>
    void LoadModel(UCivEraType newEra)
    {
        // era changes before the load, so after a failed load it names the new era while the
        // previous model stays on screen.
        era = newEra;
        GameObject m = Tk.LoadGameObject("Cities/City" + style + "_" + newEra);
        if (!m)
        {
            Tk.LogWarning("City model Cities/City" + style + "_" + newEra + " not found");
            return;
        }
        if (model)
        {
            // The old model is only destroyed once the new one exists.
            Destroy(model);
        }
        model = m;
        m.transform.parent = transform;
        Tk.ResetLocalTransform(m.transform);
        // The tint comes from the team of this civ, so all cities of one team share one colour.
        TkMaterial.SetPropertyRecursively(m, "_Colorize", UCiv.civColor(UCivGame.teamMap[civ]));
    }

    /// <summary>
    /// Removal happens here, at the first Update after the core's request, and the flag is cleared
    /// first so it runs once. The tile is only unlinked if it still points at this city, so a newer
    /// city on the same tile keeps its link.
    /// </summary>
    void Update()
    {
        if (!mRequestDestroy)
        {
            return;
        }
        mRequestDestroy = false;
        allCities.Remove(this);
        UCivTileInteraction tile = UCivTileInteraction.GetTile(pos);
        if (tile && tile.city == this)
        {
            tile.city = null;
            tile.UpdateForestLevel();
        }
        Destroy(gameObject);
    }

    //----------------------------------------------------------------
    // Native callbacks
    //----------------------------------------------------------------
    /// <summary>Removed on the main thread at the next Update.</summary>
    [UCivCppExport]
    void OnCppDestroy()
    {
        mRequestDestroy = true;
    }

    [UCivCppExport]
    void UpdateCityInfo(int index, int pop)
    {
        // Only stores the values; the banner is not touched.
        cityInfo.cityInfo.index = index;
        cityInfo.cityInfo.pop = pop;
    }

    /// <summary>Each turn: the banner's production and food bars, and whether the city can attack now.</summary>
    [UCivCppExport]
    void UpdateCityProgress(int production, int productionTarget, int productionIncrement, int food, int foodTarget, int foodIncrement, bool canCombat)
    {
        // When a request can be submitted from the game thread, the same call is queued for the
        // main thread with the same arguments, and nothing else happens now. Otherwise the banner
        // is updated directly.
        if (UCivThreadUtil.CanSubmitThreadRequestFromGameThread())
        {
            UCivThreadUtil.mainThreadRequests.SubmitRequest(EThreadRequestType.CsUICallback, false, (Action)(() =>
            {
                // Unity's bool test on this is false once the component is destroyed, so a city
                // removed before the request runs is skipped.
                if (this)
                    UpdateCityProgress(production, productionTarget, productionIncrement, food, foodTarget, foodIncrement, canCombat);
            }));
            return;
        }
        cityBanner.UpdateProductionProgress(production, productionTarget, productionIncrement);
        cityBanner.UpdateFoodProgress(food, foodTarget, foodIncrement);
        cityBanner.CanCombat(canCombat);
    }

    //----------------------------------------------------------------
    // Native bridge
    //----------------------------------------------------------------
    public override long CppObjId()
    {
        return _cppObjId;
    }

    /// <summary>
    /// Takes a fresh id from a counter shared by all cities (the first is 1, and 0 means unbound),
    /// registers it in _cppObjDict and sends it to the core, whose callbacks then carry it.
    /// </summary>
    public override void CppBinding(IntPtr cppPtr)
    {
        base.CppBinding(cppPtr);
        _cppObjId = ++_cppLastUsedObjId;
        _cppObjDict[_cppObjId] = this;
        CsToCpp_UCivCity_SetObjId(cppPtr, _cppObjId);
    }

    static Dictionary<long, UCivCity> _cppObjDict = new Dictionary<long, UCivCity>();
    static long _cppLastUsedObjId = 0;
    long _cppObjId = 0;

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCity_SetObjId(IntPtr cpp, long objId);

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCity_SetDelegates(_CppDelegates d);

    /// <summary>
    /// The core receives this struct by value and reads the delegate fields in declaration order
    /// (sequential layout by default), so adding or reordering fields changes which callback native
    /// code calls.
    /// </summary>
    struct _CppDelegates
    {
        public delegate void CppToCsDelegate_OnCppDestroy(long _objId_);
        public CppToCsDelegate_OnCppDestroy OnCppDestroy;

        public delegate void CppToCsDelegate_UpdateCityInfo(long _objId_, int index, int pop);
        public CppToCsDelegate_UpdateCityInfo UpdateCityInfo;

        public delegate void CppToCsDelegate_UpdateCityProgress(long _objId_, int production, int productionTarget, int productionIncrement, int food, int foodTarget, int foodIncrement, bool canCombat);
        public CppToCsDelegate_UpdateCityProgress UpdateCityProgress;

        public void _Init_()
        {
            OnCppDestroy = CppToCs_OnCppDestroy;
            UpdateCityInfo = CppToCs_UpdateCityInfo;
            UpdateCityProgress = CppToCs_UpdateCityProgress;
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_OnCppDestroy))]
        static void CppToCs_OnCppDestroy(long _objId_)
        {
            // Id 0 means the city was never bound; the call is dropped.
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].OnCppDestroy();
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UpdateCityInfo))]
        static void CppToCs_UpdateCityInfo(long _objId_, int index, int pop)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].UpdateCityInfo(index, pop);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UpdateCityProgress))]
        static void CppToCs_UpdateCityProgress(long _objId_, int production, int productionTarget, int productionIncrement, int food, int foodTarget, int foodIncrement, bool canCombat)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].UpdateCityProgress(production, productionTarget, productionIncrement, food, foodTarget, foodIncrement, canCombat);
        }
    }

    /// <summary>
    /// Must run once before the core calls any city callback; the static field keeps the delegates
    /// referenced while native code holds them.
    /// </summary>
    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivCity_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
