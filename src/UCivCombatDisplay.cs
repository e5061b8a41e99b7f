using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Combat display state shared with the native core.
/// </summary>
public class UCivCombatDisplay : MonoBehaviour
{
    /// <summary>Per combat unit; set when its attack hits so that the damage is applied.</summary>
    public class UnitCombatInfo
    {
        public bool requestCauseDamage;
    }

    /// <summary>True while the core resolves an ordered combat (city-combat mode cannot be cancelled).</summary>
    public static bool mPendingCombat;

    [UCivCppExport]
    static void SetPendingCombat(bool pending)
    {
        mPendingCombat = pending;
    }

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCombatDisplay_SetDelegates(_CppDelegates d);

    struct _CppDelegates
    {
        public delegate void CppToCsDelegate_SetPendingCombat(bool pending);
        public CppToCsDelegate_SetPendingCombat SetPendingCombat;

        public void _Init_()
        {
            SetPendingCombat = CppToCs_SetPendingCombat;
        }

        [AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetPendingCombat))]
        static void CppToCs_SetPendingCombat(bool pending)
        {
            UCivCombatDisplay.SetPendingCombat(pending);
        }
    }

    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivCombatDisplay_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
