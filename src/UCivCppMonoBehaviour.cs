using System;
using UnityEngine;

/// <summary>Base of the behaviours bound to a native core object.</summary>
public class UCivCppMonoBehaviour : MonoBehaviour
{
    protected IntPtr _cppPtr;

    public virtual long CppObjId()
    {
        return 0;
    }

    public virtual void CppBinding(IntPtr cppPtr)
    {
        _cppPtr = cppPtr;
    }

    public virtual void UCivGame_CppStaticInit()
    {
    }
}
