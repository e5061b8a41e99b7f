using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The new-game view (StartGameView); each UISlideOption in it sets the state of the variator it is named after,
/// and its start button hands the states to the core, which makes the new game and begins it.
/// </summary>
public class UCivUIGeneratorView : UCivUIPlainView
{
    public Dictionary<string, int> variatorStates = new Dictionary<string, int>();
    public GameObject startButton;

    public void setVariatorState(string name, int state)
    {
        variatorStates[name] = state;
        Tk.Log("Variator " + name + " = " + state);
    }

    public override void Init(GameObject panel)
    {
        base.Init(panel);
        UCivGameUI.instance.AddClickListener(startButton, OnStartGame);
    }

    /// <summary>A selector not yet touched stands at its first option.</summary>
    int State(string name)
    {
        int state;
        variatorStates.TryGetValue(name, out state);
        return state;
    }

    void OnStartGame(GameObject go)
    {
        Close();
        UCivGameUI.instance.cpp.SetGameMapInfo(0, string.Empty, false);
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.NewGame,
            State("Civ"), State("Difficulty"), State("MapSize"), State("Players"));
        UCivGameUI.instance.ActiveHowToWinButton(false);
    }
}
