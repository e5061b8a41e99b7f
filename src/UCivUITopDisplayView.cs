using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The always-present top layer of the UI root: confirm box, tips, tutorial pop-up, cancel button
/// and end-turn mask. While the confirm box is up it is the top visible view, so it takes the gamepad.
/// </summary>
public class UCivUITopDisplayView : UCivUIBaseView
{
	[Serializable]
	public class Mask
	{
		public GameObject mask;

		public void HideMask(bool hide)
		{
			NGUITools.SetActive(mask, !hide);
		}
	}

	public static UCivUITopDisplayView mInstance;

	public Mask endTurnMask = new Mask();
	public GameObject confirmBox;
	public UILabel confirmLabel;
	public GameObject okButton;
	public GameObject cancelButton;
	public GameObject tipPanel;
	public UILabel tipLabel;
	public GameObject cancelCombatButton;

	const float kTipShowTime = 3f;
	int mTipCount;

	Action mOnOk;
	Action mOnCancel;
	Action mOnCancelCombat;

	void Awake()
	{
		mInstance = this;
	}

	void Start()
	{
		UCivGameUI.instance.AddClickListener(okButton, OnOk);
		UCivGameUI.instance.AddClickListener(cancelButton, OnCancel);
		UCivGameUI.instance.AddClickListener(cancelCombatButton, OnCancelCombat);
	}

	/// <summary>Texts are localized here; either callback may be null.</summary>
	public void ShowConfirmBox(string msg, string ok, string cancel, Action onOk, Action onCancel)
	{
		mOnOk = onOk;
		mOnCancel = onCancel;
		confirmLabel.text = UCivGame.LocalizeText(msg);
		UI.SetChildLabelText(okButton, "Label", UCivGame.LocalizeText(ok));
		UI.SetChildLabelText(cancelButton, "Label", UCivGame.LocalizeText(cancel));
		confirmBox.SetActive(true);
		Open();
		NavigationList list = new NavigationList();
		list.navVertJoyKey = defaultNavVertJoyKeys;
		list.navHoriJoyKey = defaultNavHoriJoyKeys;
		list.actionKeys = defaultActionKeys;
		list.objects = new GameObject[] { okButton, cancelButton };
		list.onActionKeyPressed = (key, go) => CloseConfirmBox(go == okButton ? mOnOk : mOnCancel);
		RegisterNavigationList(list, true);
	}

	void OnOk(GameObject go)
	{
		CloseConfirmBox(mOnOk);
	}

	void OnCancel(GameObject go)
	{
		CloseConfirmBox(mOnCancel);
	}

	void CloseConfirmBox(Action callback)
	{
		confirmBox.SetActive(false);
		Close();
		mOnOk = mOnCancel = null;
		if (callback != null)
			callback();
	}

	/// <summary>Leaves the stack of visible views; the top layer itself stays shown.</summary>
	public override void Close()
	{
		ClearNavigationList();
		visibleViews.Remove(this);
	}

	public void ShowTip(string text)
	{
		tipLabel.text = UCivGame.LocalizeText(text);
		tipPanel.SetActive(true);
		StartCoroutine(CoHideTip(++mTipCount));
	}

	IEnumerator CoHideTip(int tip)
	{
		yield return new WaitForSeconds(kTipShowTime);
		if (tip == mTipCount)
			tipPanel.SetActive(false);
	}

	public void ShowCityAttackTip()
	{
		ShowTip("This city cannot attack now");
	}

	/// <summary>Shows the cancel button of a pick mode with its callback (which may hide it); null hides it.</summary>
	public void ShowCancelButton(Action onCancel)
	{
		mOnCancelCombat = onCancel;
		NGUITools.SetActive(cancelCombatButton, onCancel != null);
	}

	void OnCancelCombat(GameObject go)
	{
		Action callback = mOnCancelCombat;
		if (callback != null)
			callback();
	}

	/// <summary>Shows the pop-up of a tutorial step (UCivTutorialType).</summary>
	public void ShowTutorial(int type)
	{
		TutorialWidget.mInstance.Show(type, null);
	}

	/// <summary>Points the tutorial at target.</summary>
	public void OnTutorial(GameObject target)
	{
		TutorialWidget.mInstance.Show(TutorialWidget.mInstance.m_currentStep, target);
	}
}
