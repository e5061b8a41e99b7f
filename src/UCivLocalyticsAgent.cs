/*
 * Lets managed code tag analytics events through the native library, and lets the native side bind
 * itself to this component on the game object. The native side calls UCiv_Create through a
 * delegate that _CppInitDelegates registers, so _CppInitDelegates must run before any such call.
 * Binding stores the native pointer for TagEvent, gives the component a fresh id and reports that
 * id back. Later native callbacks pass the id, which is looked up in the shared static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Analytics events, sent through the native core (which logs them; the analytics service is
/// not here). Sits on the UCivGame object.
/// </summary>
public class UCivLocalyticsAgent : UCivCppMonoBehaviour
{
    public interface CppMethods
    {
        void TagEvent(string eventName);
    }

    /// <summary>
    /// TagEvent forwards to the native pointer set in CppBinding; before binding that pointer is
    /// IntPtr.Zero.
    /// </summary>
    public CppMethods cpp = new _CppMethodsImp();

    public override long CppObjId()
    {
        return _cppObjId;
    }

    public override void CppBinding(IntPtr cppPtr)
    {
        base.CppBinding(cppPtr);
        ((_CppMethodsImp)cpp)._cppPtr_ = cppPtr;
        // The pre-increment makes the first id 1, so 0 never names a bound object and the
        // callbacks treat 0 as no object.
        _cppObjId = ++_cppLastUsedObjId;
        _cppObjDict[_cppObjId] = this;
        CsToCpp_UCivLocalyticsAgent_SetObjId(cppPtr, _cppObjId);
    }

    [UCivCppExport]
    static void UCiv_Create(IntPtr cpp)
    {
        // Binds the component already attached to the game object; nothing is created here.
        UCivGame.instance.GetComponent<UCivLocalyticsAgent>().CppBinding(cpp);
    }

    [UCivCppExport]
    void OnCppDestroy()
    {
    }

    static Dictionary<long, UCivLocalyticsAgent> _cppObjDict = new Dictionary<long, UCivLocalyticsAgent>();
    static long _cppLastUsedObjId = 0;
    long _cppObjId = 0;

    class _CppMethodsImp : CppMethods
    {
        public IntPtr _cppPtr_;

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivLocalyticsAgent_TagEvent(IntPtr _cppPtr_, string eventName);

        public void TagEvent(string eventName)
        {
            CsToCpp_UCivLocalyticsAgent_TagEvent(_cppPtr_, eventName);
        }
    }

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivLocalyticsAgent_SetObjId(IntPtr cpp, long objId);

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivLocalyticsAgent_SetDelegates(_CppDelegates d);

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
            UCivLocalyticsAgent.UCiv_Create(cpp);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_OnCppDestroy))]
        static void CppToCs_OnCppDestroy(long _objId_)
        {
            if (_objId_ == 0)
                return;

            // The dictionary indexer throws if the id was never registered by CppBinding.
            _cppObjDict[_objId_].OnCppDestroy();
        }
    }

    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivLocalyticsAgent_SetDelegates(_cppDelegates);
    }

    /// <summary>
    /// Holding the struct in a static field keeps the delegates handed to native code reachable
    /// while the class is loaded.
    /// </summary>
    static _CppDelegates _cppDelegates;
}
