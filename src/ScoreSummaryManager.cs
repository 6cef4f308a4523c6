/*
 * Drives the shot result screen. A caller hands a config to the static ShowScore, and the
 * registered instance applies it on its next Update: it fills titles, score labels and button
 * visibility, then plays the score or fail animation. While the per-label multipliers change,
 * Update redraws those labels and ticks a counting sound. The indicator row is fed separately
 * through IndicateShots and is reapplied on enable. The last entry of showShotScores is treated as
 * the current shot, so a config needs at least one entry.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds scripts and functionality common to most score screens. Showing indicator for goal/fail/remaining shots etc
/// </summary>
public class ScoreSummaryManager : MonoBehaviour
{
	/// <summary>
	/// Set by ShowScore and cleared by Update once the config has been applied, so each ShowScore
	/// call takes effect at most once.
	/// </summary>
	private static bool shouldConfig = false;

	public SpriteText mTitle;
	public SpriteText mSubTitle;
	public GameObject mSupportPointsGainedObject;
	public SpriteText mSupportPointsText;
	public GameObject mPlayChallengeObject;
	public GameObject mDoCombos;

	public IndicateIndex mLeagueIndicator;
	public ShotIndicatorBall[] mShotIndicators;

	/// <summary>
	/// Static, so states passed before an instance exists or is enabled are still shown when
	/// OnEnable runs.
	/// </summary>
	static ShotIndicator[] indicates = null;

	public GameObject mPreviousShotsObject;
	public SpriteText mPreviousShotsScore;
	public SpriteText mPowerScore;
	public SpriteText mPrecisionScore;
	public SpriteText mGoalScore;
	public GameObject mFormBonusObject;
	public SpriteText mFormBonusScore;
	public SpriteText mTotalScore;

	public GameObject mCancelToSelectChallenge;
	public GameObject mCancelToMainMenu;
	public GameObject mForwardToNextShot;
	public GameObject mForwardToSelectChallenge;
	public GameObject mForwardToMainMenu;
	public GameObject mShareToFacebook;

	/// <summary>
	/// Multipliers on the displayed scores; Update rewrites a label only on frames where its
	/// multiplier differs from the matching prev value.
	/// </summary>
	public float powerScoreAnim					= 1f;
	public float precisionScoreAnim				= 1f;
	public float goalScoreAnim					= 1f;
	public float totalScoreAnim					= 1f;

	private float prevPowerScoreAnim			= 1f;
	private float prevPrecisionScoreAnim		= 1f;
	private float prevGoalScoreAnim				= 1f;
	private float prevTotalScoreAnim			= 1f;

	/// <summary>
	/// Floored total minus the sum of floored parts, added to power so that the shown parts add up
	/// to the shown total.
	/// </summary>
	private double ADD_FOR_CORRECT_TOTAL		= 0;

	public Animation mScoreAnim;
	public GameObject mFinishCountingButton;

	public SoundEffect mScoreCount;
	private const float scoreCountInterval = 0.1f;
	private float mScoreCountTimer = 0f;

	[HideInInspector]
	public string GOOD_GAME;
	[HideInInspector]
	public string GOAL;
	[HideInInspector]
	public string NICE_TRY;
	[HideInInspector]
	public string PRACTICE;

	public enum ShotIndicator {
		GOAL, FAIL, CURRENT, REMAIN
	}

	private static ScoreScreenConfig config					= null;
	public static bool ShouldConfig							{ get { return shouldConfig; } }
	private static ScoreSummaryManager Local				= null;

	/// <summary>
	/// The last showShotScores entry picks the goal or fail title and animation; earlier entries
	/// form the previous-shots figure.
	/// </summary>
	public class ScoreScreenConfig {
		public bool showSummary;
		public bool isChallenge;
		public bool failedAndGaveUp;

		public ShotIndicator[] showShots;
		public string challengeTitle;
		public int supporterPoints;
		public double[] showShotScores;
		public double powerScore;
		public double precisionScore;
		public double goalScore;
		public double showFormBonus;
	}

	/// <summary>
	/// Only stores the config. Nothing is shown until the next Update, and a second call before
	/// then replaces the first.
	/// </summary>
	public static void ShowScore(ScoreScreenConfig newConfig) {
		config						= newConfig;
		shouldConfig				= true;
	}

	public static bool CountingScore {
		get {
			if(Local != null)
				return Local.mScoreAnim.isPlaying;
			return false;
		}
	}

	void Awake() {
		if(Local == null) {
			Local					= this;
		}
	}

	void OnEnable() {
		Invoke("IndicateShot", 0.000001f);
	}

	public static void IndicateShots(ShotIndicator[] indicate) {
		indicates					= indicate;

		if(Local != null)
			Local.IndicateShot();
	}

	/// <summary>
	/// Updates only as many balls as both arrays cover. With five balls and three states, the last
	/// two balls keep their old state.
	/// </summary>
	private void IndicateShot() {
		if(indicates != null) {
			for(int i = 0; i < mShotIndicators.Length && i < indicates.Length; i++) {
				mShotIndicators[i].Change(indicates[i]);
			}
		}
	}

	void Update() {
		if(shouldConfig) {
			if(config != null) {
				ApplyConfig();
				
				if(mScoreAnim != null){
					mScoreAnim.Rewind();
					// If the last shot's score is above zero, ScoreAnim plays; if it is zero or
					// less, FailAnim plays.
					if(config.showShotScores[config.showShotScores.Length-1] > 0)
						mScoreAnim.Play("ScoreAnim");
					else
						mScoreAnim.Play("FailAnim");
					
					// Moving each multiplier away from its prev value makes the blocks below
					// redraw all four labels on this same frame.
					powerScoreAnim		+=1f;
					precisionScoreAnim	+=1f;
					goalScoreAnim		+=1f;
					totalScoreAnim		+=1f;
				}
			}
			
			shouldConfig				= false;
		}
		
		mFinishCountingButton.SetActive(CountingScore);
		
		bool scoreupdate				= false;
		
		if(powerScoreAnim != prevPowerScoreAnim) {
			scoreupdate					= true;
			if(config != null)
				mPowerScore.Text		= NumberStringFormat.Format((int)Math.Floor((powerScoreAnim * (config.powerScore + ADD_FOR_CORRECT_TOTAL))));
			prevPowerScoreAnim			= powerScoreAnim;
		}
		
		if(precisionScoreAnim != prevPrecisionScoreAnim) {
			scoreupdate					= true;
			if(config != null)
				mPrecisionScore.Text	= NumberStringFormat.Format((int)Math.Floor((precisionScoreAnim * config.precisionScore)));
			prevPrecisionScoreAnim		= precisionScoreAnim;
		}
		
		if(goalScoreAnim != prevGoalScoreAnim) {
			scoreupdate					= true;
			if(config != null)
				mGoalScore.Text			= NumberStringFormat.Format((int)Math.Floor((goalScoreAnim * config.goalScore)));
			prevGoalScoreAnim			= goalScoreAnim;
		}
		
		if(totalScoreAnim != prevTotalScoreAnim) {
			scoreupdate					= true;
			if(config != null) {
				// Below 1, the total counts up from the previous shots. With previous 3, last shot
				// 4, no bonus and a multiplier of 0.5, it shows floor(3 + 0.5 * 4) = 5. At 1 or
				// above, it shows the full floored total.
				if(totalScoreAnim < 1f)
					mTotalScore.Text	= NumberStringFormat.Format((int)Math.Floor((PreviousShotsScore() + (totalScoreAnim * (LastShotScore() + config.showFormBonus)))));
				else
					mTotalScore.Text	= NumberStringFormat.Format((int)Math.Floor(TotalScore()));
			}
			prevTotalScoreAnim			= totalScoreAnim;
		}
		
		// The timer runs only on frames where a label changed, so the sound plays at most once per
		// scoreCountInterval.
		if(scoreupdate) {
			mScoreCountTimer			-= Time.deltaTime;
			if(mScoreCountTimer <= 0f) {
				mScoreCount.Play();
				mScoreCountTimer		= scoreCountInterval;
			}
		}
	}

	/// <summary>
	/// Jumps both clips to their end. Stop is deferred through Invoke, so the clips sit at their
	/// end time until a later frame.
	/// </summary>
	public void FinishCounting() {
		if(mScoreAnim != null) {
			mScoreAnim["ScoreAnim"].normalizedTime = 1f;
			mScoreAnim["FailAnim"].normalizedTime = 1f;

			Invoke("StopCounting", 0.0001f);
		}
	}

	private void StopCounting() {
		if(mScoreAnim != null) {
			mScoreAnim.Stop();
		}
	}

	private void ApplyConfig() {
		// Example: shots [3.6, 4.7], power 1.5, precision 1.6, goal 1.6, no bonus. The total is
		// floor(8.3) = 8 and the floored parts sum to 3 + 1 + 1 + 1 + 0 = 6. So 2 is carried, and
		// power shows floor(3.5) = 3, giving 3 + 3 + 1 + 1 = 8.
		double flooredPartsSum				= Math.Floor(Math.Floor(PreviousShotsScore()) +Math.Floor(config.powerScore) +Math.Floor(config.precisionScore) +Math.Floor(config.goalScore) +Math.Floor(config.showFormBonus));
		ADD_FOR_CORRECT_TOTAL				= Math.Floor(TotalScore()) -flooredPartsSum;
		
		// When the floored current-shot parts sum to zero or less, nothing is carried and power
		// keeps its own value.
		if(Math.Floor(Math.Floor(config.powerScore) +Math.Floor(config.precisionScore) +Math.Floor(config.goalScore) +Math.Floor(config.showFormBonus)) <= 0) {
			ADD_FOR_CORRECT_TOTAL = 0;
		}
		
		mTitle.Text = NeoLanguageManager.Get("SCORE_SUMMARY_NICE_TRY");
		mShareToFacebook.SetActive(config.showSummary && (int)TotalScore() > 0 && config.isChallenge); 
		
		if(config.showSummary)
			HintController.Hide();
		else
			HintController.ShowHint(config.isChallenge);

		// Summary mode hides the cancel and next-shot buttons and shows one forward button: select
		// challenge for challenges, main menu otherwise. Per-shot mode shows next shot, and cancel
		// leads to select challenge or main menu.
		if(config.showSummary) {
			if(config.showShotScores[config.showShotScores.Length-1] > 0)
				mTitle.Text				= NeoLanguageManager.Get("SCORE_SUMMARY_GOOD_GAME");
			else
				mTitle.Text				= NeoLanguageManager.Get("SCORE_SUMMARY_NICE_TRY");
			ActiveRecursively.Set(mCancelToMainMenu, false);
			ActiveRecursively.Set(mCancelToSelectChallenge, false);
			ActiveRecursively.Set(mForwardToNextShot, false);
			if(config.isChallenge) {
				ActiveRecursively.Set(mForwardToMainMenu, false);
				ActiveRecursively.Set(mForwardToSelectChallenge, true);
			} else {
				ActiveRecursively.Set(mForwardToMainMenu, true);
				ActiveRecursively.Set(mForwardToSelectChallenge, false);
			}
		} else {
			if(config.showShotScores[config.showShotScores.Length-1] > 0)
				mTitle.Text				= NeoLanguageManager.Get(GOAL);
			else
				mTitle.Text				= NeoLanguageManager.Get(NICE_TRY);
			ActiveRecursively.Set(mForwardToNextShot, true);
			ActiveRecursively.Set(mForwardToMainMenu, false);
			ActiveRecursively.Set(mForwardToSelectChallenge, false);
			if(config.isChallenge) {
				ActiveRecursively.Set(mCancelToMainMenu, false);
				ActiveRecursively.Set(mCancelToSelectChallenge, true);
			} else {
				ActiveRecursively.Set(mCancelToMainMenu, true);
				ActiveRecursively.Set(mCancelToSelectChallenge, false);
			}
		}
		
		// Both branches fill the same score labels. They differ in the subtitle and in which
		// challenge, combo and support-point objects are shown.
		if(config.isChallenge) {
			mSubTitle.Text														= config.challengeTitle;
			ActiveRecursively.Set(mPlayChallengeObject, false);
			if(config.supporterPoints > 0) {
				ActiveRecursively.Set(mDoCombos, false);
				ActiveRecursively.Set(mSupportPointsGainedObject, true);
				mSupportPointsText.Text											= config.supporterPoints.ToString();
			} else {
				ActiveRecursively.Set(mSupportPointsGainedObject, false);
				ActiveRecursively.Set(mDoCombos, true);
			}
			ActiveRecursively.Set(mFormBonusObject, config.showSummary && config.isChallenge);
			mPreviousShotsScore.Text											= NumberStringFormat.Format((int)Math.Floor(PreviousShotsScore()));
			mPowerScore.Text													= Math.Floor(config.powerScore + ADD_FOR_CORRECT_TOTAL).ToString();
			mPrecisionScore.Text												= Math.Floor(config.precisionScore).ToString();
			mGoalScore.Text														= Math.Floor(config.goalScore).ToString();
			mFormBonusScore.Text												= NumberStringFormat.Format(Math.Floor(config.showFormBonus).ToString());
			mTotalScore.Text													= Math.Floor(TotalScore()).ToString();
		} else {
			mSubTitle.Text														= NeoLanguageManager.Get(PRACTICE);
			ActiveRecursively.Set(mDoCombos, false);
			ActiveRecursively.Set(mSupportPointsGainedObject, false);
			ActiveRecursively.Set(mPlayChallengeObject, true);
			ActiveRecursively.Set(mFormBonusObject, config.showSummary && config.isChallenge);
			mPreviousShotsScore.Text											= NumberStringFormat.Format((int)Math.Floor(PreviousShotsScore()));
			mPowerScore.Text													= Math.Floor(config.powerScore + ADD_FOR_CORRECT_TOTAL).ToString();
			mPrecisionScore.Text												= Math.Floor(config.precisionScore).ToString();
			mGoalScore.Text														= Math.Floor(config.goalScore).ToString();
			mFormBonusScore.Text												= NumberStringFormat.Format(Math.Floor(config.showFormBonus).ToString());
			mTotalScore.Text													= Math.Floor(TotalScore()).ToString();
		}

		mLeagueIndicator.Indicate((int)SelectChallengeManager.CurrentLeague);
		mLeagueIndicator.gameObject.SetActive(config.isChallenge);

		// Sums the unfloored earlier shots. The previous-shots row appears only when that sum
		// exceeds 1, so a single-shot config hides it.
		double prevScore															= 0;
		for(int i = 0; i < config.showShotScores.Length-1; i++) {
			prevScore+=config.showShotScores[i];
		}
		ActiveRecursively.Set(mPreviousShotsObject, prevScore > 1);
	}
	
	/// <summary>
	/// Floored sum of every shot except the last; 0 when there are fewer than two.
	/// </summary>
	private double PreviousShotsScore() {
		double score = 0.0;
		for(int i = 0; i < config.showShotScores.Length-1; i++)
		{
			score += config.showShotScores[i];
		}
		
		return Math.Floor(score);
	}
	
	private double LastShotScore() {
		double score = 0.0;
		if(config.showShotScores.Length > 0)
			score = config.showShotScores[config.showShotScores.Length-1];
		
		return Math.Floor(score);
	}
	
	/// <summary>
	/// Floored sum of all shots plus the form bonus. This can exceed the separately floored parts,
	/// which is the gap ADD_FOR_CORRECT_TOTAL makes up.
	/// </summary>
	private double TotalScore() {
		double score = 0.0;
		for(int i = 0; i < config.showShotScores.Length; i++)
		{
			score += config.showShotScores[i];
		}
		
		score += config.showFormBonus;
		return Math.Floor(score);
	}
}
