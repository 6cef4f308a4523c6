using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

/// <summary>
/// Steps and checks the menu tests share: fresh accounts, signing up and in, and direct server calls
/// that set up an account's state.
/// </summary>
public static class Menu
{
	public const string Yes = "tap Popups/Choice/B", No = "tap Popups/Choice/A", Ok = "tap Popups/TextSmall/Close";

	public static string NewName()
	{
		return "P" + Guid.NewGuid().ToString("N").Substring(0, 10);
	}

	/// <summary>
	/// Signs up a fresh account through the sign-up screen (notification popup answered first).
	/// </summary>
	public static string[] SignUp(string name, string email, string password = "secret1")
	{
		return new[] { Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/AcceptTerms", "type Menu/_11SignUp/Name " + name,
			"type Menu/_11SignUp/Email " + email, "type Menu/_11SignUp/RetypeEmail " + email, "type Menu/_11SignUp/Password " + password,
			"tap Menu/_11SignUp/SignUp", "wait 1" };
	}

	public static string[] SignIn(string email, string password = "secret1")
	{
		return new[] { Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn", "type Menu/_12SignIn/Email " + email,
			"type Menu/_12SignIn/Password " + password, "tap Menu/_12SignIn/SignIn", "wait 1" };
	}

	/// <summary>
	/// A prefs file signed in to a fresh account (name, e-mail, prefs).
	/// </summary>
	public static (string, string, string) Account()
	{
		string name = NewName(), prefs = GameRun.NewPrefs();
		Check(GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, SignUp(name, name + "@example.com")));
		return (name, name + "@example.com", prefs);
	}

	/// <summary>
	/// Runs the program and checks that no script threw (the engine logs exceptions as errors).
	/// </summary>
	public static string Play(params string[] commands)
	{
		return Check(GameRun.Play(commands));
	}

	public static string Check(string output)
	{
		Assert.DoesNotContain("Exception", output);
		return output;
	}

	/// <summary>
	/// Calls the server as the game does (POST JSON to api/call) and returns the answer.
	/// </summary>
	public static string Api(string call, string json)
	{
		using(HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }))
		{
			HttpResponseMessage reply = client.PostAsync(GameRun.Server.BaseUrl + "api/" + call,
				new StringContent("{\"VersionId\":2," + json + "}", Encoding.UTF8, "application/json")).Result;
			return reply.Content.ReadAsStringAsync().Result;
		}
	}

	public static string Field(string json, string name)
	{
		return System.Text.Json.JsonDocument.Parse(json).RootElement.GetProperty(name).ToString();
	}
}

public class AccountTests
{
	[Fact]
	public void WithoutServerOrNetworkTheStartOffersOfflinePlay()
	{
		GameServer.Server closed = GameServer.Server.Start(0);
		closed.Stop();
		string output = Menu.Check(GameRun.PlayWith(GameRun.NewPrefs(), closed.BaseUrl, Menu.Yes, "wait 1", "show", Menu.No, "show", "net off",
			"tap Menu/_02MainMenu/GoOnline", "wait 1"));
		Assert.Contains("text: Popups/Choice/Title = Server unavailable", output);
		Assert.Contains("+ text: Menu/_02MainMenu/GoOnline = GoOnline", output);
		Assert.DoesNotContain("text: Menu/_02MainMenu/Profile", output);
		Assert.Contains("+ text: Popups/Choice/Title = No connection", output);
	}

	[Fact]
	public void AnOutdatedVersionShowsTheWrongVersionPopupThatLinksToTheStore()
	{
		GameServer.Server newer = GameServer.Server.Start(0, 3);
		try
		{
			string output = Menu.Check(GameRun.PlayWith(GameRun.NewPrefs(), newer.BaseUrl, Menu.Yes, "wait 1", "show", "tap Popups/WrongVersion/Update"));
			Assert.Contains("popup: Popups/WrongVersion", output);
			Assert.DoesNotContain("screen: _02MainMenu", output);
			Assert.Contains("+ opened: https://play.google.com/store/apps/details?id=com.example.powershot.slalrito", output);
		}
		finally
		{
			newer.Stop();
		}
	}

