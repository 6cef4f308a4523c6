/*
 * Shows a spinning football popup while the shared request count is above zero and hides it when
 * the count falls to zero. Static methods adjust the count, and Update turns it into show and hide
 * calls. A deactivating state waits for the popup to finish closing before it may reopen.
 */
using UnityEngine;

public class SpinningFootballManager : MonoBehaviour
{
	public static bool IsActive
	{
		get { return mDesiredFootballs != 0; }
	}
	
	public SpriteText mHintText;
	public Popup mSpinningFootball;
	static int mDesiredFootballs = 0;

	enum Activenum
	{
		NOT_ACTIVE,
		ACTIVE,
		DEACTIVATING
	};
	
	Activenum mState = Activenum.NOT_ACTIVE;

	/// <summary>
	/// Each level load clears outstanding requests.
	/// </summary>
	void OnLevelWasLoaded (int level)
	{
		mDesiredFootballs = 0;
	}

	public static void IncreaseSpinningFootball()
	{
		mDesiredFootballs++;
	}

	public static void DecreaseSpinningFootball()
	{
		mDesiredFootballs--;

		// The count never goes below zero, so extra decrease calls are harmless.
		if (mDesiredFootballs < 0)
		{
			mDesiredFootballs = 0;
		}
	}

	public static void DisableSpinningFootball()
	{
		mDesiredFootballs = 0;
	}

	// Update is called once per frame
	void Update ()
	{
		if (mSpinningFootball.gameObject.activeSelf == false && mDesiredFootballs > 0 && mState == Activenum.NOT_ACTIVE)
		{
			PopupManager.PolitePopup(mSpinningFootball, 0);

			if (mHintText != null)
			{
				// A hint is picked only when the popup opens with exactly one request.
				if (mDesiredFootballs == 1)
				{
					mHintText.Text = NeoLanguageManager.GetRandomHint();
				}
			}

			mState = Activenum.ACTIVE;
		}
		else if (mSpinningFootball.gameObject.activeSelf == true && mDesiredFootballs <= 0 && mState == Activenum.ACTIVE)
		{
			mSpinningFootball.Deactivate();
			mState = Activenum.DEACTIVATING;
		}

		// Only after the popup has fully closed can a new request reopen it.
		if (mState == Activenum.DEACTIVATING && !mSpinningFootball.gameObject.activeSelf)
		{
			mState = Activenum.NOT_ACTIVE;
		}
	}
}
