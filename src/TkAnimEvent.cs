/// <summary>One animation event of a TkAnimEventHelper: the Resources path of the action prefab it spawns.</summary>
[System.Serializable]
public class TkAnimEvent
{
    public string actionPath;
}