	[Fact]
	public void SignUpChecksEachRuleThenWelcomesTheNewAccount()
	{
		string name = Menu.NewName(), email = name + "@example.com";
		string[] steps = Menu.SignUp(name, email);
		string output = Menu.Play(steps.Take(2).Concat(new[] { "type Menu/_11SignUp/Name " + name, "type Menu/_11SignUp/Email " + email,
			"type Menu/_11SignUp/RetypeEmail " + email, "type Menu/_11SignUp/Password secret1", "tap Menu/_11SignUp/SignUp",
			"tap Menu/_11SignUp/AcceptTerms", "type Menu/_11SignUp/Name abc", "tap Menu/_11SignUp/SignUp", Menu.Ok,
			"type Menu/_11SignUp/Name " + name, "type Menu/_11SignUp/RetypeEmail x" + email, "tap Menu/_11SignUp/SignUp", Menu.Ok,
			"type Menu/_11SignUp/Email nomail", "type Menu/_11SignUp/RetypeEmail nomail", "tap Menu/_11SignUp/SignUp", Menu.Ok,
			"type Menu/_11SignUp/Email " + email, "type Menu/_11SignUp/RetypeEmail " + email, "type Menu/_11SignUp/Password abc",
			"tap Menu/_11SignUp/SignUp", Menu.Ok, "type Menu/_11SignUp/Password secret1", "tap Menu/_11SignUp/SignUp", "wait 1" }).ToArray());
		string[] replies = output.Split('\n');
		// Without the terms ticked the sign-up button does nothing.
		Assert.Equal("(nothing changed)", replies[Array.FindIndex(replies, l => l.EndsWith("Password = secret1")) + 1]);
		Assert.Contains("+ text: Popups/TextSmall/Text = Your display name needs at least 4 characters.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = The two e-mail addresses differ.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = That is not a valid e-mail address.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Your password needs at least 6 characters.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Welcome! Your account is ready.", output);
		Assert.Contains("+ text: Popups/Toast/Message = Here are 500 tokens to get you started.", output);
		Assert.Contains("+ text: Menu/_02MainMenu/Credits = 500", output);
		Assert.Contains("+ text: Menu/_02MainMenu/Profile = Profile", output);
	}

	[Fact]
	public void SignUpRefusesATakenEmailOrDisplayName()
	{
		var (name, email, _) = Menu.Account();
		string other = Menu.NewName();
		string output = Menu.Play(Menu.SignUp(other, email).Concat(new[] { Menu.Ok, "type Menu/_11SignUp/Name " + name,
			"type Menu/_11SignUp/Email " + other + "@example.com", "type Menu/_11SignUp/RetypeEmail " + other + "@example.com",
			"tap Menu/_11SignUp/SignUp", "wait 1" }).ToArray());
		// The server's web translation of UserExists overrides the local text.
		Assert.Contains("+ text: Popups/TextSmall/Text = That e-mail already has an account.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = That display name is taken.", output);
		Assert.DoesNotContain("screen: _02MainMenu", output.Substring(output.IndexOf("already has an account")));
	}

	[Fact]
	public void SignInNeedsBothFieldsAndTheRightPasswordThenLoadsTheAccount()
	{
		var (name, email, _) = Menu.Account();
		string output = Menu.Play(Menu.Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn", "tap Menu/_12SignIn/SignIn",
			"type Menu/_12SignIn/Email " + email, "type Menu/_12SignIn/Password wrong12", "tap Menu/_12SignIn/SignIn", Menu.Ok,
			"type Menu/_12SignIn/Password secret1", "tap Menu/_12SignIn/SignIn", "wait 1", "tap Menu/_02MainMenu/Profile");
		string[] replies = output.Split('\n');
		Assert.Equal("(nothing changed)", replies[Array.FindIndex(replies, l => l.EndsWith("SignInWithFacebook = SignInWithFacebook")) + 1]);
		Assert.Contains("+ text: Popups/TextSmall/Text = Wrong e-mail or password.", output);
		Assert.Contains("+ text: Menu/_02MainMenu/Credits = 500", output);
		Assert.Contains("+ text: Menu/_10Profile/Name = " + name, output);
	}

	[Fact]
	public void ForgotPasswordNeedsAValidEmailThenAsksForAReset()
	{
		var (_, email, _) = Menu.Account();
		string output = Menu.Play(Menu.Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn", "type Menu/_12SignIn/Email nomail",
			"tap Menu/_12SignIn/ForgotPassword", Menu.Ok, "type Menu/_12SignIn/Email " + email, "tap Menu/_12SignIn/ForgotPassword");
		Assert.Contains("+ text: Popups/TextSmall/Text = Please type the e-mail address of your account.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = We sent you an e-mail to reset your password.", output);
	}

