/// <summary>UI command codes sent to the native core.</summary>
public class UCivUIEvent
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, so ActiveUnit is 0 and EndTurn 7.
    /// </summary>
    public enum GameViewEvent
    {
        ActiveUnit, EnterCityControl, CityReport, HowToWin, GoDiplomacy, ChangeGovernment, GetInfoItemState, EndTurn,
    }

    public enum MainMenuEvent
    {
        LoadGame, EnterLoadView, NewGame,
    }

    public enum SettingEvent
    {
        BackToMainMenu, EnterSaveView, EnterLoadView, SaveGame,
    }

    /// <summary>
    /// Carried as a[1] of a CppSendUnitControlEvent request and handed to the unit in
    /// UCivThreadUtil.Dispatch.
    /// </summary>
    public enum UnitControlEvent
    {
        Fortify, Sentry, Heal, Skip, Disband,
    }
}
