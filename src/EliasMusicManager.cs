/*
 * Keeps one persistent music player that plays looping tracks loaded from Resources by id, each on
 * an AudioSource borrowed from a LolPool. Every playing track is a LolMusic entry in
 * mMusicSources. The static Play, Fade, Pitch and Stop methods only change those entries' targets
 * and flags, and Update moves each source's volume and pitch toward those targets every frame. A
 * track flagged fadeOutAndStop is stopped, returned to the pool and removed once its volume
 * reaches zero. Most static entry points return early if no instance has run Awake.
 */
using UnityEngine;

public class EliasMusicManager : MonoBehaviour
{
	/// <summary>
	/// Pool that hands out and takes back the GameObjects carrying each track's AudioSource; it
	/// must be assigned, because Awake calls into it on both branches.
	/// </summary>
	public LolPool mAudioSourcePool;

	/// <summary>
	/// Tracks currently playing or fading. Update removes entries in place, so the array changes
	/// size while it is being walked.
	/// </summary>
	private LolMusic[] mMusicSources;
	
	/// <summary>
	/// The single surviving instance; any later copy destroys itself in Awake.
	/// </summary>
	private static EliasMusicManager Local;

	public static bool MusicEnabled { 
		set
		{
			PlayerPrefs.SetInt("MusicEnabled", value == true ? 1 : 0);
		}

		get
		{
			// If the MusicEnabled key was never written, the default of 1 reads as enabled.
			return PlayerPrefs.GetInt("MusicEnabled",1) > 0;
		}
	}
	
	void Awake()
	{
		// Only the first instance becomes Local, and it and its pool survive scene loads. A
		// duplicate removes its own pool and pooled objects before destroying itself, so the
		// original pool is left alone.
		if (Local == null)
		{
			Local = this;
			mMusicSources = new LolMusic[0];
			DontDestroyOnLoad(Local.gameObject);
			Local.mAudioSourcePool.StayAlive();
		}
		else
		{
			mAudioSourcePool.Vanish();
			Destroy(this.gameObject);
		}
		
	}

	void Start()
	{
		// Makes the pool ignore ReleaseAll, so a general release cannot deactivate sources that
		// are still playing music.
		mAudioSourcePool.resistReleaseAll = true;
	}
	

	
	public static void PlayMusic(string id){
		if (Local == null)
			return;
		
		// A match means the id is already in the array. The call then only cancels any pending
		// fade-out and resets the volume and pitch targets, so the track continues from its
		// current position instead of restarting. While music is disabled MusicPlaying returns
		// null, so in that state a new entry is created every time.
		LolMusic mus = MusicPlaying(id);
		
		if (mus != null )
		{
			//Just set volume back
			mus.fadeOutAndStop = false;
			mus.fadeToVolume = 1.0f;
			mus.fadeVolumeSpeed = 1.0f;
			
			mus.fadeToPitch = 1.0f;
			mus.fadePitchSpeed = 1.0f;
			
			
			return;
		}
		
		AudioClip clip = Resources.Load(id) as AudioClip;
		
		
		if (clip == null)
			return;
		
		GameObject obj = Local.mAudioSourcePool.GetObj();
		
		AudioSource source = obj.GetComponent<AudioSource>();
		
		// The pooled template must carry an AudioSource; without one the object goes straight back
		// to the pool and nothing plays.
		if (source == null)
		{
			Local.mAudioSourcePool.ReleaseObj(obj);
			return;
		}
		
		source.clip = clip;
		
		
		source.loop = true;
		
		LolMusic newMus = new LolMusic();
		
		newMus.soundID = id;
		newMus.source = source;
		newMus.source.volume = 1.0f;
		newMus.baseVolume = 1.0f;
		
		newMus.source.pitch = 1.0f;
	
		
		ActiveRecursively.Set(newMus.source.gameObject, true);

		// With music disabled the track still starts and is tracked, but at zero volume, so
		// MuteMusic(false) can later raise it to baseVolume.
		if (!MusicEnabled)
		{
			newMus.source.volume = 0.0f;
   			newMus.fadeToVolume = 0.0f;
		}

		newMus.source.Play();

		ArrayHelper.AddObjectToArray(newMus, Local.mMusicSources, out Local.mMusicSources);
		
	}

