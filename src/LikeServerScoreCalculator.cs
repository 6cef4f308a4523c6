using UnityEngine;

/// <summary>
/// Reckons the session's score from its swipes the way the server does, so the summary shows what
/// the server will count. Per swipe: a precision from its angle off the arrow and a timing from its
/// release off ArrowHandler.PerfectTime, rated with ResultRating. Per shot: a power, a precision and
/// a goal part, all zero for a miss (a swipe off its arrow, or power short of PowerTarget). At the
/// end: the form bonus on the total. The player's strengths and the bought boosts (Timing adds to
/// power, Angle to precision) weigh in; later rounds score more.
/// </summary>
public class LikeServerScoreCalculator
{
	public const float MAX_ANGLE = 45f;                  //< degrees off the arrow that still hit, at precision strength 0.5
	public const double POWER_POINTS = 100;              //< per swipe at full power
	public const double PRECISION_POINTS = 100;          //< per swipe dead on its arrow
	public const double GOAL_POINTS = 50;                //< per swipe of a goal
	public const double ROUND_FACTOR = 0.5;              //< each later round scores this much more
	public const double FORM_BONUS = 0.2;                //< share of the total added at full form
	public const double SUPPORTER_POINTS_PER_COMBO = 5;
	
	static SessionResult mResult;
	static ShotResult mShot;
	static int mShotIndex;
	static int mRound;
	static double mForm;
	static double mFormBonus;
	static float mPowerStrength;
	static float mPrecisionStrength;
	static float mPowerSum;
	static float mPrecisionSum;
	static bool mAllHit;
	static TimeCurve mTimingCurve;
	
	/// <summary>
	/// The average swipe power a shot needs to be a goal; higher in later rounds.
	/// </summary>
	public static float PowerTarget
	{
		get { return 0.5f + 0.05f * mRound; }
	}
	
	/// <summary>
	/// Takes the current player's strengths and the bought boosts (which are used up here).
	/// </summary>
	public static void BeginSession(int shots, double form, int round)
	{
		Player player = PlayerManager.CurrentPlayer;
		mResult = new SessionResult();
		mResult.mShots = new ShotResult[shots];
		mResult.mUsedPlayer = player.mGUID;
		mForm = form;
		mRound = round;
		mFormBonus = 0;
		mShotIndex = 0;
		mShot = null;
		
		mPowerStrength = player.PowerBar;
		mPrecisionStrength = player.PrecisionBar;
		foreach (Bonus bonus in BonusData.Bonuses)
		{
			if (bonus.mType == BonusType.Timing)
				mPowerStrength += (float)bonus.mValue;
			else
				mPrecisionStrength += (float)bonus.mValue;
		}
		BonusData.Bonuses.Clear();
		mPowerStrength = Mathf.Clamp01(mPowerStrength);
		mPrecisionStrength = Mathf.Clamp01(mPrecisionStrength);
		
		// Timing quality by seconds off PerfectTime: full up to 0.15, nothing from 1 on.
		mTimingCurve = new TimeCurve(3);
		mTimingCurve.AddPoint(0f, 1f);
		mTimingCurve.AddPoint(0.15f, 1f);
		mTimingCurve.AddPoint(1f, 0f);
	}
	
	/// <summary>
	/// Starts (or, after a retry, starts again) the shot at index.
	/// </summary>
	public static void BeginShot(int index, int directions)
	{
		mShotIndex = index;
		mShot = new ShotResult(directions);
		mPowerSum = 0f;
		mPrecisionSum = 0f;
		mAllHit = true;
	}
	
	/// <summary>
	/// Scores one swipe of the current shot: angle off its arrow in degrees, seconds from the arrow
	/// showing to the release, and whether TimingFeedback found it in time. Returns its power (0 to 1).
	/// </summary>
	public static float AddSwipe(float angle, float time, bool inTime)
	{
		float precision = Mathf.Clamp01(1f - angle / (MAX_ANGLE * (0.8f + 0.4f * mPrecisionStrength)));
		float timing = inTime ? mTimingCurve.Evaluate(Mathf.Abs(time - ArrowHandler.PerfectTime)) : 0f;
		float power = timing * (0.7f + 0.3f * mPowerStrength);
		// A swipe off its arrow misses the shot, so it rates as a miss whatever its timing.
		ResultRating rating = precision > 0f ? (ResultRating)Mathf.RoundToInt((precision + timing) * 4f) : ResultRating.Oops;
		ComboCalculator.AddSwipe(rating);
		
		int swipe = mShot.mSwipes++;
		mShot.mAngles[swipe] = angle;
		mShot.mTimes[swipe] = time;
		mShot.mInTime[swipe] = inTime;
		mShot.mRatings[swipe] = rating;
		mPowerSum += power;
		mPrecisionSum += precision;
		mAllHit &= precision > 0f;
		return power;
	}
	
	/// <summary>
	/// Ends the current shot and returns its score, zero for a miss.
	/// </summary>
	public static double EndShot()
	{
		int directions = mShot.mAngles.Length;
		double factor = 1 + ROUND_FACTOR * mRound;
		mShot.mPower = mPowerSum / directions;
		mShot.mGoal = mAllHit && mShot.mSwipes == directions && mShot.mPower >= PowerTarget;
		if (mShot.mGoal)
		{
			mShot.mPowerScore = POWER_POINTS * mPowerSum * factor;
			mShot.mPrecisionScore = PRECISION_POINTS * mPrecisionSum * factor;
			mShot.mGoalScore = GOAL_POINTS * directions * factor;
			mShot.mCombos = ComboCalculator.Combos;
		}
		mShot.mScore = mShot.mPowerScore + mShot.mPrecisionScore + mShot.mGoalScore;
		mResult.mShots[mShotIndex] = mShot;
		return mShot.mScore;
	}
	
	/// <summary>
	/// Ends the session: works out the form bonus and returns the total with it.
	/// </summary>
	public static double EndSession()
	{
		double total = 0;
		foreach (ShotResult shot in mResult.mShots)
		{
			if (shot != null)
				total += shot.mScore;
		}
		mFormBonus = total * FORM_BONUS * mForm;
		return total + mFormBonus;
	}
	
	public static SessionResult GetResult()
	{
		return mResult;
	}
	
	/// <summary>
	/// The scores of the shots up to the current one (the last entry), zero where none was scored.
	/// </summary>
	public static double[] GetShotScores()
	{
		double[] scores = new double[mShotIndex + 1];
		for (int i = 0; i < scores.Length; i++)
			scores[i] = mResult.mShots[i] != null ? mResult.mShots[i].mScore : 0;
		return scores;
	}
	
	public static double GetPowerScore()
	{
		return mShot.mPowerScore;
	}
	
	public static double GetPrecisionScore()
	{
		return mShot.mPrecisionScore;
	}
	
	public static double GetGoalScore()
	{
		return mShot.mGoalScore;
	}
	
	/// <summary>
	/// Zero until EndSession.
	/// </summary>
	public static double GetFormBonus()
	{
		return mFormBonus;
	}
	
	public static double GetGainedSupporterPoints()
	{
		int combos = 0;
		foreach (ShotResult shot in mResult.mShots)
		{
			if (shot != null)
				combos += shot.mCombos;
		}
		return combos * SUPPORTER_POINTS_PER_COMBO;
	}
}
