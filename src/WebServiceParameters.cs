/*
 * Supplies backend, store and Facebook settings plus a few session values as static members. The
 * per-team constant blocks hold live, staging and test settings, but the public properties forward
 * to TeamCentralControl on every read, so the active values are decided there. URL joins the
 * forwarded base URL with the api path segment. TokenID, DisplayName and
 * CurrentlySelectedChallengeID cache a string in a static field, load it from PlayerPrefs while
 * that cache is empty, and write through to PlayerPrefs on set. Online and Form are public mutable
 * statics with no logic here.
 */
using UnityEngine;

public class WebServiceParameters
{
	// MELBEBEX's server //
	private const string BaseURL_LIVE_MELBEBEX = "https://melbebex-powershot.server.example/PowershotChallenge/";
	/// <summary>
	/// Each team block repeats the same twelve settings: live, staging and test base URLs, each
	/// with an API key, then an Android IAB public key, a RemoveFromIAPTitle text, a Facebook
	/// namespace, Android and iOS Facebook links and a version ID.
	/// </summary>
	public const string ApiKey_LIVE_MELBEBEX = "YOUR_LIVE_API_KEY";
	
	private const string BaseURL_STAGING_MELBEBEX = "https://staging-melbebex-powershot.server.example/PowershotChallenge/";
	private const string ApiKey_STAGING_MELBEBEX = "YOUR_STAGING_API_KEY";
	
	private const string BaseURL_TEST_MELBEBEX = "http://203.0.113.10/PowershotChallenge/"; 
	public const string ApiKey_TEST_MELBEBEX = "YOUR_TEST_API_KEY"; 

    // PowerShot IAP Public Key: MELBEBEX
    private const string PublicAndroidIABKey_MELBEBEX = "YOUR_ANDROID_IAB_PUBLIC_KEY";
    private const string RemoveFromIAPTitle_MELBEBEX = "(Team One Powershot Challenge)";
	private const string FacebookNamespace_MELBEBEX = "melbebexpc";
	private const string FacebookAndroidLink_MELBEBEX = "http://www.facebook.com/100000000000001";
    private const string FacebookIOSLink_MELBEBEX = "fb://profile/100000000000001";
    private const long VersionID_MELBEBEX = 2;

    // ZENMENIA's server //
    private const string BaseURL_LIVE_ZENMENIA = "https://zenmenia-powershot.server.example/PowershotChallenge/";
    public const string ApiKey_LIVE_ZENMENIA = "YOUR_LIVE_API_KEY";

    private const string BaseURL_STAGING_ZENMENIA = "";
    private const string ApiKey_STAGING_ZENMENIA = "";
	
	private const string BaseURL_TEST_ZENMENIA = "http://203.0.113.10/PowershotChallenge/"; 
	public const string ApiKey_TEST_ZENMENIA = "YOUR_TEST_API_KEY"; 


    // PowerShot IAP Public Key: ZENMENIA
    private const string PublicAndroidIABKey_ZENMENIA = "YOUR_ANDROID_IAB_PUBLIC_KEY";
    private const string RemoveFromIAPTitle_ZENMENIA = "(Team Two Powershot Challenge)";
    private const string FacebookNamespace_ZENMENIA = "zenmeniapc";
    private const string FacebookAndroidLink_ZENMENIA = "http://www.facebook.com/100000000000002";
    private const string FacebookIOSLink_ZENMENIA = "fb://profile/100000000000002";
    private const long VersionID_ZENMENIA = 2;

    // RENNEVIO's server //
    private const string BaseURL_LIVE_RENNEVIO = "https://rennevio-powershot.server.example/PowershotChallenge/";
    private const string ApiKey_LIVE_RENNEVIO = "YOUR_LIVE_API_KEY";

    private const string BaseURL_STAGING_RENNEVIO = "";
    private const string ApiKey_STAGING_RENNEVIO = "";

    private const string BaseURL_TEST_RENNEVIO = "http://203.0.113.10/PowershotChallenge/";
    private const string ApiKey_TEST_RENNEVIO = "YOUR_TEST_API_KEY";


    // PowerShot IAP Public Key: RENNEVIO
    private const string PublicAndroidIABKey_RENNEVIO = "YOUR_ANDROID_IAB_PUBLIC_KEY";
    private const string RemoveFromIAPTitle_RENNEVIO = "(Team Three Powershot Challenge)";
    private const string FacebookNamespace_RENNEVIO = "renneviopc";
    private const string FacebookAndroidLink_RENNEVIO = "http://www.facebook.com/100000000000003";
    private const string FacebookIOSLink_RENNEVIO = "fb://profile/100000000000003";
    private const long VersionID_RENNEVIO = 2;

    // DORVIREX's server //
    private const string BaseURL_LIVE_DORVIREX = "https://dorvirex-powershot.server.example/PowershotChallenge/";
    private const string ApiKey_LIVE_DORVIREX = "YOUR_LIVE_API_KEY";

