/*
 * Checks the profile, titles earned from supporter points, the token shop, sharing, values
 * refreshed at start, and the local highscore table. Accounts come from Moves, made either through
 * the sign-up screen or straight on the server. Runs go through GameRun.PlayWith on a prefs file,
 * which a test may write itself. The highscore test and the last test run in-process, and the last
 * one starts the engine and resets the host when it ends.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopAndSocialTests
{
	[Fact]
	public void ProfileShowsNameTitleAndTheLocalHighscores()
	{
		var (name, email, _) = Moves.Account();
		// A separate prefs file seeded with two local highscores. Signing in on it shows them in
		// the profile, best first.
		string prefs = GameRun.NewPrefs();
		File.WriteAllText(prefs, "{\"Ints\":{\"WantsNotification\":1,\"Highscore0Score\":900,\"Highscore1Score\":400},\"Floats\":{},\"Strings\":{"
			+ "\"Highscore0Competition\":\"Spring Cup\",\"Highscore0Date\":\"2026-01-02\",\"Highscore1Competition\":\"Practice\",\"Highscore1Date\":\"2026-01-01\"}}");
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, Moves.Join(Moves.SignIn(email), "tap Menu/_02MainMenu/Profile"));
		Assert.Contains("+ text: Menu/_10Profile/Name = " + name, output);
		Assert.Contains("+ text: Menu/_10Profile/Title = Newcomer", output);
		Assert.Contains("+ text: Menu/_10Profile/Scores/Score0 = 900", output);
		Assert.Contains("+ text: Menu/_10Profile/Competitions/Score0 = Spring Cup", output);
		Assert.Contains("+ text: Menu/_10Profile/Scores/Score1 = 400", output);
		Assert.Contains("+ text: Menu/_10Profile/Dates/Score1 = 2026-01-01", output);
	}

	[Fact]
	public void AHigherTitleScoreFromTheServerPromotesWithAToastAndAShare()
	{
		var (email, token) = Moves.NewAccount();
		string session = Moves.Api("StartGame", token, "\"ChallengeId\":\"3f1b6c2a8e4d4b9c9a7e5d3c1b0a2f4e\"").GetProperty("SessionId").GetString();
		// 5 supporter points a combo: 120 points reach the second title (100).
		Moves.Api("SubmitScore", token, "\"SessionId\":\"" + session + "\",\"Score\":300,\"Shots\":[{\"Combos\":24}]");
		// A fresh prefs file signs in. The refresh at start finds the higher title and shows the
		// promotion toast and the share popup.
		string output = GameRun.PlayWith(GameRun.NewPrefs(), GameRun.Server.BaseUrl,
			Moves.Join(Moves.SignIn(email), "wait 1", "tap Menu/_02MainMenu/Profile"));
		Assert.Contains("+ text: Popups/Toast/Message = You are now a Fan!", output);
		Assert.Contains("+ popup: Popups/Share", output);
		Assert.Contains("+ text: Menu/_10Profile/Title = Fan", output);
	}

	[Fact]
	public void GetTokensListsTheMarketItemsAndAnUnpaidPurchaseFailsWithTheStoresMessage()
	{
		var (_, _, prefs) = Moves.Account();
		string product = "Popups/GetTokens/Selection/Scroll/Product(Clone)/";
		// Select 2 picks the medium pack. Confirming without a paid purchase gets the store's
		// error, and the credits stay at 500.
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, "tap Menu/_02MainMenu/GetTokens", "wait 1",
			"tap " + product + "Select 2", "tap Popups/GetTokens/Confirm", "wait 1", "tap Popups/GetTokens/Close", "show");
		Assert.Contains("+ text: Popups/GetTokens/Credits = 500", output);
		Assert.Contains("+ text: " + product + "Title = Medium pack", output);
		Assert.Contains("+ text: " + product + "Price = $4.99", output);
		Assert.Contains("+ text: " + product + "Total = 1800", output);
		Assert.DoesNotContain("megapack", output);
		Assert.Contains("+ text: Popups/GetTokens/Error/Message = The store reported an error: Purchase not paid: ", output);
		Assert.Contains("text: Menu/_02MainMenu/Credits = 500", output.Substring(output.LastIndexOf("scene: Menu")));
	}

	[Fact]
	public void ShareShowsTheDownloadedTextAndOffersARetryWithoutNetwork()
	{
		var (_, _, prefs) = Moves.Account();
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, "tap Menu/_02MainMenu/Profile", "tap Menu/_10Profile/Share",
			"wait 1", "tap Popups/Share/Post", "net off", "tap Menu/_10Profile/Share", "net on", "tap Popups/ChoiceSmall/B", "wait 1");
		Assert.Contains("+ text: Popups/Share/Explanation = Share this on your Facebook wall?", output);
		Assert.Contains("- popup: Popups/Share", output);
		Assert.Contains("+ posted: I am a Newcomer of SL Alrito! | SL Alrito Shootout Challenge http://shootoutchallenge.example/", output);
		Assert.Contains("+ text: Popups/ChoiceSmall/Title = No connection", output);
		Assert.Contains("+ text: Popups/ChoiceSmall/B/Label = Retry", output);
		Assert.Equal(2, output.Split('\n').Count(l => l == "+ popup: Popups/Share"));
	}

	[Fact]
	public void WalletPricesAndTitleRefreshFromTheServerAtStart()
	{
		var (_, email, prefs) = Moves.Account();
		// Signs in through the API to get a token, then buys an item that costs 250 of the 500
		// credits. The next start shows the lower wallet.
		string token = Moves.Api("SignIn", null, "\"Email\":\"" + email + "\",\"Password\":\"secret1\"").GetProperty("TokenId").GetString();
		Moves.Api("BuyItems", token, "\"Items\":[\"5e0c3a1d9b7f4c2e8a6d4b2f1c0e9a87\"]");
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, "show");
		Assert.Contains("text: Menu/_02MainMenu/Credits = 250", output);
		string stored = File.ReadAllText(prefs);
		// The refreshed prices are written into the prefs file as Cost_ and PCost_ keys.
		Assert.Contains("\"Cost_7a393b14fabb4b0987f6e7e8f08377a8\":59", stored);
		Assert.Contains("\"PCost_e8f69666fdc34df2b9a9145e0b7242f1\":100000", stored);
		Assert.Contains("\"SupporterTitle\":0", stored);
		// A refresh the server keeps refusing is asked again three times, not without end.
		GameServer.Server newer = GameServer.Server.Start(0, 3);
		// One first call plus three repeats makes the four calls counted.
		Assert.Equal(4, Moves.PlayWhereAnotherAnswers(prefs, newer, "GetCredits", 0, "wait 3").Item2);
		newer.Stop();
	}

	[Fact]
	public void HighscoresKeepTheTenBestBestFirstAndReportOnlyANewBest()
	{
		Moves.FreshPrefs();
		// The first score is a new best; a lower score and an equal score are not.
		Assert.True(HighscoreHandler.TestScore(500, "A"));
		Assert.False(HighscoreHandler.TestScore(300, "B"));
		Assert.False(HighscoreHandler.TestScore(500, "C"));
		// A, B, C and these eight make eleven scores, and with the 900 below there are twelve.
		// Keeping ten drops 100 and 101.
		for(int i = 0; i < 8; i++)
			HighscoreHandler.TestScore(100 + i, "D");
		Assert.True(HighscoreHandler.TestScore(900, "E"));
		ScoreListEntry[] rows = HighscoreHandler.GetHighscores();
		Assert.Equal(new[] { 900, 500, 500, 300, 107, 106, 105, 104, 103, 102 }, rows.Select(r => r.mScoreValue));
		// Equal scores keep the order they came in, so A comes before C.
		Assert.Equal(new[] { "E", "A", "C" }, rows.Take(3).Select(r => r.mCompetitionName));
	}

	/// <summary>
	/// The only in-process run of the program in the test assembly (the engine is static): a verified
	/// purchase can only be made by a test's own call, and the posts and music are only seen inside.
	/// </summary>
	[Fact]
	public void InProcessAVerifiedPurchaseAddsCreditsTheSharePostFillsTheTagsAndMenuMusicPlaysUntilMuted()
	{
		try
		{
			// Starts the engine in this process; the menu music must already be playing at full
			// volume.
			ExampleGame.Start(GameRun.Server.BaseUrl, GameRun.NewPrefs());
			AudioSource music = UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>()
				.Single(s => s.isPlaying && s.clip != null && s.clip.name.Contains("MenuSLAlrito"));
			Assert.Equal(1f, music.volume);
			foreach(string command in Moves.SignUp())
				ExampleGame.Execute(command);
			ExampleGame.Execute("tap Popups/Share/Post");
			ExampleGame.Execute("wait 1");
			Assert.Contains(Facebook.Posts, p => p["message"] == "I just joined the SL Alrito Shootout Challenge!" && p["name"] == "SL Alrito Shootout Challenge");
			ExampleGame.Execute("tap Menu/_02MainMenu/GetTokens");
			ExampleGame.Execute("wait 1");
			// Makes the next purchase complete as verified, so confirming the medium pack adds
			// credits.
			GoogleIAB.CompleteNextPurchaseForTest();
			ExampleGame.Execute("tap Popups/GetTokens/Selection/Scroll/Product(Clone)/Select 2");
			string output = ExampleGame.Execute("tap Popups/GetTokens/Confirm") + ExampleGame.Execute("wait 2");
			Assert.Contains("+ text: Menu/_02MainMenu/Credits = 1500", output);
			// Muting sound from the settings turns the menu music down to 0.
			foreach(string command in new[] { "tap Popups/GetTokens/Close", "tap Menu/_02MainMenu/Settings", "tap Menu/_13Settings/Tabs/Game", "tap Menu/_13Settings/Pages/Game/Sound" })
				ExampleGame.Execute(command);
			Assert.Equal(0f, music.volume);
		}
		finally
		{
			// Resets the engine and the proxy variables, so later in-process tests start from an
			// empty host.
			Host.Reset();
			Environment.SetEnvironmentVariable("http_proxy", null);
			Environment.SetEnvironmentVariable("https_proxy", null);
		}
	}
}
