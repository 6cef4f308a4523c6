/*
 * Asks SignUpWithFacebook to update the Facebook information when the button is pressed.
 */
using UnityEngine;

public class ButtonUpdateFacebookSettings : ButtonAction {

	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			SignUpWithFacebook.UpdateInfo();
		}
	}
}
