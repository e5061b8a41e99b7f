/*
 * Connects the advisor view to the native core. Awake stores the scene instance. The core's
 * UCiv_Create opens AdvisorView and binds that instance, giving it an id that later callbacks
 * carry. ShowAdvice shows the text and advisor model and, when a research choice is asked, loads
 * the tech list into the game view's tech panel. The answer goes back through
 * SendAdvisorMenuEvent: a tech position, or -1 from OK, which also closes the view.
 * _CppInitDelegates must run before the core calls in.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Advice from the native core, on the object "UCivAdvisorMenu" of the advisor view. The core
/// opens it (UCiv_Create), fills it (ShowAdvice); a tech choice is answered by the tech list.
/// </summary>
public class UCivAdvisorMenu : UCivCppMonoBehaviour
{
    [Serializable]
    public class Contents
    {
        /// <summary>Not zero while the advisor asks for a research choice.</summary>
        public int chooseTech;
    }

    /// <summary>
    /// Set in Awake; UCiv_Create binds whatever instance is here, so the view must have awoken
    /// before the core creates the menu.
    /// </summary>
    public static UCivAdvisorMenu mInstance;
    /// <summary>The last advisor or leader shown; the audio "Country" switch reads it.</summary>
    public static UCivAdvisor mLastAdvisor = (UCivAdvisor)UCiv_AdvisorButton.ADVISOR_OFF_SET;

    public Contents m_contents = new Contents();
    public GameObject textLabel;
    public GameObject okButton;

    public interface CppMethods
    {
        void SendAdvisorMenuEvent(int index);
    }

    public CppMethods cpp = new _CppMethodsImp();

    void Awake()
    {
        mInstance = this;
    }

    void Start()
    {
        UCivGameUI.instance.AddClickListener(okButton, OnOk);
    }

    /// <summary>
    /// -1 answers without a tech choice, and only then does the view close.
    /// </summary>
    void OnOk(GameObject go)
    {
        SendAdvisorMenuEvent(-1);
        UCivGameUI.instance.CloseView("AdvisorView");
    }

    /// <summary>Answers the advice: the chosen position in the tech list, or -1 when dismissed.</summary>
    public void SendAdvisorMenuEvent(int index)
    {
        // Cleared before the native call, so if the core answers at once with new advice, the
        // chooseTech set by that ShowAdvice survives.
        m_contents.chooseTech = 0;
        cpp.SendAdvisorMenuEvent(index);
    }

    [UCivCppExport]
    void ShowAdvice(int advisor, int chooseTech, string text)
    {
        m_contents.chooseTech = chooseTech;
        UI.SetLabelText(textLabel, text);
        UCivUIAdvisorView.ShowAdvisorModel((UCivAdvisor)advisor, true, "HappyIdle");
        UCivUIGameView gv = UCivUIGameView.mInstance;
        // The tech panel is only used when a choice is asked and a game view exists.
        // GetCityControlList(0, 6) asks for six entries from the start, and the native callback
        // fills UCivGameUI.instance.cityControlListItem before it returns, ready for
        // updateTechListPanel.
        if (chooseTech != 0 && gv)
        {
            UCivGameUI.instance.control.GetCityControlList(0, 6);
            gv.updateTechListPanel(UCivGameUI.instance.cityControlListItem);
            gv.SetTechPanelVisibility(true);
            gv.OpenCloseSlidingPanel(gv.techPanel, true, true);
        }
        // Pad navigation always covers the OK button, plus the panel's Grid child only when the
        // tech panel was opened above; otherwise no list is passed.
        UCivGameUI.instance.viewGroup.AdvisorView.GetView().RegisterPadList(okButton, chooseTech != 0 && gv ? gv.techPanel.transform.Find("Grid") : null);
    }

    public override long CppObjId()
    {
        return _cppObjId;
    }

    /// <summary>
    /// The pointer is stored for outgoing calls. A fresh id from a counter shared by all instances
    /// (the first is 1, and 0 means unbound) is registered in _cppObjDict and sent to the core,
    /// whose callbacks then carry it.
    /// </summary>
    public override void CppBinding(IntPtr cppPtr)
    {
        base.CppBinding(cppPtr);
        ((_CppMethodsImp)cpp)._cppPtr_ = cppPtr;
        _cppObjId = ++_cppLastUsedObjId;
        _cppObjDict[_cppObjId] = this;
        CsToCpp_UCivAdvisorMenu_SetObjId(cppPtr, _cppObjId);
    }

    [UCivCppExport]
    static void UCiv_Create(IntPtr cpp)
    {
        UCivGameUI.instance.ToggleView("AdvisorView", true);
        mInstance.CppBinding(cpp);
    }

    [UCivCppExport]
    void OnCppDestroy()
    {
        // Only drops a pending choice; the component and its registration stay.
        m_contents.chooseTech = 0;
    }

    static Dictionary<long, UCivAdvisorMenu> _cppObjDict = new Dictionary<long, UCivAdvisorMenu>();
    static long _cppLastUsedObjId = 0;
    long _cppObjId = 0;

    class _CppMethodsImp : CppMethods
    {
        public IntPtr _cppPtr_;

        [DllImport("TkNativeDll")]
        static extern void CsToCpp_UCivAdvisorMenu_SendAdvisorMenuEvent(IntPtr _cppPtr_, int index);

        public void SendAdvisorMenuEvent(int index)
        {
            CsToCpp_UCivAdvisorMenu_SendAdvisorMenuEvent(_cppPtr_, index);
        }
    }

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivAdvisorMenu_SetObjId(IntPtr cpp, long objId);

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivAdvisorMenu_SetDelegates(_CppDelegates d);

    /// <summary>
    /// The core receives this struct by value and reads the delegate fields in declaration order
    /// (C# structs default to sequential layout), so adding or reordering fields changes which
    /// callback native code calls.
    /// </summary>
    struct _CppDelegates
    {
        public delegate void CppToCsDelegate_UCiv_Create(IntPtr cpp);
        public CppToCsDelegate_UCiv_Create UCiv_Create;

        public delegate void CppToCsDelegate_OnCppDestroy(long _objId_);
        public CppToCsDelegate_OnCppDestroy OnCppDestroy;

        public delegate void CppToCsDelegate_ShowAdvice(long _objId_, int advisor, int chooseTech, string text);
        public CppToCsDelegate_ShowAdvice ShowAdvice;

        public void _Init_()
        {
            UCiv_Create = CppToCs_UCiv_Create;
            OnCppDestroy = CppToCs_OnCppDestroy;
            ShowAdvice = CppToCs_ShowAdvice;
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UCiv_Create))]
        static void CppToCs_UCiv_Create(IntPtr cpp)
        {
            UCivAdvisorMenu.UCiv_Create(cpp);
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_OnCppDestroy))]
        static void CppToCs_OnCppDestroy(long _objId_)
        {
            // Id 0 means the instance was never bound; the call is dropped.
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].OnCppDestroy();
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_ShowAdvice))]
        static void CppToCs_ShowAdvice(long _objId_, int advisor, int chooseTech, string text)
        {
            if (_objId_ == 0)
                return;

            _cppObjDict[_objId_].ShowAdvice(advisor, chooseTech, text);
        }
    }

    /// <summary>
    /// Must run before the core can call UCiv_Create; the static field keeps the delegates
    /// referenced as long as native code may call them.
    /// </summary>
    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivAdvisorMenu_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
