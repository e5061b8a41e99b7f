using System.Runtime.InteropServices;

/// <summary>Native per-turn record of a unit type.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct UCivUnitTypeInfoRealTime
{
    public int available;
}
