/*
 * Plays mClip by name on mAnim when Unity calls PlayAnimClip by name.
 */
using UnityEngine;

public class PlayAnimation : MonoBehaviour {

	public Animation mAnim;
	public AnimationClip mClip;

	private void PlayAnimClip()
	{
		mAnim.Play(mClip.name);	
	}
}
