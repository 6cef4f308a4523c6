/*
 * Starts the assigned particle system when Play is called.
 */
using UnityEngine;

public class PlayParticleEffect : MonoBehaviour
{
    public ParticleSystem mParticleEffect;

    void Play()
    {
        mParticleEffect.Play();
    }

}
