/*
 * Shows a popup on a button press. With mPolite set it goes through PolitePopup with an importance
 * value that defaults to 10000; otherwise it is shown directly.
 */
using UnityEngine;

public class ButtonViewPopup : ButtonAction {

	public Popup mPopup;
	
	public bool mPolite;
	
	public int mImportance = 10000;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			if(mPolite)
			{
				PopupManager.PolitePopup(mPopup, mImportance);
			}
			else
			{
				PopupManager.ViewPopup(mPopup);
			}
		}
	}
}
