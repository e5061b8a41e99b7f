using System;
using UnityEngine;

/// <summary>Inspector: picks the name of an object of the given type.</summary>
public class TkObjectNameFieldAttribute : PropertyAttribute
{
    public Type type;

    public TkObjectNameFieldAttribute(Type type)
    {
        this.type = type;
    }
}
