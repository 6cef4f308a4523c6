using UnityEngine;

public class TimingFeedback : MonoBehaviour {
	public AnimationCurve mScaleSpeed; //determines how the thing gets bigger when it gets resized
	public Color mBlinkColor; //color of the blink
	private Transform mTrans;
	private Vector3 mOriginalScale; //original size
	private Color mOrginalColor; //original color of the dealio
	private Vector3 mTargetScale; //bigness
	private BTButton Button;
	private static TimingFeedback Instance; //singleton
	
	private float lerp;
	public float mTimeWindow = 0.075f; //time tween
	public float mScaling = 1.5f;//how big it gets away and back
	private float mScaleTimer = 1; //idk counter
	
	void Awake(){ //yup
		Instance = this;
		mTrans = transform; //argg!
		mOriginalScale = mTrans.localScale; //store original size
		Button = gameObject.GetComponent<BTButton>(); //get the button component so we can flash colors
		mOrginalColor = Button.Color;
		mTargetScale = mOriginalScale * mScaling; //so it scales properly-ik 
	}
	
	/// <summary>
	/// Returns false only when the time falls below PerfectTime minus the window; later times
	/// always pass and start the pulse.
	/// </summary>
	public static bool CheckTiming(float time){
		if(Instance == null)
			return true; //if it doesn't exist, send back positive to the checker
		// With a window of 0.075 and PerfectTime 0.6, any time under 0.525 fails.
		if(time < ArrowHandler.PerfectTime - Instance.mTimeWindow) //if the time is off, let the checker know
			return false;
		Instance.mScaleTimer = 0; //otherwise start the time
		return true;
	}

	void Update () {
		// The pulse lasts one second of curve time; the curve decides whether it returns to the
		// original size and color.
		if(mScaleTimer < 1){ //maintain timer
			mScaleTimer += Time.deltaTime;
			lerp = mScaleSpeed.Evaluate(mScaleTimer);
			mTrans.localScale = Vector3.Lerp(mOriginalScale, mTargetScale, lerp); //scale the dealio
			Button.Color = Color.Lerp(mOrginalColor, mBlinkColor, lerp); //alter color automatically
		}
	}
}
