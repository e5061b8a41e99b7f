using System;
using System.Runtime.InteropServices;

/// <summary>
/// One unit type record of the native core: a UCivUnitTypeInfo followed by 32 int values.
/// </summary>
public class UCivUnitPrefab
{
    public const int kExtraValues = 32;

    public int index;
    public UCivUnitTypeInfo info;
    public int[] values = new int[kExtraValues];

    public UCivUnitPrefab(IntPtr ptr, int index)
    {
        this.index = index;
        info = TkReflection.PtrToStructure<UCivUnitTypeInfo>(ptr);
        Marshal.Copy(IntPtr.Add(ptr, Marshal.SizeOf(typeof(UCivUnitTypeInfo))), values, 0, kExtraValues);
    }
}
