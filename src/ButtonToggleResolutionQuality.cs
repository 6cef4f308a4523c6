/*
 * Toggles the gameplay resolution quality between High and Low on a button press, playing the
 * matching optional sound. Update keeps the linked object shown exactly while resolution is low.
 */
using UnityEngine;

public class ButtonToggleResolutionQuality : ButtonAction {
	
	public GameObject XXX;
	
	public SoundEffect mHIGH;
	public SoundEffect mLOW;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			if(GameplayQuality.ResolutionQuality == GameplayQualityLevel.High)
			{
				GameplayQuality.ResolutionQuality = GameplayQualityLevel.Low;
				
				if(mLOW != null)
				{
					mLOW.Play();
					
				}
			}
			else
			{
				GameplayQuality.ResolutionQuality = GameplayQualityLevel.High;
			
				if(mHIGH != null)
				{
					mHIGH.Play();	
				}
			
			}
		}
	}
	
	void Update () {
		// The recursive setter runs only when the state differs, not every frame.
		if(XXX.activeSelf != GameplayQuality.ResolutionIsLow) {
			ActiveRecursively.Set(XXX, GameplayQuality.ResolutionIsLow);
		}
	}
}
