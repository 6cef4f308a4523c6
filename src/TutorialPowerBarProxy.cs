/*
 * Relays its private IncreaseBar call to the linked bar's IncreasePower.
 */
using UnityEngine;

public class TutorialPowerBarProxy : MonoBehaviour {
	
	public TutorialPowerBar mTutorialPowerBar;
	private void IncreaseBar()
	{
		mTutorialPowerBar.IncreasePower();
	}
	
}
