/*
 * Base for button behaviours. It finds the sprite control on the same object when none is set and
 * registers InputAction as that control's input delegate, which subclasses override.
 */
using UnityEngine;

public class ButtonAction : MonoBehaviour
{
	public AutoSpriteControlBase mButton;
	public POINTER_INFO.INPUT_EVENT mEvent = POINTER_INFO.INPUT_EVENT.PRESS;

	// Use this for initialization
	public virtual void Start ()
	{
		if (mButton == null)
			mButton = GetComponent<AutoSpriteControlBase>();

		if (mButton != null)
			mButton.AddInputDelegate(InputAction);
	}

	public virtual void InputAction(ref POINTER_INFO ptr)
	{

	}
}
