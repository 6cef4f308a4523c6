/*
 * Static front end for sound effects that routes each request through SoundBank to one of the
 * AudioSources assigned in the inspector. Awake keeps the first instance alive across scenes,
 * copies its sources into static fields and then applies the saved mute state. That order is
 * required, because the Mute setter enables or disables those sources. A Sound's family decides
 * the route: OneShot clips overlap on one source, Loop clips take whichever of two loop sources is
 * idle, and pitched repeats run as coroutines on rotating sources.
 */
using UnityEngine;
using System;
using System.Collections;

public class SoundManager : MonoBehaviour
{
	public AudioSource mOneShotSource;
	public AudioSource mLoopSource1;
	public AudioSource mLoopSource2;
	public AudioSource[] mRepeatPitchSources;
	
	private static AudioSource mSOneShotSource = null;
	
	public static bool Mute {
		set {
			mMute = value;
			// Saved under SoundMute. Muting disables the one-shot source and both loop sources,
			// but not the repeat-pitch sources.
			PlayerPrefs.SetInt("SoundMute", mMute? 1 : 0);
			
			mSOneShotSource.enabled = !mMute;
			mSLoopSource1.enabled = !mMute;
			mSLoopSource2.enabled = !mMute;
		}
		get {
			return mMute;
		}
	}
	
	private static AudioSource mSLoopSource1;
	private static AudioSource mSLoopSource2;
	private static AudioSource[] mSRepeatPitchSources;
	
	private static string mCurrentLoop1Name;
	private static string mCurrentLoop2Name;
	
	/// <summary>
	/// Index of the repeat source that the next RepeatWithPitching call will use.
	/// </summary>
	private static int mNextRepeatSource;
		
	private static bool mMute;
	
	private static SoundManager Instance;
		
