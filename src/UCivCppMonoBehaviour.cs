using System;
using UnityEngine;

/// <summary>Base of the behaviours bound to a native core object.</summary>
public class UCivCppMonoBehaviour : MonoBehaviour
{
    public virtual long CppObjId()
    {
        return 0;
    }

    public virtual void CppBinding(IntPtr cppPtr)
    {
    }

    public virtual void UCivGame_CppStaticInit()
    {
    }
}
