/*
 * On enable, shows the stored version with a suffix set by app status: none for LIVE, "s" for
 * STAGING, "d" for TEST; any other status leaves the text as it is.
 */
using UnityEngine;

public class VersionNumber : MonoBehaviour {		
	public SpriteText mSpriteText;
	public VersionStorage mStorage;
	void OnEnable () {		
		if ( mSpriteText != null && mStorage != null ) {
			switch ( TeamCentralControl.AppStatus ) {
				case AppStatus.LIVE : mSpriteText.Text = mStorage.mVersion; break;
				case AppStatus.STAGING: mSpriteText.Text = mStorage.mVersion + "s"; break;
				case AppStatus.TEST: mSpriteText.Text = mStorage.mVersion + "d"; break;
			}
		}
	}
}
