/*
 * When its button fires the configured event, it asks the linked challenge manager to buy the
 * challenge; without a manager it does nothing.
 */
using UnityEngine;

public class ButtonBuyChallenge : ButtonAction
{
	public SelectChallengeManager mManager;

	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton && mManager != null)
		{
			mManager.BuyChallenge();
		}
	}
}
