using UnityEngine;

public class UCivUILoadingControl : MonoBehaviour
{
	public UCivUILoadingView loadingView;
	public UICamera uiCamera;

	void Awake()
	{

	}

	// Use this for initialization
	void Start ()
	{
		// Keeps the loading UI alive across scene loads so it stays visible during the switch.
		DontDestroyOnLoad(gameObject);
		UIAdaptor[] uiAdaptors = GetComponentsInChildren<UIAdaptor>(true);
		foreach (var uiAdaptor in uiAdaptors)
			uiAdaptor.UpdateToMode(UCivGameUI.screenMode);
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
