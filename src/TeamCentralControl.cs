/*
 * Holds configuration for each team and exposes the selected team's values as properties; static
 * getters read them through the persistent Instance. Awake keeps the first instance across scene
 * loads, destroys later copies and builds the static AvailableLanguages list. Every team getter
 * first clamps a negative SelectedTeam to zero, writing it back. It then returns an empty or
 * neutral value when the index is past the end of mTeamData. Static getters need Awake to have
 * run.
 */
using UnityEngine;

public class TeamCentralControl : MonoBehaviour
{
	public static TeamCentralControl Instance;
	
	


	public AppStatus CurrentAppStatus;
	/// <summary>
	/// Getters treat a negative value as 0 and a value past the end of mTeamData as no team.
	/// </summary>
	[HideInInspector]
	public int SelectedTeam;
	/// <summary>
	/// A team index out of range yields a new default AvailableLanguage instead of an error.
	/// </summary>
	private AvailableLanguage mAvailableLanguages
	{
		get
		{
			if(SelectedTeam<0)
				SelectedTeam=0;
			if(SelectedTeam>=mTeamData.Length)
				return new AvailableLanguage();
			return mTeamData[SelectedTeam].Languages;
		}
	}
	
	public static int NumberOfAvailableLanguages
	{
		get
		{
			return Instance.mAvailableLanguages.NumberOfUsedLanguages;
		}
	}

