/*
 * Moves an indicator between top and bottom anchors to follow a scroll list's position, and hides
 * its graphics once the position has stayed still for mFadeOutTime seconds.
 */
using UnityEngine;

public class ScrollPositionIndicator : MonoBehaviour
{

	public UIScrollList mList;
	public Transform mIndicator;
	public Renderer mIndicatorGraphics;
	public Transform mTop;
	public Transform mBot;

	float mHideTimer = 0.0f;
	public float mFadeOutTime = 0.5f;

	float mPrevPos = -1.0f;

	// Update is called once per frame
	void Update ()
	{
		// Compares clamped values, so overscroll past either end counts as stationary.
		if (Mathf.Approximately(Mathf.Clamp01(mList.ScrollPosition), mPrevPos))
		{
			if (mHideTimer < mFadeOutTime)
			{
				mHideTimer += Time.deltaTime;
			}
			else if (mIndicatorGraphics.enabled)
			{
				mIndicatorGraphics.enabled = false;
			}
		}
		else
		{
			mHideTimer = 0.0f;

			if (!mIndicatorGraphics.enabled)
			{
				mIndicatorGraphics.enabled = true;
			}

			// Lerp clamps its factor to 0..1, so overscroll pins the indicator at an end.
			mIndicator.position = Vector3.Lerp(mTop.position, mBot.position, mList.ScrollPosition);
		}

		mPrevPos = Mathf.Clamp01(mList.ScrollPosition);
	}
}
