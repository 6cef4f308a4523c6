/*
 * Runs Facebook sign-up, sign-in and permission updates against the web services. A static entry
 * point sets the mode flags on the first instance and calls Login. Login subscribes to Facebook
 * session events and either logs in or reauthorizes missing permissions, and success on either
 * path leads to GetToken, which sends one web request chosen by the mode. Update polls that
 * request and stores the returned credentials and wallet values on success. On known server errors
 * it switches to sign-in, the sign-up screen or a merge choice; other failures end the attempt
 * with a popup.
 */
using UnityEngine;

/// <summary>
/// Facebook button logic used in the sign In and sign Up screens
/// </summary>
public class SignUpWithFacebook : MonoBehaviour {
	/// <summary>
	/// Requested on a fresh login, and compared against the session's granted list when a session
	/// already exists.
	/// </summary>
	public string[] mDesiredReadPermissions;

	/// <summary>
	/// Popup templates set in the inspector. The failure handlers copy them into new requests
	/// before appending error text, so the templates themselves stay unchanged.
	/// </summary>
	public TextScrollPopups.ScrollTextPopupRequest mNoInternet;
	public TextScrollPopups.ScrollTextPopupRequest mNoAuthority;
	public TextScrollPopups.ScrollTextPopupRequest mLoginFailed;
	public TextScrollPopups.ScrollTextPopupRequest mNotLoggedIn;
	public TextScrollPopups.ScrollTextPopupRequest mErrorCreatingUser;
	public TextScrollPopups.ScrollTextPopupRequest mErrorLogin;
	public TextScrollPopups.ScrollTextPopupRequest mErrorChangingAccountInfo;
	public TextScrollPopups.ScrollTextPopupRequest mSignUpInstead;
	public TextScrollPopups.ScrollTextPopupRequest mSuccess;
	public TextScrollPopups.ScrollTextPopupRequest mNoInternetConnection;

	public string mMainMenu;
	/// <summary>
	/// Screen opened by both merge choices; when it is empty, they only log an error.
	/// </summary>
	public string mSignInMenuID									= string.Empty;

	/// <summary>
	/// The pending web call. While it is non-null, GetToken cannot start another, and Update clears
	/// it once it is done.
	/// </summary>
	private WebResult mFacebookRequest							= null;

	/// <summary>
	/// Both false means sign-in. mSignUp creates an account, and mUpdateInfo renegotiates
	/// permissions and refreshes only the display name.
	/// </summary>
	private bool mSignUp										= false;
	private bool mUpdateInfo									= false;

	/// <summary>
	/// First instance to wake; the static entry points do nothing while this is null.
	/// </summary>
	private static SignUpWithFacebook Local						= null;

	/// <summary>
	/// Wants permission to private info other than the standard. 
	/// Is set on awake
	/// </summary>
	public static string[] DesiredReadPermissions				{
		// Falls back to an empty array when there is no instance or no inspector list.
		get {
			if(Local != null && Local.mDesiredReadPermissions != null) return Local.mDesiredReadPermissions;
			else return new string[0];
		}
	}

	/// <summary>
	/// Static, so it outlives this component. It is set true only by DidChooseToLinkAccounts and
	/// cleared, with the email, by DidChooseNotToLinkAccounts.
	/// </summary>
	private static bool _WillMergeFBAccount						= false;
	public static bool WillMergeFBAccount						{
		get {
			return _WillMergeFBAccount;
		}
		set {
			_WillMergeFBAccount									= value;
		}
	}

	private static string _EMailToMerge							= null;
	public static string EMailToMerge							{
		get {
			return _EMailToMerge;
		}
		set {
			_EMailToMerge										= value;
		}
	}

	void Awake() {
		if(Local == null) {
			Local = this;
		}
	}

	#region signup methods
	/// <summary>
	/// Starts the facebook signing up process for creating a new account, will call GetToken on success
	/// </summary>
	public static void SignUp() {
		if(Local == null) return;

		Local.mSignUp											= true;
		Local.mUpdateInfo										= false;	
		Local.Login();
	}

