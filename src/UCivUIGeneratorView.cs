using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map generator view; each UISlideOption in it sets the state of the variator it is named after.
/// </summary>
public class UCivUIGeneratorView : UCivUIBaseView
{
    public Dictionary<string, int> variatorStates = new Dictionary<string, int>();

    public void setVariatorState(string name, int state)
    {
        variatorStates[name] = state;
        Tk.Log("Variator " + name + " = " + state);
    }
}
