/*
 * Reads the native core's civilopedia list one entry at a time. GetCount gives how many entries
 * there are, and GetEntry fills a name and a sprite name for one index through native string
 * holders. _CppInitDelegates hands the core a callback table whose only entry, OnCppDestroy, does
 * nothing here.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Civilopedia entries of the native core; native-bridged.
/// </summary>
public class UCivCivilopedia
{
    public struct Entry
    {
        public string name;
        public string spriteName;
    }

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCivilopedia_SetDelegates(_CppDelegates d);
    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCivilopedia_GetCount(ref int count);
    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivCivilopedia_GetEntry(int index, ref UCiv_CppString name, ref UCiv_CppString spriteName);

    public static int GetCount()
    {
        // Starts at 0, so a native call that leaves count untouched yields an empty list.
        int count = 0;
        CsToCpp_UCivCivilopedia_GetCount(ref count);
        return count;
    }

    public static Entry GetEntry(int index)
    {
        // Both holders are made before the call because the native function takes them by ref.
        // Each is read back exactly once, with ToCsStringAndDelete.
        UCiv_CppString name = UCiv_CppString.Create(string.Empty);
        UCiv_CppString spriteName = UCiv_CppString.Create(string.Empty);
        CsToCpp_UCivCivilopedia_GetEntry(index, ref name, ref spriteName);
        Entry entry;
        entry.name = name.ToCsStringAndDelete();
        entry.spriteName = spriteName.ToCsStringAndDelete();
        return entry;
    }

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

    /// <summary>
    /// _cppDelegates is a static field, so the delegates handed to native code stay referenced
    /// after this call returns.
    /// </summary>
    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivCivilopedia_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
