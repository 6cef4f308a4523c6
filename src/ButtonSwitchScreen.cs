/*
 * Switches menu screens on a button press. Its flags are checked in priority order: offline
 * redirect, switch on next load, hide all menus, then an immediate switch.
 */
using UnityEngine;

public class ButtonSwitchScreen : ButtonAction {
	
	public string mScreenID;
	
	public bool mOnNextLoad;
	
	public bool mCheckOnline;
	public string mOfflineScreenID;

	public bool mShowNoMenu;
	
	public bool mForceChallengesUpdate;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			// With online checking on, either a false stored online flag or no network
			// reachability sends the player to the offline screen, ahead of every other flag.
			if((mCheckOnline && !WebServiceParameters.Online) ||
				(mCheckOnline && Application.internetReachability == NetworkReachability.NotReachable))
			{
				MenuManager.GoToMenuScreen(mOfflineScreenID);
			}
			else if(mOnNextLoad)
			{
				MenuManager.GoToMenuScreenOnLoad(mScreenID);
			}
			else if(mShowNoMenu)
			{
				MenuManager.ShowNoMenu();
			}
			else
			{
				if(mForceChallengesUpdate)
				{
					ChallengeUpdater.ForceUpdateAllOnNextCheck();
				}
				MenuManager.GoToMenuScreen(mScreenID);
				// The glow is turned off only on the immediate-switch path.
				PlayGlow.SetGlowState(false);
			}
		}
	}
}
