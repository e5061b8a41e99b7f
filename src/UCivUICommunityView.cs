using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The community (live events) view: a tab per kind of event, each with one card per downloaded event
/// (challenges also those of the history), the global or friends leaderboard of the shown kind and the
/// player's own rank.
/// </summary>
public class UCivUICommunityView : UCivUIBaseView
{
	public float springStrength = 8f;
	/// <summary>Tournaments, then challenges; each tab's content holds the card list at the same index.</summary>
	public UIPanelTab[] tabs;
	public GameObject[] cardLists;
	public float cardSpacing = 120f;
	/// <summary>How many challenges the player has finished.</summary>
	public UILabel historyLabel;
	public UIReusableTable board;
	public UISimpleScrollBar scrollBar;
	public GameObject globalButton;
	public GameObject friendsButton;
	/// <summary>Rows asked of the global leaderboard.</summary>
	public int boardSize = 50;

	class ServerTime
	{
		public string time;
	}

	class Participants
	{
		public int participants;
	}

	UCivNetwork mNetwork;
	UIChallengeLeaderboardItem mOwnRank;
	UILeaderboard.Entry[] mRows = new UILeaderboard.Entry[0];
	int mTab;
	bool mFriends;
	DateTime mNow;

	public override void Init(GameObject panel)
	{
		base.Init(panel);
		mNetwork = UCivGame.instance.network;
		// The core reports the player's friends once; the friends leaderboard asks for them.
		mNetwork.cpp.UpdateFriendIDList(0);
		for (int i = 0; i < tabs.Length; ++i)
			UCivGameUI.instance.AddClickListener(tabs[i].gameObject, OnTab);
		UCivGameUI.instance.AddClickListener(globalButton, OnBoardButton);
		UCivGameUI.instance.AddClickListener(friendsButton, OnBoardButton);
		UCivGameUI.instance.AddDragListener(board.gameObject, OnDragBoard);
		board.cellsArray = new GameObject[board.cellsCount];
		for (int i = 0; i < board.cellsCount; ++i)
			board.cellsArray[i] = Row(board.gameObject, "Row" + i);
		board.SetCellInfo = SetCell;
		board.InitPosition();
		mOwnRank = Row(board.transform.parent.gameObject, "Own").GetComponent<UIChallengeLeaderboardItem>();
		mOwnRank.transform.localPosition = board.transform.localPosition + new Vector3(0, board.startY - board.marginY, 0);
	}

	static GameObject Row(GameObject parent, string name)
	{
		GameObject go = UCivGameUI.LoadUIObject("LeaderboardItem");
		go.name = name;
		Tk.SetParent(go, parent);
		go.SetActive(false);
		return go;
	}

	public override void Open()
	{
		base.Open();
		UCivGameUI.instance.SetReturnButton(true, OnReturn);
		UCivGameUI.instance.SetBG(true, UCivGameUI.BGList.MenuBG);
		// The cards wait for the server's time, which their remaining time counts from.
		mNetwork.ProcessCurrentServerTime(OnServerTime);
		mNetwork.GetChallengeHistoryData(OnHistory);
	}

	public override void Close()
	{
		base.Close();
		UCivGameUI.instance.SetReturnButton(false, OnReturn);
		UCivGameUI.instance.SetBG(false, UCivGameUI.BGList.MenuBG);
	}

	void OnReturn(GameObject go)
	{
		Close();
		UCivGameUI.instance.SwitchPanel("MainMenuView");
	}

