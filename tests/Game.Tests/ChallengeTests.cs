using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

/// <summary>
/// The commands the challenge, player and gameplay tests share, and accounts made straight on the
/// server stand-in for cases a fresh account can't reach (few credits, many credits).
/// </summary>
public static class Moves
{
	public const string Up = "swipe 100 100 100 300 0.1", Down = "swipe 100 300 100 100 0.1", Left = "swipe 300 100 100 100 0.1", Right = "swipe 100 100 300 100 0.1";
	/// <summary>Waits out a slow first connection (the splash's InitializeGame) before the first tap.</summary>
	public const string Ready = "wait 3";
	public const string RetryItem = "7a393b14fabb4b0987f6e7e8f08377a8";
	/// <summary>From the main menu through the challenge, player and boost screens to the first arrow of a fresh account's first
	/// session (tutorial 5 s, cartoons 2.5 s) and half a second more, so that a 0.1 s swipe lets go about 0.6 s after the arrow shows.</summary>
	public static readonly string[] PlayChallenge = { "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go", "tap Menu/_05SelectPlayer/Choose", "tap Menu/_06Boost/Play", "wait 7.0666667" };
	/// <summary>From the summary between shots to the next shot's first arrow, timed the same way.</summary>
	public static readonly string[] NextShot = { "tap Menu/_09ScoreSummary/FinishCounting", "tap Menu/_09ScoreSummary/ButtonNextShot", "wait 2.0666667" };

	public static string[] Join(params object[] parts)
	{
		return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
	}

	public static string NewName()
	{
		return "p" + Guid.NewGuid().ToString("N").Substring(0, 12);
	}

	public static string[] SignUp()
	{
		string name = NewName();
		return new[] { Ready, "tap Popups/Choice/A", "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/AcceptTerms", "type Menu/_11SignUp/Name " + name,
			"type Menu/_11SignUp/Email " + name + "@example.org", "type Menu/_11SignUp/RetypeEmail " + name + "@example.org",
			"type Menu/_11SignUp/Password secret1", "tap Menu/_11SignUp/SignUp" };
	}

	/// <summary>In-process tests: PlayerPrefs in a new file of their own.</summary>
	public static void FreshPrefs()
	{
		UnityEngine.PlayerPrefs.FilePath = GameRun.NewPrefs();
		UnityEngine.PlayerPrefs.Reload();
	}

	/// <summary>Makes an account straight on the server; returns its name (e-mail name@example.org, password secret1) and token.</summary>
	public static (string, string) NewAccount()
	{
		string name = NewName();
		return (name, Api("CreateUser", null, "\"Email\":\"" + name + "@example.org\",\"Password\":\"secret1\",\"DisplayName\":\"" + name + "\"").GetProperty("TokenId").GetString());
	}

	public static string[] SignIn(string name)
	{
		return new[] { Ready, "tap Popups/Choice/A", "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn", "type Menu/_12SignIn/Email " + name + "@example.org",
			"type Menu/_12SignIn/Password secret1", "tap Menu/_12SignIn/SignIn" };
	}

	/// <summary>One call to the shared server for that account (fields: the call's JSON fields); asserts it succeeds.</summary>
	public static JsonElement Api(string call, string token, string fields)
	{
		using(HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }))
		{
			string body = "{\"VersionId\":2,\"TokenId\":\"" + token + "\"," + fields + "}";
			string reply = http.PostAsync(GameRun.Server.BaseUrl + "api/" + call, new StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
			JsonElement result = JsonDocument.Parse(reply).RootElement;
			Assert.Equal("Success", result.GetProperty("Result").GetString());
			return result;
		}
	}

	/// <summary>
	/// A server address (the listener's prefix, with * for the host) that answers that call from the other server and every other
	/// request from the shared one.
	/// </summary>
	public static HttpListener Relay(GameServer.Server other, string call)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		HttpListener relay = new HttpListener();
		relay.Prefixes.Add("http://*:" + port + "/");
		relay.Start();
		Task.Run(async () =>
		{
			HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });
			while(relay.IsListening)
			{
				HttpListenerContext asked = await relay.GetContextAsync();
				string path = asked.Request.Url.AbsolutePath;
				HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(asked.Request.HttpMethod), (path.EndsWith("/api/" + call) ? other : GameRun.Server).BaseUrl + path.TrimStart('/'));
				MemoryStream body = new MemoryStream();
				await asked.Request.InputStream.CopyToAsync(body);
				request.Content = new ByteArrayContent(body.ToArray());
				HttpResponseMessage reply = await http.SendAsync(request);
				asked.Response.StatusCode = (int)reply.StatusCode;
				await asked.Response.OutputStream.WriteAsync(await reply.Content.ReadAsByteArrayAsync());
				asked.Response.Close();
			}
		});
		return relay;
	}
}

