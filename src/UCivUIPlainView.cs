using System;
using UnityEngine;

/// <summary>
/// A view opened by name that holds no more than its rows (or nothing, as TechTreeView and HowToWinView):
/// the return button closes it and goes back to the view it came from, which an overlay never left.
/// </summary>
public class UCivUIPlainView : UCivUIBaseView
{
	public override void Open()
	{
		base.Open();
		UCivGameUI.instance.SetReturnButton(true, OnReturn);
	}

	public override void Close()
	{
		base.Close();
		UCivGameUI.instance.SetReturnButton(false, OnReturn);
	}

	protected virtual void OnReturn(GameObject go)
	{
		Close();
		if (lastView != UCivGameUI.instance.m_sCurrentView)
			UCivGameUI.instance.SwitchPanel(lastView);
	}

	/// <summary>Replaces grid's children by count rows of the named prefab (named prefab + index), each filled by fill.</summary>
	protected void FillRows<T>(GameObject grid, string prefab, int count, Action<T, int> fill) where T : Component
	{
		UI.DestroyChildren(grid);
		for (int i = 0; i < count; ++i)
		{
			GameObject go = UCivGameUI.LoadUIObject(prefab);
			go.name = prefab + i;
			Tk.SetParent(go, grid);
			fill(go.GetComponent<T>(), i);
		}
		grid.GetComponent<UIGrid>().Reposition();
	}
}
