/*
 * Copies a native memory block into a new managed T via Marshal.PtrToStructure.
 */
using System;
using System.Runtime.InteropServices;

public static class TkReflection
{
    public static T PtrToStructure<T>(IntPtr ptr)
    {
        return (T)Marshal.PtrToStructure(ptr, typeof(T));
    }
}
