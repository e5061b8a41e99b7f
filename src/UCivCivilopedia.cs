using System.Runtime.InteropServices;

/// <summary>
/// Civilopedia entries of the native core; native-bridged.
/// </summary>
public class UCivCivilopedia
{
    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCivilopedia_SetDelegates(_CppDelegates d);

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
        CsToCpp_UCivCivilopedia_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
