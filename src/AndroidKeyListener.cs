/*
 * Quits the application on the frame the Escape (Android back) key goes down.
 */
using UnityEngine;

public class AndroidKeyListener : MonoBehaviour
{
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}	
}
