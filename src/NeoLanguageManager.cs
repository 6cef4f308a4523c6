/*
 * Static text lookup for the chosen language. Get, Keys and UsedLanguage load a key-to-text
 * dictionary on first use, for the language stored in PlayerPrefs under UsedLanguage, and choose a
 * language first if none is stored. Get prefers values from SyncedWebLanguageRequester and returns
 * the key itself when neither source has it. HasKey and the hint functions rely on that fallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class NeoLanguageManager
{
	private static Dictionary<string, string> mCurrentLanguage = null;
	private static string[] mKeys;

	/// <summary>
	/// The sorted key list is built once per loaded dictionary and reset by Load(string).
	/// </summary>
	public static string[] Keys
	{
		get
		{
			if( mCurrentLanguage == null)
			{
				Load ();
			}

			if( mCurrentLanguage == null)
			{
				return new string[] { "NoDictionary" };
			}

			if( mKeys == null)
			{
				CreateKeyArray();
			}

			return mKeys;
		}
	}

	public 	static string UsedLanguage
	{
		get
		{
			if( mCurrentLanguage == null)
			{
				Load ();
			}

			return mLanguageName;
		}
	}

	private static int mLastHint = -1;

	static int GetNumOfHints()
	{
		// Counts hints named from HINT_0 upward with no gaps. It halves from 32 until a key
		// exists, then counts up to the first missing one. Example with HINT_0 to HINT_9: 32 and
		// 16 miss, 8 exists, 9 exists and 10 misses, giving 10. If halving reaches 1, HINT_1 means
		// two hints, HINT_0 alone means one, and neither means none.
		int NumOfHints = 32;
		string hint = "HINT_" + NumOfHints;

		for( ; !HasKey(hint) && NumOfHints > 1 ; NumOfHints/=2,hint = "HINT_" + NumOfHints);

		if( NumOfHints == 1)
		{
			if( HasKey("HINT_1"))
			{
				return 2;
			}
			else if( HasKey("HINT_0"))
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		while( HasKey(hint))
		{
			NumOfHints++;
			hint = "HINT_" + NumOfHints;
		}

		return NumOfHints;
	}

	public static string GetRandomHint()
	{
		int n = GetNumOfHints();
		int r = n > 1 ? mLastHint : 0;

		// Starts from the last hint and rerolls until the pick differs from it, so each pick is
		// random and the same hint never shows twice in a row; with one or no hints HINT_0 is
		// returned.
		if( n > 1)
		{
			while( mLastHint == r)
			{
				r = Random.Range(0, n);
			}
			mLastHint = r;
		}


		return Get ("HINT_" + r);
	}

	public static string Get(string key)
	{
		if( SyncedWebLanguageRequester.HasKey(key))
		{
			return SyncedWebLanguageRequester.Get(key);
		}	

		if( mCurrentLanguage == null)
		{
			Load ();
		}

		if( mCurrentLanguage == null)
		{
			return "NoDictionary";
		}

		// A null or unknown key is logged and returned unchanged, which is how HasKey detects
		// absence.
		if( key != null && mCurrentLanguage.ContainsKey(key))
		{
			return mCurrentLanguage[key];
		}
		else
		{
			DebugManager.Log ("NeoLang", "Key not found: " + (key == null ? "NULL" : key));
			return key;
		}
	}

	public static bool HasKey(string key)
	{
		// Absence is signalled by Get returning the key itself, so a key whose text equals its own
		// name also counts as missing.
		if( Get(key) == key)
		{
			return false;
		}

		return true;
	}

	static bool GameHasLanguage( string Language )
	{
		string[] availableLanguages = TeamCentralControl.AvailableLanguages;

		for( int i = 0; i < availableLanguages.Length; i++)
		{
			if( availableLanguages[i] == Language)
			{
				return true;
			}
		}

		return false;
	}

	static void Load()
	{
		// Runs on first use only. The system language is stored if the game offers it; otherwise
		// English is stored and, when several languages exist, the picker is requested.
		if( !PlayerPrefs.HasKey ("UsedLanguage"))
		{
			if( GameHasLanguage( Application.systemLanguage.ToString () ))
			{
				PlayerPrefs.SetString ("UsedLanguage", Application.systemLanguage.ToString ());
				
				if( VeldeRiaNotifications.mAndroidPopUpReady)
				{
					VeldeRiaNotifications.SendAndroidPopUp();
				}
			}
			else // apply English
			{
				PlayerPrefs.SetString ("UsedLanguage", "English");
				
				// let user choose a language display
				if( TeamCentralControl.NumberOfAvailableLanguages > 1)
				{
					LanguageChoicePopup.ShowLanguageSelect ();
				}
				else
				{
					if( VeldeRiaNotifications.mAndroidPopUpReady)
					{
						VeldeRiaNotifications.SendAndroidPopUp();
					}
				}
			}

		}
		
		string lang = PlayerPrefs.GetString ("UsedLanguage");
		DebugManager.Log ("NeoLang", "PleyerPrefs[UsedLanguage]:" + lang);

		mCurrentLanguage = CSVParser.Load (lang);
		// The display name comes from the dictionary's LanguageInUse entry, not from the stored
		// preference.
		mLanguageName = mCurrentLanguage["LanguageInUse"];
	}

	public static void Load( string language )
	{
		PlayerPrefs.SetString("UsedLanguage", language.ToString ());
		// Clearing the cached keys makes Keys rebuild them from the newly loaded dictionary.
		mKeys = null;
		Load ();
		ChallengeUpdater.ForceUpdateAllOnNextCheck();
	}


	private static void CreateKeyArray()
	{
		mKeys = new string[mCurrentLanguage.Keys.Count];

		int i = 0;
		foreach( string key in mCurrentLanguage.Keys)
		{
			mKeys[i++] = key;
		}

		System.Array.Sort(mKeys, System.StringComparer.Ordinal);
	}

	static string mLanguageName;

	public static string GetLanguageCode()
	{
		if( !PlayerPrefs.HasKey("UsedLanguage"))
		{
			Load ();
		}

		 // Only the part before the first underscore is matched, so French_x maps to fr; unknown
		 // names map to en.
		 switch(PlayerPrefs.GetString("UsedLanguage").Split(new char[]{'_'})[0])
		{
			case "English":
				return "en";
			case "French":
				return "fr";
			case "Portuguese":
				return "pt";
			case "Spanish":
				return "es";
			case "Catalan":
				return "ca";
			case "Italian":
				return "it";
			default:
				return "en";
		}
	}
}
