/*
 * Holds the unit-in-city offset and rotation, loaded on first use from the Resources asset
 * TerrainSetting and cached in a static field. If no such asset exists, an in-memory instance with
 * the field defaults is made instead.
 */
using UnityEngine;

/// <summary>
/// Map layout settings (Resources/TerrainSetting); defaults when the asset is missing.
/// </summary>
public class TerrainSetting : ScriptableObject
{
    public Vector3 unitInCityOffset = new Vector3(0.7f, 0f, -0.7f);
    public Vector3 unitInCityRotation = new Vector3(0f, 180f, 0f);

    static TerrainSetting sInstance;
    public static TerrainSetting instance
    {
        get
        {
            // Unity's bool test treats a destroyed instance as missing too, so it is loaded again.
            if (!sInstance)
            {
                sInstance = Resources.Load("TerrainSetting", typeof(TerrainSetting)) as TerrainSetting;
                if (!sInstance)
                {
                    sInstance = ScriptableObject.CreateInstance<TerrainSetting>();
                }
            }
            return sInstance;
        }
    }
}
