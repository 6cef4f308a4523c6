/// <summary>
/// What a session hands to SubmitScore: the shots as played and the player who played them.
/// Shots never played (after giving up) stay null.
/// </summary>
public class SessionResult
{
	public ShotResult[] mShots;
	public string mUsedPlayer;
}

/// <summary>
/// One shot as played: each swipe's angle off its arrow (degrees), its time from the arrow showing to
/// the release (seconds), whether it was in time, and the score parts worked out from them (zero for
/// a miss).
/// </summary>
public class ShotResult
{
	public float[] mAngles;
	public float[] mTimes;
	public bool[] mInTime;
	public ResultRating[] mRatings;
	public int mSwipes;
	public float mPower;
	public bool mGoal;
	public int mCombos;
	public double mPowerScore;
	public double mPrecisionScore;
	public double mGoalScore;
	public double mScore;
	
	public ShotResult(int directions)
	{
		mAngles = new float[directions];
		mTimes = new float[directions];
		mInTime = new bool[directions];
		mRatings = new ResultRating[directions];
	}
}