	void Awake()
	{
		if( Instance == null )
		{
			Instance = this;
		}
		
		if( Instance != this )
		{
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		
		mSOneShotSource = mOneShotSource;
		mSLoopSource1 = mLoopSource1;
		mSLoopSource2 = mLoopSource2;
		mSRepeatPitchSources = mRepeatPitchSources;
		
		mNextRepeatSource = 0;
		
		Mute = (PlayerPrefs.GetInt("SoundMute",0) == 1);
	}
	
	public static void Play(SoundPosition soundPos)
	{
		Play(SoundBank.Get(soundPos.mSoundIndex));
	}
	
	public static void Play(SoundPosition soundPos, float Volume)
	{
		Play(SoundBank.Get(soundPos.mSoundIndex), Volume);
	}
	
	/// <summary>
	/// Each call picks a random clip from the Sound, so repeated plays can vary. A family other
	/// than OneShot or Loop plays nothing.
	/// </summary>
	private static void Play(Sound sound)
	{
		if( Mute == true )
		{
			return;
		}
		
		AudioClip clip = sound.GetClip();
		
		if( clip == null )
		{
			Debug.LogError("Attempted to play a sound which returned a null clip. Sound Name: " + sound.Name);
			return;
		} 
		
		switch( sound.mFamily )
		{
			case SoundFamily.OneShot:	PlayOneShot( clip, sound.mVolume );	break;
			case SoundFamily.Loop:	PlayLoop( clip, sound.mVolume );	break;
		}
	}
	
	/// <summary>
	/// Same as the other overload, except the caller's Volume replaces the Sound's mVolume.
	/// </summary>
	private static void Play(Sound sound, float Volume)
	{
		if( Mute == true )
		{
			return;
		}
		
		AudioClip clip = sound.GetClip();
		
		if( clip == null )
		{
			Debug.LogError("Attempted to play a sound which returned a null clip. Sound Name: " + sound.Name);
			return;
		} 
		
		switch( sound.mFamily )
		{
			case SoundFamily.OneShot:	PlayOneShot( clip, Volume );	break;
			case SoundFamily.Loop:	PlayLoop( clip, Volume );	break;
		}
	}
	
	private static void PlayOneShot( AudioClip clip, float volume )
	{
		if( mSOneShotSource == null )
		{
			Debug.LogError("There was no OneShotSource. Make sure the scene has a SoundManager and that the SoundManager has it's OneShotSource assigned.");
			return;
		}
		
		if( clip != null )
		{
			mSOneShotSource.PlayOneShot( clip, volume );
		}
	}
	
	private static void PlayLoop( AudioClip clip, float volume )
	{
		// Loop source 1 is preferred. A third loop while both sources are playing is logged and
		// dropped, not queued.
		if( mSLoopSource1.isPlaying == false )
		{
			PlayLoop(mSLoopSource1, clip, volume);
		}
		else if( mSLoopSource2.isPlaying == false )
		{
			PlayLoop(mSLoopSource2, clip, volume);
		}
		else
		{
			Debug.LogError("Attempted to play a loop but both loop-sources were already busy.");
		}
	}
	
	private static void PlayLoop( AudioSource source, AudioClip clip, float volume )
	{
		source.clip = clip;
		source.volume = volume;
		source.Play();
	}
	
	public static void StopLoop(SoundPosition soundPos)
	{
		StopLoop(SoundBank.Get(soundPos.mSoundIndex));
	}
	
	public static void StopLoop(int soundIndex)
	{
		StopLoop(SoundBank.Get(soundIndex));
	}
	
	private static void StopLoop(Sound sound)
	{		
		if( mSLoopSource1.isPlaying == false && mSLoopSource2.isPlaying == false )
		{
			return;
		}
		
		// A source is stopped only if its current clip is one of this Sound's clips, so a loop
		// started from another Sound keeps playing. Both sources are checked, which covers the
		// case where the same Sound fills both.
		if( mSLoopSource1.isPlaying == true )
		{
			for( int i = 0; i < sound.mAudioClips.Length; ++i )
			{
				if( mSLoopSource1.clip == sound.mAudioClips[i] )
				{
					mSLoopSource1.Stop();
					break;
				}
			}
		}
		
		if( mSLoopSource2.isPlaying == true )
		{
			for( int i = 0; i < sound.mAudioClips.Length; ++i )
			{
				if( mSLoopSource2.clip == sound.mAudioClips[i] )
				{
					mSLoopSource2.Stop();
					break;
				}
			}
		}
	}
	
	public static void RepeatWithPitching( SoundPosition soundPos, int repeats, float delayBetweenRepeats, float basePitch, float pitchIncrease )
	{
		if( Mute == true )
		{
			return;
		}
		
		Sound sound = SoundBank.Get( soundPos.mSoundIndex );
		// For example, with three repeat sources, successive calls use sources 0, 1, 2, then 0
		// again, so up to three sequences can overlap without sharing a source's pitch.
		Instance.StartCoroutine( RepeatPitchRoutine( mNextRepeatSource, sound, repeats, delayBetweenRepeats, basePitch, pitchIncrease ) );

		++mNextRepeatSource;
		mNextRepeatSource %= mSRepeatPitchSources.Length;
	}
	
	private static IEnumerator RepeatPitchRoutine( int sourceIndex, Sound sound, int repeats, float delayBetweenRepeats, float basePitch, float pitchIncrease )
	{
		int count = 0;
		
		while( count < repeats )
		{
			AudioClip clip = sound.GetClip();

			// Pitch rises linearly with each repeat; with basePitch 1.0 and pitchIncrease 0.1,
			// three repeats play at 1.0, 1.1 and 1.2, each delayBetweenRepeats seconds apart.
			mSRepeatPitchSources[sourceIndex].pitch = basePitch + (pitchIncrease*count);
			mSRepeatPitchSources[sourceIndex].PlayOneShot( clip, sound.mVolume);
			
			++count;
			yield return new WaitForSeconds(delayBetweenRepeats);
		}
	}
}

/// <summary>
/// One bank entry: clips chosen at random on each play, a family that selects the playback route, a
/// category used by SoundBank lookups, and a default volume.
/// </summary>
[System.Serializable]
public class Sound
{
	public string Name;
	public AudioClip[] mAudioClips;
	public SoundFamily mFamily;
	public SoundCategory mCategory;
	public float mVolume = 1.0f;
	
	public AudioClip GetClip()
	{
		// Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1 can
		// be picked.
		return mAudioClips[ UnityEngine.Random.Range(0, mAudioClips.Length ) ];
	}
}

[System.Serializable]
public class SoundCollection
{
	public string Name;
	public SoundPosition[] mSounds;
}

[System.Serializable]
public class SoundPosition
{
	public SoundFamily mFamily;
	public SoundCategory mCategory;
	/// <summary>
	/// Playback and StopLoop find a sound only through mSoundIndex, an index into
	/// SoundBank.mSounds.
	/// </summary>
	public int mSoundIndex;
	public int mLocalSoundIndex;
}
