/*
 * Setting mResetAllPrefs clears every PlayerPrefs key on the next gizmo draw and resets the flag.
 * An on-screen Log Out button clears the token and the Facebook login flag.
 */
using UnityEngine;

public class LionDrive : MonoBehaviour {
    public bool mResetAllPrefs;

    private void OnDrawGizmos()
    {
        if (mResetAllPrefs)
        {
            mResetAllPrefs = false;
            PlayerPrefs.DeleteAll();
            Debug.Log("All PlayerPrefs cleared");
        }
    }

    void OnGUI()
    {
        // The button is a seventh of the screen wide and a tenth tall, anchored to the right edge
        // 100 pixels down.
        float buttonWidth = Screen.width / 7f;
        float buttonHeight = Screen.height / 10f;
        if (GUI.Button(new Rect(Screen.width - buttonWidth, 100f, buttonWidth, buttonHeight), "Log Out"))
        {
            WebServiceParameters.TokenID = string.Empty;
            WebServiceParameters.LoggedInWithFacebook = false;
        }
    }
}
