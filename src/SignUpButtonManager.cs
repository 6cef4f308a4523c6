/*
 * Shows exactly one of three buttons, chosen from the web-service state: the profile button when
 * online with a token, the sign-up button when online without one, and the go-online button when
 * offline. The choice is made on enable and made again on the first Update after it.
 */
using UnityEngine;

public class SignUpButtonManager : MonoBehaviour {

    public GameObject SignUpButton;
    public GameObject ProfileButton;
    public GameObject GoOnlineButton;

    bool mRefreshNextFrame;

    void OnEnable() {
        RefreshButtons();
        // The extra refresh in Update picks up any change to the online flag or token made after
        // OnEnable ran.
        mRefreshNextFrame = true;
    }

    void Update() {
        if(mRefreshNextFrame) {
            RefreshButtons();
            mRefreshNextFrame = false;
        }
    }

    public void RefreshButtons() {
        if(WebServiceParameters.Online) {
            // A null or empty token counts as not signed in.
            if(!string.IsNullOrEmpty(WebServiceParameters.TokenID)) {
                ActiveRecursively.Set(SignUpButton, false);
                ActiveRecursively.Set(ProfileButton, true);
                ActiveRecursively.Set(GoOnlineButton, false);
            } else {
                ActiveRecursively.Set(SignUpButton, true);
                ActiveRecursively.Set(ProfileButton, false);
                ActiveRecursively.Set(GoOnlineButton, false);
            }
        } else {
            ActiveRecursively.Set(SignUpButton, false);
            ActiveRecursively.Set(ProfileButton, false);
            ActiveRecursively.Set(GoOnlineButton, true);
        }
    }
}
