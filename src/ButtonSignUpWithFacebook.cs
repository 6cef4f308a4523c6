/*
 * Starts the Facebook sign-up flow on a button press, but only when the terms-accepted object is
 * active in the hierarchy. Otherwise it shows a popup asking the player to accept the terms.
 */
using UnityEngine;

public class ButtonSignUpWithFacebook : ButtonAction {
	public GameObject mTermsAccept;
	public TextScrollPopups.ScrollTextPopupRequest mNoTermsAccepted;
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			if(!mTermsAccept.activeInHierarchy)
			{
				TextScrollPopups.RequestPopup(mNoTermsAccepted);
				return;
			}
			SignUpWithFacebook.SignUp();
		}
	}

}
