using UnityEngine;

public class SplashManager : MonoBehaviour {
	public Popup mWrongVersionPopup; //the popup that tells people they need to restart the game
	public string mMainMenuID; //id string of the main menu screen
	public ChoicePopups.ChoicePopupRequest mNoInternetRequest; //popup that appears when the game couldn't connect to the thing
	public ChoicePopups.ChoicePopupRequest mNoServerRequest; //popup that appears when the server doesn't work
	
	private WebResult mResult; //web stuff
	
	private static SplashManager Local; //singleton

	void Awake(){
		if(Local == null)
			Local = this;
	}
	
	private bool justLoaded; //checks if we've just loaded
	private void OnLevelWasLoaded(int level){
		justLoaded = true;
	}
	
	/// <summary>
	/// The short delay lets OnLevelWasLoaded set justLoaded before Init reads it; Init runs again
	/// each time this object is enabled.
	/// </summary>
	void OnEnable(){ //so init works when the gaem first starts, i guess
		Invoke("Init", 0.1f);
	}
	
	public void Init(){
		//if the connection is bad but we're in the offline mode....
		if(Application.internetReachability == NetworkReachability.NotReachable && !WebServiceParameters.Online && string.IsNullOrEmpty(GameLogic.GetSessionID()) && justLoaded){
			justLoaded = false;
			GoOffline(); //go there
			return; //yuuup
		}
		// Cleared on both paths so a later enable of the same level always tries to connect.
		justLoaded = false; //make sure this stuff don't run repeatedly
		
		SpinningFootballManager.IncreaseSpinningFootball(); //initialize the spinning football guy
		mResult = WebServices.InitializeGame(); //do the initialization with the web!
		//set those request things up so we know what to do if the client has problems or the server craps out
		mNoInternetRequest.A_Choice = GoOffline;
		mNoInternetRequest.B_Choice = Retry;
		mNoInternetRequest.usePos = false;
		mNoServerRequest.A_Choice = GoOffline;
		mNoServerRequest.B_Choice = Retry;
		mNoServerRequest.usePos = false;
	}
	
	void Update () { //more web stuff
		// Clearing mResult at the end makes each request handled once; Retry sets a new one.
		if(mResult != null && mResult.IsDone){ //means we'll run this albeit im sure its some cheap web connection iVar we're using here
			// Pairs with the Increase in Init or Retry, one per request.
			SpinningFootballManager.DecreaseSpinningFootball(); //make the football disappear
			if(mResult.Success) //if the thing was a success, assume we're online
				GoOnline();
			else if(mResult.Data == null || !mResult.Data.ContainsKey("Result")){ //if we don't know what went wrong
				if(Application.internetReachability == NetworkReachability.NotReachable) //do the usual client trubles if the client screwed up
					ChoicePopups.RequestPopup(mNoInternetRequest);
				else //otherwise it's the server's faults
					ChoicePopups.RequestPopup(mNoServerRequest);
			}
			else { //start looking for reasons the server might have craped out
				// A version mismatch shows a popup and never offers retry or offline play.
				if(mResult.Data["Result"].ToString() == "IncorrectVersionId"){ //if its bonus version help (i haven't. ever seen this thing)
					PopupManager.PolitePopup(mWrongVersionPopup); //tell em to restart
					GoWrongVersion();
				}
				else if(Application.internetReachability == NetworkReachability.NotReachable) //do the usual client trubles if the client screwed up
					ChoicePopups.RequestPopup(mNoInternetRequest);
				else //otherwise it's "server died" or something
					ChoicePopups.RequestPopup(mNoServerRequest);
			}
			mResult = null; //we're done with this dealio
		}
	}
	
	private void GoOnline(){ //does online stuff when we're sure the thing worked
		WebServiceParameters.Online = true;
		Wallet.UpdateRequest(); //update all this stuff since we're online and have loadedl
		SupporterTitleHandler.UpdateRequest();
		PriceManager.UpdatePrices();
		MenuManager.ShowOnLoadScreen(mMainMenuID); //TIME TO PLAY FOOTBALL
		// Facebook sign-in runs again only when the saved login flag is set but the session is no
		// longer valid.
		bool isValid = FacebookAndroid.isSessionValid();
		//runs a supplementary facebook log-in 
		if(WebServiceParameters.LoggedInWithFacebook && !isValid)
			SignUpWithFacebook.SignIn();
	}
	
	/// <summary>
	/// Does nothing if no SplashManager has woken yet.
	/// </summary>
	public static void GoOfflineS(){ //public static variant of the offline dealio
		if(Local != null)
			Local.GoOffline();
	}
	
	public void GoOffline(){ //set up yer offline session
		WebServiceParameters.Online = false; //opposite of earlier
		MenuManager.ShowOnLoadScreen(mMainMenuID); //go to the main menu without all that online stuff
	}
	
	private void GoWrongVersion(){
	}
	
	public void Retry(){ //oops let's try that `Online' thing again srsly
		SpinningFootballManager.IncreaseSpinningFootball(); //show the football like we just did in the last initialize cuz we restartin'
		mResult = WebServices.InitializeGame(); //try to reconnect
	}
}
