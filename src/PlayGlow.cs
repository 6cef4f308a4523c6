using UnityEngine;

public class PlayGlow : MonoBehaviour {
	public Color mStartColor; //lower hue of the color flux
	public Color mEndColor; //higher hue of the color flux
	public float mTime; //how long it takes for the thing to change colors
	public AnimationCurve mGlowCurve; //curve determines how the interpolation works (should approach linear)
	private Renderer mRenderer; //ugh
	
	private bool mPlay; //checks if the button is currently in use
	private float mTimer; //timer that gets set to zero and stuff
	
	private static PlayGlow Instance; //high-five singleton mama

	void Awake () {
		Instance = this; //singleton
		mRenderer = GetComponent<Renderer>(); //play with colors
	}
	
	void OnEnable(){
		// Keeps a running glow from jumping back to the start color when the object is re-enabled.
		if(!mPlay) //if it's not on in the first place, reset to the start color
			mRenderer.material.color = mStartColor;
	}
	
	void Update () {
		if(mPlay){ //if it's currently on....
			mTimer += Time.deltaTime; //run timer
			// Wraps to zero, so the curve replays from the start each mTime seconds; mTime of zero
			// gives a division by zero.
			if(mTimer > mTime){ //if it's been on for a while, restart periodically
				mTimer = 0;
			}
			mRenderer.material.color = Color.Lerp(mStartColor, mEndColor, mGlowCurve.Evaluate(mTimer/mTime)); //lerp the colors depending on how long it's been animating
		}
	}
	
	/// <summary>
	/// Throws if no PlayGlow has run Awake.
	/// </summary>
	public static void SetGlowState(bool State){ //call this from outside to change it's status in the game
		Instance.mPlay = State;
	}
}
