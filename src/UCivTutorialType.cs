/// <summary>
/// Tutorial kinds numbered by declaration order: UT_USE_MAP 0, UT_ALERT_TILE 1.
/// </summary>
public enum UCivTutorialType
{
    UT_USE_MAP,
    UT_ALERT_TILE,
}