    private const string BaseURL_STAGING_DORVIREX = "https://staging-dorvirex-powershot.server.example/PowershotChallenge/";
    private const string ApiKey_STAGING_DORVIREX = "YOUR_STAGING_API_KEY";

    private const string BaseURL_TEST_DORVIREX = "http://203.0.113.10/PowershotChallenge/";
    private const string ApiKey_TEST_DORVIREX = "YOUR_TEST_API_KEY";


    // PowerShot IAP Public Key: DORVIREX
    private const string PublicAndroidIABKey_DORVIREX = "YOUR_ANDROID_IAB_PUBLIC_KEY";
    private const string RemoveFromIAPTitle_DORVIREX = "(Team Four Powershot Challenge)";
    private const string FacebookNamespace_DORVIREX = "dorvirexpc";
    private const string FacebookAndroidLink_DORVIREX = "http://www.facebook.com/100000000000004";
    private const string FacebookIOSLink_DORVIREX = "fb://profile/100000000000004";
    private const long VersionID_DORVIREX = 2;

    // PRIRIRA's server //
    private const string BaseURL_LIVE_PRIRIRA = "https://pririra-powershot.server.example/PowershotChallenge/";
    private const string ApiKey_LIVE_PRIRIRA = "YOUR_LIVE_API_KEY";

    private const string BaseURL_STAGING_PRIRIRA = "https://staging-pririra-powershot.server.example/PowershotChallenge/";
    private const string ApiKey_STAGING_PRIRIRA = "YOUR_STAGING_API_KEY";

    private const string BaseURL_TEST_PRIRIRA = "http://203.0.113.10/PowershotChallenge/";
    private const string ApiKey_TEST_PRIRIRA = "YOUR_TEST_API_KEY";

    // PowerShot IAP Public Key: PRIRIRA
    private const string PublicAndroidIABKey_PRIRIRA = "YOUR_ANDROID_IAB_PUBLIC_KEY";
    private const string RemoveFromIAPTitle_PRIRIRA = "(Team Five Powershot Chall.)";
    private const string FacebookNamespace_PRIRIRA = "pririrapc";
    private const string FacebookAndroidLink_PRIRIRA = "http://www.facebook.com/100000000000005";
    private const string FacebookIOSLink_PRIRIRA = "fb://profile/100000000000005";
    private const long VersionID_PRIRIRA = 2;

    // RENVITEC's server //
    private const string BaseURL_LIVE_RENVITEC = "";
    private const string ApiKey_LIVE_RENVITEC = "";

    private const string BaseURL_STAGING_RENVITEC = "";
    private const string ApiKey_STAGING_RENVITEC = "";

    private const string BaseURL_TEST_RENVITEC = "http://203.0.113.10/PowershotChallenge/";
    private const string ApiKey_TEST_RENVITEC = "YOUR_TEST_API_KEY";

    // PowerShot IAP Public Key: RENVITEC
    private const string PublicAndroidIABKey_RENVITEC = "";
    private const string RemoveFromIAPTitle_RENVITEC = "(Team Six Powershot Challenge)";
    private const string FacebookNamespace_RENVITEC = "renvitecpc";
    private const string FacebookAndroidLink_RENVITEC = "";
    private const string FacebookIOSLink_RENVITEC = "";
    private const long VersionID_RENVITEC = 2;

    // BRATAVEX's server //
    private const string BaseURL_LIVE_BRATAVEX = "https://bratavex-powershot.server.example/PowershotChallenge/";
    private const string ApiKey_LIVE_BRATAVEX = "YOUR_LIVE_API_KEY";

    private const string BaseURL_STAGING_BRATAVEX = "https://staging-bratavex-powershot.server.example/PowershotChallenge/";
    private const string ApiKey_STAGING_BRATAVEX = "YOUR_STAGING_API_KEY";

    private const string BaseURL_TEST_BRATAVEX = "http://203.0.113.10/PowershotChallenge/";
    private const string ApiKey_TEST_BRATAVEX = "YOUR_TEST_API_KEY";

    // PowerShot IAP Public Key: BRATAVEX
    private const string PublicAndroidIABKey_BRATAVEX = "YOUR_ANDROID_IAB_PUBLIC_KEY";
    private const string RemoveFromIAPTitle_BRATAVEX = "(Team Seven Powershot Challenge)";
    private const string FacebookNamespace_BRATAVEX = "asromapc";
    private const string FacebookAndroidLink_BRATAVEX = "http://www.facebook.com/100000000000007";
    private const string FacebookIOSLink_BRATAVEX = "fb://profile/100000000000007";
    private const long VersionID_BRATAVEX = 2;

    /// <summary>
    /// URL appends this to BaseURL without adding a separator, so BaseURL must end with a slash;
    /// every non-empty base URL constant above does, and each would give a path ending in
    /// PowershotChallenge/api/.
    /// </summary>
    private const string APIPath = "api/";

