/*
 * Creates an account from the sign-up form. InputAction checks connectivity and the form fields,
 * then starts a create-user request that Update polls each frame. On success Update stores the
 * token and display name, applies any credits, points and title score sent back, and moves to the
 * main menu, while known error codes each show their own popup. IsValidEmail first converts the
 * domain to ASCII through DomainMapper, which reports failure by setting the shared invalid flag,
 * and then matches the address against a pattern.
 */
using UnityEngine;
using System;


public class ButtonSignUp : ButtonAction {
	public TextScrollPopups.ScrollTextPopupRequest mNameTooShort;
	public TextScrollPopups.ScrollTextPopupRequest mFaultyEmail;
	public TextScrollPopups.ScrollTextPopupRequest mWrongEmailFormat;
	public TextScrollPopups.ScrollTextPopupRequest mPasswordTooShort;
	public TextScrollPopups.ScrollTextPopupRequest mSameEmailAsOtherPlayer;
	public TextScrollPopups.ScrollTextPopupRequest mSameDisplayNameAsOtherPlayer;
	public TextScrollPopups.ScrollTextPopupRequest mSuccess;
	public TextScrollPopups.ScrollTextPopupRequest mNoInternetConnection;
	public SpriteText mDisplayNameText;
	public SpriteText mEmailText;
	public SpriteText mRetypeEmailText;
	public SpriteText mPasswordText;
	public string mMainMenu;
	/// <summary>
	/// The pending create-user request. While it is non-null, new presses are ignored until Update
	/// clears it.
	/// </summary>
	private WebResult mResult;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				TextScrollPopups.RequestPopup(mNoInternetConnection);
				return;
			}

			// Checks run in order and stop at the first failure, so only one popup shows; no new
			// request starts while one is pending.
			if(mResult == null && ValidateInfo())
			{
				
				mResult = WebServices.CreateUser(mEmailText.Text, mPasswordText.Text, mDisplayNameText.Text);
				
				SpinningFootballManager.IncreaseSpinningFootball();
			}
		}
	}


	bool ValidateInfo()
	{
		// Names need at least 4 characters and passwords at least 6, so a 3-character name fails
		// here.
		if(mDisplayNameText.Text.Length <= 3)
		{
			TextScrollPopups.RequestPopup(mNameTooShort);	
			return false;
		}

		// The two email fields are compared exactly, so a difference in case fails.
		if(mEmailText.Text != mRetypeEmailText.Text)
		{
			TextScrollPopups.RequestPopup(mFaultyEmail);	
			return false;
		}

		if(!IsValidEmail(mEmailText.Text))
		{

			TextScrollPopups.RequestPopup(mWrongEmailFormat);	
			return false;
		}

		if(mPasswordText.Text.Length <= 5)
		{
			
			TextScrollPopups.RequestPopup(mPasswordTooShort);	
			return false;
		}

		return true;
	}


	public bool IsValidEmail(string strIn)
    {
        // Reset first, because DomainMapper only ever sets the flag and never clears it.
        invalid = false;
        if (String.IsNullOrEmpty(strIn))
            return false;
 
        // The pattern captures the first '@' and everything after it, so only the domain part is
        // passed to DomainMapper and rewritten.
        strIn = System.Text.RegularExpressions.Regex.Replace(strIn,@"(@)(.+)$", this.DomainMapper,System.Text.RegularExpressions.RegexOptions.None);
        if (invalid)
            return false;
 
        // The local part is one or more groups of allowed characters joined by single dots. The
        // domain must be dotted labels ending in a 2 to 4 letter top-level name, or four
        // dot-separated groups of 1 to 3 digits. \z anchors at the very end, and matching ignores
        // case.
        return System.Text.RegularExpressions.Regex.IsMatch(strIn,
            @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*" + "@" + @"((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))\z", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }
 	
	private string DomainMapper(System.Text.RegularExpressions.Match match)
    {
        // IdnMapping class with default property values.
        System.Globalization.IdnMapping idn = new System.Globalization.IdnMapping();
 
        string domainName = match.Groups[2].Value;
        try {
            // Converts an internationalized domain to its ASCII-compatible form. An
            // ArgumentException marks the address invalid, and the domain is then returned
            // unconverted.
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException) {
            invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }
    /// <summary>
    /// Set by DomainMapper during the Replace call and read right after it in IsValidEmail.
    /// </summary>
    bool invalid;

	// Update is called once per frame
	void Update () {
		if(mResult != null && mResult.IsDone)
		{
			SpinningFootballManager.DecreaseSpinningFootball();
			if(mResult.Success)
			{
				WebServiceParameters.TokenID = (string)mResult.Data["TokenId"];
				// The display name comes from the form field rather than from the response.
				WebServiceParameters.DisplayName = mDisplayNameText.Text;
				
				TextScrollPopups.RequestPopup(mSuccess);
				
				if(mResult.Data.ContainsKey("Credits"))
				{
					int credits = int.Parse(mResult.Data["Credits"].ToString());
					// The welcome reward is given only when the returned credits are exactly 500;
					// any other amount just sets the wallet.
					if(credits==500)
					{
						WelcomeReward.GiveReward(credits);
					}
					Wallet.SetCredits(credits);  
				}
				
				if(mResult.Data.ContainsKey("Points"))
				{
					int points = int.Parse(mResult.Data["Points"].ToString());
					Wallet.SetPoints(points);  
				}

				if(mResult.Data.ContainsKey("SupporterTitleScore"))
				{
					SupporterTitleHandler.UpdateScore(double.Parse(mResult.Data["SupporterTitleScore"].ToString()));
				}
				
				PriceManager.UpdatePrices();
				MenuManager.GoToMenuScreen(mMainMenu);
				PlayGlow.SetGlowState(true);
				SocialManager.ShareOnFacebook("STARTPLAYING");

				VeldeRiaNotifications.Refresh();
				
			}
			else if(mResult.Error == "UserExists")
			{
				TextScrollPopups.RequestPopup(mSameEmailAsOtherPlayer);
			}
			else if(mResult.Error == "HERPADERNAME")
			{
				TextScrollPopups.RequestPopup(mSameDisplayNameAsOtherPlayer);
			}
			else
			{
				// Any other error code shows the no-connection popup.
				TextScrollPopups.RequestPopup(mNoInternetConnection);
			}
			// Cleared after every outcome so the button can send again.
			mResult=null;
		}
	}
}
