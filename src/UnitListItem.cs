using UnityEngine;

/// <summary>
/// A command button of the unit info panel. The last one made or pressed is the one the gamepad uses.
/// </summary>
public class UnitListItem : MonoBehaviour
{
	public static UnitListItem mInstance;

	public UCivUIEvent.UnitControlEvent controlEvent = UCivUIEvent.UnitControlEvent.Fortify;

	void Awake()
	{
		mInstance = this;
	}

	void OnClick()
	{
		mInstance = this;
		OnExecUnitControl(false);
	}

	/// <summary>Sends this command (or heal) for the selected unit.</summary>
	public void OnExecUnitControl(bool heal)
	{
		UCivUnit unit = UCivGameUI.instance.selectedUnit;
		if (unit)
			unit.SendUnitControlEvent(heal ? UCivUIEvent.UnitControlEvent.Heal : controlEvent);
	}
}
