using System.Runtime.InteropServices;

/// <summary>Native per-turn record of a unit type (ints, in this order).</summary>
[StructLayout(LayoutKind.Sequential)]
public struct UCivUnitTypeInfoRealTime
{
    public int cost;
    public int turns;
    public int available;
}
