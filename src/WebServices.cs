using System.Collections.Generic;

/// <summary>
/// The game server's calls. Each builds its request (ApiKey, VersionId, TokenId when signed in, and its
/// own arguments) and returns the WebResult of WebRequester.Send, which fills in when the answer comes.
/// </summary>
public static class WebServices
{
	/// <summary>
	/// The fields every request carries; TokenId only when signed in.
	/// </summary>
	private static Dictionary<string, object> Request()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["ApiKey"] = WebServiceParameters.ApiKey;
		data["VersionId"] = WebServiceParameters.VersionID;
		if (!string.IsNullOrEmpty(WebServiceParameters.TokenID))
		{
			data["TokenId"] = WebServiceParameters.TokenID;
		}
		return data;
	}

	private static WebResult Send(string call, params object[] keysAndValues)
	{
		Dictionary<string, object> data = Request();
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			data[(string)keysAndValues[i]] = keysAndValues[i + 1];
		}
		return WebRequester.Send(call, data);
	}

	public static WebResult InitializeGame()
	{
		return Send("InitializeGame");
	}

	public static WebResult SignIn(string email, string password)
	{
		return Send("SignIn", "Email", email, "Password", password);
	}

	public static WebResult CreateUser(string email, string password, string displayName)
	{
		return Send("CreateUser", "Email", email, "Password", password, "DisplayName", displayName);
	}

	public static WebResult ResetPassword(string email)
	{
		return Send("ResetPassword", "Email", email);
	}

	public static WebResult GetAccountInfo()
	{
		return Send("GetAccountInfo");
	}

	/// <summary>
	/// The current password proves the change; a null name, e-mail or new password is left as it is.
	/// </summary>
	public static WebResult ChangeAccountInfo(string password, string displayName, string email, string newPassword)
	{
		return Send("ChangeAccountInfo", "Password", password, "NewDisplayName", displayName, "NewEmail", email, "NewPassword", newPassword);
	}

	public static WebResult CreateUserFacebook(string accessToken)
	{
		return Send("CreateUserFacebook", "AccessToken", accessToken);
	}

	public static WebResult SignInWithFacebook(string accessToken)
	{
		return Send("SignInWithFacebook", "AccessToken", accessToken);
	}

	public static WebResult ChangeAccountInfoFacebook(string accessToken)
	{
		return Send("ChangeAccountInfoFacebook", "AccessToken", accessToken);
	}

	public static WebResult LinkAccountToFacebook(string email, string password, string accessToken)
	{
		return Send("LinkAccountToFacebook", "Email", email, "Password", password, "AccessToken", accessToken);
	}

	public static WebResult ListChallenges()
	{
		return Send("ListChallenges");
	}

	public static WebResult StartGame(string challengeId)
	{
		return Send("StartGame", "ChallengeId", challengeId);
	}

	/// <summary>
	/// Buys items with credits; expectedCost is the total the player was shown.
	/// </summary>
	public static WebResult BuyItems(string sessionId, List<string> items, int expectedCost)
	{
		return Send("BuyItems", "SessionId", sessionId, "Items", items, "ExpectedCost", expectedCost);
	}

	public static WebResult BuyItemsWithPoints(string sessionId, List<string> items, int expectedCost)
	{
		return Send("BuyItemsWithPoints", "SessionId", sessionId, "Items", items, "ExpectedCost", expectedCost);
	}

	/// <summary>
	/// Sends the session's total and each played shot's score and combos (the server gives supporter
	/// points for combos), with the player used.
	/// </summary>
	public static WebResult SubmitScore(string sessionId, double score, SessionResult result)
	{
		List<object> shots = new List<object>();
		foreach (ShotResult shot in result.mShots)
		{
			if (shot != null)
			{
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["Score"] = shot.mScore;
				entry["Combos"] = shot.mCombos;
				entry["Goal"] = shot.mGoal;
				shots.Add(entry);
			}
		}
		return Send("SubmitScore", "SessionId", sessionId, "Score", score, "Shots", shots, "UsedPlayer", result.mUsedPlayer);
	}

	public static WebResult GetCredits()
	{
		return Send("GetCredits");
	}

	public static WebResult GetPrices()
	{
		return Send("GetPrices");
	}

	public static WebResult GetTitleScore()
	{
		return Send("GetTitleScore");
	}

	public static WebResult ListMarketItems()
	{
		return Send("ListMarketItems");
	}

	/// <summary>
	/// Hands the store's receipt (SignedData, Signature) to the server, which checks it and adds the
	/// credits.
	/// </summary>
	public static WebResult AddCredits(long amount, Dictionary<string, object> receipt)
	{
		Dictionary<string, object> data = Request();
		data["Amount"] = amount;
		foreach (KeyValuePair<string, object> pair in receipt)
		{
			data[pair.Key] = pair.Value;
		}
		return WebRequester.Send("AddCredits", data);
	}

	public static WebResult SubscribeToNotifications(string pushToken)
	{
		return Send("SubscribeToNotifications", "PushToken", pushToken);
	}

	public static WebResult UnsubscribeToNotifications(string pushToken)
	{
		return Send("UnsubscribeToNotifications", "PushToken", pushToken);
	}
}
