/*
 * Deactivates the linked popup on a press, at most once per enable. The flag is set when the
 * object is enabled and cleared by a dismissal or by disabling.
 */
using UnityEngine;

public class ButtonDismissToast : ButtonAction
{
	public Popup mPopup;
	private bool mCanDismiss = false;

	private void OnEnable()
	{
		mCanDismiss = true;
	}

	private void OnDisable()
	{
		mCanDismiss = false;
	}
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton && mCanDismiss)
		{
			mPopup.Deactivate();
			mCanDismiss = false;
		}
	}
}
