/*
 * Keeps a single persistent instance that downloads translation tables for each available language
 * of the current team. For each language, an UpdateLanguage coroutine fetches a version number and
 * then downloads the full table only if that number is newer. A parallel TimeOut coroutine
 * disposes any request still running after 10 seconds. Refresh runs on Start and on resume from
 * pause, and Sync calls it from static code. HasKey and Get read from the entry for the used
 * language and current team.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SyncedWebLanguageRequester : MonoBehaviour
{
	private static SyncedWebLanguageRequester Instance = null;
	/// <summary>
	/// Keyed by language plus "_" plus team, matching the mLanguageKey that WebSyncedLanguage
	/// builds, so each team keeps its own table for the same language.
	/// </summary>
	private static Dictionary<string, WebSyncedLanguage> Languages = new Dictionary<string, WebSyncedLanguage>();

	private void Awake()
	{
		// The first instance claims the singleton and resets the dictionary; any later copy
		// destroys its own object, and the kept one survives scene loads.
		if (Instance == null)
		{
			Instance = this;
			Languages = new Dictionary<string, WebSyncedLanguage>(); //crazy dictionary bug
		}
		if (Instance != this)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	private void Start()
	{
		Refresh();
	}

	private void AddLanguageIfNotAdded(string language)
	{
		// Looks up the same language_team key the new entry will use, so calling Refresh again
		// does not add duplicates.
		if (!Languages.ContainsKey(language + "_" + TeamCentralControl.Team))
		{
			var key = "language_synced_" + language;
			var newLang = new WebSyncedLanguage(language, TeamCentralControl.Team.ToString(), PlayerPrefs.GetString(key));
			Languages.Add(newLang.mLanguageKey, newLang);
		}
	}

	public void Refresh()
	{
        // A destroyed duplicate is never Instance, but Refresh is public; the check returns when
        // no instance exists.
        if (Instance == null)
            return;

		string[] langArray = TeamCentralControl.AvailableLanguages;
		for (int i = 0; i < langArray.Length; i++)
		{
			DebugManager.Log("SLang", "Did recive lang: " + langArray[i] + "from TeamCentralControl.AvailableLanguages ");
			AddLanguageIfNotAdded(langArray[i]);
		}

		foreach (var key in Languages.Keys)
		{
			var language = Languages[key];
			// Languages with a version check or download already running are skipped, so repeated
			// refreshes never start parallel requests for the same entry.
			if (!language.mPendingUpdate && !language.mPendingVersionCheck)
				StartCoroutine(UpdateLanguage(Languages[key]));
		}
	}

	public static void Sync()
	{
		Instance.Refresh();
	}


	private IEnumerator UpdateLanguage(WebSyncedLanguage language)
	{
		language.mPendingVersionCheck = true;
		var versionRequest = new WWW(language.GetBaseURL() + "/" + language.mLanguage + "/version.txt");
		DebugManager.Log("SLang", language.GetBaseURL() + "/" + language.mLanguage + "/version.txt");

		var disposeIndicator = new DisposeIndicator();
		// The indicator lets the code after the yield tell a timed-out, disposed request apart
		// from one that really finished.
		StartCoroutine(TimeOut(versionRequest, 10f, disposeIndicator));

		yield return versionRequest;
		DebugManager.Log("SLang", "Should try to update language:" + language);
		language.mPendingVersionCheck = false;
		if (!disposeIndicator.IsDisposed && string.IsNullOrEmpty(versionRequest.error))
		{
			int version = 0;
			if (int.TryParse(versionRequest.text, out version))
			{
				// A remote version higher than the current one triggers a download. Entries start
				// at version 0 when nothing is stored, so any positive remote version counts as
				// new.
				if (language.mLanguageVersion < version)
				{
					//UPDATE NEW VERSION!
					language.mPendingUpdate = true;
					var translationDataRequest = new WWW(language.GetBaseURL() + "/" + language.mLanguage + "/language.txt");
					disposeIndicator = new DisposeIndicator();
					StartCoroutine(TimeOut(translationDataRequest, 10f, disposeIndicator));

					yield return translationDataRequest;

					if (!disposeIndicator.IsDisposed && string.IsNullOrEmpty(translationDataRequest.error))
					{
						if (language.mLanguageValues != null)
						{
							language.mLanguageValues.Clear();
						}
						// The newly parsed table replaces the old one and the version advances
						// only on success; after a failure the old table and version stay, so a
						// later refresh tries again.
						language.mLanguageValues = CSVParser.parseLanguage(translationDataRequest.text);
						language.mLanguageVersion = version;
					}
					else
					{
						if (language.mLanguage == "English")
						{
							DebugManager.Log("SLang", "Could not load English from: " + language.GetBaseURL() + "/" + language.ToString() + "/language.txt");
						}
					}
					// Cleared on both success and failure, so the next Refresh can schedule this
					// language again.
					language.mPendingUpdate = false;
				}//version check

			}
			else
			{
				DebugManager.Log("SLang", "Could not parse version number for language from web");
			}
		}
		else
		{
			DebugManager.Log("SLang", "========Could not load language from web");
		}
		// Texts are refreshed after every attempt, whatever the outcome.
		TextGetTag.UpdateAllTexts();
        FitSpriteTextFontSize.FitAllTexts();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Runs only when the app resumes, not when it pauses.
		if (!pauseStatus)
		{
			DebugManager.Log("SLang", "====== refreshing languages!");
			Refresh();
		}
	}

	private IEnumerator TimeOut(WWW requestRoutine, float timeOut, DisposeIndicator indicator)
	{
		// Always waits the full time, even if the request already finished. The caller reads the
		// result right after its own yield, before this flag is set.
		yield return new WaitForSeconds(timeOut);
		indicator.Disposed();
		requestRoutine.Dispose();
	}

	public static bool HasKey(string key)
	{
		if (Instance == null)
			return false;
		// Only the table for the currently used language and current team is consulted.
		string langKey = NeoLanguageManager.UsedLanguage + "_" + TeamCentralControl.Team; //uses webkeyed properly
		if (!Languages.ContainsKey(langKey))
			return false;

		return Languages[langKey].HasKey(key);
	}

	/// <summary>
	/// Returns null when there is no instance, no table for the current language and team, or no
	/// such key, so a caller can fall back to other text.
	/// </summary>
	public static string Get(string key)
	{
		if (Instance == null)
			return null;
		string langKey = NeoLanguageManager.UsedLanguage + "_" + TeamCentralControl.Team; //uses webkeyed properly
		if (!Languages.ContainsKey(langKey))
			return null;

		WebSyncedLanguage language = Languages[langKey];

		if (!language.HasKey(key))
			return null;

		return language.GetValue(key);
	}

}
