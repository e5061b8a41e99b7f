using System;
using UnityEngine;

/// <summary>
/// The tutorial pop-up on the UI root: the text of the current step and a pointer at the widget it
/// is about. A tap on the pop-up closes it.
/// </summary>
public class TutorialWidget : MonoBehaviour
{
	public static TutorialWidget mInstance;

	public GameObject popup;
	public UILabel textLabel;
	public GameObject pointer;

	[NonSerialized] public bool mIsShowTutorial;
	/// <summary>True while the tutorial points at a widget, which then does not bounce by itself.</summary>
	[NonSerialized] public bool bEndTurnAnim;
	/// <summary>Human units made during the tutorial.</summary>
	[NonSerialized] public int mTutorialUnitCount;
	/// <summary>The step last shown (UCivTutorialType), -1 before the first.</summary>
	[NonSerialized] public int m_currentStep = -1;

	void Awake()
	{
		mInstance = this;
	}

	void Start()
	{
		UCivGameUI.instance.AddClickListener(popup, OnClose);
	}

	public void Show(int step, GameObject target)
	{
		m_currentStep = step;
		mIsShowTutorial = true;
		bEndTurnAnim = target != null;
		textLabel.text = UCivGame.LocalizeText("TUTORIAL_" + (UCivTutorialType)step);
		NGUITools.SetActive(popup, true);
		NGUITools.SetActive(pointer, target != null);
		if (target)
			pointer.transform.position = target.transform.position;
	}

	void OnClose(GameObject go)
	{
		mIsShowTutorial = false;
		bEndTurnAnim = false;
		NGUITools.SetActive(popup, false);
		NGUITools.SetActive(pointer, false);
	}

	public void Reset()
	{
		OnClose(null);
		m_currentStep = -1;
		mTutorialUnitCount = 0;
	}
}
