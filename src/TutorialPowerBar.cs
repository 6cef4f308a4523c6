/*
 * Drives a tutorial power bar. Each IncreasePower call raises a target level, and the displayed
 * bar value follows it at one unit per second. Reaching mTargetPower swaps the goal indicators and
 * pulses the target marker's scale and color along mScaleSpeed, and the next call after that
 * restarts from zero. TimeCurve and TimePoint give piecewise-linear interpolation over a fixed
 * number of time/value pairs.
 */
using UnityEngine;

public class TimeCurve
{
	private TimePoint[] mPoints;
	private int mNext;
	
	public TimeCurve(int length)
	{
		mPoints = new TimePoint[length];
	}
	
	public void AddPoint(float time, float value)
	{
		mPoints[mNext++] = new TimePoint(time, value);
	}
	
	/// <summary>
	/// Finds the segment where start ≤ time &lt; next start, assuming points were added in
	/// ascending time and every slot is filled. With points (0,0) and (2,10), time 1 gives 5, while
	/// time 3 or −1 matches no segment and gives the last value, 10.
	/// </summary>
	public float Evaluate(float time)
	{
		int point = 0;
		for(; point < mPoints.Length - 1; point++)
		{
			if (time >= mPoints[point].mTime && time < mPoints[point + 1].mTime)
				break;
		}
		
		if (point < 0)
			return 0;
		if (point >= mPoints.Length - 1)
			return mPoints[mPoints.Length - 1].mValue;
		
		float lerp = (time - mPoints[point].mTime) / (mPoints[point + 1].mTime - mPoints[point].mTime);
		return Mathf.Lerp(mPoints[point].mValue, mPoints[point + 1].mValue, lerp);
	}
}

public class TimePoint
{
	public TimePoint(float time, float value)
	{
		mTime = time;
		mValue = value;
	}
	
	public float mTime { get; private set; }
	public float mValue { get; private set; }
}

public class TutorialPowerBar : MonoBehaviour 
{
	
	public float mIncreasePerCall = 0.07f;
	public float mScaling = 1.5f;
	public Color mTargetColor = Color.yellow;
	public float mTargetPower = 1.0f;
	
	//inspector connections
	public UIProgressBar mBar;
	public GameObject mTargetIndicator;
	public Renderer mNotGoalIndicator;
	public Renderer mGoalIndicator;
	public AnimationCurve mScaleSpeed;
	public float mScaleTime;
	public SoundEffect mFireModeSFX;
	public ParticleSystem mParticleEffect;
	
	//private vars
	private Transform mTrans;
	private Vector3 mOriginalScale;
	private Vector3 mTargetScale;
	private Color mOriginalColor;
	private float mScaleTimer;
	private float lerp;
	private bool mTargetReached;
	
	private float mToPower;
	private float mCurrentDisplayPower;
	
	void Awake()
	{
		mBar.Value = 0f;
		mOriginalScale = mTargetIndicator.transform.localScale;
		mTargetScale = mOriginalScale * mScaling;
		mOriginalColor = mTargetIndicator.renderer.material.color;
		mScaleTimer = 0.0f;
		
		// Places the marker at fraction mTargetPower of the bar's width from its left edge, one
		// unit lower in z; a bar centred at 0 with width 4 and target 0.75 gives x = 1.
		float offset = mBar.transform.position.x - mBar.width / 2.0f;
		offset += mBar.width * mTargetPower;
		mTargetIndicator.transform.position = new Vector3(offset, mBar.transform.position.y, mBar.transform.position.z - 1); 
	}
	
	public void IncreasePower ()
	{
		// Once the displayed value has reached the target, the next call restarts the fill from
		// zero.
		if (mCurrentDisplayPower >= mTargetPower)
		{
			mCurrentDisplayPower = 0.0f;
			mToPower = 0.0f;
		}
		mToPower += mIncreasePerCall;
	}
	
	void Update()
	{
		if (!Mathf.Approximately(mCurrentDisplayPower, mToPower))
		{
			mCurrentDisplayPower = Mathf.MoveTowards(mCurrentDisplayPower, mToPower, Time.deltaTime);
			
			mBar.Value = mCurrentDisplayPower;
		}
		
		mTargetReached = mCurrentDisplayPower >= mTargetPower;
		
		if (mGoalIndicator.enabled != mTargetReached)
			mGoalIndicator.enabled = mTargetReached;
		if (mNotGoalIndicator.enabled == mTargetReached)
			mNotGoalIndicator.enabled = !mTargetReached;

		if (mTargetReached)
		{
			if (mScaleTimer < mScaleTime)
			{
				mScaleTimer += Time.deltaTime;
				lerp = mScaleSpeed.Evaluate(mScaleTimer);
				mTargetIndicator.transform.localScale = Vector3.Lerp(mOriginalScale, mTargetScale, lerp);
				mTargetIndicator.renderer.material.color = Color.Lerp(mOriginalColor, mTargetColor, lerp);
			}
			else if (mScaleTimer >= mScaleTime)
			{
				// Resetting the timer repeats the pulse for as long as the target stays reached.
				mScaleTimer = 0;
			}
		}
		else
		{
			if (mScaleTimer > 0)
			{
				mScaleTimer = 0;
				mTargetIndicator.transform.localScale = mOriginalScale;
				mTargetIndicator.renderer.material.color = mOriginalColor;
			}
		}
	}
}
