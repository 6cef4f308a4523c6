using UnityEngine;

/// <summary>
/// The shot's power bar: each swipe adds its power as one step's share, and reaching the shot's
/// target (marked along the bar as in TutorialPowerBar) sets off the speed boom once.
/// </summary>
public class PowerBar : MonoBehaviour
{
	public UIProgressBar mBar;
	public GameObject mTargetIndicator;
	
	static PowerBar Instance;
	
	private int mSteps = 1;
	private float mTarget;
	private float mToPower;
	private float mCurrentDisplayPower;
	
	void Awake()
	{
		Instance = this;
		mBar.Value = 0f;
	}
	
	public static void Initiate(int steps, float target)
	{
		Instance.mSteps = steps;
		Instance.mTarget = target;
		
		Transform bar = Instance.mBar.transform;
		float offset = bar.position.x - Instance.mBar.width / 2.0f + Instance.mBar.width * target;
		Instance.mTargetIndicator.transform.position = new Vector3(offset, bar.position.y, bar.position.z - 1);
	}
	
	public static void Reset()
	{
		Instance.mToPower = 0f;
		Instance.mCurrentDisplayPower = 0f;
		Instance.mBar.Value = 0f;
	}
	
	/// <summary>
	/// Adds one swipe's power (0 to 1).
	/// </summary>
	public static void AddPower(float power)
	{
		float before = Instance.mToPower;
		Instance.mToPower += power / Instance.mSteps;
		if (before < Instance.mTarget && Instance.mToPower >= Instance.mTarget)
			SwipeFeedbackHandler.SpeedBoom();
	}
	
	void Update()
	{
		if (!Mathf.Approximately(mCurrentDisplayPower, mToPower))
		{
			// Fills at one bar a second.
			mCurrentDisplayPower = Mathf.MoveTowards(mCurrentDisplayPower, mToPower, Time.deltaTime);
			mBar.Value = mCurrentDisplayPower;
		}
	}
}
