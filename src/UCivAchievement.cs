/*
 * Reads the achievement list from the native library TkNativeDll. GetCount asks for the number of
 * achievements. GetInfo lets the native side fill three string holders and two progress counters
 * for one index, then turns the strings into managed text. _CppInitDelegates gives the native side
 * a callback table whose only entry, for object destruction, does nothing, and it has to run
 * before the native side calls back.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Achievements the core keeps, with their progress; native-bridged. bForceShowAllIcons makes the
/// achievement list show every icon.
/// </summary>
public class UCivAchievement
{
    public static bool bForceShowAllIcons = false;

    public struct Info
    {
        public string name;
        public string description;
        public string iconName;
        public int currentValue;
        public int totalValue;
    }

    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivAchievement_SetDelegates(_CppDelegates d);
    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivAchievement_GetCount(ref int count);
    [DllImport("TkNativeDll")]
    static extern void CsToCpp_UCivAchievement_GetInfo(int index, ref UCiv_CppString name, ref UCiv_CppString description, ref UCiv_CppString iconName, ref int currentValue, ref int totalValue);

    public static int GetCount()
    {
        int count = 0;
        CsToCpp_UCivAchievement_GetCount(ref count);
        return count;
    }

    public static Info GetInfo(int index)
    {
        // Each holder starts as an empty string and is passed by ref so the native call can write
        // the text into it; ToCsStringAndDelete is called once per holder afterwards.
        UCiv_CppString name = UCiv_CppString.Create(string.Empty);
        UCiv_CppString description = UCiv_CppString.Create(string.Empty);
        UCiv_CppString iconName = UCiv_CppString.Create(string.Empty);
        Info info;
        // Both counters are set first because a struct field must be definitely assigned before it
        // is passed by ref.
        info.currentValue = 0;
        info.totalValue = 0;
        CsToCpp_UCivAchievement_GetInfo(index, ref name, ref description, ref iconName, ref info.currentValue, ref info.totalValue);
        info.name = name.ToCsStringAndDelete();
        info.description = description.ToCsStringAndDelete();
        info.iconName = iconName.ToCsStringAndDelete();
        return info;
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
    /// The static _cppDelegates keeps the delegate objects referenced while native code holds them,
    /// so they are not garbage-collected.
    /// </summary>
    public static void _CppInitDelegates()
    {
        _cppDelegates._Init_();
        CsToCpp_UCivAchievement_SetDelegates(_cppDelegates);
    }

    static _CppDelegates _cppDelegates;
}
