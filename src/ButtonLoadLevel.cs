/*
 * When its button fires the configured event, it loads the level named in mLevel through the
 * loading controller.
 */
using UnityEngine;

public class ButtonLoadLevel : ButtonAction
{
	public string mLevel = "KNUK";
	
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			LoadingController.Load(mLevel);
		}
	}
}
