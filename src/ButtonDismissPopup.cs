/*
 * Deactivates the linked popup when its button fires the configured event.
 */
using UnityEngine;

public class ButtonDismissPopup : ButtonAction
{
	public Popup mPopup;
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			mPopup.Deactivate();
		}
	}
}
