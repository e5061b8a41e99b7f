/*
 * Wraps one unmanaged pointer: Create copies a C# string into COM task memory as UTF-8, and
 * ToCsStringAndDelete reads it back, frees it and zeroes the pointer.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>A malloc'ed UTF-8 char* shared with the native core.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct UCiv_CppString
{
    public IntPtr str;

    public static UCiv_CppString Create(string s)
    {
        UCiv_CppString r;
        // null becomes an empty string, never a zero pointer.
        r.str = Marshal.StringToCoTaskMemUTF8(s ?? string.Empty);
        return r;
    }

    public string ToCsStringAndDelete()
    {
        string s = Marshal.PtrToStringUTF8(str);
        Marshal.FreeCoTaskMem(str);
        str = IntPtr.Zero;
        return s;
    }
}