	public static void PlayMusicWithVolumeAndPitch(string id, float volume, float pitch){
		if (Local == null)
			return;
		
		LolMusic mus = MusicPlaying(id);
		
		if (mus != null )
		{
			//Just set volume back and update pitch
			mus.fadeOutAndStop = false;
			// Unlike PlayMusic, the existing source jumps straight to the new volume and pitch
			// instead of fading toward them.
			mus.source.volume = volume;
			mus.source.pitch = pitch;
			mus.fadeToVolume = volume;
			mus.fadeToPitch = pitch;
			
			return;
		}
		
		AudioClip clip = Resources.Load(id) as AudioClip;
		
		
		if (clip == null)
			return;
		
		GameObject obj = Local.mAudioSourcePool.GetObj();
		
		AudioSource source = obj.GetComponent<AudioSource>();
		
		if (source == null)
		{
			Local.mAudioSourcePool.ReleaseObj(obj);
			return;
		}
		
		source.clip = clip;
		
		
		source.loop = true;
		
		LolMusic newMus = new LolMusic();
		
		newMus.soundID = id;
		newMus.source = source;
		newMus.source.volume = volume;
		newMus.baseVolume = 1.0f;
		
		newMus.source.pitch = pitch;
		
		newMus.fadeToVolume = volume;
		newMus.fadeToPitch = pitch;
	
		ActiveRecursively.Set(newMus.source.gameObject, true);
		

		if (!MusicEnabled)
		{
			newMus.source.volume = 0.0f;
			newMus.fadeToVolume = 0.0f;
		}
		

		newMus.source.Play();

		ArrayHelper.AddObjectToArray(newMus, Local.mMusicSources, out Local.mMusicSources);
		
	}
	
	public static void FadeInMusic(string id, float tovolume, float fadespeed){
		
		if (Local == null)
			return;
		
		LolMusic mus = MusicPlaying(id);
		
		if (mus != null )
		{
			//Just set volume back
			mus.fadeOutAndStop = false;
			mus.fadeToVolume = tovolume;
			mus.fadeVolumeSpeed = fadespeed;
			
			return;
		}
		
		AudioClip clip = Resources.Load(id) as AudioClip;
		
		
		if (clip == null)
			return;
		
		GameObject obj = Local.mAudioSourcePool.GetObj();
		
		AudioSource source = obj.GetComponent<AudioSource>();

		
		if (source == null){
			Local.mAudioSourcePool.ReleaseObj(obj);
			return;
		}
		
		source.clip = clip;
		
		
		source.loop = true;
		
		
		
		
		LolMusic newMus = new LolMusic();
		
		newMus.soundID = id;
		newMus.source = source;
		// Starts silent, and Update then raises the volume toward tovolume at fadespeed per
		// second; for example, tovolume 0.8 at fadespeed 0.4 reaches its target in 2 seconds.
		newMus.source.volume = 0.0f;
		newMus.baseVolume = 1.0f;
		
		newMus.source.pitch = 1.0f;
		
	
		newMus.fadeToVolume = tovolume;
		newMus.fadeVolumeSpeed = fadespeed;
		
		newMus.fadeToPitch = 1.0f;
		
		
		ActiveRecursively.Set(newMus.source.gameObject, true);


		if (!MusicEnabled)
		{
			newMus.source.volume = 0.0f;
			newMus.fadeToVolume = 0.0f;
		}
		
		
		
		
		
		newMus.source.Play();
		
		//Now, add this music to the array
		ArrayHelper.AddObjectToArray(newMus, Local.mMusicSources, out Local.mMusicSources);


	}
	
	public static void PlayMusicAndFadeOutOthers(string id){
		
		// Fading out first matters when id is already playing. FadeOutAllMusic flags that track
		// too, then PlayMusic finds it and clears the flag, so it keeps playing while the others
		// fade.
		FadeOutAllMusic();
		
		PlayMusic(id);
	}
	
