/*
 * Carries report data between the native core and the UI. Static getters ask the core for item
 * titles, icon names and build sprite names through native string holders. The core pushes data
 * back through a delegate table. That data covers information-panel states and one deferred row
 * setter per city or civilization. It is stored on the cityReport object of the UCivGameUI
 * instance, not on whatever UCivGameReport the caller holds, so views can apply it to their row
 * widgets later.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Report data from the native core: names and icons of leaders, civilizations and techs, build
/// icons, the information-panel state (UCivGameUI.cityReport), and the rows of the city report and
/// diplomacy views.
/// </summary>
public class UCivGameReport
{
	/// <summary>
	/// Sent to the core as its int value, so Leader, Civilization and Tech arrive as 0, 1 and 2.
	/// </summary>
	public enum ItemInfoType { Leader, Civilization, Tech }

	public struct ItemInfo
	{
		public string displayTitle;
		public string iconResourceName;
	}

	/// <summary>Diplomacy, city report, how to win, government, space project: above 0 = available.</summary>
	public int[] informationItemState = new int[5];
	/// <summary>The core's answer to the CityReport event, one per own city; CityReportView takes them.</summary>
	public List<Action<UICityReportItem>> cityReportRows = new List<Action<UICityReportItem>>();
	/// <summary>The core's answer to GoDiplomacy, one per other civ slot; DiplomacyView takes them.</summary>
	public List<Action<UIDiplomacyItem>> diplomacyRows = new List<Action<UIDiplomacyItem>>();

	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameReport_GetItemInfo(int type, int index, ref UCiv_CppString title, ref UCiv_CppString icon);
	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameReport_GetBuildSpriteName(short buildIndex, ref UCiv_CppString name);
	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivGameReport_SetDelegates(_CppDelegates d);

	/// <summary>
	/// Both holders are created empty first because the native call takes them by ref. Each is then
	/// read back once with ToCsStringAndDelete.
	/// </summary>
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

	/// <summary>
	/// Works like GetItemInfo but with a single holder; buildIndex is a short, like the buildIdx
	/// given to city report rows.
	/// </summary>
	public static string GetBuildSpriteName(short buildIndex)
	{
		UCiv_CppString name = UCiv_CppString.Create(string.Empty);
		CsToCpp_UCivGameReport_GetBuildSpriteName(buildIndex, ref name);
		return name.ToCsStringAndDelete();
	}

	/// <summary>
	/// Replaces the array reference rather than filling the five-slot default, so the length is
	/// whatever the core sent.
	/// </summary>
	[UCivCppExport]
	static void SetInformationItemState(int[] state)
	{
		UCivGameUI.instance.cityReport.informationItemState = state;
	}

	/// <summary>
	/// The values are captured in a closure instead of applied now, because the row widget a view
	/// will pass in does not exist yet. Nothing here clears the list, so rows from every call
	/// accumulate.
	/// </summary>
	[UCivCppExport]
	static void AddCityReportItem(string cityName, string currentBuild, int citySize, int famousPeople, int wondersNum, int buildingsNum, string focusString, short buildIdx)
	{
		UCivGameUI.instance.cityReport.cityReportRows.Add(row => row.SetInfo(cityName, currentBuild, citySize, famousPeople, wondersNum, buildingsNum, focusString, buildIdx));
	}

	/// <summary>
	/// Uses the same deferral as AddCityReportItem, one closure per civIndex.
	/// </summary>
	[UCivCppExport]
	static void AddDiplomacyItem(int civIndex, string governmentText, string happinessText, string dominationText, string culturalText, string economicText, string technologyText)
	{
		UCivGameUI.instance.cityReport.diplomacyRows.Add(row => row.SetInfo(civIndex, governmentText, happinessText, dominationText, culturalText, economicText, technologyText));
	}

	[UCivCppExport]
	static void ShowDiplomacy()
	{
		UCivGameUI.instance.ToggleView("DiplomacyView", true);
	}

	struct _CppDelegates
	{
		public delegate void CppToCsDelegate_SetInformationItemState(UCiv_CppToCsArray<int> state);
		public delegate void CppToCsDelegate_AddCityReportItem(string cityName, string currentBuild, int citySize, int famousPeople, int wondersNum, int buildingsNum, string focusString, short buildIdx);
		public delegate void CppToCsDelegate_AddDiplomacyItem(int civIndex, string governmentText, string happinessText, string dominationText, string culturalText, string economicText, string technologyText);
		public delegate void CppToCsDelegate_ShowDiplomacy();
		public CppToCsDelegate_SetInformationItemState SetInformationItemState;
		public CppToCsDelegate_AddCityReportItem AddCityReportItem;
		public CppToCsDelegate_AddDiplomacyItem AddDiplomacyItem;
		public CppToCsDelegate_ShowDiplomacy ShowDiplomacy;

		public void _Init_()
		{
			SetInformationItemState = CppToCs_SetInformationItemState;
			AddCityReportItem = CppToCs_AddCityReportItem;
			AddDiplomacyItem = CppToCs_AddDiplomacyItem;
			ShowDiplomacy = CppToCs_ShowDiplomacy;
		}

		/// <summary>
		/// Each callback forwards straight to the static method of the same name on the calling
		/// thread. Unlike UCivGameUI's Post, none of them queue to the main thread.
		/// </summary>
		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_AddCityReportItem))]
		static void CppToCs_AddCityReportItem(string cityName, string currentBuild, int citySize, int famousPeople, int wondersNum, int buildingsNum, string focusString, short buildIdx)
		{
			UCivGameReport.AddCityReportItem(cityName, currentBuild, citySize, famousPeople, wondersNum, buildingsNum, focusString, buildIdx);
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_AddDiplomacyItem))]
		static void CppToCs_AddDiplomacyItem(int civIndex, string governmentText, string happinessText, string dominationText, string culturalText, string economicText, string technologyText)
		{
			UCivGameReport.AddDiplomacyItem(civIndex, governmentText, happinessText, dominationText, culturalText, economicText, technologyText);
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_ShowDiplomacy))]
		static void CppToCs_ShowDiplomacy()
		{
			UCivGameReport.ShowDiplomacy();
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetInformationItemState))]
		static void CppToCs_SetInformationItemState(UCiv_CppToCsArray<int> state)
		{
			UCivGameReport.SetInformationItemState(state.ToCsArray());
		}
	}

	static _CppDelegates _cppDelegates;

	/// <summary>
	/// Registers the four callbacks. The static _cppDelegates keeps the delegate objects referenced
	/// after the call returns.
	/// </summary>
	public static void _CppInitDelegates()
	{
		_cppDelegates._Init_();
		CsToCpp_UCivGameReport_SetDelegates(_cppDelegates);
	}
}
