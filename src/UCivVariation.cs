using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Variant parts of a unit model: one part set per civ and a list of alternative weapons.
/// </summary>
public class UCivVariation : MonoBehaviour
{
    [Serializable]
    public class CivAvatar
    {
        public List<GameObject> parts = new List<GameObject>();
    }

    public CivAvatar[] civBasedAvatars;
    public List<GameObject> weapons;
}
