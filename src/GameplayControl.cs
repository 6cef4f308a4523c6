/*
 * Stores the session in GameLogic, then loads the gameplay scene that plays it.
 */
using UnityEngine;

public class GameplayControl
{
	public static void InitializeSession(string sessionID, GameSessionData sessionData, Player player)
	{
		GameLogic.Initialize(sessionID, sessionData, player);
		
		LoadingController.Load("Gameplay");
	}
}
