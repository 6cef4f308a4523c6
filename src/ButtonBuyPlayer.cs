/*
 * When its button fires the configured event, it asks the linked player manager to buy the current
 * player; without a manager it does nothing.
 */
using UnityEngine;

public class ButtonBuyPlayer : ButtonAction {
	public SelectPlayerManager mManager;
	
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton && mManager != null)
		{
			mManager.BuyCurrentPlayer();
		}
	}
}
