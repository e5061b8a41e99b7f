/// <summary>How a spawned action is placed: in the helper object's space or in world space.</summary>
[System.Serializable]
public class Positioning
{
    public enum Space
    {
        _Default,
        ObjectSpace,
        WorldSpace,
    }

    public Space position;
    public Space rotation;
}
