/*
 * Opens the get-tokens screen through GetTokensManager when its button is pressed.
 */
using UnityEngine;

public class ButtonShowGetTokens : ButtonAction {

	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			GetTokensManager.ShowGetTokens();

		}
	}
}
