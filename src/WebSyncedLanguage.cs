using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one team's translation table along with its download state flags.
/// </summary>
public class WebSyncedLanguage
{
	public Dictionary<string, string> mLanguageValues;
	public int mLanguageVersion; //the current version of this language
	public string mTeam;
	public string mLanguage;
	public string mLanguageKey;

	public bool mPendingUpdate;
	public bool mPendingVersionCheck;

	public WebSyncedLanguage(string language, string team, string toPars)
	{
		DebugManager.Log("SLang", "======Language set in WebSyncedLanguage:" + language);
		DebugManager.Log("SLang", "======" + PlayerPrefs.GetString("UsedLanguage"));
		DebugManager.Log("SLang", "======" + team);
		mLanguage = language;
		mLanguageKey = language + "_" + team;
		mTeam = team;
		// Stored versions are per team and per language; a missing entry is written as 0.
		var versionKey = team + "_" + language + "_web_version";
		if (!PlayerPrefs.HasKey(versionKey))
		{
			mLanguageVersion = 0;
			PlayerPrefs.SetInt(versionKey, mLanguageVersion);
		}
		mLanguageVersion = PlayerPrefs.GetInt(versionKey);
		if (mLanguageVersion != 0)
		{
			var key = team + "_" + language + "_web";
			if (PlayerPrefs.HasKey(key) || mLanguageVersion != 0)
			{
				// The stored table serves until a newer web version is downloaded.
				mLanguageValues = CSVParser.parseLanguage(PlayerPrefs.GetString(key));
			}
		}
	}

	public string GetBaseURL()
	{
		return "http://www.game-content.example/wp-content/assets/_translations/_app/_" + mTeam.ToLower();
	}

	public void Download()
	{
	}

	/// <summary>
	/// False until a table has been read from the stored copy or downloaded, so callers never reach
	/// GetValue with a null table.
	/// </summary>
	public bool HasKey(string key)
	{
		if (mLanguageValues == null || !mLanguageValues.ContainsKey(key))
			return false;
		return true;
	}

	public string GetValue(string key)
	{
		return mLanguageValues[key];
	}



}

/// <summary>
/// Set by the timeout so the waiting coroutine can tell a timed-out request from a finished one.
/// </summary>
public class DisposeIndicator
{
	public DisposeIndicator()
	{
		IsDisposed = false;
	}

	public bool IsDisposed { get; private set; }

	public void Disposed()
	{
		IsDisposed = true;
	}

}
