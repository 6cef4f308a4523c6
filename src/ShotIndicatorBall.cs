using UnityEngine;

/// <summary>
/// Holds a reference to the Shot indicators and the shot indicator enum state.
/// Also switches change method on indicator to display the correct state object
/// </summary>
public class ShotIndicatorBall : MonoBehaviour {
	public GameObject mGOAL;
	public GameObject mFAIL;
	public GameObject mCURRENT;
	public GameObject mREMAIN;

	[HideInInspector]
	public ScoreSummaryManager.ShotIndicator mLastIndicate = ScoreSummaryManager.ShotIndicator.REMAIN;

	/// <summary>
	/// Exactly one of the four state objects is left active, and the chosen state is kept in
	/// mLastIndicate.
	/// </summary>
	public void Change(ScoreSummaryManager.ShotIndicator indicate) {
		ActiveRecursively.Set(mGOAL, indicate == ScoreSummaryManager.ShotIndicator.GOAL);
		ActiveRecursively.Set(mFAIL, indicate == ScoreSummaryManager.ShotIndicator.FAIL);
		ActiveRecursively.Set(mCURRENT, indicate == ScoreSummaryManager.ShotIndicator.CURRENT);
		ActiveRecursively.Set(mREMAIN, indicate == ScoreSummaryManager.ShotIndicator.REMAIN);
		mLastIndicate = indicate;
	}
}
