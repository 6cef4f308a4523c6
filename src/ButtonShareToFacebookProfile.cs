/*
 * Shares the player's supporter title to Facebook on a button press, filling the share's
 * placeholders with the title text and its index from SupporterTitleHandler.
 */
using UnityEngine;

public class ButtonShareToFacebookProfile : ButtonShareToFacebook {
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			string shareid = "PRO_T";
			System.Collections.Generic.Dictionary<string, string> tags = new System.Collections.Generic.Dictionary<string, string>();
			tags.Add("<supporter title>" , SupporterTitleHandler.GetTitle());
			tags.Add("<supporter title index>" , SupporterTitleHandler.CurrentTitle.ToString());
			
			SocialManager.ShareOnFacebook(shareid, tags);
		}
	}
}
