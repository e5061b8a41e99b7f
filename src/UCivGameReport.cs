using System.Runtime.InteropServices;

/// <summary>
/// Report data from the native core: names and icons of leaders, civilizations and techs, build
/// icons, and the information-panel state (UCivGameUI.cityReport).
/// </summary>
public class UCivGameReport
{
	public enum ItemInfoType { Leader, Civilization, Tech }

	public struct ItemInfo
	{
		public string displayTitle;
		public string iconResourceName;
	}

	/// <summary>Diplomacy, city report, how to win, government, space project: above 0 = available.</summary>
	public int[] informationItemState = new int[5];

	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameReport_GetItemInfo(int type, int index, ref UCiv_CppString title, ref UCiv_CppString icon);
	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameReport_GetBuildSpriteName(short buildIndex, ref UCiv_CppString name);
	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameReport_SetDelegates(_CppDelegates d);

	public static ItemInfo GetItemInfo(ItemInfoType type, int index)
	{
		UCiv_CppString title = UCiv_CppString.Create(string.Empty);
		UCiv_CppString icon = UCiv_CppString.Create(string.Empty);
		CsToCpp_UCivGameReport_GetItemInfo((int)type, index, ref title, ref icon);
		ItemInfo info;
		info.displayTitle = title.ToCsStringAndDelete();
		info.iconResourceName = icon.ToCsStringAndDelete();
		return info;
	}

	public static string GetBuildSpriteName(short buildIndex)
	{
		UCiv_CppString name = UCiv_CppString.Create(string.Empty);
		CsToCpp_UCivGameReport_GetBuildSpriteName(buildIndex, ref name);
		return name.ToCsStringAndDelete();
	}

	[UCivCppExport]
	static void SetInformationItemState(int[] state)
	{
		UCivGameUI.instance.cityReport.informationItemState = state;
	}

	struct _CppDelegates
	{
		public delegate void CppToCsDelegate_SetInformationItemState(UCiv_CppToCsArray<int> state);
		public CppToCsDelegate_SetInformationItemState SetInformationItemState;

		public void _Init_()
		{
			SetInformationItemState = CppToCs_SetInformationItemState;
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetInformationItemState))]
		static void CppToCs_SetInformationItemState(UCiv_CppToCsArray<int> state)
		{
			UCivGameReport.SetInformationItemState(state.ToCsArray());
		}
	}

	static _CppDelegates _cppDelegates;

	public static void _CppInitDelegates()
	{
		_cppDelegates._Init_();
		CsToCpp_UCivGameReport_SetDelegates(_cppDelegates);
	}
}
