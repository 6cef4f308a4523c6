using UnityEngine;

public class SignUpButtonManager : MonoBehaviour {

    public GameObject SignUpButton;
    public GameObject ProfileButton;
    public GameObject GoOnlineButton;

    bool rarrrg;

    /// <summary>
    /// The refresh runs on enable and once more on the next frame, picking up online state or token
    /// changes made in the same frame.
    /// </summary>
    void OnEnable() {
        URGH();
        rarrrg = true;
    }

    void Update() {
        if(rarrrg) {
            URGH();
            rarrrg = false;
        }
    }

    public void URGH() {
        // Offline shows only Go Online; online shows Profile with a token and Sign Up without one.
        if(WebServiceParameters.Online) {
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