public class ChallengeTests
{
	[Fact]
	public void BrowsingShowsACardPerLiveChallengeAndTheHallOfFameTheEndedOne()
	{
		string output = GameRun.Play(Moves.Join(Moves.SignIn(Moves.NewAccount().Item1), "tap Menu/_02MainMenu/Play", "show", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/HallOfFame"));
		foreach(string title in new[] { "Spring Cup", "Summer Trophy", "Champions Shootout" })
			Assert.Contains("+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/Title = " + title, output);
		Assert.Contains("+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/Locked = [locked]", output);
		Assert.Contains("+ text: Popups/Toast/Title = New challenges", output);
		Assert.Contains("+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/OtherMessage/Text = League starts in", output);
		Assert.Contains("+ text: Menu/_03Challenges/List/ChallengeCard(Clone)/League1/Gray = [not started]", output);
		Assert.Equal(3, output.Split('\n').Count(l => l == "text: Menu/_03Challenges/Dots/Dot(Clone) = o"));
		Assert.Contains("+ text: Menu/_03Challenges/Left = <", output);
		Assert.Contains("+ text: Menu/_04HallOfFame/List/ChallengeCard(Clone)/Title = Winter Classic", output);
		Assert.Contains("+ text: Menu/_04HallOfFame/List/ChallengeCard(Clone)/PrizeIntro = Winner: Anna Striker", output);
		Assert.DoesNotContain("Menu/_04HallOfFame/List/ChallengeCard(Clone)/Title = Summer Trophy", output);
	}

	[Fact]
	public void UnlockingWithEnoughCreditsBuysTheChallengeAndOffersGo()
	{
		string output = GameRun.Play(Moves.Join(Moves.SignUp(), "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/Unlock", "tap Menu/_03Challenges/Back"));
		Assert.Contains("+ text: Menu/_03Challenges/UnlockCost = 250", output);
		string unlocked = output.Substring(output.IndexOf("Request purchase of item"));
		Assert.Contains("- text: Menu/_03Challenges/List/ChallengeCard(Clone)/Locked = [locked]", unlocked);
		Assert.Contains("+ text: Menu/_03Challenges/Go = Go", unlocked);
		Assert.Contains("+ text: Menu/_02MainMenu/Credits = 250", unlocked);
	}

	[Fact]
	public void UnlockingWithTooFewCreditsOpensGetTokens()
	{
		var (name, token) = Moves.NewAccount();
		Moves.Api("BuyItems", token, "\"Items\":[" + string.Join(",", Enumerable.Repeat("\"" + Moves.RetryItem + "\"", 5)) + "]");
		string output = GameRun.Play(Moves.Join(Moves.SignIn(name), "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/Right", "tap Menu/_03Challenges/Unlock"));
		Assert.Contains("+ popup: Popups/GetTokens", output);
		Assert.Contains("+ text: Popups/GetTokens/Credits = 205", output);
		Assert.Contains("+ text: Popups/GetTokens/Selection/Scroll/NeedMoney(Clone)/Text", output);
		Assert.DoesNotContain("Request purchase of item", output);
	}

	[Fact]
	public void RulesAndPrizeShowTheirTextsAndThePrizeImageIsCached()
	{
		string prefs = GameRun.NewPrefs();
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, Moves.Ready, "tap Popups/Choice/A", "tap Popups/TextScroll/Close", "tap Menu/_02MainMenu/Play",
			"tap Menu/_03Challenges/List/ChallengeCard(Clone)/Rules", "tap Popups/TextScroll/Close", "tap Menu/_03Challenges/List/ChallengeCard(Clone)/Prize", "wait 1");
		Assert.Contains("+ text: Popups/TextScroll/Scroll/TextPart(Clone)/Text = Five shots per game.", output);
		Assert.Contains("+ text: Popups/TextScroll/Title = Rules", output);
		Assert.Contains("receives a match ball signed by the whole team.", output);
		Assert.Contains("+ text: Popups/TextScroll/Title = Prize", output);
		Assert.Single(Directory.GetFiles(Path.GetDirectoryName(prefs), "*prize-*.png"));
	}

	[Fact]
	public void StartingAChallengeSignedOutAsksToSignUpAndSignedInGoesToThePlayers()
	{
		string output = GameRun.Play(Moves.Ready, "tap Popups/Choice/A", "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go");
		Assert.Contains("+ screen: _11SignUp", output);
		output = GameRun.Play(Moves.Join(Moves.SignUp(), "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go"));
		Assert.Contains("+ screen: _05SelectPlayer", output);
		Assert.Contains("+ text: Menu/_05SelectPlayer/List/PlayerCard(Clone)/StampReady = [ready]", output);
	}

	[Fact]
	public void StartingAChallengeTheServerRefusesForItsVersionShowsTheWrongVersionPopup()
	{
		GameServer.Server newer = GameServer.Server.Start(0, 3);
		HttpListener relay = Moves.Relay(newer, "StartGame");
		string url = relay.Prefixes.First().Replace("*", "127.0.0.1");
		string output = GameRun.PlayWith(GameRun.NewPrefs(), url, Moves.Join(Moves.SignUp(), "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go"));
		relay.Stop();
		newer.Stop();
		Assert.Contains("+ text: Menu/_03Challenges/Go = Go", output);
		Assert.Contains("+ popup: Popups/WrongVersion", output);
		Assert.DoesNotContain("+ screen: _05SelectPlayer", output);
	}

	[Fact]
	public void TheChallengeListParsesEachChallengeAndPricesTheLockedOnesByTheirPrerequisite()
	{
		Moves.FreshPrefs();
		string round = "{\"Name\":\"Qualifying\",\"Type\":\"Qualifying\",\"StartDate\":\"2026-01-01T00:00:00Z\",\"EndDate\":\"2026-01-08T00:00:00Z\",\"QualifyingPlayers\":4";
		string json = "[{\"ChallengeId\":\"a\",\"Name\":\"Open\",\"Prizes\":[\"Ball\"],\"Rules\":\"R\",\"StartDate\":\"2026-01-01T00:00:00Z\",\"EndDate\":\"2026-01-28T00:00:00Z\","
			+ "\"PrerequisitesMet\":true,\"WinnerScores\":[{\"DisplayName\":\"Anna\",\"Score\":1500.5,\"App\":\"P\"}],\"Rounds\":[" + round + ",\"Division\":{\"Status\":\"CanPlay\",\"HighestScore\":900,\"Score\":12}}]},"
			+ "{\"ChallengeId\":\"b\",\"Name\":\"Locked\",\"Prizes\":[],\"Rules\":\"R\",\"StartDate\":\"2026-01-01T00:00:00Z\",\"EndDate\":\"2026-01-28T00:00:00Z\","
			+ "\"PrerequisitesMet\":false,\"Prerequisites\":[\"" + Moves.RetryItem + "\"],\"Rounds\":[" + round + ",\"Division\":null}," + round + "}]}]";
		ChallengeData[] list = ChallengeList.Parse(MiniJSON.Json.Deserialize(json));
		Assert.Equal(new[] { "Open", "Locked" }, list.Select(c => c.mName));
		Assert.Equal(ChallengeAvailability.AVAILABLE, list[0].mAvailability);
		Assert.Equal(0, list[0].mCost);
		Assert.Equal(new DateTime(2026, 1, 28, 0, 0, 0, DateTimeKind.Utc), list[0].mEndDate);
		Assert.Equal(1500.5, list[0].Winners[0].Score);
		Assert.Equal("CanPlay", list[0].mRounds[0].Division.mStatus);
		Assert.Equal(12, list[0].mRounds[0].Division.mOwnScore);
		Assert.Equal(ChallengeAvailability.CAN_UNLOCK, list[1].mAvailability);
		Assert.Equal(59, list[1].mCost);
		Assert.Null(list[1].Winners);
		Assert.False(list[1].mRounds[0].Division.mInitiaited);
		Assert.Null(list[1].mRounds[1].Division);
	}
}
