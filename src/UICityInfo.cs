/*
 * City overlay widget whose Start registers click handlers for the combat and city-panel buttons
 * through UCivGameUI.instance. The combat handler is gated by the mCanCombat flag that CanCombat
 * sets. It switches to CityCombat pick mode, moves the camera to the city and installs a cancel
 * callback. The panel handler is skipped during the tutorial; otherwise it selects the city and
 * sends EnterCityControl. Both handlers use index as the slot in UCivCity.allCities.
 */
using UnityEngine;

public class UICityInfo : MonoBehaviour
{
    public GameObject cityCombatButton;
    public GameObject cityPanelButton;
    public UISlider productionProgress;
    public GameObject foodProgress;
    public GameObject productionPic;

    public int index;
    public int civ;
    public bool bIsMyCity;

    private bool mCanCombat;
    [SerializeField]
    private UISprite mProductionIncrement;

    [SerializeField]
    private UISprite mFoodIncrement;

	// Use this for initialization
	void Start () {
        if (cityCombatButton == null)
        {
            Tk.Log("cityCombatButton is null!");
        }
        // Registration happens even when the button is null; the log above only reports it.
        UCivGameUI.instance.AddClickListener(cityCombatButton, OnCityCombat);

        if (cityPanelButton == null)
        {
            Tk.Log("cityPanelButton is null!");
        }
        UCivGameUI.instance.AddClickListener(cityPanelButton, OnCityPanel);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnCityCombat(GameObject go)
    {
        if(!mCanCombat)
        {
            if(UCivUITopDisplayView.mInstance)
            {                
                UCivUITopDisplayView.mInstance.ShowCityAttackTip();                
            }

            return ;
        }
        // Acts only from Normal pick mode, so a second click while already in CityCombat does
        // nothing.
        if (UCivGameUI.instance.pickMode == UCivGameUI.PickTileMode.Normal)
        {
            UCivCity.SetCurrentCityIndexWithIndex(index);
            UCivGameUI.instance.pickMode = UCivGameUI.PickTileMode.CityCombat;
            UCivGameUI.instance.MoveCameraToCurrentCity();
            UCivGameUI.instance.CityCombatMode(true);
            UCivGameUI.instance.SendCityCombatEvent(UCivCity.allCities[index].cityInfo.cityInfo.index);

            // The cancel callback leaves combat mode only when no combat is pending.
            UCivGameUI.instance.topDisplayPanel.ShowCancelButton(delegate { if (!UCivCombatDisplay.mPendingCombat) UCivGameUI.instance.CityCombatMode(false); });
        }
    }
    void OnCityPanel(GameObject go)
    {
        if (UCivGameUI.instance.IsInTutorial())
        {
            return;
        }
        UCivCity.SetCurrentCityIndexWithIndex(index);    
		UCivGameUI.instance.SendGameViewEvent(UCivUIEvent.GameViewEvent.EnterCityControl, UCivCity.allCities[UCivCity.GetCurrentCityIndex()].cityInfo.cityInfo.index);
        UCivGameUI.instance.MoveCameraToCurrentCity();
    }

    public void CanCombat(bool can)
    {        
        mCanCombat = can;
        // The collider stays enabled even when combat is off, so clicks still reach OnCityCombat
        // and show the attack tip instead.
        cityCombatButton.GetComponent<UIImageButton>().isEnabled = can;       
        cityCombatButton.GetComponent<BoxCollider>().enabled = true; 
    }

    public void UpdateProductionProgress(int current, int target, int increment)
    {
        productionProgress.value = (float)current / target;
        // The increment bar shows the value after the gain. For example, current 30, target 60 and
        // increment 12 give bars of 0.5 and 0.7.
        mProductionIncrement.fillAmount = (float)(current + increment) / target;
    }

    public void UpdateFoodProgress(int current, int target, int increment)
    {
        foodProgress.GetComponent<UISprite>().fillAmount = (float)current / target;
        mFoodIncrement.fillAmount = (float)(current + increment) / target;
    }
}
