using System.Runtime.InteropServices;

/// <summary>Native unit record (ints, in this order).</summary>
[StructLayout(LayoutKind.Sequential)]
public struct UCivUnitAttributes
{
    public int type;
    public int who;
    public int index;
    public int x;
    public int y;
    public int bits;
    public int carry;
    public int powerups;
    public int elite;
}
