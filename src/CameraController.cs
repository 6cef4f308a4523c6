using UnityEngine;

/// <summary>
/// Shakes the camera it sits on: a random offset of up to the force, fading out over the time.
/// </summary>
public class CameraController : MonoBehaviour
{
	static CameraController Instance;
	
	private ShakeValue mShake = new ShakeValue();
	private float mShakeTimer;
	private Vector3 mOriginalPosition;
	
	void Awake()
	{
		Instance = this;
		mOriginalPosition = transform.localPosition;
	}
	
	public static void Shake(float force, float time)
	{
		Instance.mShake.mForce = force;
		Instance.mShake.mTime = time;
		Instance.mShakeTimer = time;
	}
	
	void Update()
	{
		if (mShakeTimer <= 0f)
			return;
		mShakeTimer -= Time.deltaTime;
		if (mShakeTimer <= 0f)
		{
			transform.localPosition = mOriginalPosition;
			return;
		}
		float force = mShake.mForce * mShakeTimer / mShake.mTime;
		transform.localPosition = mOriginalPosition + new Vector3(Random.Range(-force, force), Random.Range(-force, force), 0f);
	}
}
