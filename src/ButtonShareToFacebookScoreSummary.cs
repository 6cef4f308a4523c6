/*
 * Shares a score summary to Facebook on a button press, using the score and challenge name texts
 * already shown by the linked ScoreSummaryManager. Nothing is shared when no manager is linked.
 */
using UnityEngine;

public class ButtonShareToFacebookScoreSummary : ButtonShareToFacebook {
	
	public ScoreSummaryManager mManager;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton && mManager != null)
		{
			string shareid = "SCO_S";
			System.Collections.Generic.Dictionary<string, string> tags = new System.Collections.Generic.Dictionary<string, string>();
			tags.Add("<score>" , mManager.mTotalScore.Text);
			tags.Add("<challenge name>" , mManager.mSubTitle.Text);
			
			SocialManager.ShareOnFacebook(shareid, tags);
		}
	}
}
