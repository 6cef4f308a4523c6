/*
 * On Awake, activates each direct child whose name equals the current language code and
 * deactivates every other direct child.
 */
using UnityEngine;

public class LanguageObject : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		Transform[] trans = transform.GetComponentsInChildren<Transform>();
		string languageID = NeoLanguageManager.GetLanguageCode();
		for(int i=0;i<trans.Length;i++)
		{
			// GetComponentsInChildren also returns this transform and deeper descendants, so this
			// check limits toggling to direct children.
			if(trans[i].parent == transform)
			{
				GameObject go = trans[i].gameObject;
				go.SetActive( go.name == languageID);
			}
		}
	}
}
