using UnityEngine;

/// <summary>
/// Overlay with an event's poster (name, start and end) or, after an event game, its result (score, new
/// record, rank). OK closes it; after a result the game ends and the live events open again.
/// </summary>
public class UCivUIResultView : UCivUIBaseView
{
	public UILabel kindLabel;
	public UILabel nameLabel;
	public GameObject poster;
	public UILabel startLabel;
	public UILabel endLabel;
	public GameObject result;
	public UILabel scoreLabel;
	public GameObject newRecord;
	public UILabel rankLabel;
	public GameObject okButton;

	bool mGameOver;

	public override void Init(GameObject panel)
	{
		base.Init(panel);
		UCivGameUI.instance.AddClickListener(okButton, OnOK);
	}

	public void Show(UCivGameUI.PosterInfo info, bool isTournament, bool showScore, bool isNewRecord, int rank)
	{
		mGameOver = showScore;
		kindLabel.text = UCivGame.LocalizeText(isTournament ? "Tournament" : "Challenge");
		nameLabel.text = info.name;
		poster.SetActive(!showScore);
		startLabel.text = info.startTime;
		endLabel.text = info.endTime;
		result.SetActive(showScore);
		scoreLabel.text = info.score.ToString();
		newRecord.SetActive(isNewRecord);
		rankLabel.text = rank > 0 ? rank.ToString() : string.Empty;
	}

	void OnOK(GameObject go)
	{
		Close();
		if (mGameOver)
		{
			UCivGame.EnterLiveEvents();
			UCivGame.instance.OnEndGame();
		}
	}
}
