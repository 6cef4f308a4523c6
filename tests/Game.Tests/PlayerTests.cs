/*
 * Checks the player roster: choosing the ready player, buying locked players with credits or with
 * collected points, and paying for boosts. Most tests drive the game through GameRun.Play with
 * Moves commands, sometimes after setting up the account directly on the server through Moves.Api.
 * The last test calls PlayerManager.UpdatePlayers in-process to see where points go.
 */
using System;
using Xunit;

public class PlayerTests
{
	/// <summary>
	/// From the main menu to the player selection screen.
	/// </summary>
	static readonly string[] ToPlayers = { "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go" };

	[Fact]
	public void StartingAChallengeShowsThePlayersTheReadyOneGoesToTheBoostsAndTooFewCreditsOpenGetTokens()
	{
		// The second player costs 2000, far above the 500 starting credits, so Buy opens
		// GetTokens. After that popup closes, Left returns to the ready first player.
		string output = GameRun.Play(Moves.Join(Moves.SignUp(), ToPlayers, "tap Menu/_05SelectPlayer/Right", "tap Menu/_05SelectPlayer/Buy",
			"tap Popups/GetTokens/Close", "tap Menu/_05SelectPlayer/Left", "tap Menu/_05SelectPlayer/Choose"));
		Assert.Contains("+ text: Menu/_05SelectPlayer/List/PlayerCard(Clone)/StampReady = [ready]", output);
		Assert.Contains("+ text: Menu/_05SelectPlayer/Buy/Cost = 2000", output);
		Assert.Contains("+ text: Popups/GetTokens/Selection/Scroll/NeedMoney(Clone)/Text", output);
		Assert.Contains("+ screen: _06Boost", output);
		Assert.Contains("+ text: Menu/_06Boost/PlayerName = Rookie", output);
	}

	[Fact]
	public void BuyingAPlayerWithCreditsUnlocksAndChoosesIt()
	{
		var (email, token) = Moves.NewAccount();
		// A receipt in JSON, escaped so it can sit inside the SignedData string. A new order id
		// for each run keeps the purchases distinct.
		string receipt = "{\\\"productId\\\":\\\"mediumpack\\\",\\\"orderId\\\":\\\"" + Guid.NewGuid() + "\\\"}";
		Moves.Api("AddCredits", token, "\"SignedData\":\"" + receipt + "\",\"Signature\":\"test\"");
		// The 1 s wait lets the purchase answer arrive before Choose. The run then starts and
		// aborts a session, so the main menu shows the new portrait.
		string output = GameRun.Play(Moves.Join(Moves.SignIn(email), ToPlayers, "tap Popups/Toast/Dismiss", "tap Menu/_05SelectPlayer/Right", "tap Menu/_05SelectPlayer/Buy", "wait 1", "tap Menu/_05SelectPlayer/Choose",
			"tap Menu/_06Boost/Play", "tap ButtonAbortPlay", "tap Popups/ChoiceSmall/B"));
		Assert.Contains("+ text: Popups/Toast/Message = Winger is ready to play.", output);
		Assert.Contains("+ text: Menu/_06Boost/PlayerName = Winger", output);
		Assert.Contains("+ image: Menu/_02MainMenu/PlayerPortrait = Winger", output);
	}

	[Fact]
	public void PointsThatReachTheNextPlayersPriceBuyItAtTheNextStart()
	{
		var (email, token) = Moves.NewAccount();
		// A session is started and submitted directly with 2100 points, above the second player's
		// price of 2000. The next start therefore buys that player without a tap.
		string session = Moves.Api("StartGame", token, "\"ChallengeId\":\"3f1b6c2a8e4d4b9c9a7e5d3c1b0a2f4e\"").GetProperty("SessionId").GetString();
		Moves.Api("SubmitScore", token, "\"SessionId\":\"" + session + "\",\"Score\":2100");
		string output = GameRun.Play(Moves.Join(Moves.SignIn(email), ToPlayers, "wait 1", "tap Popups/Toast/Dismiss", "tap Popups/Toast/Dismiss", "tap Menu/_05SelectPlayer/Choose"));
		Assert.Contains("+ text: Popups/Toast/Message = Winger is ready to play.", output);
		// The points now count toward the third player: 2100 of its 10000.
		Assert.Contains("+ text: Menu/_05SelectPlayer/List/PlayerCard(Clone)/UnlockProgress/Points = 2100 / 10000", output);
		Assert.Contains("+ text: Menu/_06Boost/PlayerName = Winger", output);
	}

	[Fact]
	public void BoostsToggleAndAddUpAndArePaidWhenTheSessionStarts()
	{
		// EnergyDrink alone costs 19. All selects every boost for 196, which BuyAndPlay pays as
		// the session starts.
		string output = GameRun.Play(Moves.Join(Moves.SignUp(), ToPlayers, "tap Menu/_05SelectPlayer/Choose", "tap Menu/_06Boost/EnergyDrink", "tap Menu/_06Boost/All",
			"tap Menu/_06Boost/BuyAndPlay", "tap ButtonAbortPlay", "tap Popups/ChoiceSmall/B"));
		Assert.Contains("+ text: Menu/_06Boost/EnergyDrink/Selected = [x]", output);
		Assert.Contains("+ text: Menu/_06Boost/BuyAndPlay/Cost = 19", output);
		Assert.Contains("+ text: Menu/_06Boost/All/ClearAll = Clear all", output);
		Assert.Contains("+ text: Menu/_06Boost/BuyAndPlay/Cost = 196", output);
		Assert.Contains("+ scene: Gameplay", output);
		// The 500 starting credits minus 196 for the boosts leave 304.
		Assert.Contains("+ text: Menu/_02MainMenu/Credits = 304", output);
	}

	[Fact]
	public void PointsGoToTheFirstLockedPlayerAndBuyItOnceTheyCoverItsPrice()
	{
		Moves.FreshPrefs();
		Player[] players = new UnityEngine.GameObject("Menu").AddComponent<PlayerManager>().mPlayers = Scenes.Roster();
		// With nothing owned and 1999 points, the points go to the first locked player. The player
		// after it shows -1 and does not count yet.
		PlayerManager.UpdatePlayers(new System.Collections.Generic.List<string>(), 1999);
		Assert.True(players[0].IsUnlocked);
		Assert.False(players[1].IsUnlocked);
		Assert.Equal(new[] { 0, 1999, -1 }, new[] { players[0].Progress, players[1].Progress, players[2].Progress });
		Assert.Null(PlayerManager.mForcePurchase);
		// At 2000, exactly the second player's price, that player becomes the forced purchase.
		PlayerManager.UpdatePlayers(new System.Collections.Generic.List<string>(), 2000);
		Assert.Same(players[1], PlayerManager.mForcePurchase);
		// Once it is listed as owned, it unlocks and the forced purchase clears. The 2500 points
		// then move on to the third player.
		PlayerManager.UpdatePlayers(new System.Collections.Generic.List<string> { players[1].mGUID }, 2500);
		Assert.True(players[1].IsUnlocked);
		Assert.Equal(2500, players[2].Progress);
		Assert.Null(PlayerManager.mForcePurchase);
	}
}
