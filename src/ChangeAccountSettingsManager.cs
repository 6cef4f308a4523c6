/*
 * Lets a player signed in without Facebook change display name, email and password. On enable it
 * shows one of three panels through a near-immediate Invoke: a sign-in prompt, a Facebook notice,
 * or a spinner while account info is fetched. Update polls two WebResult requests. The
 * account-info fetch fills the starting name and email and then shows the edit menu. The change
 * request reports success, or one of two known errors, by popup. The starting values are kept so
 * that only fields the player changed are sent.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

public class ChangeAccountSettingsManager : MonoBehaviour {	
	public TextScrollPopups.ScrollTextPopupRequest mNameTooShort;
	public TextScrollPopups.ScrollTextPopupRequest mWrongEmailFormat;
	public TextScrollPopups.ScrollTextPopupRequest mNewPasswordTooShort;
	public TextScrollPopups.ScrollTextPopupRequest mSameEmailAsOtherPlayer;
	public TextScrollPopups.ScrollTextPopupRequest mIncorrectPassword;
	public TextScrollPopups.ScrollTextPopupRequest mSuccess;
	public UITextField mDNameField;
	public UITextField mEmailField;
	public UITextField mDisplayNameText;
	public UITextField mEmailText;
	public UITextField mNewPasswordText;
	public UITextField mPasswordText;
	public GameObject mGoSignIn;
	public GameObject mSpinningFootBall;
	public GameObject mChangeAccountSettingsMenu;
	public GameObject mSignedInWithFacebook;
	/// <summary>
	/// mResult is the pending change request and mEmailResult the pending account-info fetch;
	/// Update sets each back to null once handled, so each outcome is processed once.
	/// </summary>
	WebResult mResult = null;
	WebResult mEmailResult = null;
	/// <summary>
	/// Baselines compared against the edited text; a field equal to its baseline is sent as null.
	/// </summary>
	string mInitialDisplayName = string.Empty;
	string mInitialEmail = string.Empty;
	/// <summary>
	/// Set by DomainMapper when the domain can't be converted to ASCII; reset at the start of each
	/// IsValidEmail call.
	/// </summary>
	bool invalid;

    private void OnEnable()
    {
		mInitialDisplayName = WebServiceParameters.DisplayName;
		// Both password fields are emptied on every enable, so typed passwords don't carry over
		// between visits.
		mNewPasswordText.Text = string.Empty;
		mPasswordText.Text = string.Empty;
		if ( string.IsNullOrEmpty(WebServiceParameters.TokenID) ) {
			// The panel switch runs through Invoke, after OnEnable has returned, rather than
			// inside it.
			Invoke("SignInPlease", 0.000001f);
		}
		else if ( WebServiceParameters.LoggedInWithFacebook ) {
			Invoke("SignedFacebook", 0.000001f);
		}
		else {
			Invoke("GetEmail", 0.000001f);
		}
    }

	void GetEmail () {
		mGoSignIn.SetActive(false);
		mChangeAccountSettingsMenu.SetActive(false);
		mSignedInWithFacebook.SetActive(false);
		mSpinningFootBall.SetActive(true);
		// Update polls this result; a failed fetch is retried there while a token still exists.
		mEmailResult = WebServices.GetAccountInfo();
	}

	void SignInPlease () {
		mSpinningFootBall.SetActive(false);
		mChangeAccountSettingsMenu.SetActive(false);
		mSignedInWithFacebook.SetActive(false);
		mGoSignIn.SetActive(true);
	}

	void SignedFacebook () {
		mGoSignIn.SetActive(false);
		mChangeAccountSettingsMenu.SetActive(false);
		mSpinningFootBall.SetActive(false);
		mSignedInWithFacebook.SetActive(true);
	}

	void InsertNameAndEmail () {
		mDNameField.Text = mInitialDisplayName;
		mEmailField.Text = mInitialEmail;
	}

    public void ChangeSettings()
    {
		// With no network the player is sent to the splash screen and no request is made.
		if ( Application.internetReachability == NetworkReachability.NotReachable ) {
			MenuManager.GoToMenuScreen("_01Splash");
			return;
		}
		if ( ValidateInfo() == true ) {
			// The current password is always sent. Name and email are sent only when they differ
			// from their baselines, and the new password only when non-empty; otherwise null.
			// Example: name unchanged and email changed gives (password, null, newEmail, null).
			mResult = WebServices.ChangeAccountInfo(mPasswordText.Text, mDisplayNameText.Text != mInitialDisplayName ? mDisplayNameText.Text : null, mEmailText.Text != mInitialEmail ? mEmailText.Text : null, mNewPasswordText.Text.Length > 0 ? mNewPasswordText.Text : null);
			// Balanced by the decrease in Update when this request finishes.
			SpinningFootballManager.IncreaseSpinningFootball();
		}
		else {
		}
	}

	/// <summary>
	/// Only the first failing rule shows a popup. Name needs at least 4 characters, email must pass
	/// IsValidEmail, and a new password must be empty or at least 6 characters long: length 5 is
	/// rejected, length 6 passes.
	/// </summary>
	bool ValidateInfo () {
		if ( mDisplayNameText.Text.Length < 4 ) {
			TextScrollPopups.RequestPopup(mNameTooShort);
			return false;
		}
		if ( IsValidEmail(mEmailText.Text) == false ) {
			TextScrollPopups.RequestPopup(mWrongEmailFormat);
			return false;
		}
		if ( mNewPasswordText.Text.Length > 0 && mNewPasswordText.Text.Length <= 5 ) {
			TextScrollPopups.RequestPopup(mNewPasswordTooShort);
			return false;
		}
		return true;
	}

	public bool IsValidEmail(string strIn)
	{
		this.invalid = false;
		if (String.IsNullOrEmpty(strIn))
			return false;

		// Use IdnMapping class to convert Unicode domain names.
		strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper,
							  RegexOptions.None);
		if (this.invalid)
			return false;

		// Return true if strIn is in valid e-mail format.
		
		return Regex.IsMatch(strIn,
			   @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*" +
			   @"@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))\z",
			   RegexOptions.IgnoreCase);
	}

	/// <summary>
	/// Regex callback where group 1 is '@' and group 2 the domain. It returns '@' plus the ASCII
	/// form of the domain, or the unchanged domain with invalid set when GetAscii throws
	/// ArgumentException.
	/// </summary>
	private string DomainMapper(Match match)
	{
		// IdnMapping class with default property values.
		IdnMapping idn = new IdnMapping();

		string domainName = match.Groups[2].Value;
		try {
			domainName = idn.GetAscii(domainName);
		} catch (ArgumentException) {
			invalid = true;
		}
		return match.Groups[1].Value + domainName;
	}

	void Update () {
		if ( mEmailResult != null && mEmailResult.IsDone == true ) {
			if ( mEmailResult.Success == false ) {
				mEmailResult = null;
				// With no token the panel falls back to sign-in; otherwise GetEmail sends a new
				// fetch, so retries go on until success or until the token is gone.
				if ( string.IsNullOrEmpty(WebServiceParameters.TokenID) ) {
					SignInPlease();
				}
				else {
					GetEmail();
				}
			}
			else {
				// A missing key leaves the baseline as an empty string.
				mInitialDisplayName = mEmailResult.Data.ContainsKey("DisplayName") ? (string)mEmailResult.Data["DisplayName"] : string.Empty;
				mInitialEmail = mEmailResult.Data.ContainsKey("Email") ? (string)mEmailResult.Data["Email"] : string.Empty;
				mGoSignIn.SetActive(false);
				mSpinningFootBall.SetActive(false);
				mChangeAccountSettingsMenu.SetActive(true);
				// The fields are filled 0.1s after the menu is activated.
				Invoke("InsertNameAndEmail", 0.1f);
				mEmailResult = null;
			}
			
		}		
		if ( mResult != null && mResult.IsDone == true ) {
			
			SpinningFootballManager.DecreaseSpinningFootball();
			
			if ( mResult.Success == true ) {
				// The submitted values become the new baselines, so sending again unchanged passes
				// nulls for name and email.
				WebServiceParameters.DisplayName = mDisplayNameText.Text;
				mInitialDisplayName = mDisplayNameText.Text;
				mInitialEmail = mEmailText.Text;
				TextScrollPopups.RequestPopup(mSuccess);
				mNewPasswordText.Text = string.Empty;
				mPasswordText.Text = string.Empty;
			}
			else {
				// Any other error string shows no popup.
				if ( mResult.Error == "EmailAddressInUse" ) {
					TextScrollPopups.RequestPopup(mSameEmailAsOtherPlayer);
				}
				else if ( mResult.Error == "IncorrectPassword" ) {
					TextScrollPopups.RequestPopup(mIncorrectPassword);
				}
			}
			mResult = null;
		}
	}
}
