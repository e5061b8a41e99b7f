/*
 * Mirrors the native map in tile game objects. The native callbacks SetMapSize and SetTile only
 * write the size, flat arrays and a dirty list, all under a lock on mDirty. Apply, run from
 * Update, takes the same lock, rebuilds every tile object when the size changed, then copies type
 * and fog into each dirty tile and adds or removes its forest object. Afterwards it passes each
 * non-human unit the fog of its tile. The flat arrays use index y*width+x, while allTiles is
 * indexed [x,y].
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The map. The native core sends its size and each tile's type and fog (from any thread);
/// the tile objects are built and updated on the main thread, in Update or at the next GetTile.
/// </summary>
public class UCivTerrain : UCivCppMonoBehaviour
{
    public static UCivTerrain instance;

    int mWidth;
    int mHeight;
    /// <summary>
    /// Flat arrays of width*height entries in row order; written by the callbacks and read by
    /// Apply.
    /// </summary>
    int[] mTypes = new int[0];
    int[] mFogs = new int[0];
    /// <summary>
    /// Set by SetMapSize and cleared by Rebuild; tells Apply to rebuild the tile objects before
    /// applying data.
    /// </summary>
    bool mResize;
    /// <summary>
    /// Indices still to apply, and the lock object guarding every field the callbacks write.
    /// </summary>
    List<int> mDirty = new List<int>();
    /// <summary>
    /// Parent of all tile objects; replaced on each rebuild.
    /// </summary>
    Transform mRoot;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        // Only the current terrain clears the static tile state, so an older terrain destroyed
        // late cannot wipe a newer map.
        if (instance == this)
        {
            instance = null;
            UCivTileInteraction.allTiles = null;
            UCivTileInteraction.currentTile = null;
        }
    }

    void Update()
    {
        Apply();
    }

    public UCivTile GetTile(UCivTilePos pos)
    {
        UCivTileInteraction t = UCivTileInteraction.GetTile(pos);
        // Null when UCivTileInteraction.GetTile finds no tile object.
        return t ? t.tile : null;
    }

    /// <summary>No range border is drawn on this map; the callers only clear it.</summary>
    public void UpdateRangeBorder(UCivTilePos[] range, bool clear)
    {
    }

    /// <summary>Builds or updates the tile objects from the data the core sent; main thread.</summary>
    public void Apply()
    {
        lock (mDirty)
        {
            if (!mResize && mDirty.Count == 0)
            {
                return;
            }
            if (mResize)
            {
                // Rebuild refills mDirty with every index, so the loop below applies the stored
                // data to all tiles, including tiles set between SetMapSize and now.
                Rebuild();
            }
            foreach (int i in mDirty)
            {
                // Index to column and row; with width 10, index 23 is tile (3,2). After a zero
                // size the dirty list is empty, so this never divides by zero.
                UCivTileInteraction t = UCivTileInteraction.allTiles[i % mWidth, i / mWidth];
                t.tile.mapType = (UCivTile.EMapType)mTypes[i];
                t.tile.fogOfWar = (UCivTile.EFogOfWarType)mFogs[i];
                // After these branches a tile has a forest object only when its type is Forest.
                if (t.tile.mapType == UCivTile.EMapType.Forest && !t.forest)
                {
                    t.forest = Tk.LoadGameObject("Map/Forest");
                    Tk.SetParent(t.forest, t.gameObject);
                }
                else if (t.tile.mapType != UCivTile.EMapType.Forest && t.forest)
                {
                    Destroy(t.forest);
                }
                // Runs for every dirty tile, whatever its type.
                t.UpdateForestLevel();
            }
            mDirty.Clear();
        }
        // Runs outside the lock and only after something was applied; human units are skipped.
        foreach (UCivUnit u in UCivUnit.allUnits)
        {
            if (u && u.attributes.who != (int)UCivCivType.HUMAN)
            {
                UCivTileInteraction t = UCivTileInteraction.GetTile(u.pos);
                if (t)
                {
                    u.OnUpdateFogOfWar(t.fogOfWar);
                }
            }
        }
    }

    void Rebuild()
    {
        // Cleared first, so Apply rebuilds once per size change.
        mResize = false;
        if (mRoot)
        {
            // The old map and all its tiles go away together.
            Destroy(mRoot.gameObject);
        }
        mRoot = new GameObject("Map").transform;
        mRoot.parent = transform;
        var tiles = new UCivTileInteraction[mWidth, mHeight];
        for (int y = 0; y < mHeight; ++y)
        {
            for (int x = 0; x < mWidth; ++x)
            {
                GameObject go = new GameObject("Tile_" + x + "_" + y);
                go.transform.parent = mRoot;
                go.transform.position = new UCivTilePos(x, y).ToWorld();
                UCivTileInteraction t = go.AddComponent<UCivTileInteraction>();
                t.tile = go.AddComponent<UCivTile>();
                t.tile.x = x;
                t.tile.y = y;
                tiles[x, y] = t;
            }
        }
        UCivTileInteraction.allTiles = tiles;
        // The current tile may belong to the destroyed map, so it is reset.
        UCivTileInteraction.currentTile = null;
        mDirty.Clear();
        // Every tile is marked dirty; for a 0 by 0 map nothing is added.
        for (int i = 0; i < mWidth * mHeight; ++i)
        {
            mDirty.Add(i);
        }
    }

    //----------------------------------------------------------------
    // Native callbacks (data only; any thread)
    //----------------------------------------------------------------
    [UCivCppExport]
    static void UCiv_Create(IntPtr cpp)
    {
        UCivGame game = UCivGame.instance;
        // Reuses a terrain component already on the game object, or adds one.
        game.terrain = Tk.GetOrAddComponent<UCivTerrain>(game.gameObject);
        game.terrain.CppBinding(cpp);
    }

    [UCivCppExport]
    void OnCppDestroy()
    {
        // Emptying the map makes the next Apply destroy all tile objects and build none.
        SetMapSize(0, 0);
    }

    /// <summary>A new map: every tile Unexplored of type 0 until SetTile.</summary>
    [UCivCppExport]
    void SetMapSize(int width, int height)
    {
        lock (mDirty)
        {
            mWidth = width;
            mHeight = height;
            mTypes = new int[width * height];
            mFogs = new int[width * height];
            // Pending indices belong to the old size and may not fit the new arrays, so they are
            // dropped.
            mDirty.Clear();
            mResize = true;
        }
    }

    [UCivCppExport]
    void SetTile(int x, int y, int mapType, int fog)
    {
        lock (mDirty)
        {
            // Requires 0 <= x < width and 0 <= y < height; on width 8, tile (3,2) is index 19. An
            // index may be added more than once and is then applied more than once.
            int i = y * mWidth + x;
            mTypes[i] = mapType;
            mFogs[i] = fog;
            mDirty.Add(i);
        }
    }

    //----------------------------------------------------------------
    // Native bridge
    //----------------------------------------------------------------
    public override long CppObjId()
    {
        return _cppObjId;
    }

    public override void CppBinding(IntPtr cppPtr)
    {
        base.CppBinding(cppPtr);
        // Ids start at 1; the callbacks ignore id 0.
        _cppObjId = ++_cppLastUsedObjId;
        _cppObjDict[_cppObjId] = this;
        CsToCpp_UCivTerrain_SetObjId(cppPtr, _cppObjId);
    }

    static Dictionary<long, UCivTerrain> _cppObjDict = new Dictionary<long, UCivTerrain>();
    static long _cppLastUsedObjId = 0;
    long _cppObjId = 0;

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivTerrain_SetObjId(IntPtr cpp, long objId);

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivTerrain_SetDelegates(_CppDelegates d);

    struct _CppDelegates
    {
        public delegate void CppToCsDelegate_UCiv_Create(IntPtr cpp);
        public CppToCsDelegate_UCiv_Create UCiv_Create;

        public delegate void CppToCsDelegate_OnCppDestroy(long _objId_);
        public CppToCsDelegate_OnCppDestroy OnCppDestroy;

        public delegate void CppToCsDelegate_SetMapSize(long _objId_, int width, int height);
        public CppToCsDelegate_SetMapSize SetMapSize;

        public delegate void CppToCsDelegate_SetTile(long _objId_, int x, int y, int mapType, int fog);
        public CppToCsDelegate_SetTile SetTile;

        public void _Init_()
        {
            UCiv_Create = CppToCs_UCiv_Create;
            OnCppDestroy = CppToCs_OnCppDestroy;
            SetMapSize = CppToCs_SetMapSize;
            SetTile = CppToCs_SetTile;
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UCiv_Create))]
        static void CppToCs_UCiv_Create(IntPtr cpp)
        {
            UCivTerrain.UCiv_Create(cpp);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_OnCppDestroy))]
        static void CppToCs_OnCppDestroy(long _objId_)
        {
            if (_objId_ == 0)
                return;

            // Throws if the id was never registered; the same holds for the two callbacks below.
            _cppObjDict[_objId_].OnCppDestroy();
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetMapSize))]
        static void CppToCs_SetMapSize(long _objId_, int width, int height)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].SetMapSize(width, height);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetTile))]
        static void CppToCs_SetTile(long _objId_, int x, int y, int mapType, int fog)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].SetTile(x, y, mapType, fog);
        }
    }

    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivTerrain_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
