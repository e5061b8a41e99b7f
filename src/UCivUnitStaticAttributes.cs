using UnityEngine;

/// <summary>
/// Display settings of a unit type (Resources/Units/&lt;Type&gt;_attributes).
/// </summary>
public class UCivUnitStaticAttributes : ScriptableObject
{
    public Vector3 offsetOnMap;
    public Vector3 offsetInCombat;
    public bool applyUnitInCityOffset;
    public bool applyUnitInCityRotation;
}
