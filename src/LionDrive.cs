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
        float butwid = Screen.width / 7f;
        float buthig = Screen.height / 10f;
        if (GUI.Button(new Rect(Screen.width - butwid, 100f, butwid, buthig), "Log Out"))
        {
            WebServiceParameters.TokenID = string.Empty;
            WebServiceParameters.LoggedInWithFacebook = false;
        }
    }
}
