using UnityEngine;

/// <summary>A named switch (asset name) with its case names.</summary>
public class TkSwitch : ScriptableObject
{
    public delegate string SolveDelegate(Component comp, string switchName);

    public string[] cases;
}
