using System.Runtime.InteropServices;

/// <summary>
/// Achievements; native-bridged. bForceShowAllIcons makes the achievement list show every icon.
/// </summary>
public class UCivAchievement
{
    public static bool bForceShowAllIcons = false;

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivAchievement_SetDelegates(_CppDelegates d);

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
        }
    }

    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivAchievement_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
