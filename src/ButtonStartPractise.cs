/*
 * Starts a practice session with an empty session id, the first player made active and the
 * challenge data for the quarter-final league.
 */
using UnityEngine;

public class ButtonStartPractise : ButtonAction {
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			
			PlayerManager.SetActivePlayer(0);
			
			GameplayControl.InitializeSession(
											string.Empty,
											ChallengeDataHandler.GetData(League.QuarterFinal),
											PlayerManager.CurrentPlayer
											);
		}
	}
}
