/*
 * Passes mDir to the challenge manager's left/right scroll when its button fires; the manager
 * decides what the value means.
 */
using UnityEngine;

public class ButtonScrollChallenges : ButtonAction
{
	public SelectChallengeManager mManager;
	
	public int mDir;
	
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton && mManager != null)
		{
			mManager.ScrollLeftRight(mDir);
		}
	}
}
