using System;
using System.Runtime.InteropServices;

/// <summary>A native array handed to C#: data points at count elements of T.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct UCiv_CppToCsArray<T> where T : struct
{
    public IntPtr data;
    public int count;

    public T[] ToCsArray()
    {
        T[] r = new T[count];
        int size = Marshal.SizeOf(typeof(T));
        for (int i = 0; i < r.Length; ++i)
        {
            r[i] = Marshal.PtrToStructure<T>(data + i * size);
        }
        return r;
    }
}
