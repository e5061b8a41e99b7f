/*
 * Sets one colour property on every material of every renderer under root, inactive ones included,
 * through Renderer.materials, which gives per-renderer material copies.
 */
using UnityEngine;

public static class TkMaterial
{
    public static void SetPropertyRecursively(GameObject root, string property, Color value)
    {
        foreach (Renderer r in root.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material m in r.materials)
            {
                m.SetColor(property, value);
            }
        }
    }
}
