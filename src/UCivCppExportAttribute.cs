using System;

/// <summary>Marks a method the native core calls back.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class UCivCppExportAttribute : Attribute
{
}
