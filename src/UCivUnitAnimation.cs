/// <summary>Native special animation codes (PlaySpecialAnimation).</summary>
public enum UCivUnitAnimation
{
    uaFOUNDCITY,
    uaPROMOTED,
    uaSURRENDER,
    uaFLOURISH,
    uaHEAL,
}
