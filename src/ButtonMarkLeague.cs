/*
 * When its button fires the configured event, it asks the linked challenge to mark league number
 * mLeague.
 */
using UnityEngine;

public class ButtonMarkLeague : ButtonAction
{
	public ChallengeTemplate mChallenge;
	
	public int mLeague;
	
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton && mChallenge != null)
		{
			mChallenge.MarkLeague(mLeague);
		}
	}
}
