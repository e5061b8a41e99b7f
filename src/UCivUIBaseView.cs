using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every view that UCivGameUI loads by name: open/close, the visible-view stack and gamepad
/// navigation over a registered NavigationList.
/// </summary>
public class UCivUIBaseView : MonoBehaviour
{
	/// <summary>Views currently shown, the top one last; it gets the gamepad keys.</summary>
	public static List<UCivUIBaseView> visibleViews = new List<UCivUIBaseView>();
	/// <summary>Set when a setting changes; whoever saves the persistent data clears it.</summary>
	public static bool optionsChanged = false;

	protected static EVirtualKey[] defaultNavVertJoyKeys = { EVirtualKey.DUp, EVirtualKey.DDown, EVirtualKey.LJoyUp, EVirtualKey.LJoyDown };
	protected static EVirtualKey[] defaultNavHoriJoyKeys = { EVirtualKey.DLeft, EVirtualKey.DRight, EVirtualKey.LJoyLeft, EVirtualKey.LJoyRight };
	protected static EVirtualKey[] defaultActionKeys = { EVirtualKey.A };

	/// <summary>Name of the view that was current when this one opened.</summary>
	public string lastView = string.Empty;

	NavigationList mNavList;
	bool mShowFocus;
	int mArmedKey = -1;

	public virtual void Init(GameObject panel)
	{
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
		visibleViews.Remove(this);
		visibleViews.Add(this);
	}

	public virtual void Close()
	{
		ClearNavigationList();
		visibleViews.Remove(this);
		gameObject.SetActive(false);
	}

	public virtual void UpdateView()
	{
	}

	public virtual void PlayOpen()
	{
		Open();
	}

	public virtual void PlayClose()
	{
		UCivGameUI.instance.OpenNextView();
		Close();
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Nav keys move the focus on press; an action key acts on its release when this list saw its
	/// press. An acted-on event is marked long-pressed so the view's own handling skips it as a tap.
	/// </summary>
	public virtual void OnPressVirtualKey(VirtualKeyEvent vkEvent)
	{
		NavigationList list = mNavList;
		if (list == null || list.objects == null)
			return;
		if (vkEvent.bDown)
		{
			if (vkEvent.bLongPress)
				return;
			int dir = NavDirection(list.navVertJoyKey, vkEvent.key);
			if (dir == 0)
				dir = NavDirection(list.navHoriJoyKey, vkEvent.key);
			if (dir != 0 && !mShowFocus)
			{
				mShowFocus = true;
				SetFocus(true);
			}
			else if (dir != 0)
			{
				SetFocus(false);
				MoveFocus(dir);
			}
			else if (IsKeyIn(list.actionKeys, vkEvent.key))
				mArmedKey = (int)vkEvent.key;
		}
		else if (mArmedKey == (int)vkEvent.key)
		{
			mArmedKey = -1;
			GameObject go = FocusedObject();
			if (go != null && list.onActionKeyPressed != null)
			{
				list.onActionKeyPressed(vkEvent.key, go);
				vkEvent.bLongPress = true;
			}
		}
	}

	/// <summary>showFocus highlights the focused object at once; otherwise the first nav key does.</summary>
	protected void RegisterNavigationList(NavigationList list, bool showFocus = false)
	{
		ClearNavigationList();
		mNavList = list;
		mShowFocus = showFocus;
		if (FocusedObject() == null)
			MoveFocus(1);
		SetFocus(true);
	}

	protected void ClearNavigationList()
	{
		SetFocus(false);
		mNavList = null;
		mArmedKey = -1;
	}

	static int NavDirection(EVirtualKey[] keys, EVirtualKey key)
	{
		// Even entries step back, odd entries step forward (DUp/DDown, LJoyUp/LJoyDown ...).
		int i = keys == null ? -1 : System.Array.IndexOf(keys, key);
		return i < 0 ? 0 : (i % 2 == 0 ? -1 : 1);
	}

	static bool IsKeyIn(EVirtualKey[] keys, EVirtualKey key)
	{
		return keys != null && System.Array.IndexOf(keys, key) >= 0;
	}

	GameObject FocusedObject()
	{
		GameObject[] objs = mNavList.objects;
		int i = mNavList.focusIndex;
		return i >= 0 && i < objs.Length && objs[i] != null && objs[i].activeInHierarchy ? objs[i] : null;
	}

	void MoveFocus(int dir)
	{
		int n = mNavList.objects.Length;
		for (int k = 0; k < n; ++k)
		{
			mNavList.focusIndex = ((mNavList.focusIndex + dir) % n + n) % n;
			if (FocusedObject() != null)
				break;
		}
		SetFocus(true);
	}

	void SetFocus(bool on)
	{
		if (mNavList == null || !mShowFocus)
			return;
		GameObject go = FocusedObject();
		if (go != null)
			go.SendMessage("OnHover", on, SendMessageOptions.DontRequireReceiver);
	}
}