	public static void PlayMusicAndFadeOutOthersWithSpeed(string id, float fadespeed){
		
		FadeOutAllMusicWithSpeed(fadespeed);
		
		PlayMusic(id);
	}
	
	public static void FadeInMusicAndFadeOutOthers(string id, float tovolume, float fadespeed){
		
		FadeOutAllMusic();
		
		FadeInMusic(id, tovolume, fadespeed);
	}
	
	public static void FadeInMusicAndFadeOutOthersWithSpeed(string id, float tovolume, float fadespeed, float othersfadespeed){
		
		FadeOutAllMusicWithSpeed(othersfadespeed);
		
		FadeInMusic(id, tovolume, fadespeed);
	}
	

	/// <summary>
	/// Every entry with this id is flagged, not just the first.
	/// </summary>
	public static void FadeOutMusic(string id){
		if (Local == null)
			return;
		
		for (int i = 0; i < Local.mMusicSources.Length; i++)
		{
			if (Local.mMusicSources[i].soundID == id)
			{
				Local.mMusicSources[i].fadeOutAndStop = true;
				
			}
		}
		
	}
	
	public static void FadeOutMusicWithSpeed(string id, float fadeSpeed){
		if (Local == null)
			return;
		
		for (int i = 0; i < Local.mMusicSources.Length; i++)
		{
			if (Local.mMusicSources[i].soundID == id)
			{
				Local.mMusicSources[i].fadeOutAndStop = true;
				Local.mMusicSources[i].fadeVolumeSpeed = fadeSpeed;
			}
		}
		
	}
	
	public static void FadeOutAllMusic(){
		if (Local == null)
			return;
		for (int i = 0; i < Local.mMusicSources.Length; i++)
		{
			Local.mMusicSources[i].fadeOutAndStop = true;
		}
	}
	
	public static void FadeOutAllMusicWithSpeed(float fadeSpeed){
		if (Local == null)
			return;
		for (int i = 0; i < Local.mMusicSources.Length; i++)
		{
			Local.mMusicSources[i].fadeOutAndStop = true;
			Local.mMusicSources[i].fadeVolumeSpeed = fadeSpeed;
		}
	}
	
	
	public static void PitchAllMusic(float pitch, float pitchspeed){
		if (Local == null)
			return;
		
		for (int i = 0; i < Local.mMusicSources.Length; i++)
		{
			Local.mMusicSources[i].fadeToPitch = pitch;
			Local.mMusicSources[i].fadePitchSpeed = pitchspeed;
		}
		
	}
	
	public static void PitchMusic(string id, float pitch, float pitchspeed){
		if (Local == null)
			return;
		
		for (int i = 0; i < Local.mMusicSources.Length; i++)
		{
			if (Local.mMusicSources[i].soundID == id)
			{
				Local.mMusicSources[i].fadeToPitch = pitch;
				Local.mMusicSources[i].fadePitchSpeed = pitchspeed;
			}
		}
		
	}
	
	public static void StopMusic(string id){
		if (Local == null)
			return;
		
		for (int i = 0; i < Local.mMusicSources.Length; i++)
		{
			if (Local.mMusicSources[i].soundID == id){
				Local.mMusicSources[i].fadeOutAndStop = true;
				// A speed of 10000 makes Update's step large enough to reach zero in one frame;
				// for example, 10000 × 0.016 s = 160 against a volume of 1, so the track is
				// stopped and released on the next Update.
				Local.mMusicSources[i].fadeVolumeSpeed = 10000.0f;
			}
		}
	}
	
