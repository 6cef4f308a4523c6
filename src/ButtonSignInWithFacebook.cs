/// <summary>
/// Starts the Facebook sign-in flow through SignUpWithFacebook when the button is pressed.
/// </summary>
public class ButtonSignInWithFacebook : ButtonAction {

	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			SignUpWithFacebook.SignIn();
		}
	}
}
