/*
 * When enabled, fills the assigned UITextField with SignUpWithFacebook's email, but only while an
 * account merge is pending and that email is non-empty. It logs an error if no field is assigned.
 */
using UnityEngine;

public class SetToFBEmail : MonoBehaviour {
    public UITextField TextField;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnEnable()
    {
        if (SignUpWithFacebook.WillMergeFBAccount && !string.IsNullOrEmpty(SignUpWithFacebook.EMailToMerge))
        {
            if (TextField == null)
            {
                DebugManager.Error("FBMerge:", "Textfield is null in " + name + ".OnEnable()");
            }
            else
            {
                TextField.Text = SignUpWithFacebook.EMailToMerge;

            }

           
        }
    }
}
