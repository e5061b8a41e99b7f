using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unit info panel of the selected unit; previous/next step through the human units on its tile.
/// </summary>
public class UnitListGrid : MonoBehaviour
{
	public GameObject currentUnitPanel;
	public UILabel unitNameLabel;
	public GameObject prevButton;
	public GameObject nextButton;

	void Start()
	{
		UCivGameUI.instance.AddClickListener(prevButton, OnSelectPrevUnit);
		UCivGameUI.instance.AddClickListener(nextButton, OnSelectNextUnit);
	}

	/// <summary>Shows the panel for unit; null hides it.</summary>
	public void ShowUnit(UCivUnit unit)
	{
		NGUITools.SetActive(currentUnitPanel, unit != null);
		if (unit)
			unitNameLabel.text = UCivGame.LocalizeText(unit.type.ToString());
	}

	public void OnSelectPrevUnit(GameObject go)
	{
		Step(-1);
	}

	public void OnSelectNextUnit(GameObject go)
	{
		Step(1);
	}

	void Step(int dir)
	{
		UCivUnit selected = UCivGameUI.instance.selectedUnit;
		if (!selected)
			return;
		List<UCivUnit> units = new List<UCivUnit>();
		for (int i = 0; i < UCivUnit.allUnits.GetLength(1); ++i)
		{
			UCivUnit u = UCivUnit.allUnits[(int)UCivCivType.HUMAN, i];
			if (u && u.pos.x == selected.pos.x && u.pos.y == selected.pos.y)
				units.Add(u);
		}
		int n = units.Count;
		if (n < 2)
			return;
		UCivGameUI.instance.unitSelectScheme = UCivGameUI.EUnitSelectScheme.NoCameraChange;
		UCivGameUI.instance.SelectUnit(units[(units.IndexOf(selected) + dir + n) % n]);
	}
}
