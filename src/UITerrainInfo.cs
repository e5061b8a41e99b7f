using System;
using UnityEngine;

/// <summary>
/// The terrain panel of a long-pressed tile: shown while the press lasts, then for showTime seconds.
/// </summary>
public class UITerrainInfo : MonoBehaviour
{
	public GameObject terrainLabel;
	/// <summary>Food, resource, science, gold, culture, trade of the tile (UCivCityControl.TileResInfo).</summary>
	public UILabel[] resLabels;

	[NonSerialized] public float showTime;
	[NonSerialized] public bool isPressed;

	public void Open()
	{
		showTime = 0;
		gameObject.SetActive(true);
	}

	public void UpdateInfo(UCivTileInteraction tile)
	{
		int[] res = UCivGameUI.instance.control.TileResInfo;
		for (int i = 0; i < resLabels.Length && i < res.Length; ++i)
			resLabels[i].text = res[i].ToString();
	}

	void Update()
	{
		if (isPressed || showTime <= 0)
			return;
		showTime -= Time.deltaTime;
		if (showTime <= 0)
			gameObject.SetActive(false);
	}
}
