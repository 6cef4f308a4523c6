using UnityEngine;

/// <summary>
/// Plays one shot: shows the set's arrows in turn and takes a swipe (press, drag, release) for
/// each. A swipe is scored against its arrow for direction (screen pixels, y up) and for timing
/// (the release PerfectTime seconds after the arrow shows). After the last swipe the ball is
/// kicked and GameLogic.GameDataSetDone follows.
/// </summary>
public class ArrowHandler : MonoBehaviour
{
	/// <summary>
	/// Seconds from an arrow showing to the release of its swipe that time it best.
	/// </summary>
	public const float PerfectTime = 0.6f;
	
	public GameObject mArrow; //< points right when not rotated; turned to each direction in turn
	
	static ArrowHandler Instance;
	
	private GameDataSet mSet;
	private int mIndex;
	private float mTimer;
	private bool mSwiping;
	private Vector3 mStartPosition;
	
	void Awake()
	{
		Instance = this;
		mArrow.SetActive(false);
	}
	
	public static void CreateNewSet(GameDataSet set)
	{
		Instance.mSet = set;
		Instance.mIndex = 0;
		Instance.ShowArrow();
	}
	
	void ShowArrow()
	{
		Vector2 direction = mSet.mDirections[mIndex];
		mArrow.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		mArrow.SetActive(true);
		mTimer = 0f;
		mSwiping = false;
	}
	
	void Update()
	{
		if (mSet == null)
			return;
		
		mTimer += Time.deltaTime;
		// A press counts only once its arrow shows.
		if (Input.GetMouseButtonDown(0))
		{
			mSwiping = true;
			mStartPosition = Input.mousePosition;
		}
		if (mSwiping && Input.GetMouseButton(0))
			SwipeFeedbackHandler.UpdatePosition();
		if (mSwiping && Input.GetMouseButtonUp(0))
		{
			mSwiping = false;
			// A tap without a drag has no direction and is not a swipe.
			Vector2 swipe = Input.mousePosition - mStartPosition;
			if (swipe.sqrMagnitude > 0f)
				EndSwipe(swipe);
		}
	}
	
	void EndSwipe(Vector2 swipe)
	{
		float angle = Vector2.Angle(mSet.mDirections[mIndex], swipe);
		bool inTime = TimingFeedback.CheckTiming(mTimer);
		PowerBar.AddPower(LikeServerScoreCalculator.AddSwipe(angle, mTimer, inTime));
		
		mIndex++;
		if (mIndex < mSet.mDirections.Length)
		{
			ShowArrow();
		}
		else
		{
			mArrow.SetActive(false);
			mSet = null;
			FootballHandler.Kick(GameLogic.GameDataSetDone);
		}
	}
}
