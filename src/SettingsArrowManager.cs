/*
 * Shows the arrow group of whichever screen lies horizontally closest to this object's x position
 * at Awake, hiding the previous group when the closest screen changes.
 */
using UnityEngine;

[System.Serializable]
public class ScreenArrowGroup {
	public GameObject[] mArrows;

	public void SetActive ( bool state ) {
		for ( int i = 0; i < mArrows.Length; i++ ) {
			mArrows[i].SetActive(state);
		}
	}
}

public class SettingsArrowManager : MonoBehaviour {

	public Transform[] mScreens;
	public ScreenArrowGroup[] mScreenArrows;
	float mTargetX;
	float mClosest;
	float mDistance;
	/// <summary>
	/// -1 means no group shown yet, so the first Update only activates one.
	/// </summary>
	int mCurrentIndex = -1;
	int mPrevIndex = -1;
	
	void Awake () {
		mTargetX = transform.position.x;
		for ( int i = 0; i < mScreenArrows.Length; i++ ) {
			mScreenArrows[i].SetActive(false);
		}
	}

	void Update () {
		mClosest = float.MaxValue;
		mPrevIndex = mCurrentIndex;
		for ( int i = 0; i < mScreens.Length; i++ ) {
			mDistance = Mathf.Abs(mScreens[i].position.x - mTargetX);
			// The comparison is strict, so on a tie the lower index wins.
			if ( mDistance < mClosest ) {
				mClosest = mDistance;
				mCurrentIndex = i;
			}
		}
		// Groups are toggled only when the closest screen changes.
		if ( mCurrentIndex != mPrevIndex ) {
			if ( mPrevIndex != -1 ) {
				mScreenArrows[mPrevIndex].SetActive(false);
			}
			mScreenArrows[mCurrentIndex].SetActive(true);
		}
	}
}
