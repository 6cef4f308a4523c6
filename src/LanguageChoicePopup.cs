/*
 * Language picker popup that builds one button per available language on its first Awake, laid out
 * in centered rows of four, and marks the button matching the current language. ShowLanguageSelect
 * opens it through PopupManager, or sets a flag that OnEnable consumes if no instance has woken
 * yet. Chose refreshes the selected marks after a language change.
 */
using UnityEngine;

public class LanguageChoicePopup : Popup
{
	public LanguageSettingButton mLanguageButtonPrefab;
	private LanguageSettingButton[] mButtons;

	public float mMaxHorizontal;
	public float mVerticalSpacing;
	public Transform mPopUpTrans;
	static bool wantsLanguageSelect = false;

	static LanguageChoicePopup Local = null;

	public override void Awake ()
	{
		base.Awake ();

		if( Local == null )
		{
			Local = this;
			Configure();

			string lang = NeoLanguageManager.UsedLanguage;
			if( mButtons != null)
			{
				for( int i = 0; i < mButtons.Length; i++)
				{
					mButtons[i].Initiate(LanguageSettingsManager.Local, i, (mButtons[i].name == lang));
				}
			}
		}
		else
		{
			// Only one picker is kept; later copies destroy themselves.
			Destroy(gameObject);
		}
	}

	void OnEnable()
	{
		if( wantsLanguageSelect && Local != null)
		{
			wantsLanguageSelect = false;
			ShowLanguageSelect();
		}
	}

	public static void Chose()
	{
		string lang = NeoLanguageManager.UsedLanguage;
		if( Local.mButtons != null)
		{
			for( int i = 0; i < Local.mButtons.Length; i++)
			{
				Local.mButtons[i].Initiate(LanguageSettingsManager.Local, i, (Local.mButtons[i].name == lang));
			}
		}
	}

	public static void ShowLanguageSelect()
	{
		if( Local == null )
		{
			wantsLanguageSelect = true;
			return;
		}

		if( !Local.gameObject.activeInHierarchy)
		{
			// Key -999999 sorts ahead of other polite popups, so this one gets no forward offset
			// from the view position.
			PopupManager.PolitePopup(Local, -999999);
		}
	}

	static void Configure()
	{
		if( Local == null )
			return;

		string[] languages = TeamCentralControl.AvailableLanguages;

		Local.mButtons = new LanguageSettingButton[languages.Length] ;
		
		for( int i = 0; i < Local.mButtons.Length; i++)
		{
			// Each row holds four buttons except the last, which holds the remainder, spread
			// evenly across mMaxHorizontal around the centre. Example with six languages: buttons
			// 0 to 3 get posHor -0.375, -0.125, 0.125, 0.375; buttons 4 and 5 get rowSize 2,
			// posHor -0.25 and 0.25, and posVer 1.
			float rowSize = Mathf.Min(4, Local.mButtons.Length - (i / 4) * 4);
			float posHor = ((i % 4) + 0.5f) * (1f / rowSize) - 0.5f;
			float posVer = (i / 4);
			Vector3 pos = Local.transform.position;
			pos.x += Local.mMaxHorizontal * posHor ;
			pos.y -= Local.mVerticalSpacing * posVer ;
			pos.z = -1.1f;

			Local.mButtons[i] = Instantiate(Local.mLanguageButtonPrefab) as LanguageSettingButton;
			// The clone has no parent yet, so this value is its world position, and assigning the
			// parent afterwards keeps that position.
			Local.mButtons[i].transform.localPosition = pos;
			Local.mButtons[i].transform.parent = Local.mPopUpTrans;
			Local.mButtons[i].SetLanguage(languages[i]);
			Local.mButtons[i].UpdateState(Local.mButtons[i].name == NeoLanguageManager.UsedLanguage);
		}
	}

	public override void Deactivate ()
	{
		base.Deactivate ();

		if( VeldeRiaNotifications.mAndroidPopUpReady)
		{
			VeldeRiaNotifications.SendAndroidPopUp();
		}
	}
}
