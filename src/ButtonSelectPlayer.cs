/*
 * Asks the manager for the selected player and switches screen only when that player's
 * ChoosePlayer returns true. Without a manager or a player, nothing happens.
 */
using UnityEngine;

public class ButtonSelectPlayer : ButtonAction
{
	public SelectPlayerManager mManager;
	public string mSwitchToScreenID;

	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton && mManager!=null)
		{
			PlayerTemplate player = mManager.GetSelectedPlayer();
			if(player != null)
			{
				if(player.ChoosePlayer())
				{
					MenuManager.GoToMenuScreen(mSwitchToScreenID);
				}
			}
		}
	}
}
