using UnityEngine;

/// <summary>
/// Localization component. Attach to a widget that has "Will be localized by:" set to "Script".
/// </summary>

[AddComponentMenu("NGUI/UI/Localize")]
[RequireComponent(typeof(UIWidget))]
public class UILocalize : MonoBehaviour
{
	/// <summary>
	/// Key to use for translation.
	/// </summary>

	public string key;

	string mLanguage;
	bool mStarted = false;

	/// <summary>
	/// Skips relocalizing when this widget already shows the current language.
	/// </summary>
	void OnLocalize (Localization loc) { if (mLanguage != loc.currentLanguage) Localize(); }

	void OnEnable ()
	{
		// Before Start has run, Start does the first localize instead.
		if (mStarted && Localization.instance != null) Localize();
	}

	void Start ()
	{
		mStarted = true;
		if (Localization.instance != null) Localize();
	}

	/// <summary>
	/// Force-localize the widget.
	/// </summary>

	public void Localize ()
	{
		Localization loc = Localization.instance;

		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;

		// On first localize with no key, the label's own text is kept as the key.
		if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null)
		{
			key = lbl.text;
		}

		string val = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);

		if (lbl != null)
		{
			UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);

			// Text for an input's own label goes into its default text instead of the label.
			if (input != null && input.label == lbl)
			{
				input.defaultText = val;
			}
			else
			{
				lbl.text = val;
			}
		}
		else if (sp != null)
		{
			// For sprites the translated value is used as the sprite name.
			sp.spriteName = val;
			sp.MakePixelPerfect();
		}
		mLanguage = loc.currentLanguage;
	}
}
