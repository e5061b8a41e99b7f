/// <summary>A gamepad binding: a key and the action on it that triggers.</summary>
[System.Serializable]
public class KeySetting
{
    public EVirtualKey key;
    public EKeyAction action;
}
