/*
 * When its button fires the configured event, it shares to Facebook through the social manager
 * using mShareID.
 */
using UnityEngine;

public class ButtonShareToFacebook : ButtonAction
{
	public string mShareID;

	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			SocialManager.ShareOnFacebook(mShareID);
		}
	}
}
