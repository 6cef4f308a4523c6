/*
 * Sound playback kinds, with OneShot at 0 and Loop at 1.
 */
using UnityEngine;

public enum SoundFamily
{
    OneShot  = 0,
    Loop    = 1,
}
