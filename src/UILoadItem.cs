using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A save slot of the load view: the shine of the centred slot and the "tap again" confirmation.
/// </summary>
public class UILoadItem : MonoBehaviour
{
	public GameObject shine;
	public UILabel confirmLabel;

	[NonSerialized] public bool mIsShowConfirmation;

	const float kConfirmationTime = 3f;
	static UILoadItem sShining;
	int mConfirmationCount;

	/// <summary>Only one slot shines at a time.</summary>
	public void startShining(bool shining)
	{
		if (shining && sShining && sShining != this)
			sShining.startShining(false);
		if (shining)
			sShining = this;
		NGUITools.SetActive(shine, shining);
	}

	/// <summary>Shows text on the slot; a second tap within kConfirmationTime confirms.</summary>
	public void ShowConfirmation(string text)
	{
		mIsShowConfirmation = true;
		confirmLabel.text = UCivGame.LocalizeText(text);
		NGUITools.SetActive(confirmLabel.gameObject, true);
		StartCoroutine(CoHideConfirmation(++mConfirmationCount));
	}

	IEnumerator CoHideConfirmation(int count)
	{
		yield return new WaitForSeconds(kConfirmationTime);
		if (count == mConfirmationCount)
		{
			mIsShowConfirmation = false;
			NGUITools.SetActive(confirmLabel.gameObject, false);
		}
	}
}
