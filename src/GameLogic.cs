/*
 * Runs one session of shots. Initialize stores the session data, resets the score calculators and
 * sets a start flag. Update acts on that flag once the tutorial callback has fired. Each set
 * advances the shot index, resets the gameplay pieces and plays a start cartoon; StartSetNow then
 * hands the current shot to the power bar and arrows. When a shot ends, GameDataSetDone picks a
 * goal or fail cartoon, and EndCartoonDone routes to the retry or summary screen. SessionDone
 * closes the score and submits it, and Update polls the web result. Most state is static and
 * reached through Instance, which Awake must set before any static callback runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameLogic : MonoBehaviour
{
	public string mStartCartoon  = "StartCartoon";
	/// <summary>
	/// An empty goal or fail cartoon name skips that cartoon, and EndCartoonDone runs at once.
	/// </summary>
	public string mGoalCartoon   = string.Empty;
	public string mFailCartoon   = string.Empty;
	
	public CartoonPlayer mCartoonPlayer;
	public Animation mInitiation;
	public string mInitiationAnimName = "anim_initiation";
	
	public GameplayTutorial mTutorial;
	public ShotIndicatorBall[] mIndicators;
	public StartMusic mMusicManager;
	public Camera mGUICam;
	
	/// <summary>
	/// Static, so it outlives this component; Initialize sets it to -1 so that the first NextSet
	/// moves it to shot 0.
	/// </summary>
	private static int mShotIndex = 0;
	static SessionResult mResult;
	static string mSessionID;
	static GameSessionData mSessionData;
	
	static Avatar mAvatar;
	
	/// <summary>
	/// While above zero it counts down in Update, resetting background and ball each frame, and
	/// NextSet runs when it reaches zero.
	/// </summary>
	static float mNextShotTimer = 0f;
	private float mBackTimer = 0f;
	private float mRestartTimer = 0f;
	private bool mPlayedTutorial;
	static bool mInitializedIndicators = false;
	
	/// <summary>
	/// Captured in Awake; the low-resolution halving, its restore and OnDestroy all work from these
	/// values.
	/// </summary>
	private int mOriginalWidth;
	private int mOriginalHeight;
	
	/// <summary>
	/// Set by BeginNextSet so the next set starts inside Update, after the tutorial gate, rather
	/// than inside the caller.
	/// </summary>
	static bool mStartOnUpdate = false;
	private bool mTutorialDone = false;
	
	/// <summary>
	/// A null or empty session ID means practice: form 0 for scoring, no retry screen and no server
	/// submission.
	/// </summary>
	public static bool IsPractise
	{
		get 
		{
			return string.IsNullOrEmpty(mSessionID);
		}
	}
	
	public static double CurrentChallengeHighscore { get; set; }
	
	static GameLogic Instance = null;
	
	void Awake()
	{
		Instance = this;
		
		mOriginalWidth = Screen.width;
		mOriginalHeight = Screen.height;
		
		// The validation result is static, so it is cleared here; a result left from an earlier
		// scene would otherwise be handled by this one.
		mScoreValidation = null;
	}
	
	public static string GetSessionID()
	{
		return mSessionID;
	}
	
	public static void Initialize(string sessionID, GameSessionData sessionData, Player player)
	{
		mSessionID = sessionID;
		
		mShotIndex = -1;
		mSessionData = sessionData;
		
		mAvatar = player.mAvatar;
		
		mResult = new SessionResult();
		// One ShotResult slot per shot in the session data.
		mResult.mShots = new ShotResult[sessionData.mShots.Length];
		mResult.mUsedPlayer = player.mGUID;
		
		BonusData.SetForm(WebServiceParameters.Form);
		ComboCalculator.Reset(false);
		
		LikeServerScoreCalculator.BeginSession(mSessionData.mShots.Length, IsPractise ? 0 : WebServiceParameters.Form, sessionData.mRoundNumber);
		
		// The indicators are set up again on the first Update after the tutorial.
		mInitializedIndicators = false;
		
		// This only raises the flag, and the first set begins on the next Update.
		BeginNextSet();
	}
	
	static void StartCartoonDone()
	{
		// The GUI camera stays off while a shot is played; EndCartoonDone turns it back on.
		if (Instance.mGUICam.enabled)
			Instance.mGUICam.enabled = false;
		
		Instance.mInitiation.Play();
	}
	
	public static void StartSetNow()
	{
		AvatarHandler.Initiate(mAvatar);
		
		BeginSet(mSessionData.mShots[mShotIndex]);
	}
	
	static void NextSet()
	{
		// With 3 shots the index goes 0, 1, 2, and then 3 ends the session instead of starting a
		// set.
		mShotIndex++;
		if (mShotIndex >= mSessionData.mShots.Length)
		{
			SessionDone();
		}
		else
		{
			if (GameplayQuality.ResolutionIsLow)
			{
				// Integer division happens before rounding, so an original width of 1281 becomes
				// 640.
				Screen.SetResolution(
					Mathf.RoundToInt(Instance.mOriginalWidth / 2),
					Mathf.RoundToInt(Instance.mOriginalHeight / 2),
				true);
			}
			
			// There may be fewer indicator objects than shots, so indices past the array are
			// skipped.
			if (mShotIndex < Instance.mIndicators.Length)
				Instance.mIndicators[mShotIndex].Change(ScoreSummaryManager.ShotIndicator.CURRENT);
			
			LikeServerScoreCalculator.BeginShot(mShotIndex, mSessionData.mShots[mShotIndex].mDirections.Length);
			
			ComboCalculator.Reset(true);
			PowerBar.Reset();
			FootballHandler.Reset();
			GameplayBackground.Reset();
			AvatarHandler.Hide();
			
			// Without a cartoon player the set starts at once, and the music is not started.
			if (Instance.mCartoonPlayer != null)
			{
				Instance.mCartoonPlayer.Play(Instance.mStartCartoon, StartCartoonDone);
				Instance.mMusicManager.PlayMusic();
			}
			else
				StartCartoonDone();
		}

	}
	
	static void BeginSet(GameDataSet set)
	{
		// The power bar is sized by the shot's direction count and aims at the calculator's power
		// target.
		PowerBar.Initiate(set.mDirections.Length, LikeServerScoreCalculator.PowerTarget);
		ArrowHandler.CreateNewSet(set);
	}
	
	static double mShotScore;

	public static void GameDataSetDone()
	{
		// The returned shot score decides the outcome: above zero is a goal, zero or below a
		// failure.
		mShotScore = LikeServerScoreCalculator.EndShot();
		if (mShotScore > 0)
		{
			if (!string.IsNullOrEmpty(Instance.mGoalCartoon))
			{
				Instance.mCartoonPlayer.Play(Instance.mGoalCartoon, EndCartoonDone);
			}
			else
				EndCartoonDone();
		}
		else
		{
			if (!string.IsNullOrEmpty(Instance.mFailCartoon))
				Instance.mCartoonPlayer.Play(Instance.mFailCartoon, EndCartoonDone);
			else
				EndCartoonDone();
		}
	}
	
	public static void EndCartoonDone()
	{
		// The full resolution is restored for the menu screens that follow.
		if (GameplayQuality.ResolutionIsLow)
		{
			Screen.SetResolution(Instance.mOriginalWidth, Instance.mOriginalHeight, true);
		}
		
		if (!Instance.mGUICam.enabled)
			Instance.mGUICam.enabled = true;
		
		ConfigScoreSummary();
		
		// The retry screen appears only for a failed shot in a challenge.
		bool useRetryScreen = !string.IsNullOrEmpty(mSessionID) && mShotScore <= 0;
		
		// check if user can retry again
		if (useRetryScreen)
		{
			MenuManager.GoToMenuScreen("_08Retry");
			// This snapshots each indicator's last state, bounded by whichever array is shorter.
			ScoreSummaryManager.ShotIndicator[] indicators = new ScoreSummaryManager.ShotIndicator[mSessionData.mShots.Length];
			for (int i = 0; i < indicators.Length && i < Instance.mIndicators.Length; i++)
			{
				indicators[i] = Instance.mIndicators[i].mLastIndicate;
			}
			ScoreSummaryManager.IndicateShots(indicators);
		}
		else
		{
			ScoreSummaryManager.ShotIndicator[] indicators = new ScoreSummaryManager.ShotIndicator[mSessionData.mShots.Length];
			for (int i = 0; i < indicators.Length && i < Instance.mIndicators.Length; i++)
			{
				indicators[i] = Instance.mIndicators[i].mLastIndicate;
			}

			ScoreSummaryManager.IndicateShots(indicators);
			
			MenuManager.GoToMenuScreen("_09ScoreSummary");
		}
	}
	
	public static void ConfigScoreSummary()
	{
		ScoreSummaryManager.ScoreScreenConfig config = new ScoreSummaryManager.ScoreScreenConfig();
		
		// The summary is shown on the last shot or after a failed challenge shot; with 5 shots,
		// index 4 gives true.
		config.showSummary = (mShotIndex >= mSessionData.mShots.Length - 1 || ((!string.IsNullOrEmpty(mSessionID) && mShotScore <= 0)) );

		// The current shot is marked before any snapshot of the indicators is taken, so the
		// snapshot includes this result.
		if (mShotIndex < Instance.mIndicators.Length)
			Instance.mIndicators[mShotIndex].Change(mShotScore > 0 ? ScoreSummaryManager.ShotIndicator.GOAL : ScoreSummaryManager.ShotIndicator.FAIL);
		
		// check if user can retry again
		bool useRetryScreen = !string.IsNullOrEmpty(mSessionID) && mShotScore <= 0;

		if (config.showSummary)
		{
			if (useRetryScreen)
			{
				ScoreSummaryManager.ShotIndicator[] indicators = new ScoreSummaryManager.ShotIndicator[mSessionData.mShots.Length];
				for (int i = 0; i < indicators.Length && i < Instance.mIndicators.Length; i++)
				{
					indicators[i] = Instance.mIndicators[i].mLastIndicate;
				}
				// The retry screen's controller wakes when the screen first shows, so it is shown before it gets the shots and cost.
				MenuManager.GoToMenuScreen("_08Retry");
				// The retry cost is looked up under a fixed price key.
				RetryController.SetRetryScreen(indicators, PriceManager.Get("7a393b14fabb4b0987f6e7e8f08377a8"));
			}
			else
			{
				// On the last shot, with no retry, the session is closed and submitted here.
				SessionDone();
			}
		}
		
		config.isChallenge = !string.IsNullOrEmpty(mSessionID);
		config.showShots = new ScoreSummaryManager.ShotIndicator[0];
		config.challengeTitle = SelectChallengeManager.CurrentlySelectedChallengeName;
		
		// Supporter points are floored, so 12.9 becomes 12.
		config.supporterPoints = Mathf.FloorToInt((float)LikeServerScoreCalculator.GetGainedSupporterPoints());
		config.showShotScores = LikeServerScoreCalculator.GetShotScores();
		config.powerScore = LikeServerScoreCalculator.GetPowerScore();
		config.precisionScore = LikeServerScoreCalculator.GetPrecisionScore();
		config.goalScore = LikeServerScoreCalculator.GetGoalScore();
		config.showFormBonus = LikeServerScoreCalculator.GetFormBonus();
		
		ScoreSummaryManager.ShowScore(config);
	}
	
	/// <summary>
	/// Stepping back one index makes the next NextSet replay the same shot; index 2 becomes 1 and
	/// is then incremented back to 2.
	/// </summary>
	public static void RetrySet()
	{
		// try again!
		mShotIndex--;
		
		BeginNextSet();
	}

	public static void SessionDone()
	{
		// EndSession gives the session total; GetResult gives the per-shot record sent with the
		// submission.
		mScore = LikeServerScoreCalculator.EndSession();
		
		mSessionResult = LikeServerScoreCalculator.GetResult();

		// don't validate a score unless you have scored a hit
		if (mSessionResult.mShots != null && mSessionResult.mShots[0] != null && mScore > 0)
		{
			Instance.TryScoreSubmit();
			
			if (IsPractise)
				HighscoreHandler.TestScore(Mathf.RoundToInt((float)Math.Floor(mScore)), "Practice");
		}
	}
	
	public static void BeginNextSet()
	{
		mStartOnUpdate = true;
	}
	
	void TutorialDone()
	{
		mTutorialDone = true;
	}

	void Update()
	{
		// The tutorial is started only once per component, and everything below waits until its
		// callback sets mTutorialDone.
		if (!mPlayedTutorial)
		{
			mPlayedTutorial = true;
			if (mTutorial != null)
			{
				mTutorial.Begin(TutorialDone);
			}
			else
				TutorialDone();
		}
		
		if (!mTutorialDone)
			return;
		
		if (!mInitializedIndicators)
		{
			mInitializedIndicators = true;

			// The first indicator is marked current and every other one as remaining.
			for (int i = 0; i < Instance.mIndicators.Length; i++)
			{
				if (i == 0)
					Instance.mIndicators[i].Change(ScoreSummaryManager.ShotIndicator.CURRENT);
				else
					Instance.mIndicators[i].Change(ScoreSummaryManager.ShotIndicator.REMAIN);
			}
		}
		
		if (mNextShotTimer > 0f)
		{
			mNextShotTimer -= Time.deltaTime;
			if (mNextShotTimer <= 0f)
			{
				mNextShotTimer = 0f;
				NextSet();
			}
			else
			{
				GameplayBackground.Reset();
				FootballHandler.Reset();
			}
		}
		
		if (mStartOnUpdate)
		{
			mStartOnUpdate = false;

			FootballHandler.Reset();
			GameplayBackground.Reset();
			NextSet();
		}
		
		// 'hold' timer
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Each press adds 0.3 and the timer decays by deltaTime, so one press never reaches
			// 0.32. A second press within about 0.28 seconds goes back to the menu. The Menu key
			// below reloads the level the same way.
			mBackTimer += 0.3f;
			
			if (mBackTimer >= 0.32f)
			{
				LoadingController.Load("Menu");
			}
		}
		if (Input.GetKeyDown(KeyCode.Menu))
		{
			mRestartTimer += 0.3f;
			
			if (mRestartTimer >= 0.32f)
			{
				Application.LoadLevel(Application.loadedLevel);
			}
		}
		
		if (mBackTimer > 0f)
			mBackTimer = Mathf.Max(0f, mBackTimer - Time.deltaTime);
		
		if (mRestartTimer > 0)
			mRestartTimer = Mathf.Max(0f, mRestartTimer - Time.deltaTime);
		
		// The spinning ball is shown while validation is pending on an idle summary screen. The
		// flag allows one increase per request, and a matching decrease follows.
		if (mScoreValidation != null && !mScoreValidation.IsDone && !ScoreSummaryManager.CountingScore
			&& !mScoreValSpinBall && MenuManager.IsScreenActive("_09ScoreSummary") && !ScoreSummaryManager.ShouldConfig)
		{
			SpinningFootballManager.IncreaseSpinningFootball();
			mScoreValSpinBall = true;
		}
		
		// The result is handled only after score counting ends, and it is cleared at the bottom so
		// it is processed once.
		if (mScoreValidation != null && mScoreValidation.IsDone && !ScoreSummaryManager.CountingScore)
		{
			if (mScoreValSpinBall)
			{
				SpinningFootballManager.DecreaseSpinningFootball();
				mScoreValSpinBall = false;
			}


			if (mScoreValidation.Success)
			{
				// award points!
				if (mScoreValidation.Data.ContainsKey("Points"))
				{
					// Server values are parsed from their string form; int.Parse throws if the
					// text is not an integer.
					Wallet.SetPoints(int.Parse(mScoreValidation.Data["Points"].ToString()));
				}
				if (mScoreValidation.Data.ContainsKey("SupporterTitleScore"))
				{
					SupporterTitleHandler.UpdateScore(double.Parse(mScoreValidation.Data["SupporterTitleScore"].ToString()));
				}
				if (mScoreValidation.Data.ContainsKey("Credits"))
				{
					int credits = int.Parse(mScoreValidation.Data["Credits"].ToString());
					if (credits > Wallet.Credits)
					{
					}
				}

				// The score is floored before rounding, so 812.6 becomes 812.
				int score = Mathf.RoundToInt((float)Math.Floor(mScore));
				
				bool newPersonalHighscore = HighscoreHandler.TestScore(score, IsPractise ? "Practice" : SelectChallengeManager.CurrentlySelectedChallengeName);
				// A challenge highscore counts only when an earlier challenge highscore above zero
				// exists; when both are new, only the challenge toast shows.
				bool newChallengeHighscore = (mScore > CurrentChallengeHighscore) && CurrentChallengeHighscore > 0;
				
				if (newPersonalHighscore && !newChallengeHighscore)
				{
					ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_NEW_PERSONAL_HIGHSCORE_TITLE"), NeoLanguageManager.Get("TOAST_NEW_PERSONAL_HIGHSCORE_DESC"));
					
					// post to facebook!
					string tag = "HSH_NH";
					var tags = new Dictionary<string, string>() {
						{ "<score>", score.ToString() }
					};
					SocialManager.ShareOnFacebook(tag, tags);
				}
				
				// a new challenge highscore!
				if (newChallengeHighscore)
				{
					ChallengeUpdater.ForceUpdateAllOnNextCheck();
					ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_NEW_CHALLENGE_HIGHSCORE_TITLE"), NeoLanguageManager.Get("TOAST_NEW_CHALLENGE_HIGHSCORE_DESC"));

					if (SupporterTitleHandler.SupporterTitleScore >= 600)
					{
						SocialManager.ShareOnFacebook("HIGHSCORE");
					}
				}
			}
			else
			{
				// internet failure? try again!
				ChoicePopups.ChoicePopupRequest scoreSubmit = new ChoicePopups.ChoicePopupRequest();
				scoreSubmit.A_ButtonText = NeoLanguageManager.Get("POPUP_SCORE_SUBMIT_FAIL_BUTTON_A");
				scoreSubmit.A_Choice = GiveUpScoreSubmit;
				scoreSubmit.B_ButtonText = NeoLanguageManager.Get("POPUP_SCORE_SUBMIT_FAIL_BUTTON_B");
				scoreSubmit.B_Choice = TryScoreSubmit;
				scoreSubmit.usePos = false;
				scoreSubmit.Title = NeoLanguageManager.Get("POPUP_SCORE_SUBMIT_FAIL_TITLE");
				scoreSubmit.Text = NeoLanguageManager.Get("POPUP_SCORE_SUBMIT_FAIL_DESC") + " " + NeoLanguageManager.Get(mScoreValidation.Error);
				scoreSubmit.Error = true;
				scoreSubmit.Small = true;
					
				ChoicePopups.RequestPopup(scoreSubmit);
			}
			
			mScoreValidation = null;
		}
	}

	// Try again
	public void TryScoreSubmit()
	{
		// With no network no request is made; the popup lets the player retry or give up. A practice
		// is never submitted, so it asks nothing.
		if (!IsPractise && Application.internetReachability == NetworkReachability.NotReachable)
		{
			ChoicePopups.ChoicePopupRequest scoreSubmit = new ChoicePopups.ChoicePopupRequest();
			scoreSubmit.A_ButtonText = NeoLanguageManager.Get("POPUP_SCORE_SUBMIT_FAIL_BUTTON_A");
			scoreSubmit.A_Choice = GiveUpScoreSubmit;
			scoreSubmit.B_ButtonText = NeoLanguageManager.Get("POPUP_SCORE_SUBMIT_FAIL_BUTTON_B");
			scoreSubmit.B_Choice = TryScoreSubmit;
			scoreSubmit.usePos = false;
			scoreSubmit.Title = NeoLanguageManager.Get("POPUP_SCORE_SUBMIT_FAIL_TITLE");
			scoreSubmit.Text = NeoLanguageManager.Get("POPUP_NO_INTERNET_DESC");
			scoreSubmit.Error = true;
			scoreSubmit.Small = true;
			
			ChoicePopups.RequestPopup(scoreSubmit);
		}
		else if (!string.IsNullOrEmpty(WebServiceParameters.TokenID) && !string.IsNullOrEmpty(mSessionID))
		{
			WebResult result = WebServices.SubmitScore(mSessionID, mScore, mSessionResult);
			if (result != null)
			{
				mScoreValidation = result;
				// Resetting the flag lets the spinner show for this new request.
				mScoreValSpinBall = false;
			}
		}
	}

	private bool mScoreValSpinBall = false;
	static WebResult mScoreValidation = null;
	
	// Give up, don't show in highscores / get points
	public void GiveUpScoreSubmit()
	{
		
	}

	static double mScore;
	static SessionResult mSessionResult;
	
	void OnDestroy()
	{
		// The resolution captured in Awake is restored when the gameplay object is destroyed.
		Screen.SetResolution(mOriginalWidth, mOriginalHeight, true);
	}
}
