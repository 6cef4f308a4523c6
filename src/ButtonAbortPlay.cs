/*
 * Ends the current session and loads another level. In practice mode it does this at once;
 * otherwise it first opens a small symbol popup, where choice B aborts and choice A does nothing.
 */
using UnityEngine;

public class ButtonAbortPlay : ButtonAction
{
	public string mLevel;
	public string mMenuScreenOnLoad;
	public ChoicePopups.ChoicePopupRequest mRequest;
	public Transform mPopupPos;

	public override void Start ()
	{
		base.Start ();
		mRequest.A_Choice =Stay;
		mRequest.B_Choice = Abort;
		mRequest.usePos = false;
		// The popup position is read once here, so mPopupPos must be assigned before Start.
		mRequest.pos = mPopupPos.position;
		mRequest.Small = true;
		mRequest.UseSymbols=true;
	}
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if (ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			if(GameLogic.IsPractise)
				Abort();
			else
				ChoicePopups.RequestPopup(mRequest);
		}
	}

	public void Abort()
	{


		GameLogic.SessionDone();
		MenuManager.GoToMenuScreenOnLoad(mMenuScreenOnLoad);
		LoadingController.Load(mLevel);
	}
	public void Stay()
	{

	}
}
