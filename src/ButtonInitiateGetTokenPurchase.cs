/*
 * Calls GetTokensManager.Confirm when the configured event hits this button.
 */
using UnityEngine;

public class ButtonInitiateGetTokenPurchase : ButtonAction {

	public override void InputAction (ref POINTER_INFO ptr) {
		if ( ptr.evt == mEvent && ptr.targetObj == mButton ) {		
			GetTokensManager.Confirm();
		}
	}
}