	/// <summary>
	/// Starts the facebook signing up process for logging in on a account with FB_ID
	/// </summary>
	public static void SignIn() {
		if(Local == null) return;
		Local.mSignUp											= false;
		Local.mUpdateInfo										= false;
		Local.Login();
	}

	/// <summary>
	/// Starts the facebook signing up process for renegociating permissions
	/// </summary>
	public static void UpdateInfo() {
		if(Local == null) return;
		Local.mSignUp											= false;
		Local.mUpdateInfo										= true;
		Local.Login();
	}

	private void Login() { 
		//Check connection
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			TextScrollPopups.RequestPopup(mNoInternet);
			return;
		}
		
		// Handlers are subscribed on every login and removed in GetToken, LoginFailed or
		// ReAuthFailed, so each attempt must reach one of those to avoid duplicate callbacks.
		FacebookManager.sessionOpenedEvent += GetToken;
		FacebookManager.loginFailedEvent += LoginFailed; 
		
		// With an open session, only the missing permissions are requested again. Without one, a
		// full login starts, and its result arrives through sessionOpenedEvent or
		// loginFailedEvent.
		if(FacebookAndroid.isSessionValid()) {
			System.Collections.Generic.List<object> permissions		= FacebookAndroid.getSessionPermissions();
			
			bool lacksPermissions									= false;
			string[] reRequestPermissions							= new string[0];
			// Collects each desired permission missing from the granted list: desired [a, b] with
			// only a granted re-requests [b].
			for(int i = 0; i < mDesiredReadPermissions.Length; i++) {
				if(!permissions.Contains(mDesiredReadPermissions[i])) {
					lacksPermissions = true;
					ArrayHelper.AddObjectToArray<string>(mDesiredReadPermissions[i], reRequestPermissions, out reRequestPermissions);
				}
			}
			
			if(lacksPermissions) {
				// The reauthorization result returns through ReAuthDone or ReAuthFailed. The
				// session handlers stay subscribed until then.
				FacebookManager.reauthorizationSucceededEvent += ReAuthDone;
				FacebookManager.reauthorizationFailedEvent += ReAuthFailed;
				FacebookAndroid.reauthorizeWithReadPermissions(reRequestPermissions);
			} else {
				//has all 
				GetToken();
			}
		} else {
			//Hasnt requested
			FacebookAndroid.loginWithReadPermissions(mDesiredReadPermissions);
		}
	}
	
	private void GetToken() {
		// Unsubscribed first, so a later session-open event does not run GetToken again for this
		// attempt.
		FacebookManager.sessionOpenedEvent -= GetToken;
		FacebookManager.loginFailedEvent -= LoginFailed;
		
		bool sessionValid												= FacebookAndroid.isSessionValid();

		string token													= string.Empty;
		// The token is read only with a valid session and a connection; otherwise it stays empty
		// and no request is sent.
		if(sessionValid &&  Application.internetReachability != NetworkReachability.NotReachable)
			token														= FacebookAndroid.getAccessToken();
		
		// The mode picks the call: update info first, then sign-up, else sign-in. The spinner
		// raised here is lowered in Update when the request finishes.
		if(mFacebookRequest == null && !string.IsNullOrEmpty(token)) {
			//Send web request to create account in web services
			if(mUpdateInfo) {
				mFacebookRequest										= WebServices.ChangeAccountInfoFacebook(token);
				
			} else {
				if(mSignUp) {
					mFacebookRequest									= WebServices.CreateUserFacebook(token);
					
				} else {
					mFacebookRequest									= WebServices.SignInWithFacebook(token);
				}
			}
			SpinningFootballManager.IncreaseSpinningFootball();
		} else {
			// A valid session without a token or connection, or with a request still pending, shows
			// no popup and silently ends the attempt.
			if(!sessionValid) {
				TextScrollPopups.RequestPopup(mNotLoggedIn);
			}
		}
	}
	
	/// <summary>
	/// The missing permissions were granted, so this continues to GetToken, which also removes the
	/// session handlers.
	/// </summary>
	private void ReAuthDone() {
		FacebookManager.reauthorizationSucceededEvent -= ReAuthDone;
		FacebookManager.reauthorizationFailedEvent -= ReAuthFailed;
		
		GetToken();
	}
	
	/// <summary>
	/// Removes all four handlers, because a failed reauthorization ends the attempt before GetToken
	/// can clean up.
	/// </summary>
	private void ReAuthFailed(Prime31.P31Error error) {
		FacebookManager.reauthorizationSucceededEvent -= ReAuthDone;
		FacebookManager.reauthorizationFailedEvent -= ReAuthFailed;
		FacebookManager.sessionOpenedEvent -= GetToken;
		FacebookManager.loginFailedEvent -= LoginFailed;
		
		// Built as a new request from the mNoAuthority template, so appending the error does not
		// alter the template.
		TextScrollPopups.ScrollTextPopupRequest popupRequest	= new TextScrollPopups.ScrollTextPopupRequest();
		popupRequest.Small										= mNoAuthority.Small;
		popupRequest.UseTag										= mNoAuthority.UseTag;
		popupRequest.Title										= mNoAuthority.Title;
		popupRequest.Text										= mNoAuthority.Text;
		popupRequest.Error										= mNoAuthority.Error;
		if(popupRequest.UseTag) {
			popupRequest.Title									= NeoLanguageManager.Get(popupRequest.Title);
			popupRequest.Text									= NeoLanguageManager.Get(popupRequest.Text);
		}
		
		popupRequest.Text										+= " " + error;
		TextScrollPopups.RequestPopup(popupRequest);
		
		DebugManager.Log("Facebook", "Authorization failed: " + error);
	}
	
	/// <summary>
	/// Removes the two session handlers Login added, then shows mLoginFailed with the error
	/// appended.
	/// </summary>
	private void LoginFailed(Prime31.P31Error error) {
		FacebookManager.sessionOpenedEvent -= GetToken;
		FacebookManager.loginFailedEvent -= LoginFailed;
		
		TextScrollPopups.ScrollTextPopupRequest popupRequest	= new TextScrollPopups.ScrollTextPopupRequest();
		popupRequest.Small										= mLoginFailed.Small;
		popupRequest.UseTag										= mLoginFailed.UseTag;
		popupRequest.Title										= mLoginFailed.Title;
		popupRequest.Text										= mLoginFailed.Text;
		popupRequest.Error										= mLoginFailed.Error;
		if(popupRequest.UseTag) {
			popupRequest.Title									= NeoLanguageManager.Get(popupRequest.Title);
			popupRequest.Text									= NeoLanguageManager.Get(popupRequest.Text);
		}

		popupRequest.Text										+= " " + error;
		TextScrollPopups.RequestPopup(popupRequest);
		
		DebugManager.Log("Facebook", "Login failed: " + error);
	}
	#endregion
	
	#region account linking methods
	/// <summary>
	/// B choice of the merge popup. It flags the merge and opens the sign-in screen, keeping the
	/// email stored from the EmailExists response.
	/// </summary>
	private void DidChooseToLinkAccounts() {
		if(!string.IsNullOrEmpty(mSignInMenuID)) {
			DebugManager.Error("FBMerge:", "Did Chouse to merge accounts");
			
			_WillMergeFBAccount							= true;	
			MenuManager.GoToMenuScreen(mSignInMenuID);
			
		} else {
			DebugManager.Error("FBMerge:", "SignUpWithFacebook.mSignInMenuID not set");	
		}
	}
	
	/// <summary>
	/// A choice of the merge popup. It clears the merge flag and the stored email, then opens the
	/// same sign-in screen.
	/// </summary>
	private void DidChooseNotToLinkAccounts() {
		if(!string.IsNullOrEmpty(mSignInMenuID)) {
			_WillMergeFBAccount					= false;
			_EMailToMerge						= null;
			
			MenuManager.GoToMenuScreen(mSignInMenuID);
			
		} else {
			DebugManager.Error("FBMerge:", "SignUpWithFacebook.mSignInMenuID not set");	
		}
	}
	#endregion
	
	void Update() {
		//Flip on account exists and account in use
		if(mFacebookRequest != null && mFacebookRequest.IsDone) {
			Debug.Log("FBResult is not null");

			if(mFacebookRequest.Success) {
				Debug.Log("FBResult is success");
				DebugManager.Log("FBMerge:", "Success");

				// An info update refreshes only the display name. Sign-up and sign-in also store
				// the token and mark the account as logged in with Facebook.
				if(mUpdateInfo) {
					WebServiceParameters.DisplayName				= (string)mFacebookRequest.Data["DisplayName"];
					
				} else {
					WebServiceParameters.TokenID					= (string)mFacebookRequest.Data["TokenId"];
					WebServiceParameters.DisplayName				= (string)mFacebookRequest.Data["DisplayName"];
					WebServiceParameters.LoggedInWithFacebook		= true;
				}
				
				TextScrollPopups.RequestPopup(mSuccess);
				
				// Credits and Points are optional in the response. A credit value of exactly 500
				// is also passed to WelcomeReward before the wallet is set.
				if(mFacebookRequest.Data.ContainsKey("Credits")) {
					int credits										= int.Parse(mFacebookRequest.Data["Credits"].ToString());
					if(credits == 500){
						WelcomeReward.GiveReward(credits);
					}
					Wallet.SetCredits(credits);
				}
				
				if(mFacebookRequest.Data.ContainsKey("Points")) {
					int points										= int.Parse(mFacebookRequest.Data["Points"].ToString());
					Wallet.SetPoints(points);
				}

				if(mFacebookRequest.Data.ContainsKey("SupporterTitleScore")) {
					SupporterTitleHandler.UpdateScore(double.Parse(mFacebookRequest.Data["SupporterTitleScore"].ToString()));
				}

				PriceManager.UpdatePrices();
				
				MenuManager.GoToMenuScreen(mMainMenu);
				
				PlayGlow.SetGlowState(true);
				
				// share on facebook
				SocialManager.ShareOnFacebook("STARTPLAYING");
				
				VeldeRiaNotifications.Refresh();
				
			} else {
				Debug.Log("FBResult is Error");

				// A sign-up whose email is already on the server offers a merge instead of an
				// error popup. The request is cleared here, and the shared reset below still
				// lowers the spinner.
				if(mFacebookRequest.Error == "EmailExists" && mSignUp == true) {
					DebugManager.Log("FBMerge:", "EmailExists");
					//if already exists on server with e-mail from FB, give option to merge account
					ChoicePopups.RequestPopup(new ChoicePopups.ChoicePopupRequest(){
						A_Choice = DidChooseNotToLinkAccounts,
						B_Choice = DidChooseToLinkAccounts,
						Title = "MERGE_ACCOUNTS_TITLE",
						Text = "MERGE_ACCOUNTS_TEXT",
						UseTags = true,
						UseSymbols = true});
					
					if (mFacebookRequest.Data == null)
					{
						DebugManager.Log("mFacebookRequest.Data == null");
					}
					else if(mFacebookRequest.Data.ContainsKey("Email")) {
						_EMailToMerge = (string)mFacebookRequest.Data["Email"];
					} else {
						DebugManager.Log("FBMerge", "No email attached to EmailExists");	
					}
					
					mFacebookRequest						= null;
				} else if(mFacebookRequest.Error == "UserExists" && mSignUp == true) {
					DebugManager.Log("FBMerge:", "UserExists");
					//if user exists on server sign in with same facebook ID
					mFacebookRequest				= null;
					// Lowered here because the return skips the shared reset; SignIn raises it
					// again if its request starts.
					SpinningFootballManager.DecreaseSpinningFootball();
					Debug.Log("\nUSER EXISTS ON SERVER, SIGNIN IN INSTEAD\n");
					SignIn();
					return;
					
				} else if(mFacebookRequest.Error == "IncorrectCredentials" && mSignUp == false) {
					DebugManager.Log("FBMerge:", "IncorrectCredentials && !mSignUp");
					//if user is logged in on FB and doesnt exist on WS sign up
					mFacebookRequest				= null;
					// Same early return. A sign-in for an account the server does not know sends
					// the user to the sign-up screen instead.
					SpinningFootballManager.DecreaseSpinningFootball();
					MenuManager.GoToMenuScreen("_11SignUp");
					TextScrollPopups.RequestPopup(mSignUpInstead);
					return;
					
				} else if(mFacebookRequest.Error == "FbAccountInUse") {
					// Stores credentials as on success, but skips the wallet, price and popup
					// steps, and it opens _02MainMenu rather than mMainMenu.
					DebugManager.Log("FBMerge:", "FbAccountInUse");
					//We seem to be logged in to the CorrectAccount
					
					if(mUpdateInfo) {
						WebServiceParameters.DisplayName				= (string)mFacebookRequest.Data["DisplayName"];
						
					} else {
						WebServiceParameters.TokenID					= (string)mFacebookRequest.Data["TokenId"];
						WebServiceParameters.DisplayName				= (string)mFacebookRequest.Data["DisplayName"];
						WebServiceParameters.LoggedInWithFacebook		= true;
					}
					
					MenuManager.GoToMenuScreen("_02MainMenu");
					
				} else if(mUpdateInfo) {
					// The remaining errors pick a template by mode and append the localized error
					// code.
					TextScrollPopups.ScrollTextPopupRequest popupRequest	= new TextScrollPopups.ScrollTextPopupRequest();
					popupRequest.Small										= mErrorChangingAccountInfo.Small;
					popupRequest.UseTag										= mErrorChangingAccountInfo.UseTag;
					popupRequest.Title										= mErrorChangingAccountInfo.Title;
					popupRequest.Text										= mErrorChangingAccountInfo.Text;
					popupRequest.Error										= mErrorChangingAccountInfo.Error;
					if(popupRequest.UseTag) {
						popupRequest.Title									= NeoLanguageManager.Get(popupRequest.Title);
						popupRequest.Text									= NeoLanguageManager.Get(popupRequest.Text);
					}
					
					popupRequest.Text										= popupRequest.Text + " " + NeoLanguageManager.Get(mFacebookRequest.Error);
					TextScrollPopups.RequestPopup(popupRequest);
					
				} else if(mSignUp) {
					TextScrollPopups.ScrollTextPopupRequest popupRequest	= new TextScrollPopups.ScrollTextPopupRequest();
					popupRequest.Small										= mErrorCreatingUser.Small;
					popupRequest.UseTag										= mErrorCreatingUser.UseTag;
					popupRequest.Title										= mErrorCreatingUser.Title;
					popupRequest.Text										= mErrorCreatingUser.Text;
					popupRequest.Error										= mErrorCreatingUser.Error;
					if(popupRequest.UseTag) {
						popupRequest.Title									= NeoLanguageManager.Get(popupRequest.Title);
						popupRequest.Text									= NeoLanguageManager.Get(popupRequest.Text);
					}
					
					popupRequest.Text										= popupRequest.Text + " " + NeoLanguageManager.Get(mFacebookRequest.Error);
					TextScrollPopups.RequestPopup(popupRequest);
					
				} else {
					TextScrollPopups.ScrollTextPopupRequest popupRequest	= new TextScrollPopups.ScrollTextPopupRequest();
					popupRequest.Small										= mErrorLogin.Small;
					popupRequest.UseTag										= mErrorLogin.UseTag;
					popupRequest.Title										= mErrorLogin.Title;
					popupRequest.Text										= mErrorLogin.Text;
					popupRequest.Error										= mErrorLogin.Error;
					if(popupRequest.UseTag) {
						popupRequest.Title									= NeoLanguageManager.Get(popupRequest.Title);
						popupRequest.Text									= NeoLanguageManager.Get(popupRequest.Text);
					}

					popupRequest.Text										= popupRequest.Text + " " + NeoLanguageManager.Get(mFacebookRequest.Error);
					TextScrollPopups.RequestPopup(popupRequest);
				}
			}
			Debug.Log("FBResult is set to null");
			// Shared reset: clears the request so GetToken can start another, and lowers the
			// spinner raised when the request was sent.
			mFacebookRequest														= null;
			SpinningFootballManager.DecreaseSpinningFootball();
		}
	}
}