	void OnServerTime(string text)
	{
		ServerTime t;
		if (TkJson.Decode(out t, text))
			mNow = DateTime.Parse(t.time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
		ShowTab(mTab);
	}

	void OnHistory()
	{
		if (mTab == 1)
			FillCards();
	}

	void OnTab(GameObject go)
	{
		ShowTab(Array.IndexOf(tabs, go.GetComponent<UIPanelTab>()));
	}

	void ShowTab(int tab)
	{
		mTab = tab;
		for (int i = 0; i < tabs.Length; ++i)
			tabs[i].SetInfo(i == tab, i == tab ? 3 : 2, true);
		FillCards();
		AskBoards();
	}

	/// <summary>One card per event folder of the shown kind whose package is whole.</summary>
	void FillCards()
	{
		bool isTournament = mTab == 0;
		string dir = isTournament ? UCivNetwork.TournamentDataDir : UCivNetwork.ChallengeDataDir;
		GameObject list = cardLists[mTab];
		foreach (Transform t in list.transform)
			t.gameObject.SetActive(false);
		string[] paths = Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0];
		Array.Sort(paths, StringComparer.Ordinal);
		int n = 0;
		foreach (string path in paths)
		{
			string id = Path.GetFileName(path);
			UCivGameUI.PosterInfo info = UCivGameUI.instance.GetPosterInfo(dir, id, true);
			if (info == null)
				continue;
			Transform t = list.transform.Find(id);
			UIChallengeItem card = t ? t.GetComponent<UIChallengeItem>() : NewCard(list, id);
			card.gameObject.SetActive(true);
			card.transform.localPosition = new Vector3(0, -cardSpacing * n++, 0);
			card.mapID = id;
			card.description = info.description;
			card.rule = info.rule;
			card.smallNameLabel.text = info.name;
			card.largeNameLabel.text = info.name;
			card.largeDescLabel.text = info.description;
			card.largeRuleLabel.text = info.rule;
			card.remainingTimeLabel.text = Remaining(info.endTime);
			int score;
			bool played = isTournament ? mNetwork.GetTournamentScore(id, out score) : mNetwork.GetChallengeScore(id, out score);
			card.scoreLabel.text = played ? score.ToString() : string.Empty;
			int stars = played ? Stars(path, score) : 0;
			for (int i = 0; i < card.lightStar.Length; ++i)
				card.lightStar[i].SetActive(i < stars);
			bool finished = !isTournament && mNetwork.IsInChallengeHistory(id);
			card.normalBG.SetActive(!finished);
			card.highlightBG.SetActive(finished);
			mNetwork.ProcessParticipantNumber(id, isTournament, OnParticipants, card.participantsLabel);
		}
		historyLabel.text = mNetwork.GetHistoryChallengeCount().ToString();
	}

	UIChallengeItem NewCard(GameObject list, string id)
	{
		GameObject go = UCivGameUI.LoadUIObject("ChallengeItem");
		go.name = id;
		Tk.SetParent(go, list);
		UCivGameUI.instance.AddClickListener(go, OnCard);
		UCivGameUI.instance.AddClickListener(go.transform.Find("Large/Play").gameObject, OnPlay);
		return go.GetComponent<UIChallengeItem>();
	}

	string Remaining(string end)
	{
		DateTime e;
		if (mNow == DateTime.MinValue || !DateTime.TryParse(end, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out e))
			return string.Empty;
		TimeSpan left = e - mNow;
		return left.Ticks > 0 ? string.Format("{0}d {1}h", left.Days, left.Hours) : UCivGame.LocalizeText("Ended");
	}

	/// <summary>The stars a score earns by the package's own thresholds (its CivGame.civscen "stars=" line).</summary>
	static int Stars(string path, int score)
	{
		int stars = 0;
		foreach (string line in File.ReadAllLines(path + "/CivGame.civscen"))
		{
			if (line.StartsWith("stars="))
			{
				foreach (string s in line.Substring(6).Split(','))
				{
					if (score >= int.Parse(s))
						++stars;
				}
			}
		}
		return stars;
	}

	void OnParticipants(string text, UILabel label)
	{
		Participants p;
		if (TkJson.Decode(out p, text))
			label.text = p.participants.ToString();
	}

	void OnCard(GameObject go)
	{
		UIResizableItem item = go.GetComponent<UIResizableItem>();
		item.Resize(!item.currentState);
	}