	public static string TeamName
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			return Instance.mTeamData[Instance.SelectedTeam].TeamName;
		}
	}

	public static string TeamDomain
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			return Instance.mTeamData[Instance.SelectedTeam].TeamDomain;
		}
	}
	
	public string ProductName
	{
		get
		{
			if(SelectedTeam<0)
				SelectedTeam=0;
			if(SelectedTeam>=mTeamData.Length)
				return string.Empty;
			return mTeamData[SelectedTeam].ProductName;
		}
	}
	
	public string BundleIdentifier
	{
		get
		{
			if(SelectedTeam<0)
				SelectedTeam=0;
			if(SelectedTeam>=mTeamData.Length)
				return string.Empty;
			return mTeamData[SelectedTeam].PackageName;
		}
	}

	public static AppStatus AppStatus
	{
		get
		{
			return Instance.CurrentAppStatus;
		}
	}

	/// <summary>
	/// Team.NONE is returned for an index out of range; ButtonGoToInternet compares its entries
	/// against this value.
	/// </summary>
	public static Team Team
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return Team.NONE;
			return Instance.mTeamData[Instance.SelectedTeam].Team;
		}
	}

	public static string UpdateURL
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			// Android builds get the store listing by package name; all other platforms get the
			// app store page by iTunes ID. Both IDs are trimmed.
			if(Application.platform == RuntimePlatform.Android)
				return "https://play.google.com/store/apps/details?id="+Instance.mTeamData[Instance.SelectedTeam].PackageName.Trim();//ANDROID
			else
				return "https://itunes.apple.com/app/id"+Instance.mTeamData[Instance.SelectedTeam].ITunesAppID.Trim();//IOS
		}
	}

	public static string BackendURL
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			// LIVE and STAGING read the team's own entry; any other status uses the test value
			// that all teams share.
			switch (Instance.CurrentAppStatus) {
				case AppStatus.LIVE:
					return Instance.mTeamData[Instance.SelectedTeam].URLLive.Trim();
				case AppStatus.STAGING:
					return Instance.mTeamData[Instance.SelectedTeam].URLStaging.Trim();
				default:
					return Instance.mURLTest.Trim();
			}
		}
	}
	
	public static string BackendAPIKey
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			// Uses the same status choice as BackendURL, so the key follows the same environment
			// as the URL.
			switch (Instance.CurrentAppStatus) {
				case AppStatus.LIVE:
					return Instance.mTeamData[Instance.SelectedTeam].APIKeyLive.Trim();
				case AppStatus.STAGING:
					return Instance.mTeamData[Instance.SelectedTeam].APIKeyStaging.Trim();
				default:
					return Instance.mAPIKeyTest.Trim();
			}
		}
	}
	
	public static int BackendVersion
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return 0;
			return Instance.mTeamData[Instance.SelectedTeam].BackendVersion;
		}
	}
	
	public static string AndroidLicenseKey
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			return Instance.mTeamData[Instance.SelectedTeam].AndroidLicenseKey.Trim();
		}
	}

	public static string RemoveFromIAPTitle
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			return Instance.mTeamData[Instance.SelectedTeam].RemoveFromIAPTitle.Trim();
		}
	}
	
	public string PushwooshAppID
	{
		get
		{
			if(SelectedTeam<0)
				SelectedTeam=0;
			if(SelectedTeam>=mTeamData.Length)
				return string.Empty;
			return mTeamData[SelectedTeam].PushwooshAppID.Trim();
		}
	}
	
	public string PushwooshProjectID
	{
		get
		{
			if(SelectedTeam<0)
				SelectedTeam=0;
			if(SelectedTeam>=mTeamData.Length)
				return string.Empty;
			return mTeamData[SelectedTeam].PushwooshProjectID.Trim();
		}
	}
	
	public string FacebookDisplayName
	{
		get
		{
			if(SelectedTeam<0)
				SelectedTeam=0;
			if(SelectedTeam>=mTeamData.Length)
				return string.Empty;
			return mTeamData[SelectedTeam].FacebookDisplayName.Trim();
		}
	}

	public string FacebookAppID
	{
		get
		{
			if(SelectedTeam<0)
				SelectedTeam=0;
			if(SelectedTeam>=mTeamData.Length)
				return string.Empty;
			return mTeamData[SelectedTeam].FacebookAppID.Trim();
		}
	}

	public static string FacebookPageID
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			return Instance.mTeamData[Instance.SelectedTeam].FacebookPageID.Trim();
		}
	}
	
	public static string FacebookAppNamespace
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			return Instance.mTeamData[Instance.SelectedTeam].FacebookAppNamespace.Trim();
		}
	}

	public static string FacebookURL
	{
		get
		{
			if(Instance.SelectedTeam<0)
				Instance.SelectedTeam=0;
			if(Instance.SelectedTeam>=Instance.mTeamData.Length)
				return string.Empty;
			// Android gets a web page address and other platforms a profile URI. Both are built
			// from FacebookPageID, whose own getter also clamps the index.
			if(Application.platform == RuntimePlatform.Android)
				return "http://www.facebook.com/"+FacebookPageID.Trim();
			else
				return "fb://profile/"+FacebookPageID.Trim();
			
		}
	}
	
	/// <summary>
	/// The test URL and key are used when CurrentAppStatus is neither LIVE nor STAGING.
	/// </summary>
	public string mURLTest;
	public string mAPIKeyTest;
	
	/// <summary>
	/// Indexed by SelectedTeam; its length bounds every team getter.
	/// </summary>
	public TeamData[] mTeamData;

	#region inits
	void Awake()
	{
		// The first instance becomes the singleton and survives scene loads. Any later copy
		// destroys its own object and skips the setup below.
		if(Instance==null)
			Instance=this;
		if(Instance!=this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		
		// Slots are filled in the fixed order below. Example: with only French and Spanish enabled
		// and a count of 2, the array becomes French, Spanish.
		AvailableLanguages=new string[mAvailableLanguages.NumberOfUsedLanguages];
		int CurrentIndex = 0;
		CurrentIndex = CheckLangAvail(mAvailableLanguages.English, "English", CurrentIndex);
		CurrentIndex = CheckLangAvail(mAvailableLanguages.French, "French", CurrentIndex);
		CurrentIndex = CheckLangAvail(mAvailableLanguages.Portuguese, "Portuguese", CurrentIndex);
		CurrentIndex = CheckLangAvail(mAvailableLanguages.Spanish, "Spanish", CurrentIndex);
		CurrentIndex = CheckLangAvail(mAvailableLanguages.Catalan, "Catalan", CurrentIndex);
		CurrentIndex = CheckLangAvail(mAvailableLanguages.Italian, "Italian", CurrentIndex);
	}
	
	/// <summary>
	/// Writes Name at Index when the flag is set and returns the next free slot; otherwise returns
	/// Index unchanged.
	/// </summary>
	private int CheckLangAvail(bool Language, string Name, int Index)
	{
		if(Language)
		{
			AvailableLanguages[Index]=Name;
			return Index+1;
		}
		return Index;
	}
	#endregion inits
	
	/// <summary>
	/// Filled in Awake, and null until the singleton has initialised.
	/// </summary>
	public static string[] AvailableLanguages;
}
