/*
 * Hands itself, with its attached TokenIAP, to GetTokensManager.Select when the configured event
 * hits this button.
 */
using UnityEngine;

public class ButtonSelectTokenPurchase : ButtonAction {
	public TokenIAP mIAP;

	public override void InputAction (ref POINTER_INFO ptr) {
		if ( ptr.evt == mEvent && ptr.targetObj == mButton ) {
			GetTokensManager.Select(this);            
        }
    }
}
