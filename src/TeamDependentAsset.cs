/*
 * Shows this object only when SelectedTeam matches the current team, checking again each time the
 * object is enabled.
 */
using UnityEngine;

public class TeamDependentAsset : MonoBehaviour
{
	public Team SelectedTeam;
	GameObject mGO;
	void OnEnable()
	{
		if (mGO == null)
			mGO = gameObject;
		mGO.SetActive(SelectedTeam == TeamCentralControl.Team);
	}
}
