using UnityEngine;

public class ButtonStartGame : ButtonAction {
	
	private WebResult mWebRequest;
	public Player TEMP_PLAYER;
	public Popup mWrongVersion;
	
	public override void InputAction (ref POINTER_INFO ptr) {
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			PerformRequest();
		}
	}
	
	
	/// <summary>
	/// A missing token or challenge id stores an already-built result instead of calling the
	/// server, so Update treats it like any other result, spinner included.
	/// </summary>
	void PerformRequest()
	{
		SpinningFootballManager.IncreaseSpinningFootball();
		if(string.IsNullOrEmpty(WebServiceParameters.TokenID))
		{
			mWebRequest = new WebResult("NoTokenID");
			return;
		}
		
		if(string.IsNullOrEmpty(WebServiceParameters.CurrentlySelectedChallengeID))
		{
			mWebRequest = new WebResult("NoChallengeID");
			return;
		}
		mWebRequest = WebServices.StartGame(WebServiceParameters.CurrentlySelectedChallengeID);
		
	}
	
	// Update is called once per frame
	void Update () {
		if(mWebRequest == null)
		{
			return;
		}
		if(!mWebRequest.IsDone)
		{
			return;
		}
		SpinningFootballManager.DecreaseSpinningFootball();
		if(!mWebRequest.Success)
		{
			HandleError();
			mWebRequest = null;
				
			return;
		}
		// The form value may come back as an integer or a floating-point number, so both are
		// accepted.
		if(mWebRequest.Data["Form"].GetType() == typeof(long))
		{
			WebServiceParameters.Form = (long)mWebRequest.Data["Form"];
		}
		else{
			WebServiceParameters.Form = (double)mWebRequest.Data["Form"];
		}
		
		
		GameplayControl.InitializeSession((string)mWebRequest.Data["SessionId"],
											ChallengeDataHandler.GetDefaultData(),
											TEMP_PLAYER
											);
		// Cleared so the session is initialized only once.
		mWebRequest = null;
	}
	
	void HandleError()
	{
		PopupManager.PolitePopup(mWrongVersion);
	}
}
