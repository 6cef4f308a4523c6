/*
 * Runs the retry screen shown after a challenge attempt. It displays the shots taken and a retry
 * price, and either buys a retry with tokens or ends the session. The static Local set in Awake
 * lets other code feed data in through SetRetryScreen, and the shot indicators are drawn on a
 * deferred call after enabling. Retry sends one purchase, and Update polls it, storing the
 * returned credits and restarting play on success.
 */
using System.Collections.Generic;
using UnityEngine;

public class RetryController : MonoBehaviour {
	public SpriteText mChallengeTitle;
	public ShotIndicatorBall[] mShotIndicators;
	ScoreSummaryManager.ShotIndicator[] indicates;
	
	public SpriteText mCost0;
	public SpriteText mCost1;
	
	public IndicateIndex mLeagueIndicator;
	
	private int mCost;
	
	private WebResult mRetryResult;

	private int mAmountOfTokens = -1;

	/// <summary>
	/// The most recently awoken instance; SetRetryScreen does nothing until one exists.
	/// </summary>
	private static RetryController Local;
	
	// Use this for initialization
	void Awake() {
		Local = this;
	}

	void OnEnable() {
		Invoke("IndicateShot", 0.000001f);
	}

	void IndicateShot() {
		if (indicates != null) {
			// Stops at the shorter of the two arrays, so any extra indicator balls keep their
			// previous look.
			for (int i = 0; i < mShotIndicators.Length && i < indicates.Length; i++) {
				mShotIndicators[i].Change(indicates[i]);
			}
		}
	}

	public static void SetRetryScreen(ScoreSummaryManager.ShotIndicator[] indicate, int cost) {
		if (Local == null) return;
		Local.SetRetryScreenL(indicate, cost);
	}
	
	void SetRetryScreenL(ScoreSummaryManager.ShotIndicator[] indicate, int cost) {
		mChallengeTitle.Text = SelectChallengeManager.CurrentlySelectedChallengeName;
		indicates = indicate;
		// mCost0 shows the price followed by a question mark, while mCost1 shows the bare number.
		mCost0.Text = cost.ToString() + "?";
		mCost1.Text = cost.ToString();
		mCost = cost;
		
		mLeagueIndicator.Indicate((int)SelectChallengeManager.CurrentLeague);
	}
	
	public void Retry() {
		// A purchase already on its way is not sent again.
		if (mRetryResult != null) return;
		//check tokens
		
		bool enough = Wallet.Credits >= mCost;
		
		if (enough) {
			List<string> items = new List<string>(1);
			
			items.Add("7a393b14fabb4b0987f6e7e8f08377a8");

			// The purchase uses the session id from GameLogic rather than the boost screen's
			// static id.
			mRetryResult = WebServices.BuyItems(GameLogic.GetSessionID(), items, mCost);			
			SpinningFootballManager.IncreaseSpinningFootball();
		}
		else {
			GetTokensManager.NeedMoreMoney = true;
			GetTokensManager.ShowGetTokens();
		}
	}
	
	/// <summary>
	/// Closes the session first, then fills the score summary, then shows the summary screen.
	/// </summary>
	public void GiveUp() {
		GameLogic.SessionDone();
		
		GameLogic.ConfigScoreSummary();
		
		MenuManager.GoToMenuScreen("_09ScoreSummary");
		
	}
	
	// Update is called once per frame
	void Update() {
		if (mAmountOfTokens != Wallet.Credits) {
			mAmountOfTokens = Wallet.Credits;
		}

		if (mRetryResult != null && mRetryResult.IsDone) {
			if (!mRetryResult.Success) {
				HandleError();
				mRetryResult = null;
				
				SpinningFootballManager.DecreaseSpinningFootball();
			}
			else {
				// The wallet is set from the server's CreditsLeft value.
				Wallet.SetCredits(int.Parse(mRetryResult.Data["CreditsLeft"].ToString()));

				mRetryResult = null;
				
				SpinningFootballManager.DecreaseSpinningFootball();
				
				// After the spinner stops, menus are hidden and GameLogic.RetrySet restarts play.
				MenuManager.ShowNoMenu();
				GameLogic.RetrySet();
			}
		}
	}
	
	
	void HandleError() {
		if (mRetryResult != null) {
		}
	}
}
