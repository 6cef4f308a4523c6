using UnityEngine;

/// <summary>
/// One music track playing on a pooled AudioSource, with the volume and pitch it fades towards.
/// </summary>
public class LolMusic
{
	public string soundID;
	public AudioSource source;
	public float baseVolume = 1.0f;
	public bool fadeOutAndStop = false;
	public float fadeToVolume = 1.0f;
	public float fadeVolumeSpeed = 1.0f;
	public float fadeToPitch = 1.0f;
	public float fadePitchSpeed = 1.0f;
}
