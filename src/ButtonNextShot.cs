/*
 * When its button fires the configured event, it starts the next set of the game.
 */
using UnityEngine;

public class ButtonNextShot : ButtonAction
{
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			GameLogic.BeginNextSet();
		}
	}
}
