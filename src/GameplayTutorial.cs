using System;
using UnityEngine;

/// <summary>
/// The tutorial shown before the first shot ever played: its animation shows the swipes filling the
/// TutorialPowerBar (through TutorialPowerBarProxy events) until it ends or the player taps. Kept as
/// played in PlayerPrefs "TutorialPlayed".
/// </summary>
public class GameplayTutorial : MonoBehaviour
{
	public GameObject mTutorialRoot;
	public Animation mAnimation;
	public string mAnimName = "anim_tutorial";
	
	private Action mDone;
	
	public void Begin(Action done)
	{
		if (PlayerPrefs.GetInt("TutorialPlayed", 0) > 0)
		{
			done();
			return;
		}
		mDone = done;
		mTutorialRoot.SetActive(true);
		mAnimation.Play(mAnimName);
	}
	
	void Update()
	{
		if (mDone != null && (!mAnimation.IsPlaying(mAnimName) || Input.GetMouseButtonDown(0)))
		{
			PlayerPrefs.SetInt("TutorialPlayed", 1);
			mTutorialRoot.SetActive(false);
			Action done = mDone;
			mDone = null;
			done();
		}
	}
}
