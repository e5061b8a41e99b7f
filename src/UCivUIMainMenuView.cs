/*
 * Runs the main menu. After a short delay it records where the button group and bottom bars rest,
 * wires each button to a handler, and may open the rate prompt. Open shows a random advisor, sets
 * the mute sprites from saved settings, picks one of two button layouts depending on whether a
 * continue button can be shown, and registers controller navigation over the buttons. Most
 * handlers close the menu and switch views; PlayClose slides the groups out before opening the
 * next view, and PlayOpen slides them back. A Google submenu shows login or logout based on the
 * connection state reported by the Java side.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class UCivUIMainMenuView : UCivUIBaseView
{
	/// <summary>
	/// Seconds the version tip stays up, counted from the start of its fade-in.
	/// </summary>
	const float displayTime = 6;

	public static UCivUIMainMenuView instance;

    [SerializeField]
    GameObject m_googleIcon;
	
	public GameObject startGameButton;
	public GameObject loadGameButton;
	public GameObject communityButton;

	public GameObject startGameButton2;
	public GameObject loadGameButton2;
	public GameObject communityButton2;

	public GameObject storeButton;
	public GameObject facebookButton;
	public GameObject trophyButton;
	public GameObject civilopediaButton;
	public GameObject toggleMusicButton;
	public GameObject toggleSoundButton;
	public GameObject disableMusicSprite;
	public GameObject disableSoundSprite;
	public GameObject moreGamesButton;
	public GameObject continueButton;
	public GameObject creditsButton;
	public GameObject versionTip;
	
	/// <summary>
	/// Set while the version tip coroutine runs, so repeated taps don't start overlapping fades.
	/// </summary>
	bool bShowingTip = false;
	
	public GameObject mLayerou1;
	public GameObject mLayerou2;
	
	public GameObject buttonGroup;
	public GameObject leftBottom;
	public GameObject rightBottom;
	
	/// <summary>
	/// Open and closed positions of the sliding groups, filled in by Delay; until then they keep
	/// the default zero vector.
	/// </summary>
	Vector3 buttonGroupOpen;
	Vector3 buttonGroupClose;
	Vector3 characterOpen;
	Vector3 characterClose;
	Vector3 leftBottomOpen;
	Vector3 leftBottomClose;
	Vector3 rightBottomOpen;
	Vector3 rightBottomClose;
    
    public bool bShowGoogleMenu = false;
    bool bGoogleLogin = false;
    [SerializeField]
    GameObject m_googleMenuRoot;
    [SerializeField]
    GameObject m_googleLogin;
    [SerializeField]
    GameObject m_googleLogout;

	void Awake()
	{
		instance = this;

		// The more-games button is shown only on iPhone or in the editor.
		NGUITools.SetActive(moreGamesButton, Application.platform == RuntimePlatform.IPhonePlayer || Application.isEditor);

        // Test if google console is supported
        bool bGoogleService = false;
        // On Android, asks the native activity class through a static Java call whether Google
        // Play services are available.
        if (Application.platform == RuntimePlatform.Android)
        using (AndroidJavaClass playerClass = new AndroidJavaClass(UCivGame.androidPackageName + ".UnityPlayerNativeActivity"))
        {
            bGoogleService = playerClass.CallStatic<bool>("IsGooglePlayServiceAvailable");
        }
        bGoogleService = true;

        NGUITools.SetActive(m_googleIcon, bGoogleService || Application.isEditor);

        // Applies the starting bShowGoogleMenu value to the Google submenu.
        UpdateGoogleMenu();
    }
	
	void Start()
	{
		// Button handlers and slide positions are set 0.7 s after Start, so PlayOpen and PlayClose
		// depend on this delay having passed.
		StartCoroutine(Delay(0.7f));
	}
	
	public IEnumerator Delay(float time)
	{
		yield return new WaitForSeconds(time);
		
		buttonGroupOpen = buttonGroup.transform.localPosition;
		// Closed positions: the button group moves 600 units to the right and the bottom bars 300
		// units down, so a group resting at (100,0,0) closes to (700,0,0).
		buttonGroupClose = buttonGroupOpen + new Vector3(600,0,0);						
		leftBottomOpen = leftBottom.transform.localPosition;
		leftBottomClose = leftBottomOpen + new Vector3(0,-300,0);		
		rightBottomOpen = rightBottom.transform.localPosition;
		rightBottomClose = rightBottomOpen + new Vector3(0,-300,0);

		InitDelegate();

		// A nonzero saved flag reopens the rate-game prompt.
		if (PlayerPrefs.GetInt("bCivRevRateThisGame", 0) != 0)
		{
			UCivGame.instance.SetRateCame(false);
			UCivGame.instance.OpenRateGame();
		}
	}
	
	public override void Init(GameObject panel)
	{
		base.Init(panel);
	}
	
	void InitDelegate()
	{
		// A missing button is only logged; the listener is still added with the null reference.
		if (startGameButton == null)
			Tk.Log("StartGameButton is null!");
		UCivGameUI.instance.AddClickListener(startGameButton, OnStart);
		UCivGameUI.instance.AddClickListener(startGameButton2, OnStart);
		
		UCivGameUI.instance.AddClickListener(loadGameButton, OnLoadGame);
		UCivGameUI.instance.AddClickListener(loadGameButton2, OnLoadGame);
		
		if (communityButton == null)
			Tk.Log("communityButton is null!");
		UCivGameUI.instance.AddClickListener(communityButton, OnCommunity);
		UCivGameUI.instance.AddClickListener(communityButton2, OnCommunity);
		
		if (storeButton == null)
			Tk.Log("storeButton is null!");
		UCivGameUI.instance.AddClickListener(storeButton, OnStore);
		
		if (trophyButton == null)
			Tk.Log("trophyButton is null!");
		UCivGameUI.instance.AddClickListener(trophyButton, OnTrophy);
		
		if (civilopediaButton == null)
			Tk.Log("civilopediaButton is null!");
		UCivGameUI.instance.AddClickListener(civilopediaButton, OnCivilopedia);
		
		if (creditsButton == null)
			Tk.Log("creditsButton is null!");
		UCivGameUI.instance.AddClickListener(creditsButton, OnCredits);
		
		UCivGameUI.instance.AddClickListener(toggleMusicButton, OnToggleMusic);
		UCivGameUI.instance.AddClickListener(toggleSoundButton, OnToggleSound);
		
		UCivGameUI.instance.AddClickListener(moreGamesButton, OnMoreGames);
		
		UCivGameUI.instance.AddClickListener(continueButton, OnContinueGame);
	}
	
	override public void Open()
	{
		base.Open();

		UCivGameUI.instance.bIsPopExitTip = false;
		UCivAdvisor id = UCivAdvisor.COUNT;
		// id starts as COUNT, so a random advisor is chosen: a civ type index plus
		// ADVISOR_OFF_SET, the same mapping UpdateLeader uses in the load view.
		if (id == UCivAdvisor.COUNT)
			id = (UCivAdvisor)(UnityEngine.Random.Range(0, (int)UCivType.COUNT) + UCiv_AdvisorButton.ADVISOR_OFF_SET);
		
		UCivUIAdvisorView.ShowAdvisorModel(id, false, "Greeting", "HappyIdle");
		
		UCivGameUI.instance.SetBG(true, UCivGameUI.BGList.MenuBG);	
		
		disableMusicSprite.SetActive(!UCivGame.persistentData.enableMusic);
		disableSoundSprite.SetActive(!UCivGame.persistentData.enableSound);
		
		UCivGameUI.instance.cpp.ShowFaceBookLoginIcon(true);
		if (UCivGameUI.instance.cpp.CanDisplayContinueGameButton())
			continueButton.SetActive(true);
		
		// Two layouts: mLayerou2 is shown when a continue button can be displayed, mLayerou1
		// otherwise.
		NGUITools.SetActive(mLayerou1, !UCivGameUI.instance.cpp.CanDisplayContinueGameButton());
		NGUITools.SetActive(mLayerou2, UCivGameUI.instance.cpp.CanDisplayContinueGameButton());
		
		UCivGameUI.instance.ShowPoster();

		NavigationList list = new NavigationList();
		list.navHoriJoyKey = defaultNavHoriJoyKeys;
		list.navVertJoyKey = defaultNavVertJoyKeys;
		list.actionKeys = defaultActionKeys;
		list.objects = new GameObject[] {
			continueButton, startGameButton, loadGameButton, communityButton, creditsButton,
			toggleMusicButton, toggleSoundButton,moreGamesButton,
			m_googleIcon, facebookButton, civilopediaButton, trophyButton};

		// With the continue button active, navigation entries 1 to 3 point at the second layout's
		// start, load and community buttons, and focus starts on continue at index 0 instead of
		// start at index 1.
		if (continueButton.activeInHierarchy)
		{
			list.objects[1] = startGameButton2;
			list.objects[2] = loadGameButton2;
			list.objects[3] = communityButton2;
		}

		// The action key calls the focused object's OnClick handler through SendMessage, with no
		// error if the object has none.
		list.onActionKeyPressed = (key,go) => {
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		};

		list.focusIndex = (continueButton.activeInHierarchy)?0:1;

		RegisterNavigationList(list, true);
	}
	
	public override void Close()
	{
		UCivGameUI.instance.cpp.ShowFaceBookLoginIcon(false);
		// Closing stops the tip's coroutine, so the tip is put away here.
		bShowingTip = false;
		TweenAlpha.Begin(versionTip.gameObject, 0f, 0f);
		// A close slide cut short by a direct close drops its callbacks, and the menu is put back open.
		TweenPosition buttonGroupPlay = buttonGroup.GetComponent<TweenPosition>();
		if (buttonGroupPlay && buttonGroupPlay.enabled)
		{
			buttonGroupPlay.onFinished.Clear();
			TweenPosition.Begin(buttonGroup, 0f, buttonGroupOpen);
			TweenPosition.Begin(leftBottom, 0f, leftBottomOpen);
			TweenPosition.Begin(rightBottom, 0f, rightBottomOpen);
		}
		base.Close();
	}
	
	protected void OnStart(GameObject go)
	{
		Close();
		UCivGameUI.instance.SwitchPanel("StartGameView");
	}
	
	protected void OnLoadGame(GameObject go)
	{
		Close();
		UCivGameUI.instance.SwitchPanel("LoadGameView");
		UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.EnterLoadView);
	}
	
	protected void OnCommunity(GameObject go)
	{
		// Live events must be reachable and not forced off; otherwise the version tip is shown,
		// unless it is already showing.
		if (UCivNetwork.IsLiveEventAccessible() && !UCivGame.forceBlockLiveEvent)
		{
			Close();
			UCivGameUI.instance.SwitchPanel("CommunityView");
		}
		else if (!bShowingTip)
		{
			bShowingTip = true;
			StartCoroutine(ShowVersionTip());
		}
	}
	
	protected void OnStore(GameObject go)
	{
		UCivGameUI.instance.PlaySwitchPanel("StoreView");
	}
	
	protected void OnTrophy(GameObject go)
	{
		Close();
		UCivUIAdvisorView.ShowAdvisorModel(UCivAdvisor.COUNT, false);
		UCivGameUI.instance.SwitchPanel("MedalsView");
	}
	
	protected void OnCivilopedia(GameObject go)
	{
		Close();
		UCivUIAdvisorView.ShowAdvisorModel(UCivAdvisor.COUNT, false);
		UCivGameUI.instance.SwitchPanel("CivilopediaView");
	}
	
	protected void OnCredits(GameObject go)
	{
		Close();
		UCivUIAdvisorView.ShowAdvisorModel(UCivAdvisor.COUNT, false);
		UCivGameUI.instance.SwitchPanel("CreditsView");
	}
	
	protected void OnToggleMusic(GameObject go)
	{
		// The sprite's active state is the current mute flag: while music is muted the sprite is
		// active, so a click unmutes and hides it, and the next click does the reverse.
		bool mute = disableMusicSprite.activeSelf;
		UCivGame.MuteBGM(!mute);
		disableMusicSprite.SetActive(!mute);
		
		optionsChanged = true;
	}
	
	protected void OnToggleSound(GameObject go)
	{
		bool mute = disableSoundSprite.activeSelf;
		UCivGame.MuteSound(!mute);
		disableSoundSprite.SetActive(!mute);
		
		optionsChanged = true;
	}
	
	protected void OnMoreGames(GameObject go)
	{
		UCivGame.ShowMoreGames();
	}
	
	protected void OnContinueGame(GameObject go)
	{
		UCivGameUI.instance.cpp.SetGameMapInfo(0, string.Empty, false);
		// Sends the same map-info reset and load event as LoadSlot does from the main menu, but
		// with a fixed slot value.
		UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 11);
		UCivGameUI.instance.ActiveHowToWinButton(false);
	}
	
	public override void PlayClose()
	{		
		TweenPosition buttonGroupPlay = TweenPosition.Begin(buttonGroup, 0.5f, buttonGroupClose);
		TweenPosition leftBottomPlay = TweenPosition.Begin(leftBottom, 0.5f, leftBottomClose);
		TweenPosition rightBottomPlay = TweenPosition.Begin(rightBottom, 0.5f, rightBottomClose);
		
		buttonGroupPlay.method = UITweener.Method.EaseIn;
		leftBottomPlay.method = UITweener.Method.EaseIn;
		rightBottomPlay.method = UITweener.Method.EaseIn;		
				
		// Both callbacks run once, when the button group's 0.5 s ease-in slide finishes: the next
		// view opens first, then this menu closes. Close clears them if it runs while the slide is
		// still going.
		EventDelegate.Add(buttonGroupPlay.onFinished, UCivGameUI.instance.OpenNextView, true);
		EventDelegate.Add(buttonGroupPlay.onFinished, Close, true);
	}
	
	public override void PlayOpen()
	{
		TweenPosition buttonGroupPlay = TweenPosition.Begin(buttonGroup, 0.5f, buttonGroupOpen);
		TweenPosition leftBottomPlay = TweenPosition.Begin(leftBottom, 0.5f, leftBottomOpen);
		TweenPosition rightBottomPlay = TweenPosition.Begin(rightBottom, 0.5f, rightBottomOpen);
		
		buttonGroupPlay.method = UITweener.Method.EaseIn;
		leftBottomPlay.method = UITweener.Method.EaseIn;
		rightBottomPlay.method = UITweener.Method.EaseIn;		
		
		// Open runs at once, not after the slide finishes.
		Open();
	}
	
	public void ShowFaceBookDelegate()
	{
        ReceiveMessage.instance.ShowFacebookAndroid();
    }
	
	IEnumerator ShowVersionTip()
	{
		TweenAlpha.Begin(versionTip.gameObject, 0.3f, 1.0f);
		// The tip fades in over 0.3 s and stays until 6 s after the fade starts. It then fades out
		// over 0.3 s, after which another tip may start.
		yield return new WaitForSeconds(displayTime);
		TweenAlpha.Begin(versionTip.gameObject, 0.3f, 0.0f);
		yield return new WaitForSeconds(0.3f);
		bShowingTip = false;
	}

    public void GoogleDelegate()
    {
        // Toggles the submenu and refreshes its login and logout buttons.
        bShowGoogleMenu = !bShowGoogleMenu;
        UpdateGoogleMenu();
    }

    public void UpdateGoogleMenu()
    {
        NGUITools.SetActive(m_googleMenuRoot, bShowGoogleMenu);
        // The Java connection state is read only when the submenu opens: login shows when not
        // connected, logout when connected.
        if (bShowGoogleMenu)
        {
            // Setup display option
            using (AndroidJavaClass playerClass = new AndroidJavaClass(UCivGame.androidPackageName + ".UnityPlayerNativeActivity"))
            {
                bGoogleLogin = playerClass.CallStatic<bool>("IsConnectGoogleService");
            }

            NGUITools.SetActive(m_googleLogin, !bGoogleLogin);
            NGUITools.SetActive(m_googleLogout, bGoogleLogin);
        }
    }
    public void ExitGoogleMenuDelegate()
    {
        // Hides the submenu with no Java call; each Google action calls this before handing off to
        // ReceiveMessage.
        bShowGoogleMenu = false;
        NGUITools.SetActive(m_googleMenuRoot, false);
    }
    public void GoogleAchievementDelegate()
    {
        ExitGoogleMenuDelegate();
        ReceiveMessage.instance.OpenAchievement();
    }
    public void GoogleLoginDelegate()
    {
        ExitGoogleMenuDelegate();
        ReceiveMessage.instance.GoogleLogin();
    }
    public void GoogleLogOutDelegate()
    {
        ExitGoogleMenuDelegate();
        ReceiveMessage.instance.GoogleLogout();
    }
}
