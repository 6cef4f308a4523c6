/*
 * Caches its own Transform in mTrans at Awake and holds a bottom-position Transform.
 */
using UnityEngine;

public class ScrollObject : MonoBehaviour {
	            
	public Transform mTrans { get; set; }

	public Transform mBotPosition;

	void Awake() {		
		mTrans = transform;
	}	
}