	[Fact]
	public void AccountSettingsLoadTheAccountValidateAndSave()
	{
		var (_, otherEmail, _) = Menu.Account();
		var (name, email, prefs) = Menu.Account();
		string signedOut = Menu.Play(Menu.Yes, "tap Menu/_02MainMenu/Settings");
		Assert.Contains("+ text: Menu/_13Settings/Pages/Account/SignedOut/GoSignIn = GoSignIn", signedOut);
		string form = "Menu/_13Settings/Pages/Account/Form/";
		string output = Menu.Check(GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, "tap Menu/_02MainMenu/Settings", "wait 1",
			"type " + form + "Name abc", "tap " + form + "Save", Menu.Ok, "type " + form + "Name " + name + "x",
			"type " + form + "Password wrong12", "tap " + form + "Save", "wait 1", Menu.Ok, "type " + form + "Password secret1",
			"type " + form + "Email " + otherEmail, "tap " + form + "Save", "wait 1", Menu.Ok, "type " + form + "Email " + email,
			"tap " + form + "Save", "wait 1", Menu.Ok, "tap Menu/_13Settings/Back", "tap Menu/_02MainMenu/Profile"));
		Assert.Contains("+ text: " + form + "Name = " + name, output);
		Assert.Contains("+ text: " + form + "Email = " + email, output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Your display name needs at least 4 characters.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Wrong password.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = That e-mail is in use.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Your account is updated.", output);
		Assert.Contains("+ text: Menu/_10Profile/Name = " + name + "x", output);
	}

	[Fact]
	public void FacebookSignsUpSignsInUpdatesAndMergesAccounts()
	{
		// The sign-in stand-in's profile is fixed in the program, so each Facebook account needs its own server.
		GameServer.Server server = GameServer.Server.Start(0);
		try
		{
			string signUp = Menu.Check(GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Menu.Yes, "tap Menu/_02MainMenu/SignUp",
				"tap Menu/_11SignUp/SignUpWithFacebook", Menu.Ok, "tap Menu/_11SignUp/AcceptTerms", "tap Menu/_11SignUp/SignUpWithFacebook",
				"wait 1", Menu.Ok, "tap Menu/_02MainMenu/Settings", "wait 1", "tap Menu/_13Settings/Pages/Account/Facebook/UpdateFacebook", "wait 1"));
			Assert.Contains("+ text: Popups/TextSmall/Text = Please accept the terms of use first.", signUp);
			Assert.Contains("+ text: Popups/TextSmall/Text = You are signed in with Facebook.", signUp);
			Assert.Equal(2, signUp.Split('\n').Count(l => l == "+ text: Popups/TextSmall/Text = You are signed in with Facebook."));
			Assert.Contains("+ text: Menu/_02MainMenu/Profile = Profile", signUp);
			string signIn = Menu.Check(GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Menu.Yes, "tap Menu/_02MainMenu/SignUp",
				"tap Menu/_11SignUp/GoSignIn", "tap Menu/_12SignIn/SignInWithFacebook", "wait 1", "tap Menu/_02MainMenu/Profile"));
			Assert.Contains("+ text: Menu/_10Profile/Name = Test User", signIn);
		}
		finally
		{
			server.Stop();
		}
		server = GameServer.Server.Start(0);
		try
		{
			Menu.Check(GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Menu.SignUp("Merger", "test.user@example.com")));
			string merge = Menu.Check(GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Menu.Yes, "tap Menu/_02MainMenu/SignUp",
				"tap Menu/_11SignUp/AcceptTerms", "tap Menu/_11SignUp/SignUpWithFacebook", "wait 1", Menu.Yes,
				"type Menu/_12SignIn/Password secret1", "tap Menu/_12SignIn/SignIn", "wait 1", "tap Menu/_02MainMenu/Profile"));
			Assert.Contains("+ text: Popups/Choice/Title = Merge accounts", merge);
			Assert.Contains("+ text: Menu/_12SignIn/Email = test.user@example.com", merge);
			Assert.Contains("+ text: Menu/_10Profile/Name = Merger", merge);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void AnExpiredTokenSendsThePlayerToSignIn()
	{
		string prefs = GameRun.NewPrefs();
		File.WriteAllText(prefs, "{\"Ints\":{\"WantsNotification\":1},\"Floats\":{},\"Strings\":{\"TokenID\":\"expired\",\"DisplayName\":\"Ghost\"}}");
		string output = Menu.Check(GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, "show"));
		Assert.Contains("screen: _12SignIn", output);
		Assert.Contains("\"TokenID\":\"\"", File.ReadAllText(prefs));
	}
}