	public static void StopAllMusic(){
		if (Local == null)
			return;
		for (int i = 0; i < Local.mMusicSources.Length; i++)
		{
			Local.mMusicSources[i].fadeOutAndStop = true;
			Local.mMusicSources[i].fadeVolumeSpeed = 10000.0f;
		}
	}

	
	public static void MuteMusic(bool mute)
	{
	   // Writes the preference first, then applies it at once. Each entry's source volume and fade
	   // target are both set to its baseVolume or to zero, with no fade.
	   EliasMusicManager.MusicEnabled = !mute;
	

	   
	   if (Local.mMusicSources != null)
		{
			if (MusicEnabled){
				for (int i = 0; i < Local.mMusicSources.Length; i++)
				{
					if (Local.mMusicSources[i] != null)
					{
						Local.mMusicSources[i].source.volume = Local.mMusicSources[i].baseVolume;
						Local.mMusicSources[i].fadeToVolume = Local.mMusicSources[i].baseVolume;
					}
				}
			 }
			else
			{
				for (int i = 0; i < Local.mMusicSources.Length; i++)
				{
					if (Local.mMusicSources[i] != null){
						Local.mMusicSources[i].source.volume = 0.0f;
						Local.mMusicSources[i].fadeToVolume = 0.0f;
					}
				}
				
			}
		}

	}

	
	/// <summary>
	/// Returns the first entry whose soundID equals id. It returns null when there is no instance,
	/// no match, or music is disabled.
	/// </summary>
	public static LolMusic MusicPlaying(string id)
	{
		if (Local == null)
			return null;
		
		if (!MusicEnabled)
			return null;
		
		if (Local.mMusicSources != null)
		{
			for (int i = 0; i < Local.mMusicSources.Length; i++)
			{
				if (Local.mMusicSources[i] != null)
				{
					if (Local.mMusicSources[i].soundID == id)
						return Local.mMusicSources[i];
				}
			}
		}		
		return null;
	}

	
	void Update()
	{
		// The index advances only when the current entry was kept, because after
		// RemoveIndexFromArray the next entry has shifted into slot i.
		for (int i = 0; i < mMusicSources.Length; )
		{	
			bool removed = false;
			if (mMusicSources[i] != null)
			{
			
			// Volume falls toward zero at fadeVolumeSpeed × baseVolume per second, or at
			// baseVolume per second when no positive speed is set. With baseVolume 1 and speed
			// 0.5, a full-volume track takes 2 seconds.
			if (mMusicSources[i].fadeOutAndStop)
			{
				//Fade out
				mMusicSources[i].source.volume = Mathf.MoveTowards(mMusicSources[i].source.volume,0.0f,
																		  (mMusicSources[i].fadeVolumeSpeed > 0.0f ?  mMusicSources[i].fadeVolumeSpeed*mMusicSources[i].baseVolume : mMusicSources[i].baseVolume) * Time.deltaTime);
				// Once silent, the source is stopped and its object returned to the pool before
				// the entry is removed, so the pool can hand the object out again.
				if (mMusicSources[i].source.volume <= 0.0f)
				{
					mMusicSources[i].source.Stop();
					mAudioSourcePool.ReleaseObj(mMusicSources[i].source.gameObject);
						
						ArrayHelper.RemoveIndexFromArray(i, mMusicSources, out mMusicSources);
						removed = true;
				}
			}
			else
			{	
				//Otherwise fade in
				if (mMusicSources[i].source.volume != mMusicSources[i].fadeToVolume)
				{
					// The target is fadeToVolume scaled by baseVolume, moved at the same rate rule
					// as the fade-out.
					mMusicSources[i].source.volume = Mathf.MoveTowards(mMusicSources[i].source.volume,mMusicSources[i].fadeToVolume*mMusicSources[i].baseVolume,
																		     (mMusicSources[i].fadeVolumeSpeed > 0.0f ?  mMusicSources[i].fadeVolumeSpeed*mMusicSources[i].baseVolume : mMusicSources[i].baseVolume) * Time.deltaTime);
				}
				
				//change pitch
				if (mMusicSources[i].source.pitch != mMusicSources[i].fadeToPitch)
				{
					// Pitch moves at fadePitchSpeed per second, or 1 per second when that is not
					// positive; for example, going from 1.0 to 1.5 at speed 0.25 takes 2 seconds.
					mMusicSources[i].source.pitch = Mathf.MoveTowards(mMusicSources[i].source.pitch,mMusicSources[i].fadeToPitch,
																		      (mMusicSources[i].fadePitchSpeed > 0.0f ?  mMusicSources[i].fadePitchSpeed : 1.0f) * Time.deltaTime);
				}
				
				
			}
			}
			
			if (!removed)
				i++;	
			
		}
	}
	
}
