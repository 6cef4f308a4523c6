using UnityEngine;

public class Rotator : MonoBehaviour
{
	public Vector3 mRotationAxis;
	public float mRotationSpeed;
	
	Transform mTrans;
	
	// Use this for initialization
	void Awake ()
	{
		mTrans = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The speed is in degrees per second and the object spins about its own position,
		// independent of frame rate.
		mTrans.RotateAround(mTrans.position, mRotationAxis, mRotationSpeed*Time.deltaTime);
	}
}
