/*
 * Forwards a matching press on its button to the popup system as choice A or choice B, depending
 * on ChooseA.
 */
using UnityEngine;

public class ButtonABChoice : ButtonAction
{
	public bool ChooseA = false;

	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			if (ChooseA)
				ChoicePopups.ChooseA();
			else
				ChoicePopups.ChooseB();
		}
	}
}
