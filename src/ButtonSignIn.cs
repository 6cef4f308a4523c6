/*
 * Signs a player in with email and password and, when a Facebook merge is pending, links that
 * Facebook account afterwards. InputAction starts the sign-in request, and Update polls it each
 * frame. On success Update stores the token, display name, wallet and title values, then either
 * goes to the main menu or starts the link request. The link result is polled in a second branch
 * of Update. Each request that starts raises the spinner once, and its completion lowers it once.
 */
using UnityEngine;


public class ButtonSignIn : ButtonAction {
	public TextScrollPopups.ScrollTextPopupRequest mSuccessRequest;
	public TextScrollPopups.ScrollTextPopupRequest mFailRequest;
	public TextScrollPopups.ScrollTextPopupRequest mInvalidCredentials;
	public TextScrollPopups.ScrollTextPopupRequest mNoInternet;
	public SpriteText mEmailText;
	
	public SpriteText mPasswordText;
	
	public string mMainMenu;
	/// <summary>
	/// The pending sign-in request. While it is non-null, new presses are ignored and the first
	/// branch of Update runs.
	/// </summary>
	private WebResult mResult;
	/// <summary>
	/// The pending Facebook link request, started after a successful sign-in or after a timeout
	/// retry.
	/// </summary>
	private WebResult mMergeResult;

	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			// The offline check comes first, so no request or spinner starts without reachability.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				TextScrollPopups.RequestPopup(mNoInternet);
			}
			else if(mResult == null && mEmailText.Text.Length > 0 && mPasswordText.Text.Length > 0)
			{
				// No new request starts while one is pending, so each increase of the spinner is
				// matched by one decrease when the result completes in Update.
				mResult = WebServices.SignIn(mEmailText.Text, mPasswordText.Text);
				
				SpinningFootballManager.IncreaseSpinningFootball();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(mResult != null)
		{
			if(mResult.IsDone)
			{
				DebugManager.Log("FBMerge:","mResult.IsDone");
				SpinningFootballManager.DecreaseSpinningFootball();
				if(mResult.Success)
				{
					// TokenId and DisplayName are cast directly, while the optional counts are
					// parsed from their string form, so any numeric type in the response parses
					// the same way.
					WebServiceParameters.TokenID = (string)mResult.Data["TokenId"];
					WebServiceParameters.DisplayName = (string)mResult.Data["DisplayName"];
					
					if(mResult.Data.ContainsKey("Credits"))
					{
						int credits = int.Parse(mResult.Data["Credits"].ToString());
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
					// Runs on every successful sign-in, whether or not a SupporterTitleScore value
					// came back.
					SupporterTitleHandler.UpdateRequest();
					
					PriceManager.UpdatePrices();
					
					VeldeRiaNotifications.Refresh();

					PlayGlow.SetGlowState(true);

					
					//MERGE FB ACCOUNT
					if(SignUpWithFacebook.WillMergeFBAccount)
					{
						DebugManager.Log("FBMerge:","Will try to merge");
						if(!string.IsNullOrEmpty(SignUpWithFacebook.EMailToMerge))
						{
							DebugManager.Log("FBMerge:","!string.IsNullOrEmpty(SignUpWithFacebook.EMailToMerge)");
							// The link goes ahead only when the signed-in email is the one
							// recorded for merging. A mismatch or an empty record sends the player
							// straight to the main menu, signed in.
							if(mEmailText.Text == SignUpWithFacebook.EMailToMerge)
							{
								DebugManager.Log("mEmailText.Text == SignUpWithFacebook.EMailToMerge");
								// Without a valid Facebook session there is no access token to
								// send, so the player goes to the main menu instead.
								bool isConnected = FacebookAndroid.isSessionValid();
								
								if(isConnected)
								{
									string token = SocialManager.GetFBAccessToken();
									// Reuses the typed email and password together with the
									// Facebook access token.
									mMergeResult = WebServices.LinkAccountToFacebook(mEmailText.Text, mPasswordText.Text, token);
							
									SpinningFootballManager.IncreaseSpinningFootball();
									DebugManager.Log("FBMerge:","Did use marge call");
								}	
								else
								{
									DebugManager.Log("FBMerge:","Invalid facebook session");
									MenuManager.GoToMenuScreen(mMainMenu);
								}
							}
							else
							{
								DebugManager.Log("FBMerge:","EmailInput and _MailToMerge missmatch");
								MenuManager.GoToMenuScreen(mMainMenu);
							}
						}
						else
						{
							DebugManager.Log("FBMerge:","_MailToMerge is empty or null");
							MenuManager.GoToMenuScreen(mMainMenu);
						}
					}
					else
					{
						DebugManager.Log("FBMerge:","SignUpWithFacebook.WillMergeFBAccount == false");
						MenuManager.GoToMenuScreen(mMainMenu);	
					}
				}
				else if(mResult.Error=="IncorrectCredentials")
				{
					TextScrollPopups.RequestPopup(mInvalidCredentials);
				}
				else
				{
					TextScrollPopups.RequestPopup(mFailRequest);
				}
				// Cleared after every outcome, so this branch handles each result once and the
				// button can start a new request.
				mResult=null;
			}
		}
		else if( mMergeResult != null && mMergeResult.IsDone)
		{
			// This branch runs only while no sign-in request is pending, so a link request started
			// above is handled on a later frame. Its completion lowers the spinner raised when the
			// request was sent.
			SpinningFootballManager.DecreaseSpinningFootball();
			if(mMergeResult.Success)
			{
				DebugManager.Log("FBMerge:","The merge request did Succed:" + mMergeResult.Error);
				// Clears the pending merge record before signing in with Facebook.
				SignUpWithFacebook.WillMergeFBAccount = false;
				SignUpWithFacebook.EMailToMerge = null;
				SignUpWithFacebook.SignIn();
			}
			// Could not merge account cause the fb account is already in use
			else if(mMergeResult.Error == "FbAccountInUse")
			{
				// This case is only logged, with no popup or screen change, so the player stays on
				// this screen.
				DebugManager.Log("FBMerge:","FbAccountInUse:" + mMergeResult.Error);
			}
			//Merging the facebook account did time out
			else if(mMergeResult.Error == "TimeOut")
			{
				DebugManager.Log("FBMerge:","TimeOut:" + mMergeResult.Error);	
				
				// Retrying sends the link request again; not retrying goes on to the main menu signed in.
				ChoicePopups.RequestPopup( new ChoicePopups.ChoicePopupRequest(){
						A_Choice = UserChouseNotToRetryTimeoutMerge,
						B_Choice = UserChouseToRetryTimeoutMerge,
						Title = "MERGE_ACCOUNTS_TITLE",
						Text = "RETRY_MERGE_ACCOUNTS_TEXT",
						UseTags= true
					});
				
			}
			else{
				TextScrollPopups.RequestPopup(mFailRequest);
				DebugManager.Log("FBMerge:","The merge request did fail:" + mMergeResult.Error);
			}
			// Cleared after every outcome. A timeout retry sets it again from the popup callback.
			mMergeResult=null;
		}
	}
	
	
	/// <summary>
	/// The retry path sends the link request again with the current field values and raises the
	/// spinner, which the merge branch of Update lowers when the request completes.
	/// </summary>
	void UserChouseToRetryTimeoutMerge()
	{	
		string token = SocialManager.GetFBAccessToken();
		mMergeResult = WebServices.LinkAccountToFacebook(mEmailText.Text, mPasswordText.Text, token);
	
		SpinningFootballManager.IncreaseSpinningFootball();
		DebugManager.Log("FBMerge:","Did use marge call");	
	}	
	void UserChouseNotToRetryTimeoutMerge()
	{
		MenuManager.GoToMenuScreen(mMainMenu);
	}
}
