using System.Runtime.InteropServices;

/// <summary>Native static record of a unit type (ints, in this order).</summary>
[StructLayout(LayoutKind.Sequential)]
public struct UCivUnitTypeInfo
{
    public int type;
    public int moves;
}
