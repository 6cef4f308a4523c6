using UnityEngine;

/// <summary>
/// Switches the game's language when a language button is tapped; keep it on an object that is
/// active at load, ahead of the language popup.
/// </summary>
public class LanguageSettingsManager : MonoBehaviour
{
	public static LanguageSettingsManager Local;

	void Awake()
	{
		Local = this;
	}

	/// <summary>
	/// Loads the language, refreshes every text and marks the chosen button.
	/// </summary>
	public void SetLanguage(string language)
	{
		NeoLanguageManager.Load(language);
		TextGetTag.UpdateAllTexts();
		FitSpriteTextFontSize.FitAllTexts();
		LanguageChoicePopup.Chose();
	}
}
