using UnityEngine;

/// <summary>
/// One UIAchievementItem per achievement the core keeps, with its progress.
/// </summary>
public class UCivUIAchievementsView : UCivUIPlainView
{
	public GameObject grid;

	public override void Open()
	{
		base.Open();
		FillRows<UIAchievementItem>(grid, "AchievementItem", UCivAchievement.GetCount(), (row, i) =>
		{
			UCivAchievement.Info a = UCivAchievement.GetInfo(i);
			row.SetInfo(a.name, a.description, a.iconName, a.currentValue, a.totalValue);
		});
	}
}
