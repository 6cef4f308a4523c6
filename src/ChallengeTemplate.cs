/*
 * Fills one challenge card in a Unity menu from a ChallengeData: the title, the lock symbol, one
 * button per league with date text, a prize or winner line, and a personal area for the selected
 * league showing scores, stamps and messages. MakeMeBeautiful drives everything. It stores the
 * data and copies each round's dates onto its league button. FindCurrentLeague then reads those
 * button dates, MarkLeague draws the current league, and CheckToasts runs last. CheckToasts and
 * MarkLeague keep PlayerPrefs flags keyed by the challenge ID, so toasts, shares and open-graph
 * actions fire once per state change. All time checks compare against DateTime.UtcNow.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ChallengeTemplate : MonoBehaviour
{
	/// <summary>
	/// MakeMeBeautiful overwrites this from mData.mAvailability. MarkLeague reads it to decide
	/// whether the personal area may show scores at all.
	/// </summary>
	public ChallengeAvailability mAvailability { get; private set; }
	/// <summary>
	/// Assigned only when prerequisites are not met; otherwise it keeps whatever value it held
	/// before.
	/// </summary>
	public int mCost { get; private set; }
	public SpriteText mChallengeTitle;
	public SpriteText mPrizeIntro;
	public SpriteText mShortPrize;
	/// <summary>
	/// Index i pairs with data.mRounds[i]. The mStart and mEnd copied onto each button are what
	/// FindCurrentLeague and the time texts read.
	/// </summary>
	public LeagueButton[] mLeagueButtons;
	public SpriteText mDVHdivision;
	public GameObject mTopScoreObject;
	public SpriteText mTopScore;
	public SpriteText mTopScoreName;
	public GameObject mLowQualObject;
	public SpriteText mLowQual;
	public SpriteText mLowQualName;
	public GameObject mYouWinMessageObject;
	public GameObject mBestScoreObject;
	public SpriteText mBestScore;
	public SpriteText mBestScoreName;
	public UISlider mBestScoreSlider;
	public SpriteText mBestScorePercentage;
	public GameObject mShareButton;
	public GameObject mOtherMessageObject;
	public SpriteText mOtherMessage;
	public AutoSpriteControlBase mRulesButton;
	public AutoSpriteControlBase mPrizeButton;
	
	/// <summary>
	/// At most one of these four is shown, because PlaceStamp clears all of them first.
	/// </summary>
	public GameObject mSTAMPCurrentlyQualified;
	public GameObject mSTAMPCurrentTopScore;
	public GameObject mSTAMPQualified;
	public GameObject mSTAMPWinner;
	
	public GameObject mLockedSymbol;
	
	/// <summary>
	/// These three flags are written only by CheckToasts and are recomputed on each call.
	/// </summary>
	private bool mQualified = false;
	private bool mIsHighest = false;
	private bool mIsFinalLeague = false;
	private string mChallengeID;
	private string[] mPrizes;
	private ChallengeData mData;
	
	/// <summary>
	/// These hold localisation keys that are passed to NeoLanguageManager.Get, not display text.
	/// </summary>
	[HideInInspector] public string ENDS;
	[HideInInspector] public string ENDS_IN;
	[HideInInspector] public string ENDED;
	[HideInInspector] public string CUR_STAN_DIV;
	[HideInInspector] public string CUR_STAN_FIN;
	[HideInInspector] public string DIVISION;
	[HideInInspector] public string FINAL_RESULT;
	[HideInInspector] public string USERS_QUALIFY;
	[HideInInspector] public string USERS_QUALIFIED;
	[HideInInspector] public string LEAGUE_STARTS;
	[HideInInspector] public string LEAGUE_STARTS_IN;
	[HideInInspector] public string LEAGUE_ENDS;
	[HideInInspector] public string LEAGUE_ENDS_IN;
	[HideInInspector] public string NOT_PARTICIPATE;
	[HideInInspector] public string PLAY_TO_COMPETE;
	
	/// <summary>
	/// Starts true, so the card acts as a hall-of-fame entry until HallOfFame(false) is called. In
	/// that state CheckToasts does nothing and the share button for a personal best stays hidden.
	/// </summary>
	private bool mIsHallOfFame = true;
	
	/// <summary>
	/// Static, so it is shared by every template. It is incremented once per challenge first seen
	/// while its league index is 0, and nothing here resets it.
	/// </summary>
	public static int mNewChallenges = 0;
	
	private static Action mAction;
	
	private void OnEnable()
	{
		// mData stays null until the first MakeMeBeautiful, so enabling the card before that draws
		// nothing. Afterwards, each re-enable redraws the card from the stored data with fresh
		// times.
		if(mData != null) MakeMeBeautiful(mData);	
	}
	
	public string ChallengeID
	{
		get
		{
			return mChallengeID;
		}
	}
	
	public ChallengeData Data
	{
		get
		{
			return mData;
		}
	}
	
	/// <summary>
	/// Looks up the division of the league index that FindCurrentLeague returns (0 as fallback) and
	/// returns the player's own score there.
	/// </summary>
	public double CurrentPersonalBest
	{
		get
		{
			// The value -1 means there is no score.
			if(mData != null 
			&& mData.mRounds[FindCurrentLeague()] != null 
			&& mData.mRounds[FindCurrentLeague()].Division != null)
			{
				return mData.mRounds[FindCurrentLeague()].Division.mOwnScore;
			}
			else
			{
				return -1;
			}
		}
	}
	
	/// <summary>
	/// Also writes the value into mData, so a later MakeMeBeautiful, for example from OnEnable,
	/// keeps it. mData must already be set.
	/// </summary>
	public void SetAvailability(ChallengeAvailability availability)
	{
		mAvailability = availability;
		mData.SetAvailability(availability);
	}
	
	/// <summary>
	/// Changes only the template. The next MakeMeBeautiful replaces it with mData.mAvailability.
	/// </summary>
	public void SetTemplateAvailability(ChallengeAvailability availability)
	{
		mAvailability = availability;
	}
	
	/// <summary>
	/// The button dates must be written before FindCurrentLeague and MarkLeague run, since both
	/// read those dates rather than the rounds.
	/// </summary>
	public void MakeMeBeautiful(ChallengeData data)
	{
		mData = data;
		mChallengeID = data.mChallengeID;
		
		mChallengeTitle.Text = data.mName;
		
		ClearStamps();
		mAvailability = mData.mAvailability;
		// UNAVAILABLE has no case here, so the lock symbol keeps its previous state for it.
		switch(mAvailability)
		{
			case ChallengeAvailability.AVAILABLE:
				mLockedSymbol.SetActive(false);
				break;
			case ChallengeAvailability.CAN_UNLOCK:
				mLockedSymbol.SetActive(true);
				break;
			case ChallengeAvailability.CANNOT_UNLOCK:
				mLockedSymbol.SetActive(true);
				break;
			case ChallengeAvailability.HALL_OF_FAME:
				mLockedSymbol.SetActive(false);
				break;
		}
		// When prerequisites are met, mCost is left untouched rather than cleared.
		if(!data.mPrerequisitesMet)
		{
			mCost = data.mCost;
		}
		
		mPrizes = data.mPrizes;
		
		for(int i=0; i<mLeagueButtons.Length; i++)
		{
			// Buttons beyond the challenge's round count are hidden by deactivating their root
			// object.
			if(i >= data.mRounds.Length) mLeagueButtons[i].mRootObject.SetActive(false);
			else if(mLeagueButtons[i] != null)
			{
				mLeagueButtons[i].mStart = data.mRounds[i].mStartDate;
				mLeagueButtons[i].mEnd = data.mRounds[i].mEndDate;
				mLeagueButtons[i].mLeagueTitle.Text = data.mRounds[i].mName;
				mLeagueButtons[i].mLeagueDate.Text = MakeSensibleLeagueDateText(data.mRounds[i].mStartDate, data.mRounds[i].mEndDate);
			}
		}
		// FindCurrentLeague never returns more than the last button that has a round.
		int league = Mathf.Clamp(FindCurrentLeague(), 0, mLeagueButtons.Length);
		
		// Outside hall of fame, the card shows the first prize string. In hall of fame, it shows
		// the winner once the last round's division has ended, and otherwise a "competing" line
		// with the first prize.
		if(!mIsHallOfFame)
		{
			mPrizeIntro.Text = NeoLanguageManager.Get("SELECT_CHALLENGE_PRIZE_DESCRIPTION_TITLE");
			mShortPrize.Text = mPrizes.Length > 0 ? mPrizes[0] : NeoLanguageManager.Get("SELECT_CHALLENGE_NO_PRIZE");
		}
		else if(mData.mRounds[mData.mRounds.Length-1].Division != null
			&& mData.mRounds[mData.mRounds.Length-1].Division.mStatus == "Ended")
		{
			// Picks the highest Score, and a tie keeps the earlier entry. Scores 5, 9, 9 give w =
			// 1. An empty Winners array leaves w at -1 and the name empty.
			int w = -1;
			for(int i=0; i<mData.Winners.Length; i++)
			{
				if(w == -1 || mData.Winners[i].Score > mData.Winners[w].Score) w = i;
			}
			string winner = w != -1 ? mData.Winners[w].DisplayName : string.Empty;
			mPrizeIntro .Text = NeoLanguageManager.Get("SELECT_CHALLENGE_WINNER_ANNOUNCEMENT") + " " + winner;
			mShortPrize.Text = string.Empty;
		}
		else
		{
			mPrizeIntro.Text = NeoLanguageManager.Get("SELECT_CHALLENGE_PARTICIPANTS_COMPETING") + " ";
			mShortPrize.Text = mPrizes.Length > 0 ? mPrizes[0] : NeoLanguageManager.Get("SELECT_CHALLENGE_NO_PRIZE");
		}
		MarkLeague(league);
		
		// Runs after MarkLeague, so the personal area is drawn before any toasts are queued.
		CheckToasts();
	}

	private void CheckToasts()
	{
		// Toasts and open-graph actions happen only for a non-hall-of-fame card with a non-empty
		// token.
		if(mIsHallOfFame || string.IsNullOrEmpty(WebServiceParameters.TokenID)) return;
		int league = FindCurrentLeague();
		// The "Seen" flag is set only when the challenge is first met in league 0. If it is first
		// met later, the flag stays 0 and the counter is not incremented.
		if(PlayerPrefs.GetInt("Seen"+mChallengeID, 0) == 0)
		{
			if(league == 0)
			{
				++mNewChallenges;
				PlayerPrefs.SetInt("Seen"+mChallengeID, 1);
			}
		}
		if(league < 0 || league >= mData.mRounds.Length) return;
		double qual;
		// With no division or no qualifying score, the bar defaults to 1. A player then counts as
		// qualified with any own score of at least 1.
		if(mData.mRounds[league].Division == null || mData.mRounds[league].Division.mQualifyingScore == null)
		{
			qual = 1;
		}
		else
		{
			qual = mData.mRounds[league].Division.mQualifyingScore.Score;
		}
		// A missing division gives an own score of 0, which stays below the default bar of 1.
		double ownScore = mData.mRounds[league].Division != null ? mData.mRounds[league].Division.mOwnScore : 0;
		mQualified = mIsHighest = false;
		if(ownScore >= qual)
		{
			mQualified = true;
			// The top score needs a float-approximate match with the division's highest score and
			// more than 2 points. An own score of 2 equal to the highest is therefore not a top
			// score.
			mIsHighest = Mathf.Approximately((float)ownScore, (float)mData.mRounds[league].Division.mHighestScore) && ownScore > 2;
		}
		mIsFinalLeague = mData.mRounds[league].mType == "Final";
		bool leagueChange = false;
		bool leagueQualified = false;
		bool topScore = false;
		// Fires only when the current index exceeds the stored "LastLeague" and the division is
		// "CanPlay". It stores the new index first, so the advance is announced once.
		if(league > PlayerPrefs.GetInt("LastLeague"+mChallengeID, 0)
			&& mData.mRounds[league].Division != null 
			&& mData.mRounds[league].Division.mStatus == "CanPlay")
		{
			PlayerPrefs.SetInt("LastLeague"+mChallengeID, league);
			// Quarter-final is the default name; the semi-final and final names are chosen by
			// comparing with the League enum values.
			string leagueName = NeoLanguageManager.Get("SELECT_CHALLENGE_QUARTER_FINAL_LEAGUE");
			if(league == (int)League.SemiFinal)
			{
				leagueName = NeoLanguageManager.Get("SELECT_CHALLENGE_SEMI_FINAL_LEAGUE");
			}
			else if(league == (int)League.Final)
			{
				leagueName = NeoLanguageManager.Get("SELECT_CHALLENGE_FINAL_LEAGUE");
			}
			if(league > 0)
			{
				ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_NEW_LEAGUE_STARTED_TITLE"), 
					NeoLanguageManager.Get("TOAST_NEW_LEAGUE_STARTED_DESC_PART_0")
					+ " " + leagueName + " " 
					+ NeoLanguageManager.Get("TOAST_NEW_LEAGUE_STARTED_DESC_PART_1")
					+ " " + mData.mName + "!");
				string descriptionID = "CHT_NL";
				Dictionary <string, string> listOfNameValues = new Dictionary<string, string>();
				listOfNameValues.Add("<league name>", leagueName);
				listOfNameValues.Add("<challenge name>", mData.mName);
				// The shared score is the floored own score from the previous league's division,
				// because that score carried the player into this league.
				listOfNameValues.Add("<score>", Math.Floor(mData.mRounds[league-1].Division.mOwnScore).ToString());
				SocialManager.ShareOnFacebook(descriptionID, listOfNameValues);
				leagueChange = true ;
			}
		}
		
		// The "Qual" flag is per challenge and per league. It is reset to 0 whenever the player is
		// not qualified, so the toast can fire again after requalifying.
		if(mQualified && league > 0 && mData.mRounds[league].Division.mOwnScore > 1)
		{
			if(PlayerPrefs.GetInt("Qual"+mChallengeID+league.ToString(), 0) == 0)
			{
				ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_CURRENTLY_QUALIFIED_TITLE"), 
					NeoLanguageManager.Get("TOAST_CURRENTLY_QUALIFIED_DESC"));
				PlayerPrefs.SetInt("Qual"+mChallengeID+league.ToString(), 1);
				leagueQualified = true;
			}
		}
		else
		{
			PlayerPrefs.SetInt("Qual"+mChallengeID+league.ToString(), 0);
		}
		
		// The "High" flag is per challenge, not per league. Losing the top score resets it, so
		// regaining the top score toasts again.
		if(mIsHighest && mData.mRounds[league].Division != null)
		{
			if(PlayerPrefs.GetInt("High"+mChallengeID, 0) == 0)
			{
				if(mIsFinalLeague)
				{
					ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_TOP_SCORE_FINAL_TITLE"), 
						NeoLanguageManager.Get("TOAST_TOP_SCORE_FINAL_DESC"));
				}
				else
				{
					ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_TOP_SCORE_NOT_FINAL_TITLE"), 
						NeoLanguageManager.Get("TOAST_TOP_SCORE_NOT_FINAL_DESC") + " " + mData.mRounds[league].Division.mDivisionNumber.ToString());
				}
				PlayerPrefs.SetInt("High"+mChallengeID, 1);
				topScore = true;
			}
		}
		else
		{
			PlayerPrefs.SetInt("High"+mChallengeID, 0);
		}
		// The actions are chained through completion callbacks so they run in this order: Advance,
		// then Highscore, then Qualify. Each action runs only when its flag was raised in this
		// call.
		if(leagueChange)
		{
			Action completed = () =>
			{
				if(topScore)
				{
					OpenGraphCentral.ActOnChallenge(OGC.Highscore, mChallengeID, string.Empty, () =>
			  		{
			  		    if(leagueQualified)
						{
							OpenGraphCentral.ActOnLeague(OGC.Qualify, mChallengeID, league, string.Empty, () =>
					  		{
							});
				  		}
			  		});
				}
				else if(leagueQualified)
				{
					OpenGraphCentral.ActOnLeague(OGC.Qualify, mChallengeID, league, string.Empty, () =>
			  		{
					});
		  		}
			};
			OpenGraphCentral.ActOnLeague(OGC.Advance, mChallengeID, league, string.Empty, delegate
			{completed();});
		}
		else if(topScore)
  		{
  			OpenGraphCentral.ActOnChallenge(OGC.Highscore, mChallengeID, string.Empty, () =>
	  		{
	  		    if(leagueQualified)
				{
					OpenGraphCentral.ActOnLeague(OGC.Qualify, mChallengeID, league, string.Empty, () =>
			  		{
					});
		  		}
	  		});
  		}
  		else if(leagueQualified)
		{
			OpenGraphCentral.ActOnLeague(OGC.Qualify, mChallengeID, league, string.Empty, () =>
	  		{
		  	});
	  	}
	}
	
	/// <summary>
	/// Returns the button's date line: a countdown or an end date while the league runs, the
	/// start–end range before it starts, and an ended date afterwards.
	/// </summary>
	private String MakeSensibleLeagueDateText(DateTime start, DateTime end)
	{
		DateTime now = DateTime.UtcNow;
		// Unity's Mathf.Sign gives 1 for zero. So tempus is -2 before start, 0 from start up to
		// just before end, and 2 from end onward. At now == start it is 1 + -1 = 0; at now == end
		// it is 1 + 1 = 2.
		int tempus = (int)Mathf.Sign(now.CompareTo(start)) + (int)Mathf.Sign(now.CompareTo(end));
		if(tempus == 0)
		{
			TimeSpan diff = end - now;
			// Under an hour it shows whole minutes; under 48 hours it shows whole hours. For
			// example, 90 minutes left is 1.5 hours, shown as "1h". Longer spans show the month
			// and day.
			if(diff.TotalMinutes < 60.0)
			{
				return NeoLanguageManager.Get(ENDS_IN) + " " + Mathf.Floor((float)diff.TotalMinutes).ToString() + "m";
			}
			else if(diff.TotalHours < 48.0)
			{
				return NeoLanguageManager.Get(ENDS_IN) + " " + Mathf.Floor((float)diff.TotalHours).ToString() + "h";
			}
			else
			{
				return NeoLanguageManager.Get(ENDS) + " " + GetMonth(end.Month) + " " + end.Day.ToString();
			}
		}
		else if (tempus < 0)
		{
			// [<START_MONTH_NAME> <START_DAY> - <END_MONTH_NAME> <END_DAY>] 
			return GetMonth(start.Month) + " " + start.Day.ToString() + " - " + GetMonth(end.Month) + " " + end.Day.ToString();
		}
		// [<ENDED> <MONTH_NAME> <END_DAY>]
		return NeoLanguageManager.Get(ENDED) + " " + GetMonth(end.Month) + " " + end.Day.ToString();
	}
	
	/// <summary>
	/// This returns the first button whose window holds now. Once the last league's end has passed,
	/// it returns the last index. Before the first start, or in a gap between leagues, it returns
	/// 0. Null buttons, and buttons past the challenge's rounds, are skipped.
	/// </summary>
	public int FindCurrentLeague()
	{
		DateTime now = DateTime.UtcNow;
		// Scans only indices that have both a button and a round. When now equals the last
		// league's end exactly, neither test passes and the result is 0.
		int leagues = mData != null ? Mathf.Min(mLeagueButtons.Length, mData.mRounds.Length) : mLeagueButtons.Length;
		for(int i=0; i<leagues; i++)
		{
			if(mLeagueButtons[i] != null)
			{
				if(now.CompareTo(mLeagueButtons[i].mStart) >= 0 && now.CompareTo(mLeagueButtons[i].mEnd) < 0)
				{
					return i;
				}
				else if(i == leagues - 1 && now.CompareTo(mLeagueButtons[i].mEnd) > 0)
				{
					return i;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Draws the button strip and the personal area for the given league index. The league must
	/// index both mLeagueButtons and mData.mRounds.
	/// </summary>
	public void MarkLeague(int league)
	{
		bool canToggle = false;
		
		// Only AVAILABLE and HALL_OF_FAME let the personal area show divisions and scores.
		switch(mAvailability)
		{
			case ChallengeAvailability.CAN_UNLOCK:
			case ChallengeAvailability.CANNOT_UNLOCK:
			case ChallengeAvailability.UNAVAILABLE:
				break;
			case ChallengeAvailability.AVAILABLE:
			case ChallengeAvailability.HALL_OF_FAME:
				canToggle = true;
				break;
		}
		int currentLeague = FindCurrentLeague();
		for(int i=0; i<mLeagueButtons.Length; i++)
		{
			// Buttons after the current league are greyed out; the current league and earlier ones
			// are not.
			mLeagueButtons[i].mGrayButton.SetActive(i > currentLeague);
		}
		
		for(int i=0; i<mLeagueButtons.Length; i++)
		{
			// The selected league shows its connector in place of its button.
			mLeagueButtons[i].mLeagueButton.SetActive(i != league);
			mLeagueButtons[i].mLeagueConnector.SetActive(i == league);
			// The qualify marker appears only on leagues before the current one. If the current
			// division is "CanPlay", every earlier league is marked. Otherwise an earlier league
			// needs a qualifying score of at least 2 and an own score within 1 of it. With a bar
			// of 100, an own score of 99.5 gives 100.5 ≥ 100, so it is shown.
			if(i < mData.mRounds.Length && mData.mRounds[i].Division != null)
			{
					bool show = false;
					if(i >= currentLeague)
					{
						show = false;
					}
					else if(mData.mRounds[currentLeague].Division != null && mData.mRounds[currentLeague].Division.mStatus == "CanPlay")
					{
						show = true;
					}
					else if(mData.mRounds[i].Division.mQualifyingScore == null || mData.mRounds[i].Division.mQualifyingScore.Score < 2)
					{
						show = false;
					}
					else if(mData.mRounds[i].Division.mOwnScore + 1 >= mData.mRounds[i].Division.mQualifyingScore.Score)
					{
						show = true;
					}
					mLeagueButtons[i].mLeagueQualify.SetActive(show);
			}
			else
			{
				mLeagueButtons[i].mLeagueQualify.SetActive(false);
			}
		}
		DateTime now = DateTime.UtcNow;
		// Same -2/0/2 encoding as in MakeSensibleLeagueDateText, but for the selected league.
		int tempus = (int)Mathf.Sign(now.CompareTo(mLeagueButtons[league].mStart)) + (int)Mathf.Sign(now.CompareTo(mLeagueButtons[league].mEnd));
		bool loggedIn = WebServiceParameters.Online && !string.IsNullOrEmpty(WebServiceParameters.TokenID);
		ClearStamps();
		ClearLeague();
		// ClearLeague has just made the other-message object active, so this early exit still
		// shows the status text.
		if(!canToggle || (mData.mRounds[league].Division != null && !mData.mRounds[league].Division.mInitiaited))
		{
			mOtherMessage.Text = GetPersonalAreaLeagueText(league, tempus, loggedIn, false);
			return;
		}
		mDVHdivision.Text = GetDivisionText(league, tempus, mData.mRounds[league].Division != null ? mData.mRounds[league].Division.mDivisionNumber : -1);
		
		mTopScoreObject.SetActive(false);
		mLowQualObject.SetActive(false);
		if(mData.mRounds[league].Division != null)
		{
			// The last round shows the division's top score and name. Other rounds show the lowest
			// qualifying score, but only when more than one player qualifies.
			if(league == mData.mRounds.Length-1)			//Last league
			{
				mLowQualObject.SetActive(false);
				mTopScoreObject.SetActive(true);
				mTopScore.Text = mData.mRounds[league].Division != null ? NumberStringFormat.Format((int)Math.Floor(mData.mRounds[league].Division.mHighestScore)) : "0";
				mTopScoreName.Text = mData.mRounds[league].Division != null ? mData.mRounds[league].Division.mHighestPlayerName : string.Empty;
			}
			else if(mData.mRounds[league].mQualifyingPlayers > 1L)
			{
				mTopScoreObject.SetActive(false);
				mLowQualObject.SetActive(true);
				if(mData.mRounds[league].Division.mQualifyingScore == null)
				{ 
					mLowQualName.Text = string.Empty;
					mLowQual.Text = "0";
				}
				else
				{
					mLowQual.Text = NumberStringFormat.Format((int)Math.Floor(mData.mRounds[league].Division.mQualifyingScore.Score));
					mLowQualName.Text = mData.mRounds[league].Division.mQualifyingScore.DisplayName;
				}
			}
		}
		
		mYouWinMessageObject.SetActive(false);
		mBestScoreObject.SetActive(false);
		mOtherMessageObject.SetActive(false);
		mShareButton.SetActive(false);
		
		ChallengeDivision div = mData.mRounds[league].Division;
		// A win is shown only when the last-league round (index 3) has ended, the own score is
		// within 1 of the highest, and the highest player's name matches this player. The
		// "ToastWon" flag limits the share and toast to one per challenge.
		if(div != null && div.mStatus == "Ended" 
		&& Math.Abs(div.mHighestScore - div.mOwnScore) < 1.0
		&& div.mHighestPlayerName == WebServiceParameters.DisplayName
		&& league == (int)League.Final)
		{
			mYouWinMessageObject.SetActive(true);
			mShareButton.SetActive(true);
			PlaceStamp(MenuStamps.WINNER);
			if(PlayerPrefs.GetInt("ToastWon" + mData.mChallengeID, 0) == 0)
			{
				PlayerPrefs.SetInt("ToastWon" + mData.mChallengeID, 1);
				string shortPrize = mPrizes.Length > 0 ? mPrizes[0] : NeoLanguageManager.Get("SELECT_CHALLENGE_NO_PRIZE");
				string descriptionID = "CHT_W";
				Dictionary <string, string> listOfNameValues = new Dictionary<string, string>();
				listOfNameValues.Add("<challenge name>", mData.mName);
				listOfNameValues.Add("<score>", Math.Floor(div.mOwnScore).ToString());
				listOfNameValues.Add("<short prize text>", shortPrize);
				SocialManager.ShareOnFacebook(descriptionID, listOfNameValues);
				// The win toast is queued inside the prize action's callback, so it appears after
				// that action completes.
				OpenGraphCentral.ActOnPrize(OGC.Win, mData.mChallengeID, string.Empty, () =>
				{
					ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_WON_THE_CHALLENGE_TITLE"),
					NeoLanguageManager.Get("TOAST_WON_THE_CHALLENGE_DESC_PART_0") 
					+ " " + shortPrize + " "
					+ NeoLanguageManager.Get("TOAST_WON_THE_CHALLENGE_DESC_PART_1")
					+ " " + mData.mName + "!");
				});
			}
		}
		else if(div != null && div.mOwnScore > 0)
		{
			mBestScoreObject.SetActive(true);
			// Sharing a personal best is offered only for the current league and outside hall of
			// fame.
			mShareButton.SetActive(league == currentLeague && !mIsHallOfFame);
			mBestScore.Text = NumberStringFormat.Format((int)Math.Floor(mData.mRounds[league].Division.mOwnScore));
			mBestScoreName.Text = WebServiceParameters.DisplayName;
			double qualifyingScore = div != null ? (div.mQualifyingScore != null ?  div.mQualifyingScore.Score : 1) : 1;
			double ownScore = mData.mRounds[league].Division != null ? mData.mRounds[league].Division.mOwnScore : 0;
			// The own score is divided by the floored bar. For example, own 45 with a bar of 60.7
			// gives 45/60 = 0.75, shown as "75%", and 0.12345 shows as "12.3%". A bar of 0 or less
			// gives 1, which goes to the stamp branch.
			double perCent = qualifyingScore > 0 ? ownScore / Math.Floor(qualifyingScore) : 1;
			if(perCent < 1)
			{
				mBestScoreSlider.gameObject.SetActive(true);
				mBestScorePercentage.gameObject.SetActive(true);
				mBestScoreSlider.Value = (float)perCent;
				mBestScorePercentage.Text = (Math.Floor(perCent * 1000) / 10.0).ToString() +"%";
			}
			else 
			{
				// After the league ends, a qualified player gets the QUALIFIED stamp except in the
				// last round. Otherwise the stamp is CURRENT_TOP_SCORE when the player is within 1
				// of the highest score with more than 1 point, and CURRENTLY_QUALIFIED otherwise.
				if(tempus > 0)
				{
					if(mData.mRounds.Length - 1 != league)
					{
						PlaceStamp(MenuStamps.QUALIFIED);
					}
				}
				else 
				{
					if(div != null && Math.Abs(div.mHighestScore - div.mOwnScore) < 1.0 && div.mOwnScore > 1.0)
					{
						PlaceStamp(MenuStamps.CURRENT_TOP_SCORE);
					}
					else
					{
						PlaceStamp(MenuStamps.CURRENTLY_QUALIFIED);
					}
				}
				mBestScoreSlider.gameObject.SetActive(false);
				mBestScorePercentage.gameObject.SetActive(false);
			}
		}
		else
		{
			// With no own score, the score widgets are cleared and a start, end or participation
			// message is shown instead.
			mDVHdivision.Text = string.Empty;
			mTopScoreObject.SetActive(false);
			mLowQualObject.SetActive(false);
			mOtherMessageObject.SetActive(true);
			mOtherMessage.Text = GetPersonalAreaLeagueText(league, tempus, !mIsHallOfFame && loggedIn, false);
		}
		
		if(mAvailability == ChallengeAvailability.CAN_UNLOCK)
		{
			mOtherMessageObject.SetActive(true);
			mOtherMessage.Text = string.Empty;
		}

	}
	
	/// <summary>
	/// Calls ClearStamps first, so each call leaves exactly the chosen stamp visible.
	/// </summary>
	private void PlaceStamp(MenuStamps Stamp)
	{
		ClearStamps();
		switch(Stamp)
		{
			case MenuStamps.CURRENTLY_QUALIFIED:
				mSTAMPCurrentlyQualified.SetActive(true);
				break;
			case MenuStamps.CURRENT_TOP_SCORE:
				mSTAMPCurrentTopScore.SetActive(true);
				break;
			case MenuStamps.QUALIFIED:
				mSTAMPQualified.SetActive(true);
				break;
			case MenuStamps.WINNER:
				mSTAMPWinner.SetActive(true);
				break;
		}
	}
	
	private void ClearStamps()
	{
		mSTAMPCurrentlyQualified.SetActive(false);
		mSTAMPCurrentTopScore.SetActive(false);
		mSTAMPQualified.SetActive(false);
		mSTAMPWinner.SetActive(false);
	}
	
	/// <summary>
	/// Leaves the other-message object active with empty text, and the caller then fills it or
	/// hides it.
	/// </summary>
	private void ClearLeague()
	{
		mDVHdivision.Text = string.Empty;
		mTopScoreObject.SetActive(false);
		mLowQualObject.SetActive(false);
		mYouWinMessageObject.SetActive(false);
		mBestScoreObject.SetActive(false);
		mOtherMessageObject.SetActive(true);
		mOtherMessage.Text = string.Empty;
	}
	
	
	/// <summary>
	/// Returns an empty string for division numbers of 0 or less and for leagues not yet started.
	/// The last button index is treated as the final: it shows the final result after the league
	/// ends and the current standing while it runs. Other leagues show "division #n" after the end,
	/// or the standing key followed by the number while running.
	/// </summary>
	private string GetDivisionText(int league, int tempus, int division)
	{
		if(division > 0)
		{
			if(league == mLeagueButtons.Length - 1)
			{
				if(tempus > 0)
				{
					return NeoLanguageManager.Get(FINAL_RESULT);
				}
				else if(tempus == 0)
				{
					return NeoLanguageManager.Get(CUR_STAN_FIN);
				}
			}
			else 
			{
				if(tempus > 0)
				{
					return NeoLanguageManager.Get(DIVISION) + " #" + division.ToString();
				}
				else if(tempus == 0)
				{
					return NeoLanguageManager.Get(CUR_STAN_DIV) + division.ToString();
				}
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Returns an empty string for the final or for a league not yet started. Otherwise it shows
	/// the user count with a "qualify" key while running or a "qualified" key after the end.
	/// </summary>
	private string GetQualifyText(long users, int tempus, bool final)
	{
		if(final) return string.Empty;
		if(tempus < 0) return string.Empty;
		if(tempus == 0)
		{
			return "(" + users.ToString() + " " + NeoLanguageManager.Get(USERS_QUALIFY) + ")";
		}
		else
		{
			return "(" + users.ToString() + " " + NeoLanguageManager.Get(USERS_QUALIFIED) + ")";
		}
	}
	
	/// <summary>
	/// Both callers here pass false for hasScore. So outside hall of fame a running league shows
	/// the play-to-compete key, and in hall of fame it shows an end countdown. Before the start it
	/// counts down to the start; after the end it shows the not-participating key.
	/// </summary>
	private string GetPersonalAreaLeagueText(int league, int tempus, bool loggedIn, bool hasScore)
	{
		if(!hasScore && tempus == 0 && !mIsHallOfFame)
		{
			return NeoLanguageManager.Get(PLAY_TO_COMPETE);
		}
		else if(tempus == 0)
		{
			TimeSpan diff = mLeagueButtons[league].mEnd - DateTime.UtcNow;
			if(diff.TotalMinutes < 60.0)
			{
				return NeoLanguageManager.Get(LEAGUE_ENDS_IN) + " " + Mathf.Floor((float)diff.TotalMinutes).ToString() + "m";
			}
			else if(diff.TotalHours < 48.0)
			{
				return NeoLanguageManager.Get(LEAGUE_ENDS_IN) + " " + Mathf.Floor((float)diff.TotalHours).ToString() + "h";
			}
			else
			{
				return NeoLanguageManager.Get(LEAGUE_ENDS) + " " + GetMonth(mLeagueButtons[league].mEnd.Month) + " " + mLeagueButtons[league].mEnd.Day.ToString();
			}
		}
		else if(tempus < 0)
		{
			TimeSpan diff = mLeagueButtons[league].mStart - DateTime.UtcNow;
			if(diff.TotalMinutes < 60.0)
			{
				return NeoLanguageManager.Get(LEAGUE_STARTS_IN) + " " + Mathf.Floor((float)diff.TotalMinutes).ToString() + "m";
			}
			else if(diff.TotalHours < 48.0)
			{
				return NeoLanguageManager.Get(LEAGUE_STARTS_IN) + " " + Mathf.Floor((float)diff.TotalHours).ToString() + "h";
			}
			else
			{
				return NeoLanguageManager.Get(LEAGUE_STARTS) + " " + GetMonth(mLeagueButtons[league].mStart.Month) + " " + mLeagueButtons[league].mStart.Day.ToString();
			}
		}
		else if(tempus > 0)
		{
			return NeoLanguageManager.Get(NOT_PARTICIPATE);
		}
		else
		{
			return NeoLanguageManager.Get(NOT_PARTICIPATE);
		}
	}
	
	/// <summary>
	/// Maps months 1 to 12 to localisation keys. DateTime.Month is always in that range, so the
	/// callers here never reach the default branch.
	/// </summary>
	private string GetMonth(int month)
	{
		switch(month)
		{
			case 1:
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_JANUARY");
			case 2: 
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_FEBRUARY");
			case 3:
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_MARCH");
			case 4: 
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_APRIL");
			case 5:
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_MAY");
			case 6: 
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_JUNE");
			case 7:
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_JULY");
			case 8: 
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_AUGUST");
			case 9:
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_SEPTEMBER");
			case 10: 
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_OCTOBER");
			case 11:
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_NOVEMBER");
			case 12: 
				return NeoLanguageManager.Get("SELECT_CHALLENGE_MONTH_DECEMBER");
			default:
				return "Amo";
		}
	}
	
	/// <summary>
	/// Sets the hall-of-fame flag and sets the template's availability to HALL_OF_FAME whatever hof
	/// is. MakeMeBeautiful later takes availability from the data but keeps the flag.
	/// </summary>
	public void HallOfFame(bool hof)
	{
		mIsHallOfFame = hof;
		SetTemplateAvailability(ChallengeAvailability.HALL_OF_FAME);
	}
	
	/// <summary>
	/// Prize strings are used by position. Entry 0 is the short prize, entry 1 is the popup text
	/// when present (with only one entry, entry 0 is used), and entry 2 is the image URL. The
	/// button state is reset after half a second through Invoke, by method name.
	/// </summary>
	public void ViewPrize()
	{
		if(mData != null && mData.mPrizes != null)
		{
			TextScrollPopups.ScrollTextPopupRequest request = new TextScrollPopups.ScrollTextPopupRequest();
			request.ReturnButtonText = NeoLanguageManager.Get("BUTTON_OK");
			request.Title = mIsHallOfFame ? NeoLanguageManager.Get("POPUP_VIEW_PRIZE_TITLE_A") : NeoLanguageManager.Get("POPUP_VIEW_PRIZE_TITLE_B");
			if(mData.mPrizes.Length >= 2)
			{
				request.Text = mData.mPrizes[1];
			}
			else if(mData.mPrizes.Length == 1)
			{
				request.Text = mData.mPrizes[0];
			}
			request.ImageURL = mData.mPrizes.Length >= 3 ? mData.mPrizes[2] : string.Empty;
			TextScrollPopups.RequestPopup(request);
			Invoke("UnMarkPrize", 0.5f);
		}
	}
	
	private void UnMarkPrize()
	{
		mPrizeButton.SetState(0);
	}
	
	/// <summary>
	/// Shows the rules text in a popup, then resets the rules button state after half a second
	/// through Invoke.
	/// </summary>
	public void ViewRules()
	{
		if(mData != null && mData.mRules != null)
		{
			TextScrollPopups.RequestPopup(new TextScrollPopups.ScrollTextPopupRequest(){
				ReturnButtonText = NeoLanguageManager.Get("BUTTON_OK"),
				Title = NeoLanguageManager.Get("POPUP_VIEW_RULES_TITLE"),
				Text = mData.mRules,});
			Invoke("UnMarkRules", 0.5f);
		}
	}
	
	private void UnMarkRules()
	{
		mRulesButton.SetState(0);
	}
}
