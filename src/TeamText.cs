/*
 * On each enable, shows the selected team's name between the two affixes in this object's
 * SpriteText, treating null affixes as empty.
 */
using UnityEngine;

public class TeamText : MonoBehaviour
{
	public string AddTextBefore;
	public string AddTextAfter;
	private SpriteText mTeamText;

	
	private void OnEnable()
	{
		if(mTeamText==null)
			mTeamText=GetComponent<SpriteText>();

		if(AddTextBefore==null)
			AddTextBefore=string.Empty;
		if(AddTextAfter==null)
			AddTextAfter=string.Empty;
		mTeamText.Text=AddTextBefore+TeamCentralControl.TeamName+AddTextAfter;
	}
}
