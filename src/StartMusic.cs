/*
 * Once only, picks a random track from MusicTrack, fades it in and fades out any other music,
 * optionally 0.1 s after Awake.
 */
using UnityEngine;

public class StartMusic : MonoBehaviour
{
	public string[] MusicTrack;
	public float Volume;
	public float FadeSpeed;
	public float FadeOutSpeed;
	public bool PlayOnAwake;
	
	private bool mStarted = false;
	
	void Awake()
	{
		if (PlayOnAwake)
			Invoke("PlayMusic", 0.1f);
	}
	
	public void PlayMusic()
	{
		if (!mStarted)
		{
			EliasMusicManager.FadeInMusicAndFadeOutOthersWithSpeed(MusicTrack[Random.Range(0, MusicTrack.Length)], Volume, FadeSpeed, FadeOutSpeed);
			mStarted = true;
		}
	}
}
