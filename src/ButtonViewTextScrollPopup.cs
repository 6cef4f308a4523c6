/*
 * Shows the scroll text popup described by its serialized request when the button is pressed.
 */
using UnityEngine;

public class ButtonViewTextScrollPopup : ButtonAction {
	
	public TextScrollPopups.ScrollTextPopupRequest mRequest;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			TextScrollPopups.RequestPopup(mRequest);
		}
	}
}
