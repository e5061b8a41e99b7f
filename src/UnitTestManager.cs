using UnityEngine;

/// <summary>
/// Scene-0 root object for developer tests: outside distribution builds, in game, buttons run
/// the native test hooks.
/// </summary>
public class UnitTestManager : MonoBehaviour
{
    public static UnitTestManager instance;

    public int objectiveIndex = 0;
    public int objectiveInterval = 1;

    void Awake()
    {
        instance = this;
    }

    void OnGUI()
    {
        if (UCivGame.distributionBuild || !UCivGame.inGame)
        {
            return;
        }
        UCivGame.CppMethods cpp = UCivGame.instance.cpp;
        if (GUI.Button(new Rect(10, 10, 200, 30), "Line Up Units"))
        {
            cpp.TestLineUpUnits();
        }
        if (GUI.Button(new Rect(10, 45, 200, 30), "Map Generation"))
        {
            cpp.TestMapGeneration();
        }
        if (GUI.Button(new Rect(10, 80, 200, 30), "Objective Start Turn"))
        {
            cpp.TestObjectiveStartTurn(objectiveIndex, cpp.GetCurrentTurn(), objectiveInterval);
        }
    }
}
