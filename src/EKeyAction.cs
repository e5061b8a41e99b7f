/// <summary>
/// Key action kinds, numbered Up = 0, QuickUp = 1, Hold = 2.
/// </summary>
public enum EKeyAction
{
    Up,
    QuickUp,
    Hold,
}
