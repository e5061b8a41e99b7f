/*
 * Empty PropertyAttribute that marks UIAdaptor's per-device position and scale fields.
 */
using System;
using u3d_std;
using UnityEngine;

[Serializable]
public class UIAdaptorAttribute : PropertyAttribute
{
}
