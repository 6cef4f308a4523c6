/*
 * Plays the SoundEffect at a given index, ignoring out-of-range indices and empty slots.
 */
using UnityEngine;

public class SFXArray : MonoBehaviour
{
    public  SoundEffect[] mSFXs;
	
	public void PlaySFX(int index)
	{
		if( index >= 0 && index < mSFXs.Length && mSFXs[index] != null )
		{
			mSFXs[index].Play();
		}
	}
}
