/*
 * Builds a settings scroll list from up to three pages: account, game, and language, which is used
 * only when more than one language exists. It keeps the left and right arrows in step with the
 * snapped page. The first enable schedules Initiate, which fills sceneItems in that order and
 * selects page 0. Start polls LUpdateList every 0.2s, and later enables call it at once. The
 * static wrappers act on the most recently enabled instance.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour {
    
	public static SettingsManager Instance;
	public bool mUseAccountSettings = true;
	public bool mUseGameSettings = true;
	bool mUseLanguageSettings;
	public GameObject mAccountSettingsContainer;
	public GameObject mGameSettingsContainer;
	public GameObject mLanguageSettingsContainer;
	public GameObject mLeftButton;
	public GameObject mRightButton;
	public UIScrollList mSettingsScrollList;
	GameObject mGO;
	bool mHasInitiated;

	public void Start () {
		mGO = gameObject;
		InvokeRepeating("LUpdateList", 0.01f, 0.2f);
	}

	public void OnEnable () {
		Instance = this;
		if ( mHasInitiated == false ) {
			Invoke("Initiate", 0.01f);
		}
		else {
			LUpdateList();
		}
	}

    void Initiate()
    {
		mUseLanguageSettings = TeamCentralControl.AvailableLanguages.Length > 1;
		int counter = 0;
		counter += mUseAccountSettings == true ? 1 : 0;
		counter += mUseGameSettings == true ? 1 : 0;
		counter += mUseLanguageSettings == true ? 1 : 0;
		// Sized to the enabled pages: account and game on with a single language gives 2.
		mSettingsScrollList.sceneItems = new GameObject[counter];
		counter = 0;
		if ( mUseAccountSettings == true ) {
			mSettingsScrollList.sceneItems[counter] = mAccountSettingsContainer;
			mSettingsScrollList.AddItem(mSettingsScrollList.sceneItems[counter]);
			counter++;
		}
		if ( mUseGameSettings == true ) {
			mSettingsScrollList.sceneItems[counter] = mGameSettingsContainer;
			mSettingsScrollList.AddItem(mSettingsScrollList.sceneItems[counter]);
			counter++;
		}
		if ( mUseLanguageSettings == true ) {
			mSettingsScrollList.sceneItems[counter] = mLanguageSettingsContainer;
			mSettingsScrollList.AddItem(mSettingsScrollList.sceneItems[counter]);
			counter++;
		}
		mSettingsScrollList.SetSelectedItem(0);
		// A page that is turned off is hidden as well as left out of the list.
		mAccountSettingsContainer.SetActive(mUseAccountSettings);
		mGameSettingsContainer.SetActive(mUseGameSettings);
		mLanguageSettingsContainer.SetActive(mUseLanguageSettings);
		mLeftButton.SetActive(false);
		mRightButton.SetActive(false);
		LUpdateList();
		mHasInitiated = true;
	}        

	public static void SetSelectedItem ( int Index ) {
		Instance.mSettingsScrollList.SetSelectedItem(Index);
	}

	public static void UpdateList () {
		Instance.LUpdateList();
	}

	void LUpdateList () {
		// Returns while inactive, so the repeating poll does nothing off-screen.
		if ( !mGO.activeInHierarchy ) {
			return;
        }
        if (mSettingsScrollList.SnappedItem == null)
        {
            mSettingsScrollList.ScrollToItem(0, 0.25f);
        }
        int index = mSettingsScrollList.SnappedItem.Index;
		// With one page, index 0 takes this branch and the right arrow stays hidden.
		if ( index == 0 ) {
			mLeftButton.SetActive(false);
			mRightButton.SetActive(mSettingsScrollList.sceneItems.Length > 1);
		}
		else if ( index == mSettingsScrollList.sceneItems.Length - 1 ) {
			mLeftButton.SetActive(true);
			mRightButton.SetActive(false);
		}
		else {
			mLeftButton.SetActive(true);
			mRightButton.SetActive(true);
		}
	}
}
