using System;
using UnityEngine;

/// <summary>
/// The ball: back on the spot before each shot, kicked after the shot's last swipe.
/// </summary>
public class FootballHandler : MonoBehaviour
{
	public Animation mAnimation;
	public string mKickAnimName = "anim_kick";
	
	static FootballHandler Instance;
	
	private Vector3 mStartPosition;
	private Action mKickDone;
	
	void Awake()
	{
		Instance = this;
		mStartPosition = transform.position;
	}
	
	public static void Reset()
	{
		Instance.mAnimation.Stop();
		Instance.transform.position = Instance.mStartPosition;
	}
	
	/// <summary>
	/// Plays the kick and calls back when it ends; the background scrolls after the ball.
	/// </summary>
	public static void Kick(Action done)
	{
		Instance.mKickDone = done;
		Instance.mAnimation.Play(Instance.mKickAnimName);
		GameplayBackground.Scroll();
	}
	
	void Update()
	{
		if (mKickDone != null && !mAnimation.IsPlaying(mKickAnimName))
		{
			Action done = mKickDone;
			mKickDone = null;
			done();
		}
	}
}
