/// <summary>
/// One gamepad event: a press (bDown, !bLongPress), the hold threshold reached (bDown, bLongPress),
/// a release (!bDown, bLongPress = the hold threshold was reached), or a stick value in amount.
/// </summary>
public class VirtualKeyEvent
{
    public EVirtualKey key;
    public bool bDown;
    public bool bLongPress;
    public float amount;

    public bool Triggered(KeySetting setting)
    {
        if (setting == null || setting.key != key)
        {
            return false;
        }
        switch (setting.action)
        {
            case EKeyAction.Up:
                return !bDown;
            case EKeyAction.QuickUp:
                return !bDown && !bLongPress;
            default:
                return bDown && bLongPress;
        }
    }
}