	/// <summary>
	/// Static caches for the three PlayerPrefs-backed properties below. string.Empty marks a value
	/// not yet loaded, so an empty cache is refilled from PlayerPrefs on each read.
	/// </summary>
	private static string mTokenID = string.Empty;
	private static string mDisplayName = string.Empty;
	private static string mCurrentlySelectedChallengeID = string.Empty;
	
    /// <summary>
    /// Being const, this value is copied into calling code at compile time, so changing it means
    /// recompiling the code that uses it.
    /// </summary>
    public const float TimeOut = 20f;

    /// <summary>
    /// Process-wide mutable values with no logic here; Online starts false and Form starts at zero,
    /// and they keep those values unless assigned.
    /// </summary>
    public static bool Online = false;
    public static double Form = 0.0;

    /// <summary>
    /// Read from TeamCentralControl on each access rather than from the team constants, so a change
    /// to TeamCentralControl.BackendURL takes effect on the next URL read.
    /// </summary>
    private static string BaseURL
    {
        get
        {
            return TeamCentralControl.BackendURL;
        }
    }

    /// <summary>
    /// Like BaseURL, this property and the ones down to FacebookIOSLink forward straight to
    /// TeamCentralControl on every read and hold no value of their own.
    /// </summary>
    public static string ApiKey
    {
        get
        {
            return TeamCentralControl.BackendAPIKey;
        }
    }

    public static long VersionID
    {
        get
        {
            return TeamCentralControl.BackendVersion;
        }
    }

    public static string PublicAndroidIABKey
    {
        get
        {
            return TeamCentralControl.AndroidLicenseKey;
        }
    }

    public static string FacebookNamespace
    {
        get
        {
            return TeamCentralControl.FacebookAppNamespace;
        }
    }

    public static string RemoveFromIAPTitle
    {
        get
        {
            return TeamCentralControl.RemoveFromIAPTitle;
        }
    }

    public static string FacebookAndroidLink
    {
        get
        {
            return TeamCentralControl.FacebookURL;
        }
    }

    public static string FacebookIOSLink
    {
        get
        {
            return TeamCentralControl.FacebookURL;
        }
    }

    /// <summary>
    /// Unlike the other link properties, this returns a fixed literal that does not depend on
    /// TeamCentralControl.
    /// </summary>
    public static string FacebookDefaultLink
    {
        get
        {
            return "http://powershotchallenge.example/";
        }
    }

    /// <summary>
    /// Rebuilt on each read from the current BaseURL plus APIPath, so the result is never cached.
    /// </summary>
    public static string URL
	{
		get { return BaseURL + APIPath; }
	}

	/// <summary>
	/// Lazily loaded: the first read with an empty cache pulls the stored value. While nothing
	/// non-empty is stored, every read queries PlayerPrefs again with an empty default.
	/// </summary>
	public static string TokenID
	{
		get 
		{
			if(mTokenID == string.Empty)
			{
				mTokenID = PlayerPrefs.GetString("TokenID", string.Empty);
			} 
			return mTokenID; 
		}
		// Updates the cache and PlayerPrefs together so later reads skip the lookup;
		// PlayerPrefs.Save is not called here.
		set 
		{ 
			mTokenID = value;
			PlayerPrefs.SetString("TokenID", mTokenID);
		}
	}

    /// <summary>
    /// Not cached. PlayerPrefs stores no bool, so the flag is kept as an int and the getter treats
    /// any value above zero as true; for example the setter's 7 reads back true, while 0 or a
    /// missing key reads false.
    /// </summary>
    public static bool LoggedInWithFacebook
    {
        get
        {
            return (PlayerPrefs.GetInt("LoggedInWithFacebook", 0) > 0);
        }
        set
        {
            PlayerPrefs.SetInt("LoggedInWithFacebook", (value == true) ? 7 : 0);
        }
    }

	/// <summary>
	/// Same lazy-load and write-through pattern as TokenID, under the DisplayName key in
	/// PlayerPrefs.
	/// </summary>
	public static string DisplayName
	{
		get 
		{
			if(mDisplayName == string.Empty)
			{
				mDisplayName = PlayerPrefs.GetString("DisplayName", string.Empty);
			} 
			return mDisplayName; 
		}
		set 
		{ 
			mDisplayName = value;
			PlayerPrefs.SetString("DisplayName", mDisplayName);
		}
	}

	/// <summary>
	/// Same pattern again under the CurrentlySelectedChallengeID key. Setting it to an empty string
	/// makes each later read query PlayerPrefs, which then returns the stored empty value.
	/// </summary>
	public static string CurrentlySelectedChallengeID
	{
		get 
		{
			if(mCurrentlySelectedChallengeID == string.Empty)
			{
				mCurrentlySelectedChallengeID = PlayerPrefs.GetString("CurrentlySelectedChallengeID", string.Empty);
			} 
			return mCurrentlySelectedChallengeID; 
		}
		set 
		{ 
			mCurrentlySelectedChallengeID = value;
			PlayerPrefs.SetString("CurrentlySelectedChallengeID", mCurrentlySelectedChallengeID);
		}
	}
}
