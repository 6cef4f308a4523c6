/*
 * Keeps the sign-up button disabled until the terms are accepted. Each tap on the terms button
 * flips acceptance, and Update syncs the button state and the check mark to it every frame.
 */
using UnityEngine;


/// <summary>
/// Manages the interface of the signup screen
/// </summary>
public class SignUpManager : MonoBehaviour {
	public GameObject mSignUpButton;
	public GameObject mTermsAcceptCheck;
	
	private BTButton mButton;
	
	public AutoSpriteControlBase mTermsButton;
	
	private bool mTermsAccepted								= false;

	
	void Start() {
		mButton			= mSignUpButton.GetComponent<BTButton>();
		mTermsButton.AddInputDelegate(AcceptTerms);
	}

	void Update(){
		
		// Each state is set only when it differs, so SetControlState is not called on every frame.
		if(mButton.controlState != UIButton.CONTROL_STATE.DISABLED && !mTermsAccepted)
			mButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		if(mButton.controlState != UIButton.CONTROL_STATE.NORMAL && mTermsAccepted)
			mButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		if(mTermsAcceptCheck.activeSelf != mTermsAccepted)
			mTermsAcceptCheck.SetActive(mTermsAccepted);
	}
	
	public void AcceptTerms(ref POINTER_INFO ptr) {
		// Other pointer events, and taps aimed at other controls, leave acceptance unchanged.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && ptr.targetObj == mTermsButton)
			mTermsAccepted				= !mTermsAccepted;
	}
}
