/// <summary>Bit indices into UCivUnitAttributes.powerups.</summary>
public enum UCivPowerup
{
    Attack,
    Defense,
    Moves,
    COUNT,
}
