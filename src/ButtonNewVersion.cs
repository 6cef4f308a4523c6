/*
 * Opens the selected team's store page from TeamCentralControl.UpdateURL when Click is called.
 */
using UnityEngine;

public class ButtonNewVersion : MonoBehaviour
{
	public void Click ()
	{
		Application.OpenURL(TeamCentralControl.UpdateURL);
	}
}
