/*
 * Shows a resource marker on a map tile and removes it when the native side destroys its
 * counterpart. Create builds the object, parents it under the tile's object when one exists,
 * places it at the tile's world position and attaches the optional model. The native destroy
 * callback only sets a flag, and Update destroys the object on the main thread. The native side
 * binds through CppBinding and reaches the destroy callback through the delegates registered by
 * _CppInitDelegates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// A resource marker on a map tile, created by the native core through UCivGame.OnCreateResource.
/// </summary>
public class UCivResource : UCivCppMonoBehaviour
{
    public UCivResourceType type;
    public UCivTilePos pos;

    bool mRequestDestroy;

    /// <summary>Placed on its tile with the optional model Map/Resource_&lt;type&gt;.</summary>
    public static UCivResource Create(UCivResourceType type, int x, int y)
    {
        // For example, Food at (3,4) gives the name "Resource_Food(3,4)".
        GameObject go = new GameObject(string.Format("Resource_{0}({1},{2})", type, x, y));
        UCivResource res = go.AddComponent<UCivResource>();
        res.type = type;
        res.pos = new UCivTilePos(x, y);
        UCivTileInteraction tile = UCivTileInteraction.GetTile(x, y);
        // Without a tile object the marker stays at the scene root but is still placed at the
        // tile's position.
        if (tile)
        {
            go.transform.parent = tile.transform;
        }
        // Set after parenting, so the world position equals the tile's position whatever the
        // parent's transform.
        go.transform.position = res.pos.ToWorld();
        GameObject model = Tk.LoadGameObject("Map/Resource_" + type);
        if (model)
        {
            model.transform.parent = go.transform;
            // Puts the model at the marker's local origin, so it appears exactly at the tile
            // position.
            Tk.ResetLocalTransform(model.transform);
        }
        return res;
    }

    void Update()
    {
        if (mRequestDestroy)
        {
            // The flag is left set; Unity completes the destroy at the end of the frame, so this
            // runs at most on that frame.
            Destroy(gameObject);
        }
    }

    /// <summary>Removed on the main thread at the next Update.</summary>
    [UCivCppExport]
    void OnCppDestroy()
    {
        mRequestDestroy = true;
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
        // Ids start at 1, so 0 never names a bound resource.
        _cppObjId = ++_cppLastUsedObjId;
        _cppObjDict[_cppObjId] = this;
        CsToCpp_UCivResource_SetObjId(cppPtr, _cppObjId);
    }

    static Dictionary<long, UCivResource> _cppObjDict = new Dictionary<long, UCivResource>();
    static long _cppLastUsedObjId = 0;
    long _cppObjId = 0;

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivResource_SetObjId(IntPtr cpp, long objId);

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivResource_SetDelegates(_CppDelegates d);

    struct _CppDelegates
    {
        public delegate void CppToCsDelegate_OnCppDestroy(long _objId_);
        public CppToCsDelegate_OnCppDestroy OnCppDestroy;

        public void _Init_()
        {
            OnCppDestroy = CppToCs_OnCppDestroy;
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_OnCppDestroy))]
        static void CppToCs_OnCppDestroy(long _objId_)
        {
            if (_objId_ == 0)
                return;

            // Throws if the id was never registered.
            _cppObjDict[_objId_].OnCppDestroy();
        }
    }

    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivResource_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
