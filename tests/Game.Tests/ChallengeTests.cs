/*
 * Checks the challenge screens by running the example program through GameRun: browsing the live
 * cards and the hall of fame, unlocking with enough or too few credits, the rules and prize texts,
 * starting signed out or against a newer server, and how a card shows scores against the
 * qualifying line. The last test skips the program and parses a hand-built challenge list
 * directly. Accounts, sessions and scores are set up through Moves.Api calls before the program
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class ChallengeTests
{
	[Fact]
	public void BrowsingShowsACardPerLiveChallengeAndTheHallOfFameTheEndedOne()
	{
		// The run signs in with a new account's e-mail and lists the first card. It then moves
		// right to the second card and opens the hall of fame.
		string output = GameRun.Play(Moves.Join(Moves.SignIn(Moves.NewAccount().Item1), "tap Menu/_02MainMenu/Play", "show", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/HallOfFame"));
		foreach(string title in new[] { "Spring Cup", "Summer Trophy", "Champions Shootout" })
			Assert.Contains("+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/Title = " + title, output);
		Assert.Contains("+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/Locked = [locked]", output);
		Assert.Contains("+ text: Popups/Toast/Title = New challenges", output);
		Assert.Contains("+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/OtherMessage/Text = League starts in", output);
		Assert.Contains("+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/League1/Gray = [not started]", output);
		// A challenge that has not started (the second card) offers no Go button.
		string[] replies = output.Split('\n');
		// The change just before the Left arrow appears is the Go button going away, which happens
		// on moving to the not-yet-started second card.
		Assert.Equal("- text: Menu/_03Challenges/Go = Go", replies[Array.IndexOf(replies, "+ text: Menu/_03Challenges/Left = <") - 1]);
		// The "show" listing has one dot per live challenge, printed without a prefix.
		Assert.Equal(3, output.Split('\n').Count(l => l == "text: Menu/_03Challenges/Dots/Dot(Clone) = o"));
		Assert.Contains("+ text: Menu/_03Challenges/Left = <", output);
		Assert.Contains("+ text: Menu/_04HallOfFame/List/ChallengeCard(Clone)/Title = Winter Classic", output);
		Assert.Contains("+ text: Menu/_04HallOfFame/List/ChallengeCard(Clone)/PrizeIntro = Winner: Anna Striker", output);
		// The hall of fame lists only the ended challenge.
		Assert.DoesNotContain("Menu/_04HallOfFame/List/ChallengeCard(Clone)/Title = Summer Trophy", output);
		Assert.DoesNotContain("Menu/_04HallOfFame/List/ChallengeCard(Clone)/Title = Spring Cup", output);
	}

	[Fact]
	public void UnlockingWithEnoughCreditsBuysTheChallengeAndOffersGo()
	{
		// Moving right twice reaches the third card, which is locked and costs 250.
		string output = GameRun.Play(Moves.Join(Moves.SignUp(), "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/Unlock", "tap Menu/_03Challenges/Back"));
		Assert.Contains("+ text: Menu/_03Challenges/UnlockCost = 250", output);
		// IndexOf gives -1 when no purchase was requested, and Substring would then throw. The
		// checks below cover only what changed after the purchase.
		string unlocked = output.Substring(output.IndexOf("Request purchase of item"));
		Assert.Contains("- text: Menu/_03Challenges/List/ChallengeCard(Clone)/Locked = [locked]", unlocked);
		Assert.Contains("+ text: Menu/_03Challenges/Go = Go", unlocked);
		// A new account's 500 credits minus the 250 cost leaves 250.
		Assert.Contains("+ text: Menu/_02MainMenu/Credits = 250", unlocked);
	}

	[Fact]
	public void UnlockingWithTooFewCreditsOpensGetTokens()
	{
		var (email, token) = Moves.NewAccount();
		// Buying five retry items through the API spends credits before the program runs. At 59
		// each that is 295, which leaves 500 - 295 = 205, below the 250 unlock cost.
		Moves.Api("BuyItems", token, "\"Items\":[" + string.Join(",", Enumerable.Repeat("\"" + Moves.RetryItem + "\"", 5)) + "]");
		string output = GameRun.Play(Moves.Join(Moves.SignIn(email), "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/Unlock"));
		Assert.Contains("+ popup: Popups/GetTokens", output);
		Assert.Contains("+ text: Popups/GetTokens/Credits = 205", output);
		Assert.Contains("+ text: Popups/GetTokens/Selection/Scroll/NeedMoney(Clone)/Text", output);
		// With too few credits, no purchase is requested at all.
		Assert.DoesNotContain("Request purchase of item", output);
	}

	[Fact]
	public void RulesAndPrizeShowTheirTextsAndThePrizeImageIsCached()
	{
		string prefs = GameRun.NewPrefs();
		// The TextScroll popup that follows the opening answers is closed first. Rules and then
		// Prize open the same popup with different titles.
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, Moves.Ready, Moves.No, "tap Popups/TextScroll/Close", "tap Menu/_02MainMenu/Play",
			"tap Menu/_03Challenges/List/ChallengeCard(Clone)/Rules", "tap Popups/TextScroll/Close", "tap Menu/_03Challenges/List/ChallengeCard(Clone)/Prize", "wait 1");
		Assert.Contains("+ text: Popups/TextScroll/Scroll/TextPart(Clone)/Text = Five shots per game.", output);
		Assert.Contains("+ text: Popups/TextScroll/Title = Rules", output);
		Assert.Contains("receives a match ball signed by the whole team.", output);
		Assert.Contains("+ text: Popups/TextScroll/Title = Prize", output);
		// Single requires exactly one prize image in the prefs folder, which is also the run's
		// working directory.
		Assert.Single(Directory.GetFiles(Path.GetDirectoryName(prefs), "*prize-*.png"));
	}

	[Fact]
	public void StartingAChallengeSignedOutAsksToSignUp()
	{
		string output = GameRun.Play(Moves.Ready, Moves.No, "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go");
		Assert.Contains("+ screen: _11SignUp", output);
	}

	[Fact]
	public void StartingAChallengeTheServerRefusesForItsVersionShowsTheWrongVersionPopup()
	{
		// Only the StartGame answer comes from a newer version, so the sign-up and the list work
		// normally.
		string output = Moves.PlayWhereANewerVersionAnswers("StartGame", Moves.Join(Moves.SignUp(), "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go"));
		Assert.Contains("+ text: Menu/_03Challenges/Go = Go", output);
		Assert.Contains("+ popup: Popups/WrongVersion", output);
		// The refused start never reaches player selection.
		Assert.DoesNotContain("+ screen: _05SelectPlayer", output);
	}

	[Fact]
	public void TheCardShowsTheBestScoreAsAShareOfTheLowestQualifyingOneThenTheStampItEarns()
	{
		// A server of its own keeps other tests' scores out of this challenge's league.
		GameServer.Server server = GameServer.Server.Start(0);
		try
		{
			string prefs = GameRun.NewPrefs(), card = "+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/";
			var (email, token) = Moves.NewAccount(server);
			string[] seen = new string[3];
			int[] scores = { 450, 1000, 2000 };
			for(int i = 0; i < 3; i++)
			{
				// Each pass starts a session through the API and submits the next score, raising
				// the account's best to 450, then 1000, then 2000.
				string session = Moves.Api("StartGame", token, "\"ChallengeId\":\"3f1b6c2a8e4d4b9c9a7e5d3c1b0a2f4e\"", server).GetProperty("SessionId").GetString();
				Moves.Api("SubmitScore", token, "\"SessionId\":\"" + session + "\",\"Score\":" + scores[i], server);
				// Only the first run signs in. Later runs reuse the prefs, so Moves.Ready is
				// enough. Each run shares its card and posts.
				seen[i] = GameRun.PlayWith(prefs, server.BaseUrl, Moves.Join(i == 0 ? Moves.SignIn(email) : new[] { Moves.Ready }, "tap Menu/_02MainMenu/Play",
					"tap Menu/_03Challenges/List/ChallengeCard(Clone)/Share", "tap Popups/Share/Post"));
			}
			// The bots score 1500, 1200, 900, 600 and 300 in the qualifying league, and four qualify.
			Assert.Contains(card + "BestScore/Percentage = 75%", seen[0]);
			Assert.Contains(card + "LowestQualifying/Score = 600", seen[0]);
			Assert.DoesNotContain("[currently qualified]", seen[0]);
			// Below the qualifying score the card shares the plain invitation, though the division's top score is above it.
			Assert.Contains("+ posted: Come and play the SL Alrito Shootout Challenge!", seen[0]);
			// 1000 clears 600, so the card shows a stamp instead of a percentage.
			Assert.Contains(card + "StampCurrentlyQualified = [currently qualified]", seen[1]);
			Assert.DoesNotContain("Percentage", seen[1]);
			// 2000 beats the top bot's 1500, so the top-score stamp replaces the qualified one.
			Assert.Contains(card + "StampCurrentTopScore = [current top score]", seen[2]);
			Assert.DoesNotContain("[currently qualified]", seen[2]);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void TheChallengeListParsesEachChallengeAndPricesTheLockedOnesByTheirPrerequisite()
	{
		Moves.FreshPrefs();
		// The round is left open so that each challenge can append a Division or close the round
		// with "}".
		string round = "{\"Name\":\"Qualifying\",\"Type\":\"Qualifying\",\"StartDate\":\"2026-01-01T00:00:00Z\",\"EndDate\":\"2026-01-08T00:00:00Z\",\"QualifyingPlayers\":4";
		// Challenge "a" has its prerequisites met, one winner and a division. Challenge "b" lacks
		// its prerequisite, the retry item. Its first round has an explicit null Division, and its
		// second round has none.
		string json = "[{\"ChallengeId\":\"a\",\"Name\":\"Open\",\"Prizes\":[\"Ball\"],\"Rules\":\"R\",\"StartDate\":\"2026-01-01T00:00:00Z\",\"EndDate\":\"2026-01-28T00:00:00Z\","
			+ "\"PrerequisitesMet\":true,\"WinnerScores\":[{\"DisplayName\":\"Anna\",\"Score\":1500.5,\"App\":\"P\"}],\"Rounds\":[" + round + ",\"Division\":{\"Status\":\"CanPlay\",\"HighestScore\":900,\"Score\":12}}]},"
			+ "{\"ChallengeId\":\"b\",\"Name\":\"Locked\",\"Prizes\":[],\"Rules\":\"R\",\"StartDate\":\"2026-01-01T00:00:00Z\",\"EndDate\":\"2026-01-28T00:00:00Z\","
			+ "\"PrerequisitesMet\":false,\"Prerequisites\":[\"" + Moves.RetryItem + "\"],\"Rounds\":[" + round + ",\"Division\":null}," + round + "}]}]";
		// The list is parsed in this process, without running the program.
		ChallengeData[] list = ChallengeList.Parse(MiniJSON.Json.Deserialize(json));
		Assert.Equal(new[] { "Open", "Locked" }, list.Select(c => c.mName));
		Assert.Equal(ChallengeAvailability.AVAILABLE, list[0].mAvailability);
		// A challenge whose prerequisites are met costs nothing.
		Assert.Equal(0, list[0].mCost);
		Assert.Equal(new DateTime(2026, 1, 28, 0, 0, 0, DateTimeKind.Utc), list[0].mEndDate);
		Assert.Equal(1500.5, list[0].Winners[0].Score);
		Assert.Equal("CanPlay", list[0].mRounds[0].Division.mStatus);
		Assert.Equal(12, list[0].mRounds[0].Division.mOwnScore);
		Assert.Equal(ChallengeAvailability.CAN_UNLOCK, list[1].mAvailability);
		// The locked challenge's cost, 59, is the price of its prerequisite item.
		Assert.Equal(59, list[1].mCost);
		// Without WinnerScores, Winners stays null.
		Assert.Null(list[1].Winners);
		// An explicit null Division still gives a division object, with mInitiaited false.
		Assert.False(list[1].mRounds[0].Division.mInitiaited);
		// A round with no Division key gives a null division.
		Assert.Null(list[1].mRounds[1].Division);
	}
}
