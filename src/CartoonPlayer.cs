using System;
using UnityEngine;

/// <summary>
/// Plays a cartoon (a clip of its Animation, by name) and calls back when it has ended.
/// </summary>
public class CartoonPlayer : MonoBehaviour
{
	public Animation mAnimation;
	
	private string mPlaying;
	private Action mDone;
	
	public void Play(string name, Action done)
	{
		mPlaying = name;
		mDone = done;
		mAnimation.Play(name);
	}
	
	void Update()
	{
		if (mDone != null && !mAnimation.IsPlaying(mPlaying))
		{
			Action done = mDone;
			mDone = null;
			done();
		}
	}
}
