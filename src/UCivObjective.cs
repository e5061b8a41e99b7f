/*
 * Holds the single managed counterpart of the native objective object and asks the native side for
 * turn texts. The native side calls UCiv_Create through a delegate registered by
 * _CppInitDelegates. The first call creates instance; every later call rebinds that same object to
 * the new pointer and gives it another id. Several ids can therefore map to one object in the
 * static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The game's objective, owned by the native core, which creates the single instance
/// (UCiv_Create) when it starts.
/// </summary>
public class UCivObjective
{
    /// <summary>
    /// Null until the native side first calls UCiv_Create; set nowhere else.
    /// </summary>
    public static UCivObjective instance;

    public interface CppMethods
    {
        string GetTurnsText(int turns);
    }

    public CppMethods cpp = new _CppMethodsImp();

    public long CppObjId()
    {
        return _cppObjId;
    }

    public void CppBinding(IntPtr cppPtr)
    {
        ((_CppMethodsImp)cpp)._cppPtr_ = cppPtr;
        // Ids start at 1, so 0 never names a bound object.
        _cppObjId = ++_cppLastUsedObjId;
        _cppObjDict[_cppObjId] = this;
        CsToCpp_UCivObjective_SetObjId(cppPtr, _cppObjId);
    }

    [UCivCppExport]
    static void UCiv_Create(IntPtr cpp)
    {
        if (instance == null)
        {
            instance = new UCivObjective();
        }
        // Runs on every create call, so the stored pointer is always the most recent one.
        instance.CppBinding(cpp);
    }

    [UCivCppExport]
    void OnCppDestroy()
    {
    }

    static Dictionary<long, UCivObjective> _cppObjDict = new Dictionary<long, UCivObjective>();
    static long _cppLastUsedObjId = 0;
    long _cppObjId = 0;

    class _CppMethodsImp : CppMethods
    {
        public IntPtr _cppPtr_;

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivObjective_GetTurnsText(IntPtr _cppPtr_, ref UCiv_CppString _retVal_, int turns);

        public string GetTurnsText(int turns)
        {
            // The native side writes the text into this wrapper by reference; ToCsStringAndDelete
            // then yields the managed string, and the wrapper is not used again.
            UCiv_CppString _retVal_ = UCiv_CppString.Create(string.Empty);
            CsToCpp_UCivObjective_GetTurnsText(_cppPtr_, ref _retVal_, turns);
            return _retVal_.ToCsStringAndDelete();
        }
    }

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivObjective_SetObjId(IntPtr cpp, long objId);

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivObjective_SetDelegates(_CppDelegates d);

    struct _CppDelegates
    {
        public delegate void CppToCsDelegate_UCiv_Create(IntPtr cpp);
        public CppToCsDelegate_UCiv_Create UCiv_Create;

        public delegate void CppToCsDelegate_OnCppDestroy(long _objId_);
        public CppToCsDelegate_OnCppDestroy OnCppDestroy;

        public void _Init_()
        {
            UCiv_Create = CppToCs_UCiv_Create;
            OnCppDestroy = CppToCs_OnCppDestroy;
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UCiv_Create))]
        static void CppToCs_UCiv_Create(IntPtr cpp)
        {
            UCivObjective.UCiv_Create(cpp);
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
        CsToCpp_UCivObjective_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
