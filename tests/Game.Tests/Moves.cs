using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// The commands the tests share (answers, swipes, signing up and in, the way into a challenge's first shot), and
/// accounts set up straight on the server stand-in for cases a fresh account can't reach.
/// </summary>
public static class Moves
{
	public const string Yes = "tap Popups/Choice/B", No = "tap Popups/Choice/A", Ok = "tap Popups/TextSmall/Close";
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
		return "P" + Guid.NewGuid().ToString("N").Substring(0, 10);
	}

	/// <summary>
	/// Signs up through the sign-up screen (notification popup answered first), by default a fresh account
	/// (e-mail name@example.com, password secret1).
	/// </summary>
	public static string[] SignUp(string name = null, string email = null)
	{
		name = name ?? NewName();
		email = email ?? name + "@example.com";
		return new[] { Ready, Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/AcceptTerms", "type Menu/_11SignUp/Name " + name,
			"type Menu/_11SignUp/Email " + email, "type Menu/_11SignUp/RetypeEmail " + email, "type Menu/_11SignUp/Password secret1",
			"tap Menu/_11SignUp/SignUp", "wait 1" };
	}

	public static string[] SignIn(string email)
	{
		return new[] { Ready, Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn", "type Menu/_12SignIn/Email " + email,
			"type Menu/_12SignIn/Password secret1", "tap Menu/_12SignIn/SignIn", "wait 1" };
	}

	/// <summary>
	/// A prefs file signed in to a fresh account made through the sign-up screen (name, e-mail, prefs).
	/// </summary>
	public static (string, string, string) Account()
	{
		string name = NewName(), prefs = GameRun.NewPrefs();
		GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, SignUp(name));
		return (name, name + "@example.com", prefs);
	}

	/// <summary>Makes an account straight on the shared server (or the given one); returns its e-mail (name@example.com, password secret1) and token.</summary>
	public static (string, string) NewAccount(GameServer.Server server = null)
	{
		string name = NewName();
		return (name + "@example.com", Api("CreateUser", null, "\"Email\":\"" + name + "@example.com\",\"Password\":\"secret1\",\"DisplayName\":\"" + name + "\"", server).GetProperty("TokenId").GetString());
	}

	/// <summary>In-process tests: PlayerPrefs in a new file of their own.</summary>
	public static void FreshPrefs()
	{
		UnityEngine.PlayerPrefs.FilePath = GameRun.NewPrefs();
		UnityEngine.PlayerPrefs.Reload();
	}

	/// <summary>One call to the shared server (or the given one) as the game makes it (fields: the call's JSON fields); asserts it succeeds.</summary>
	public static JsonElement Api(string call, string token, string fields, GameServer.Server server = null)
	{
		using(HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }))
		{
			string body = "{\"VersionId\":2,\"TokenId\":\"" + token + "\"," + fields + "}";
			string reply = http.PostAsync((server ?? GameRun.Server).BaseUrl + "api/" + call, new StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
			JsonElement result = JsonDocument.Parse(reply).RootElement;
			Assert.Equal("Success", result.GetProperty("Result").GetString());
			return result;
		}
	}

	/// <summary>
	/// Runs the program against the shared server, except that one call is answered by a server expecting another version.
	/// </summary>
	public static string PlayWhereANewerVersionAnswers(string call, params string[] commands)
	{
		GameServer.Server newer = GameServer.Server.Start(0, 3);
		string output = PlayWhereAnotherAnswers(GameRun.NewPrefs(), newer, call, 0, commands).Item1;
		newer.Stop();
		return output;
	}

	/// <summary>
	/// Runs the program against the shared server, with that call answered 3 s late; also returns how often the call was made.
	/// </summary>
	public static (string, int) PlayWhereAnAnswerIsLate(string call, params string[] commands)
	{
		return PlayWhereAnotherAnswers(GameRun.NewPrefs(), GameRun.Server, call, 3000, commands);
	}

	/// <summary>
	/// Runs the program with that prefs file against the shared server, except that one call is answered by the other
	/// server, that many milliseconds late; also returns how often the call was made.
	/// </summary>
	public static (string, int) PlayWhereAnotherAnswers(string prefs, GameServer.Server other, string call, int lateBy, params string[] commands)
	{
		int[] calls = { 0 };
		HttpListener relay = Relay(other, call, calls, lateBy);
		string output = GameRun.PlayWith(prefs, relay.Prefixes.First().Replace("*", "127.0.0.1"), commands);
		relay.Stop();
		return (output, calls[0]);
	}

	/// <summary>
	/// A listener (its prefix, with * for the host) that answers that call from the other server and every other request
	/// from the shared one. It listens on any host name: the game's content requests come through it as a proxy.
	/// It counts that call and answers it that many milliseconds late (holding up the requests after it).
	/// </summary>
	static HttpListener Relay(GameServer.Server other, string call, int[] calls, int lateBy)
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
				if(path.EndsWith("/api/" + call))
				{
					calls[0]++;
					await Task.Delay(lateBy);
				}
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
