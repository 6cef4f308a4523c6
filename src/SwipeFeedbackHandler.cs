using UnityEngine;

/// <summary>
/// Only one instance is expected; the static methods go through the last one to run Awake, so
/// calling them before any Awake throws a null reference.
/// </summary>
public class SwipeFeedbackHandler : MonoBehaviour {
	private static SwipeFeedbackHandler Instance;
	public TrailRenderer mTrail; //renderer that follows the touch "trail"
	public ParticleSystem mParticles; // spark particles that fly off the swipe
	public ParticleSystem mSpeedBoomParticles; //particles that fly off the speed boom touch
	public SoundEffect mSwipeStart; //sound effect that plays when the player swipes
	public SoundEffect mSpeedBoom; //sound effect that plays when the speed boom thing happens
	public float mBoomShakeForce; //how hard the camera shakes when the player does the speed boom
	public float mBoomShakeTime; //how long the camera shakes
	
	private Transform mTrans; //smelly old transform
	
	private float mGotInput; //timer that runs down to zero when the player stops swiping
	private float mOriginalTime; //starting timer

	void Awake(){
		Instance = this;
		mTrans = transform;
		mCam = Camera.main;
		// The inspector trail time is kept so the trail can be collapsed to zero when input stops
		// and restored on the next swipe.
		mOriginalTime = mTrail.time;
		mTrail.enabled = GameplayQuality.EffectIsHigh; //only show the effects on high quality
		if(!GameplayQuality.EffectIsHigh){
			mParticles.Stop();
			mSpeedBoomParticles.Stop();
		}
	}
	
	public static void UpdatePosition(){ //can be called outside, does all the re-positioning of particles and stuff
		Instance.LUpdatePosition();
	}
	
	private void LUpdatePosition(){ //called by the manual update function
		if(!GameplayQuality.EffectIsHigh)
			return;
		// Expects to run once per frame while a touch is down; each call refreshes the input
		// timer, so effects only keep going while this keeps being called.
		Vector3 curPos = mCam.ScreenToWorldPoint(Input.mousePosition); //screenToWorldPoint converts raw screen coordinates to 3d game coordinates
		curPos.z = 0; //well at least it works on xy plane
		Vector3 direction = curPos - mTrans.position; //so we can make a direction vector
		mTrans.position = curPos; //move the ol corsss
		// Skipping a zero move avoids LookRotation on a zero vector, which would snap the
		// rotation.
		if(direction.sqrMagnitude > 0) //as long as we're not just standing still
			mTrans.rotation = Quaternion.LookRotation(direction, Vector3.back); //rotate yo! head back towards outside the screen, since we wanna shoot the particles in that direction
		// The timer is zero or below only after the trail has run out, so the swipe sound plays
		// once per swipe, not per frame.
		if(mGotInput <= 0 && mSwipeStart != null) //if the player just started swiping
			mSwipeStart.Play();
		mGotInput = mOriginalTime;
		mTrail.time = mOriginalTime;
		if(!mParticles.isPlaying)
			mParticles.Play();
		if(!mParticles.enableEmission)
			mParticles.enableEmission = true;
	}
	
	/// <summary>
	/// Unlike UpdatePosition, this runs even on low quality, so the boom particles emit although
	/// they were stopped in Awake.
	/// </summary>
	public static void SpeedBoom(){
		CameraController.Shake(Instance.mBoomShakeForce, Instance.mBoomShakeTime); //might as well shake the cam when we hit the thing
		Instance.mSpeedBoom.Play();
		Instance.mSpeedBoomParticles.Emit(100);
	}

	private Camera mCam;

	void Update () { //counts the swipe timer down and stops the effects when it runs out
		// Counts down for as long as the trail lasts, e.g. a trail time of 0.5 stops emission half
		// a second after the last update.
		if(mGotInput > 0){
			mGotInput -= Time.deltaTime;
			if(mGotInput <= 0){
				mParticles.enableEmission = false;
				mTrail.time = 0;
			}
		}
	}
}
