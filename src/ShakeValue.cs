/*
 * A shake's force and duration, serializable so it can be edited as a field in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class ShakeValue
{
	public float mForce = 0;
	public float mTime = 0;
}
