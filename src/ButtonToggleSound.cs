/*
 * Toggles music and sound effects together on a button press. Update keeps the linked object shown
 * exactly while sound is muted.
 */
using UnityEngine;

public class ButtonToggleSound : ButtonAction {
	
	public GameObject XXX;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			// The current music state decides the new mute value for both music and effects:
			// enabled music becomes muted, and disabled music becomes unmuted.
			bool mute = EliasMusicManager.MusicEnabled;
			
			EliasMusicManager.MuteMusic(mute);
			SoundManager.Mute = mute;
			
			
			if(mute)
			{
				if(mOFF != null)
					mOFF.Play();	
			}
			else
			{
				if(mON != null)
					mON.Play();		
			}
			
		}
	}
	
	public SoundEffect mON;
	
	public SoundEffect mOFF;
	
	// Update is called once per frame
	void Update () {
		if(XXX.activeSelf != SoundManager.Mute)
		{
			ActiveRecursively.Set(XXX, SoundManager.Mute);
		}
	}
}
