/*
 * Every frame, copies mPlayBackSpeed onto this object's particle system, so changes to the field
 * take effect on the next frame.
 */
using UnityEngine;

public class ParticlePlaybackSpeed : MonoBehaviour
{
	private ParticleSystem mParticlesystem;

	public float mPlayBackSpeed = 1.0f;

	void Awake()
	{
		mParticlesystem = GetComponent<ParticleSystem>();	
	}

	void Update()
	{
		mParticlesystem.playbackSpeed = mPlayBackSpeed;
	}
}