	/// <summary>Plays the card's event: the core is told the map, the event's save is checked, and its game loads.</summary>
	void OnPlay(GameObject go)
	{
		UIChallengeItem card = NGUITools.FindInParents<UIChallengeItem>(go);
		bool isTournament = mTab == 0;
		MapMode mode = isTournament ? MapMode.Tournament : MapMode.Challenge;
		UCivGame.instance.mapMode = mode;
		UCivGame.instance.selectedMapID = card.mapID;
		UCivGameUI.instance.cpp.SetGameMapInfo((int)mode, card.mapID, true);
		mNetwork.CheckSaveFile((isTournament ? UCivNetwork.TournamentDataDir : UCivNetwork.ChallengeDataDir) + card.mapID + "/", card.mapID);
		UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 0);
	}

	void OnBoardButton(GameObject go)
	{
		mFriends = go == friendsButton;
		AskBoards();
	}

	void AskBoards()
	{
		bool isTournament = mTab == 0;
		bool friends = mFriends;
		ShowRows(null);
		mOwnRank.gameObject.SetActive(false);
		// An answer for a tab or board no longer shown is dropped.
		Action<string, bool, UILeaderboard.LeaderboardType> onBoard = (text, t, type) =>
		{
			if (t == (mTab == 0) && friends == mFriends)
				ShowRows(text);
		};
		if (friends)
			mNetwork.ProcessFriendsLeaderboardData(onBoard, isTournament, UILeaderboard.LeaderboardType.Full);
		else
			mNetwork.ProcessGlobalLeaderboardData(onBoard, isTournament, UILeaderboard.LeaderboardType.Full, 1, boardSize);
		mNetwork.ProcessPlayerRank(OnOwnRank, isTournament, UILeaderboard.LeaderboardType.Brief);
	}

	void OnOwnRank(string text, bool isTournament, UILeaderboard.LeaderboardType type)
	{
		UILeaderboard.Entry own;
		if (isTournament != (mTab == 0) || !TkJson.Decode(out own, text) || own.rank <= 0)
			return;
		mOwnRank.gameObject.SetActive(true);
		own.player_id = UCivNetwork.GetPlayerID();
		SetRow(mOwnRank, own, isTournament);
	}

	void ShowRows(string text)
	{
		UILeaderboard.Page page;
		mRows = TkJson.Decode(out page, text) && page.entries != null ? page.entries : new UILeaderboard.Entry[0];
		board.indexMax = Mathf.Max(0, mRows.Length - board.cellsCount);
		board.transform.localPosition = new Vector3(board.transform.localPosition.x, board.parentStartY, 0);
		board.InitPosition();
		for (int i = 0; i < board.cellsCount; ++i)
			SetCell(i, i);
		scrollBar.SetValue(mRows.Length, 0);
	}

	/// <summary>The reusable table's cell index shows row; cells past the last row are hidden.</summary>
	void SetCell(int index, int row)
	{
		GameObject cell = board.cellsArray[index];
		cell.SetActive(row < mRows.Length);
		if (row < mRows.Length)
			SetRow(cell.GetComponent<UIChallengeLeaderboardItem>(), mRows[row], mTab == 0);
	}

	void SetRow(UIChallengeLeaderboardItem item, UILeaderboard.Entry e, bool isTournament)
	{
		bool self = e.player_id == UCivNetwork.GetPlayerID();
		string name = self ? UCivNetwork.GetRecentPlayerAlias() : mNetwork.cpp.GetFriendAliasFromID(0, e.player_id);
		if (string.IsNullOrEmpty(name))
			name = UCivNetwork.GetSubStringOfPlayerID(e.player_id);
		item.SetItemContent(e.rank.ToString(), name, e.score.ToString(), (isTournament ? e.turns : e.count).ToString(), self, false);
	}

	/// <summary>Dragging the board scrolls its rows, within the rows there are; the table refills the cells that come into view.</summary>
	void OnDragBoard(GameObject go, Vector2 delta)
	{
		Vector3 pos = board.transform.localPosition;
		float top = board.parentStartY;
		pos.y = Mathf.Clamp(pos.y + delta.y, top, top - board.marginY * board.indexMax);
		board.transform.localPosition = pos;
		scrollBar.SetValue(mRows.Length, (int)((pos.y - top) / -board.marginY));
	}

	/// <summary>
	/// Springs the list so that an expanded challenge item sits at the top of its scroll view.
	/// </summary>
	public void ResetChallengeItemPos(GameObject item)
	{
		UIScrollView scroll = NGUITools.FindInParents<UIScrollView>(item);
		if (scroll == null || scroll.panel == null)
		{
			return;
		}
		Transform panelTrans = scroll.panel.cachedTransform;
		Vector3[] corners = scroll.panel.worldCorners;
		Vector3 top = panelTrans.InverseTransformPoint((corners[1] + corners[2]) * 0.5f);
		Vector3 pos = panelTrans.InverseTransformPoint(item.transform.position);
		SpringPanel.Begin(scroll.panel.cachedGameObject,
			panelTrans.localPosition - new Vector3(0f, pos.y - top.y, 0f), springStrength);
	}
}
