using System;
using UnityEngine;

/// <summary>
/// Posts the Open Graph actions named by OGC on the game's objects through SocialManager. Each
/// object is a page under the game's site in the club's namespace, e.g.
/// ".../melbebexpc/challenge/&lt;id&gt;"; the callback runs whether or not anything was posted.
/// </summary>
public class OpenGraphCentral
{
	private static void Act(string action, string kind, string id, string optionalParameters, Action afterPostingAction)
	{
		string objectURL = WebServiceParameters.FacebookDefaultLink + SocialManager.FacebookNamespace + "/" + kind + "/" + id;
		
		SocialManager.OpenGraphAction(action, kind, Uri.EscapeDataString(objectURL), optionalParameters, afterPostingAction);
	}
	
	public static void ActOnChallenge(string action, string challengeID, string optionalParameters, Action afterPostingAction)
	{
		Act(action, "challenge", challengeID, optionalParameters, afterPostingAction);
	}
	
	/// <summary>
	/// A league is one league of one challenge, so its page sits under the challenge id.
	/// </summary>
	public static void ActOnLeague(string action, string challengeID, int league, string optionalParameters, Action afterPostingAction)
	{
		Act(action, "league", challengeID + "/" + league, optionalParameters, afterPostingAction);
	}
	
	public static void ActOnPlayer(string action, string playerGUID, string optionalParameters, Action afterPostingAction)
	{
		Act(action, "player", playerGUID, optionalParameters, afterPostingAction);
	}
	
	/// <summary>
	/// The prize is the one of the given challenge.
	/// </summary>
	public static void ActOnPrize(string action, string challengeID, string optionalParameters, Action afterPostingAction)
	{
		Act(action, "prize", challengeID, optionalParameters, afterPostingAction);
	}
	
	/// <summary>
	/// Titles are known by their index in SupporterTitleHandler.Titles.
	/// </summary>
	public static void ActOnTitle(string action, int titleIndex, string optionalParameters, Action afterPostingAction)
	{
		Act(action, "title", titleIndex.ToString(), optionalParameters, afterPostingAction);
	}
	
	public static void ActOnPackage(string action, string packageName, string optionalParameters, Action afterPostingAction)
	{
		Act(action, "package", packageName, optionalParameters, afterPostingAction);
	}
}
