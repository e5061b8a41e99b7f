using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The player's medals (Trophy): the "medals" of the event history that UCivNetwork fetches for the signed-in
/// player, one "event: medal" line each.
/// </summary>
public class UCivUIMedalsView : UCivUIPlainView
{
	public UILabel medalsLabel;

	public override void Open()
	{
		base.Open();
		medalsLabel.text = string.Empty;
		UCivGame.instance.network.ProcessHistoryData(OnEventData);
	}

	void OnEventData(string eventText)
	{
		if (eventText == null)
			return;
		JsonData medals = JsonMapper.ToObject(eventText)["general"]["medals"];
		List<string> lines = new List<string>();
		foreach (string id in medals.Keys)
			lines.Add(id + ": " + (string)medals[id]);
		medalsLabel.text = string.Join("\n", lines.ToArray());
	}
}
