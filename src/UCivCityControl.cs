/*
 * A plain object, the one at UCivGameUI.instance.control, that the core binds through UCiv_Create
 * instead of creating a new one. GetCityControlList and GetTileResInfo pass the request to the
 * core through the bound pointer. The core answers through SetCityControlList and SetTileResInfo,
 * and SetTechListInfo fills the tech names one index at a time. _CppInitDelegates must register
 * the callbacks first, and UCivGameUI.instance must exist before the core creates the control.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Research and turn data from the native core (UCivGameUI.control). The core answers each request
/// synchronously through the callbacks below, so the data is ready when the request returns.
/// </summary>
public class UCivCityControl
{
	public struct TechInfo
	{
		public string ListName;
		public string ListDes;
	}

	/// <summary>Indexed by tech value; filled by the core's SetTechListInfo.</summary>
	public TechInfo[] TechListInfo = new TechInfo[0];
	/// <summary>Year, gold, gold income, science per turn, year-greyed flag (UCivUIGameView.UpdateProductionInfo).</summary>
	public int[] CurrentTurnInfo = new int[5];
	/// <summary>Yield of the tile asked for by GetTileResInfo, indexed food, resource, science, gold, culture, trade.</summary>
	public int[] TileResInfo = new int[6];

	public interface CppMethods
	{
		void GetCityControlList(int start, int count);
		void GetTileResInfo(int x, int y);
	}

	public CppMethods cpp = new _CppMethodsImp();

	/// <summary>Fills UCivGameUI.cityControlListItem (tech values) and costArray (turns, below 0 = delayed).</summary>
	public void GetCityControlList(int start, int count)
	{
		cpp.GetCityControlList(start, count);
	}

	public void GetTileResInfo(int x, int y)
	{
		cpp.GetTileResInfo(x, y);
	}

	[UCivCppExport]
	static void UCiv_Create(IntPtr cpp)
	{
		// Binds the existing control instead of making one, so UCivGameUI.instance must already
		// exist when the core calls this.
		UCivGameUI.instance.control.CppBinding(cpp);
	}

	[UCivCppExport]
	void OnCppDestroy()
	{
	}

	[UCivCppExport]
	void SetTechListInfo(int index, string name, string des)
	{
		// Grows the array to index + 1 only when needed, and Array.Resize keeps earlier entries.
		// Length 3 and index 7 give length 8, with entries 3 to 6 left with null names until set.
		if (index >= TechListInfo.Length)
			Array.Resize(ref TechListInfo, index + 1);
		TechListInfo[index].ListName = name;
		TechListInfo[index].ListDes = des;
	}

	[UCivCppExport]
	void SetCityControlList(int[] items, int[] costs)
	{
		// The shared list is cleared and refilled in place, so code holding the list sees the new
		// items; costArray is replaced by the new array instead.
		List<int> list = UCivGameUI.instance.cityControlListItem;
		list.Clear();
		list.AddRange(items);
		UCivGameUI.instance.costArray = costs;
	}

	[UCivCppExport]
	void SetTileResInfo(int[] info)
	{
		// Replaced by the core's array, whatever its length, rather than copied into the six-slot
		// default.
		TileResInfo = info;
	}

	public long CppObjId()
	{
		return _cppObjId;
	}

	/// <summary>
	/// The pointer is stored first so later requests reach this native object. A fresh id from a
	/// counter (the first is 1) is then registered in _cppObjDict and sent to the core, whose
	/// callbacks carry it.
	/// </summary>
	public void CppBinding(IntPtr cppPtr)
	{
		((_CppMethodsImp)cpp)._cppPtr_ = cppPtr;
		_cppObjId = ++_cppLastUsedObjId;
		_cppObjDict[_cppObjId] = this;
		CsToCpp_UCivCityControl_SetObjId(cppPtr, _cppObjId);
	}

	static Dictionary<long, UCivCityControl> _cppObjDict = new Dictionary<long, UCivCityControl>();
	static long _cppLastUsedObjId = 0;
	long _cppObjId = 0;

	class _CppMethodsImp : CppMethods
	{
		public IntPtr _cppPtr_;

		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivCityControl_GetCityControlList(IntPtr _cppPtr_, int start, int count);
		[DllImport("TkNativeDll")] static extern void CsToCpp_UCivCityControl_GetTileResInfo(IntPtr _cppPtr_, int x, int y);

		public void GetCityControlList(int start, int count)
		{
			CsToCpp_UCivCityControl_GetCityControlList(_cppPtr_, start, count);
		}
		public void GetTileResInfo(int x, int y)
		{
			CsToCpp_UCivCityControl_GetTileResInfo(_cppPtr_, x, y);
		}
	}

	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivCityControl_SetObjId(IntPtr cpp, long objId);
	[DllImport("TkNativeDll")] static extern void CsToCpp_UCivCityControl_SetDelegates(_CppDelegates d);

	/// <summary>The data callbacks only store plain data, so they run on whichever thread calls them.</summary>
	struct _CppDelegates
	{
		/// <summary>
		/// The core receives this struct by value and reads the delegate fields in declaration
		/// order (sequential layout by default), so adding or reordering fields changes which
		/// callback native code calls.
		/// </summary>
		public delegate void CppToCsDelegate_UCiv_Create(IntPtr cpp);
		public CppToCsDelegate_UCiv_Create UCiv_Create;

		public delegate void CppToCsDelegate_OnCppDestroy(long _objId_);
		public CppToCsDelegate_OnCppDestroy OnCppDestroy;

		public delegate void CppToCsDelegate_SetTechListInfo(long _objId_, int index, string name, string des);
		public CppToCsDelegate_SetTechListInfo SetTechListInfo;

		/// <summary>
		/// Arrays arrive as UCiv_CppToCsArray and are turned into managed int arrays with ToCsArray
		/// in the handlers below, before the instance methods see them.
		/// </summary>
		public delegate void CppToCsDelegate_SetCityControlList(long _objId_, UCiv_CppToCsArray<int> items, UCiv_CppToCsArray<int> costs);
		public CppToCsDelegate_SetCityControlList SetCityControlList;

		public delegate void CppToCsDelegate_SetTileResInfo(long _objId_, UCiv_CppToCsArray<int> info);
		public CppToCsDelegate_SetTileResInfo SetTileResInfo;

		public void _Init_()
		{
			UCiv_Create = CppToCs_UCiv_Create;
			OnCppDestroy = CppToCs_OnCppDestroy;
			SetTechListInfo = CppToCs_SetTechListInfo;
			SetCityControlList = CppToCs_SetCityControlList;
			SetTileResInfo = CppToCs_SetTileResInfo;
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_UCiv_Create))]
		static void CppToCs_UCiv_Create(IntPtr cpp)
		{
			UCivCityControl.UCiv_Create(cpp);
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_OnCppDestroy))]
		static void CppToCs_OnCppDestroy(long _objId_)
		{
			// Id 0 means the control was never bound; the call is dropped.
			if (_objId_ == 0)
				return;
			_cppObjDict[_objId_].OnCppDestroy();
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetTechListInfo))]
		static void CppToCs_SetTechListInfo(long _objId_, int index, string name, string des)
		{
			if (_objId_ == 0)
				return;
			_cppObjDict[_objId_].SetTechListInfo(index, name, des);
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetCityControlList))]
		static void CppToCs_SetCityControlList(long _objId_, UCiv_CppToCsArray<int> items, UCiv_CppToCsArray<int> costs)
		{
			if (_objId_ == 0)
				return;
			_cppObjDict[_objId_].SetCityControlList(items.ToCsArray(), costs.ToCsArray());
		}

		[AOT.MonoPInvokeCallback(typeof(CppToCsDelegate_SetTileResInfo))]
		static void CppToCs_SetTileResInfo(long _objId_, UCiv_CppToCsArray<int> info)
		{
			if (_objId_ == 0)
				return;
			_cppObjDict[_objId_].SetTileResInfo(info.ToCsArray());
		}
	}

	static _CppDelegates _cppDelegates;

	/// <summary>
	/// Must run before the core creates the control or calls back; the static field keeps the
	/// delegates referenced while native code holds them.
	/// </summary>
	public static void _CppInitDelegates()
	{
		_cppDelegates._Init_();
		CsToCpp_UCivCityControl_SetDelegates(_cppDelegates);
	}
}
