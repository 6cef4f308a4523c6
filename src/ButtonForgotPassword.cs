/*
 * Requests a password reset for the typed email and shows a scroll popup for the result, switching
 * two object sets between a regular layout and an email-only layout. A press validates the text,
 * then starts one web request and raises the spinner; Update polls that request. A non-null
 * mResult marks a request in flight and blocks further presses.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Globalization;

public class ButtonForgotPassword : ButtonAction
{
	public TextScrollPopups.ScrollTextPopupRequest mFail;
	public TextScrollPopups.ScrollTextPopupRequest mSuccess;
	public GameObject[] mDisableWhenRegularSignUp;
	public GameObject[] mDisableWhenResetPasswordEmailOnly;
	public SpriteText mEmailText;

	private WebResult mResult;

	private void OnEnable()
	{
		// Deferred through Invoke so the regular layout is applied after enabling, not inside
		// OnEnable itself.
		Invoke("ShowRegular",0.00001f);
	}

	void ShowRegular()
	{
		for(int i=0;i<mDisableWhenRegularSignUp.Length;i++)
		{
			if(mDisableWhenRegularSignUp[i]!=null)
				mDisableWhenRegularSignUp[i].SetActive(false);
		}
		
		for(int i=0;i<mDisableWhenResetPasswordEmailOnly.Length;i++)
		{
			if(mDisableWhenResetPasswordEmailOnly[i]!=null)
				mDisableWhenResetPasswordEmailOnly[i].SetActive(true);
		}
	}

	void ShowEmailOnly()
	{
		for(int i=0;i<mDisableWhenRegularSignUp.Length;i++)
		{
			if(mDisableWhenRegularSignUp[i]!=null)
				mDisableWhenRegularSignUp[i].SetActive(true);
		}
		
		for(int i=0;i<mDisableWhenResetPasswordEmailOnly.Length;i++)
		{
			if(mDisableWhenResetPasswordEmailOnly[i]!=null)
				mDisableWhenResetPasswordEmailOnly[i].SetActive(false);
		}
	}

	public override void InputAction(ref POINTER_INFO ptr)
	{
		// Only one request is tracked; a press before it completes is ignored.
		if(ptr.evt == mEvent && ptr.targetObj == mButton && mResult == null)
		{
			// An invalid address shows the failure popup and switches to the email-only layout
			// without contacting the server.
			if(IsValidEmail(mEmailText.Text))
			{
				mResult=WebServices.ResetPassword(mEmailText.Text);
				SpinningFootballManager.IncreaseSpinningFootball();
			}
			else
			{
				TextScrollPopups.RequestPopup(mFail);
				ShowEmailOnly();
			}
		}
	}
	
	bool invalid = false;
	/// <summary>
	/// Returns false for empty text or an unconvertible domain. Otherwise the local part must be
	/// dot-separated runs of word and listed symbol characters, and the domain must be dotted
	/// labels ending in 2 to 4 letters or four groups of 1 to 3 digits.
	/// </summary>
	public bool IsValidEmail(string strIn)
	{
		// invalid is shared with DomainMapper, so it is reset before each check.
		invalid = false;
		if (String.IsNullOrEmpty(strIn))
			return false;
		
		// Use IdnMapping class to convert Unicode domain names.
		strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper);
		if (invalid)
			return false;
		
		// Return true if strIn is in valid e-mail format.
		return Regex.IsMatch(strIn,
		                     @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*" +
		                     @"@" +
		                     @"((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))\z",
		                     RegexOptions.IgnoreCase);
	}

	private string DomainMapper(Match match)
	{
		// IdnMapping class with default property values.
		IdnMapping idn = new IdnMapping();
		
		// Group 1 is the @ sign and group 2 the rest of the text; only group 2 is converted.
		string domainName = match.Groups[2].Value;
		try {
			domainName = idn.GetAscii(domainName);
		}
		catch (ArgumentException) {
			invalid = true;
		}
		return match.Groups[1].Value + domainName;
	}

	void Update()
	{
		// The spinner raised on the press is lowered here once the request finishes. On success
		// the token and all saved preferences are cleared before going to the main menu.
		if(mResult!=null && mResult.IsDone)
		{
			SpinningFootballManager.DecreaseSpinningFootball();
			if(mResult.Success)
			{
				TextScrollPopups.RequestPopup(mSuccess);
				WebServiceParameters.TokenID=string.Empty;
				PlayerPrefs.DeleteAll();
				MenuManager.GoToMenuScreen("_02MainMenu");
			}
			else
			{
				Debug.LogWarning("WARNING - Resetting password failed: "+mResult.Error);
				TextScrollPopups.RequestPopup(mFail);
			}
			// Clearing the result lets the next press start a new request.
			mResult=null;
		}
	}
}
