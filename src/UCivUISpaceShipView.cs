using UnityEngine;

/// <summary>
/// The space project panel: the core's spaceship data, opened over the game view when it arrives.
/// </summary>
public class UCivUISpaceShipView : UCivUIBaseView
{
	public UILabel titleLabel;
	public UILabel etaLabel;
	public UILabel powerLabel;
	public UILabel weightLabel;
	public UILabel travelTimeLabel;
	public UILabel colonistsLabel;
	public UILabel progressLabel;
	public UISlider progressBar;
	/// <summary>Built count of each part, by part index.</summary>
	public UILabel[] partLabels;
	public GameObject launchIndicator;
	public GameObject closeButton;

	public override void Init(GameObject panel)
	{
		base.Init(panel);
		UCivGameUI.instance.AddClickListener(closeButton, OnClose);
	}

	/// <summary>progress below 0 means no project is running.</summary>
	public void UpdateSSData(int[] numPart, string title, string etaText, string powerText, string weightText, string travelTimeText, string colonistsText, string progressText, float progress, bool canLaunch)
	{
		titleLabel.text = title;
		etaLabel.text = etaText;
		powerLabel.text = powerText;
		weightLabel.text = weightText;
		travelTimeLabel.text = travelTimeText;
		colonistsLabel.text = colonistsText;
		progressLabel.text = progressText;
		progressBar.value = Mathf.Clamp01(progress);
		for (int i = 0; i < partLabels.Length; ++i)
			partLabels[i].text = (i < numPart.Length ? numPart[i] : 0).ToString();
		NGUITools.SetActive(launchIndicator, canLaunch);
		if (!gameObject.activeSelf)
			UCivGameUI.instance.ToggleView("SpaceShipView", true);
	}

	void OnClose(GameObject go)
	{
		Close();
	}
}
