/*
 * Shows its child objects only when SelectedTeam equals TeamCentralControl.Team and hides them
 * otherwise. Awake collects the children into an array sized to the child count, and each enable
 * after Awake checks the team again.
 */
using UnityEngine;

public class TeamCredits : MonoBehaviour {

	public Team SelectedTeam;
	GameObject[] mChildren;
	bool mHasInitialized;

	void Awake () {		
		mChildren = new GameObject[gameObject.transform.childCount];
	    for ( int i = 0; i < mChildren.Length; i++ ) {		
			mChildren[i] = gameObject.transform.GetChild(i).gameObject;
			mChildren[i].SetActive(SelectedTeam == TeamCentralControl.Team);
		}
		mHasInitialized = true;
	}
	
	void OnEnable(){
		if ( mHasInitialized ) {
			for ( int i = 0; i < mChildren.Length; i++ ) {		
				mChildren[i] = gameObject.transform.GetChild(i).gameObject;
				mChildren[i].SetActive(SelectedTeam == TeamCentralControl.Team);
			}
		}
	}
}
