/*
 * Sends its configured SoundPosition to SoundManager, optionally overriding the volume, and also
 * plays from ButtonClick.
 */
using UnityEngine;


public class SoundEffect : MonoBehaviour
{
	public SoundPosition mSound;
	
	public void Play()
	{
		SoundManager.Play(mSound);
	}
	
	public void Play(float Volume)
	{
		SoundManager.Play(mSound, Volume);
	}
	
	void ButtonClick()
	{
		Play();
	}
}
