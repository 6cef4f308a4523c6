/*
 * When its button fires the configured event, it switches the game to offline mode.
 */
using UnityEngine;

public class ButtonGoOffline : ButtonAction
{
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			SplashManager.GoOfflineS();
		}
	}
}
