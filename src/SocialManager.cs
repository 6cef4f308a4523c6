/*
 * Runs Facebook sharing through the Prime31 Android plugin. A share id selects a FeedShare
 * configured for the current team, and that share's JSON text is downloaded, localized and shown
 * in a popup; ShowSharePrompt then posts it as a link message, or starts a login first. Open Graph
 * actions become Graph API requests once the desired publish permissions are granted or were asked
 * for before; otherwise they wait in a static queue that the reauthorization and login-failure
 * events flush. State is mostly static and shared, and only the first instance, kept in Local,
 * subscribes to plugin events and initializes the plugin. At most one share is pending at a time,
 * held in mCurrentShare.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Prime31;

public class SocialManager : MonoBehaviour
{
	/// <summary>
	/// A deferred Open Graph request: the Graph API path with its query and access token, and the
	/// callback to run once permissions are resolved.
	/// </summary>
	struct WaitingOG {
		public string path;
		public Action afterPostingAction; // Called if any error occurs, or when user updates request and OG call is made
	}
	
	public Team mSelectedTeam;
	public FeedShareArray[] mFacebookShareArrays;
	
	private static WaitingOG[] waitingOGcalls = new WaitingOG[0];
	
	/// <summary>
	/// Indexes mFacebookShareArrays by the numeric team value. For example, team value 2 with only
	/// two arrays, or an entry whose mShares is null, gives an empty array, so a lookup by id finds
	/// nothing.
	/// </summary>
	public FeedShare[] mFacebookShares {
		get {
			if ((int) TeamCentralControl.Team < mFacebookShareArrays.Length && mFacebookShareArrays[(int) TeamCentralControl.Team].mShares != null)
			{
				return mFacebookShareArrays[(int) TeamCentralControl.Team].mShares;
			}
			return new FeedShare[0];
		}
	}
	
	private static FeedShare mCurrentShare = null;
	private static WWW mGetShareInfo = null;
	[HideInInspector] public string[] mBaseURLs;
	private static Dictionary<string, string> mCurrentKeys = null;
	/// <summary>
	/// Permissions already asked for, persisted as a JSON list in PlayerPrefs; each item is turned
	/// back into a string with ToString, and a missing key reads as empty.
	/// </summary>
	private static string[] PermissionsRequested
	{
		get
		{
			if (PlayerPrefs.HasKey("PermissionsRequested"))
			{
				List<object> loaded = MiniJSON.Json.Deserialize(PlayerPrefs.GetString("PermissionsRequested")) as List<object>;
				string[] permission = new string[loaded.Count];
				
				for (int i = 0; i < permission.Length; i++) {
					permission[i] = loaded[i].ToString();
				}
				return permission;
			}
			return new string[0];
		}
		set { PlayerPrefs.SetString("PermissionsRequested", MiniJSON.Json.Serialize(value)); }
	}
	
	public static bool SharingActivated
	{
		// Stored as 7 or 0, and a missing key also reads as 7, so sharing stays on until it is
		// explicitly turned off.
		get { return PlayerPrefs.GetInt("SharingActivated", 7) > 0; }
		set { PlayerPrefs.SetInt("SharingActivated", value ? 7 : 0); }
	}
	
	public Popup mPopup;
	public SpriteText mExplanation;
	public string[] mDesiredPublishPermissions;
	
	private static SocialManager Local = null;
	
	public static string GetFBAccessToken() {
		return FacebookAndroid.getAccessToken();
	}
	
	void Awake()
	{
		if (SocialManager.Local == null)
		{
			SocialManager.Local = this;
		}
	}
	
	// Use this for initialization
	void Start () 
	{	
		if (SocialManager.Local == this)
		{
			Invoke ("Init", 0.2f);
		}
	}
	
	void OnEnable()
	{
		if (SocialManager.Local == this)
		{
			FacebookManager.sessionOpenedEvent += SessionOpenedEvent;
			FacebookManager.loginFailedEvent += LoginFailedEvent;
			FacebookManager.reauthorizationSucceededEvent += ReauthorizationSucceededEvent;
			FacebookManager.reauthorizationFailedEvent += ReauthorizationFailedEvent;
		}
	}
	
	void OnDisable()
	{
		if (SocialManager.Local == this)
		{
			FacebookManager.sessionOpenedEvent -= SessionOpenedEvent;
			FacebookManager.loginFailedEvent -= LoginFailedEvent;
			FacebookManager.reauthorizationSucceededEvent -= ReauthorizationSucceededEvent;
			FacebookManager.reauthorizationFailedEvent -= ReauthorizationFailedEvent;
		}
	}
	
	private static string mSavedID = null;
	private static Dictionary<string, string> mSavedKeys = null;
	
	public static void ShareOnFacebook(string id)
	{
		ShareOnFacebook(id, null);
	}
	
	public static void ShareOnFacebook(string id, Dictionary<string, string> keys)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) // no connection
		{
			// Offline: the arguments are saved so that the retry button can repeat the call; the
			// retry checks reachability again and can show this popup again.
			mSavedID = id;
			mSavedKeys = keys;
			
			ChoicePopups.ChoicePopupRequest request = new ChoicePopups.ChoicePopupRequest();
			request.A_ButtonText = NeoLanguageManager.Get("POPUP_SCORE_SUBMIT_FAIL_BUTTON_A");
			request.A_Choice = GiveUpShareOnFacebook;
			request.B_ButtonText = NeoLanguageManager.Get("POPUP_NO_INTERNET_BUTTON_B");
			request.B_Choice = RetryShareOnFacebook;
			request.usePos = false;
			request.Title = NeoLanguageManager.Get("POPUP_NO_INTERNET_TITLE");
			request.Text = NeoLanguageManager.Get("POPUP_NO_INTERNET_DESC");
			request.Error = true;
			request.Small = true;
			
			ChoicePopups.RequestPopup(request);
			
			return;
		}
		
		// Ignored while another share is pending, so a share must be posted or declined through
		// DontShare before the next one starts.
		if (Local == null || mCurrentShare != null || !SharingActivated)
			return;
		
		// The share runs in this callback. OpenGraphAction invokes it at once when offline or
		// without a session, and after posting when permissions suffice; when the call is queued,
		// the reauthorization or login-failure handlers invoke it later. That delay is why
		// reachability is checked again before the download starts.
		OpenGraphAction("fake", "so_fake", "http://www.w3.org/", "", delegate {
			for (int i = 0; i < Local.mFacebookShares.Length; i++) 
			{
				if (Local.mFacebookShares[i].id == id) 
				{
					if (Application.internetReachability != NetworkReachability.NotReachable)
					{
						mCurrentShare = Local.mFacebookShares[i];
						mGetShareInfo = new WWW(mCurrentShare.location);
						mCurrentKeys = keys;
					}
					break ;
				}
			}
		});
	}
	
	private static void RetryShareOnFacebook()
	{
		ShareOnFacebook(mSavedID, mSavedKeys);
	}
	
	private static void GiveUpShareOnFacebook()
	{
		//no need for any action, user declined to share
	}
	
	void Update()
	{
		// Runs on every instance, not just Local: whichever sees the download finish handles it
		// with its own popup and explanation text, then clears the shared request so that it is
		// handled once.
		if (mGetShareInfo != null && mGetShareInfo.isDone)
		{
			string error = mGetShareInfo.error;
			if (string.IsNullOrEmpty(error)) 
			{	
				string txt = mGetShareInfo.text;
				
				if (!string.IsNullOrEmpty(txt))
				{
					// Caller keys are replaced before the team keys, so a caller value containing
					// "<team name>" is expanded too; for example, {"<score>": "<team name> 10"}
					// becomes the team name followed by 10.
					if (mCurrentKeys != null)
					{
						txt = ReplaceKeysInString(txt, mCurrentKeys);
						mCurrentKeys = null;
					}
					
					//replace 'dynamic' keys
					Dictionary<string, string> dynamic = new Dictionary<string, string>() {
						{ "<team name>", TeamCentralControl.TeamName },
						{ "<team domain>", TeamCentralControl.TeamDomain }
					};
					
					txt = ReplaceKeysInString(txt, dynamic);
					
					Dictionary<string, object> vals = Json.Deserialize(txt) as Dictionary<string, object>;
					
					mExplanation.Text = string.Empty;
					if (vals != null)
					{
						string lang = NeoLanguageManager.GetLanguageCode();
						// Picks the block for the UI language code and falls back to "en". If
						// neither exists, the share keeps its configured fields and the popup
						// still opens with an empty explanation.
						Dictionary<string, object> current = vals.ContainsKey(lang) ? vals[lang] as Dictionary<string, object> : (vals.ContainsKey("en") ? vals["en"] as Dictionary<string, object> : null);
						
						if (current != null)
						{
							mCurrentShare.imagepath = current.ContainsKey("ImagePath") ? ((string)current["ImagePath"]) : string.Empty;
							mCurrentShare.link = current.ContainsKey("Link") ? ((string)current["Link"]) : string.Empty;
							mCurrentShare.linkname = current.ContainsKey("LinkName") ? ((string)current["LinkName"]) : string.Empty;
							mCurrentShare.message = current.ContainsKey("Message") ? ((string)current["Message"]) : string.Empty;
							mCurrentShare.caption = current.ContainsKey("ShareCaption") ? ((string)current["ShareCaption"]) : string.Empty;
							mExplanation.Text = current.ContainsKey("ExplanationToUser") ? ((string)current["ExplanationToUser"]) : string.Empty;
						}
					}
					
					// mCurrentShare stays set after the popup opens; it is cleared later by a post
					// from ShowSharePrompt, by DontShare or by a failed login.
					PopupManager.PolitePopup(mPopup, 20);
				}
				else
				{
					mCurrentShare = null;
					mCurrentKeys = null;
				}
			}
			else
			{
				mCurrentShare = null;
				mCurrentKeys = null;
			}
			
			mGetShareInfo = null;
		}
	}
	
	/// <summary>
	/// Replaces every occurrence of each key in turn, in the dictionary's enumeration order, so
	/// replacement text that contains a later key is replaced again.
	/// </summary>
	private string ReplaceKeysInString(string replaceIn, Dictionary<string, string> replaceWith)
	{
		foreach(string key in replaceWith.Keys)
		{
			replaceIn = replaceIn.Replace(key, replaceWith[key]);
		}
		
		return replaceIn;
	}
	
	public void SessionOpenedEvent()
	{
		if (Local != null && mCurrentShare != null)
		{
			ShowSharePrompt();
		}
	}
	
	public void LoginFailedEvent(P31Error error)
	{
		// A failed login drops the pending share and empties the queue without posting, though
		// each queued callback still runs.
		mCurrentShare = null;
		
		if (!LoggedIn())
		{
			FacebookAndroid.logout();
		}
		
		for (int i = 0; i < waitingOGcalls.Length; i++) 
		{
			if (waitingOGcalls[i].afterPostingAction != null)
			{
				waitingOGcalls[i].afterPostingAction();
			}
		}
		waitingOGcalls = new WaitingOG[0];
	}
	
	public void ShowSharePrompt()
	{
		if (Local == null || mCurrentShare == null)
		{
			return;
		}
		
		if (LoggedIn()) 
		{
			// ShareToFacebook reads the "name" and "caption" entries, so both keys must stay in
			// this dictionary.
			Dictionary<string, string> optional = new Dictionary<string, string>() {
					{ "link", mCurrentShare.link },
					{ "name", mCurrentShare.linkname },
					{ "picture", mCurrentShare.imagepath },
					{ "caption", mCurrentShare.caption }
			};
			
			ShareToFacebook(
				mCurrentShare.message, 
				mCurrentShare.imagepath, 
				mCurrentShare.link, 
				optional);
			
			mCurrentShare = null;
		}
		else
		{
			// Not logged in: the share stays pending, and SessionOpenedEvent calls this method
			// again once the session opens.
			Login();	
		}
	}
	
	public void DontShare()
	{
		mCurrentShare = null;
	}
	
	public void ReauthorizationSucceededEvent()
	{		
		// Each queued callback runs before its request is sent, and the queue is emptied
		// afterwards.
		for (int i = 0; i < waitingOGcalls.Length; i++) 
		{
			if (waitingOGcalls[i].afterPostingAction != null)
			{
				waitingOGcalls[i].afterPostingAction();
			}
			
			var form = new WWWForm();
			new WWW("https://graph.facebook.com/" + waitingOGcalls[i].path, form);
		}
		
		waitingOGcalls = new WaitingOG[0];
	}
	
	public void ReauthorizationFailedEvent(P31Error error)
	{
		DebugManager.Log("Facebook", error.message);
		
		// Queued requests are discarded, but each callback still runs so that a share waiting on
		// it can continue.
		for (int i = 0; i < waitingOGcalls.Length; i++) 
		{
			if (waitingOGcalls[i].afterPostingAction != null)
			{
				waitingOGcalls[i].afterPostingAction();
			}
		}
		waitingOGcalls = new WaitingOG[0];
	}
	
	//auth
	
	void Init() {
		FacebookAndroid.init(true);
	}
	
	private static bool LoggedIn() {
		if (FacebookAndroid.isSessionValid())
			return true;
		return false;
	}
	
	private static void Login() {
		FacebookAndroid.login();
	}
	
	public static void ShareToFacebook(string message, string imagePath, string link, Dictionary<string, string> optional)
	{
		if (FacebookAndroid.isSessionValid())
		{	
			Facebook.instance.postMessageWithLinkAndLinkToImage(message, link, optional["name"], imagePath, optional["caption"], (error, result) => {
			});
		}
		else 
		{
			FacebookAndroid.login();	
		}
	}
	
	public static string FacebookNamespace {
		get { return WebServiceParameters.FacebookNamespace; }
	}
	
	public static bool OpenGraphAction(string typeOfAction, string typeOfObject, string objectURL, string optionalParameters, Action afterPostingAction)
	{
		bool isSessionValid = FacebookAndroid.isSessionValid();
		
		if (isSessionValid && Application.internetReachability != NetworkReachability.NotReachable)
		{
			string accessToken = FacebookAndroid.getAccessToken();
		
			string path = "me/" + FacebookNamespace + ":" + typeOfAction + "?" + typeOfObject + "=" + objectURL + "&access_token=" + accessToken + optionalParameters;
			
			if (UpdatePermissions())
			{
				var form = new WWWForm();
				// The request is sent with a form and not kept, so its response is never read;
				// this is the only path that returns true.
				new WWW("https://graph.facebook.com/" + path, form);
				if (afterPostingAction != null)
				{
					afterPostingAction();
				}
				return true;
			}
			else
			{
				// Missing permissions were just requested, so the call waits in the queue and its
				// callback is deferred to the reauthorization or login-failure events.
				ArrayHelper.AddObjectToArray<WaitingOG>(new WaitingOG(){ path = path, afterPostingAction = afterPostingAction}, waitingOGcalls, out waitingOGcalls);
			}
			
			return false;
		}
		// No session or no connection: nothing is posted, but the callback still runs at once.
		if (afterPostingAction != null)
		{
			afterPostingAction();
		}
		return false;
	}
	
	/// <summary>
	/// Returns true when every desired publish permission is either granted or was asked for
	/// before, so a declined permission is never asked for twice.
	/// </summary>
	private static bool UpdatePermissions()
	{
		bool isSessionValid = FacebookAndroid.isSessionValid();
		
		if (isSessionValid && Application.internetReachability != NetworkReachability.NotReachable)
		{
			List<object> accessPermissions = FacebookAndroid.getSessionPermissions();
			
			bool needToUpdate = false;
			string[] missingPermissions = new string[0];
			string[] alreadyRequested = PermissionsRequested;
			
			
			DebugManager.Log("Facebook", "alreadyRequested null: " + (alreadyRequested == null));
			if (alreadyRequested != null)
			{
				for (int i = 0; i < alreadyRequested.Length; i++) {
					DebugManager.Log("Facebook", "alreadyRequested["+i+"] null: " + (alreadyRequested[i] == null));	
				}
			}
			
			// Example: desired {a, b}, granted {a} and nothing requested yet give missing {b}; {b}
			// is saved as requested and asked for, and false is returned. On the next call b
			// counts as requested, so the result is true even if b was declined.
			for (int i = 0; i < Local.mDesiredPublishPermissions.Length; i++) {
				if (!accessPermissions.Contains(Local.mDesiredPublishPermissions[i]) && 
					!ArrayHelper.ArrayContains(Local.mDesiredPublishPermissions[i], alreadyRequested))
				{
					needToUpdate = true;
					ArrayHelper.AddObjectToArray(Local.mDesiredPublishPermissions[i], missingPermissions, out missingPermissions);
				}
			}
			
			if (needToUpdate)
			{	
				//add already requested to already requested to make sure no double
				for (int i = 0; i < missingPermissions.Length; i++) {
					ArrayHelper.AddObjectToArray(missingPermissions[i], alreadyRequested, out alreadyRequested);
				}
				
				//store permissions ALREADY requested
				PermissionsRequested = alreadyRequested;
				
				FacebookAndroid.reauthorizeWithPublishPermissions(missingPermissions, FacebookSessionDefaultAudience.Friends);
				
				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			return false;
		}
	}

}
