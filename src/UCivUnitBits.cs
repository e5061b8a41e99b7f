/// <summary>Flag masks of UCivUnitAttributes.bits.</summary>
public enum UCivUnitBits
{
    bFORTIFY = 1,
    bSENTRY = 2,
}
