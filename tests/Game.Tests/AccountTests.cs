/*
 * Runs the example program end to end through GameRun and checks the lines it prints when a
 * screen, text or popup changes, covering offline start, version check, sign-up, sign-in, password
 * reset, account settings, Facebook sign-in with account merging, and an expired token. Most tests
 * share GameRun's server and create accounts through Moves. The Facebook tests start servers of
 * their own, and so do the tests that need an unreachable or newer server. Any test that starts a
 * server stops it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class AccountTests
{
	/// <summary>A second tap before the late answer started no second request, and the spinner went.</summary>
	static void OneRequestAndTheSpinnerGoes((string, int) late)
	{
		// The late answer's run must have sent exactly one request of its kind, even though the
		// button was tapped twice.
		Assert.Equal(1, late.Item2);
		// Last throws when no line ends with the spinner popup, so the spinner must have shown at
		// least once, and its final change must be a "- " line.
		Assert.Equal("- popup: Popups/SpinningFootball", late.Item1.Split('\n').Last(l => l.EndsWith("popup: Popups/SpinningFootball")));
	}

	[Fact]
	public void WithoutServerOrNetworkTheStartOffersOfflinePlay()
	{
		// The server is stopped as soon as it starts, so its BaseUrl leads to nothing that
		// answers.
		GameServer.Server closed = GameServer.Server.Start(0);
		closed.Stop();
		// "net off" makes the later GoOnline tap meet a missing network rather than a missing
		// server.
		string output = GameRun.PlayWith(GameRun.NewPrefs(), closed.BaseUrl, Moves.Yes, "wait 1", "show", Moves.No, "show", "net off",
			"tap Menu/_02MainMenu/GoOnline", "wait 1", "tap Menu/_01Splash/GoOffline");
		// This popup comes from the stopped server.
		Assert.Contains("text: Popups/Choice/Title = Server unavailable", output);
		Assert.Contains("+ text: Menu/_02MainMenu/GoOnline = GoOnline", output);
		// The player stays signed out.
		Assert.DoesNotContain("text: Menu/_02MainMenu/Profile", output);
		// This popup comes from the network being off.
		Assert.Contains("+ text: Popups/Choice/Title = No connection", output);
		// Searching from the last "No connection" checks that GoOffline from that popup leads to
		// the main menu. Substring would throw if the text were absent, but the line above has
		// already asserted it.
		Assert.Contains("+ screen: _02MainMenu", output.Substring(output.LastIndexOf("No connection")));
	}

	[Fact]
	public void AnOutdatedVersionShowsTheWrongVersionPopupThatLinksToTheStore()
	{
		// The extra argument to Start gives a server whose answer this test expects to reject the
		// program's version.
		GameServer.Server newer = GameServer.Server.Start(0, 3);
		try
		{
			string output = GameRun.PlayWith(GameRun.NewPrefs(), newer.BaseUrl, Moves.Yes, "wait 1", "show", "tap Popups/WrongVersion/Update");
			Assert.Contains("popup: Popups/WrongVersion", output);
			// The check covers the whole output, so the main menu must never have opened.
			Assert.DoesNotContain("screen: _02MainMenu", output);
			Assert.Contains("+ opened: https://play.google.com/store/apps/details?id=com.example.shootout.slalrito", output);
		}
		finally
		{
			// The server stops even when an assertion fails.
			newer.Stop();
		}
	}

	[Fact]
	public void SignUpChecksEachRuleThenWelcomesTheNewAccount()
	{
		string name = Moves.NewName(), email = name + "@example.com";
		// The first three sign-up moves reach the form. Each later attempt breaks one rule and is
		// dismissed with Ok. The name "abc" has 3 characters, the retyped e-mail gains an "x", the
		// e-mail becomes "nomail" and the password becomes "abc". The last attempt restores every
		// field and succeeds.
		string output = GameRun.Play(Moves.SignUp(name).Take(3).Concat(new[] { "type Menu/_11SignUp/Name " + name, "type Menu/_11SignUp/Email " + email,
			"type Menu/_11SignUp/RetypeEmail " + email, "type Menu/_11SignUp/Password secret1", "tap Menu/_11SignUp/SignUp",
			"tap Menu/_11SignUp/AcceptTerms", "type Menu/_11SignUp/Name abc", "tap Menu/_11SignUp/SignUp", Moves.Ok,
			"type Menu/_11SignUp/Name " + name, "type Menu/_11SignUp/RetypeEmail x" + email, "tap Menu/_11SignUp/SignUp", Moves.Ok,
			"type Menu/_11SignUp/Email nomail", "type Menu/_11SignUp/RetypeEmail nomail", "tap Menu/_11SignUp/SignUp", Moves.Ok,
			"type Menu/_11SignUp/Email " + email, "type Menu/_11SignUp/RetypeEmail " + email, "type Menu/_11SignUp/Password abc",
			"tap Menu/_11SignUp/SignUp", Moves.Ok, "type Menu/_11SignUp/Password secret1", "tap Menu/_11SignUp/SignUp", "wait 1" }).ToArray());
		// Splitting the output into lines lets a test read the reply that directly follows a given
		// change.
		string[] replies = output.Split('\n');
		// Without the terms ticked the sign-up button does nothing.
		Assert.Equal("(nothing changed)", replies[Array.FindIndex(replies, l => l.EndsWith("Password = secret1")) + 1]);
		Assert.Contains("+ text: Popups/TextSmall/Text = Your display name needs at least 4 characters.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = The two e-mail addresses differ.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = That is not a valid e-mail address.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Your password needs at least 6 characters.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Welcome! Your account is ready.", output);
		// The new account's 500-token gift shows as 500 credits on the main menu.
		Assert.Contains("+ text: Popups/Toast/Message = Here are 500 tokens to get you started.", output);
		Assert.Contains("+ text: Menu/_02MainMenu/Credits = 500", output);
		Assert.Contains("+ text: Menu/_02MainMenu/Profile = Profile", output);
		// The SignUp button is tapped a second time while the CreateUser answer is still late.
		OneRequestAndTheSpinnerGoes(Moves.PlayWhereAnAnswerIsLate("CreateUser", Moves.Join(Moves.SignUp(), "tap Menu/_11SignUp/SignUp", "wait 6")));
		// Any other failure has its popup too.
		output = Moves.PlayWhereANewerVersionAnswers("CreateUser", Moves.SignUp());
		// When a newer-version server answers CreateUser, the program shows its general connection
		// message.
		Assert.Contains("+ text: Popups/TextSmall/Text = Please check your internet connection and try again.", output);
	}

	[Fact]
	public void SignUpRefusesATakenEmailOrDisplayName()
	{
		// The existing account supplies a taken e-mail for the first attempt and a taken name for
		// the second.
		var (name, email, _) = Moves.Account();
		string other = Moves.NewName();
		// The first attempt pairs a new name with the taken e-mail. After Ok, the second pairs the
		// taken name with a new e-mail.
		string output = GameRun.Play(Moves.Join(Moves.SignUp(other, email), Moves.Ok, "type Menu/_11SignUp/Name " + name,
			"type Menu/_11SignUp/Email " + other + "@example.com", "type Menu/_11SignUp/RetypeEmail " + other + "@example.com",
			"tap Menu/_11SignUp/SignUp", "wait 1"));
		// The server's web translation of UserExists overrides the local text.
		Assert.Contains("+ text: Popups/TextSmall/Text = That e-mail already has an account.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = That display name is taken.", output);
		// Neither refused attempt may lead to the main menu.
		Assert.DoesNotContain("screen: _02MainMenu", output.Substring(output.IndexOf("already has an account")));
	}

	[Fact]
	public void SignInNeedsBothFieldsAndTheRightPasswordThenLoadsTheAccount()
	{
		var (name, email, _) = Moves.Account();
		// The first SignIn tap comes with both fields empty, and the second with a wrong password.
		string output = GameRun.Play(Moves.Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn", "tap Menu/_12SignIn/SignIn",
			"type Menu/_12SignIn/Email " + email, "type Menu/_12SignIn/Password wrong12", "tap Menu/_12SignIn/SignIn", Moves.Ok,
			"type Menu/_12SignIn/Password secret1", "tap Menu/_12SignIn/SignIn", "wait 1", "tap Menu/_02MainMenu/Profile");
		string[] replies = output.Split('\n');
		// The sign-in screen's listing ends with its SignInWithFacebook text. The next reply, to
		// the empty SignIn tap, must report no change.
		Assert.Equal("(nothing changed)", replies[Array.FindIndex(replies, l => l.EndsWith("SignInWithFacebook = SignInWithFacebook")) + 1]);
		Assert.Contains("+ text: Popups/TextSmall/Text = Wrong e-mail or password.", output);
		// An account from Moves.Account shows 500 credits once it is signed in, the same as a
		// fresh sign-up.
		Assert.Contains("+ text: Menu/_02MainMenu/Credits = 500", output);
		Assert.Contains("+ text: Menu/_10Profile/Name = " + name, output);
		OneRequestAndTheSpinnerGoes(Moves.PlayWhereAnAnswerIsLate("SignIn", Moves.Join(Moves.SignIn(email), "tap Menu/_12SignIn/SignIn", "wait 6")));
	}

	[Fact]
	public void ForgotPasswordNeedsAValidEmailThenAsksForAReset()
	{
		var (_, email, _) = Moves.Account();
		// "nomail" is not a valid e-mail, so ForgotPassword asks for the address instead of
		// sending a request.
		string output = GameRun.Play(Moves.Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn", "type Menu/_12SignIn/Email nomail",
			"tap Menu/_12SignIn/ForgotPassword", Moves.Ok, "type Menu/_12SignIn/Email " + email, "tap Menu/_12SignIn/ForgotPassword");
		Assert.Contains("+ text: Popups/TextSmall/Text = Please type the e-mail address of your account.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = We sent you an e-mail to reset your password.", output);
		OneRequestAndTheSpinnerGoes(Moves.PlayWhereAnAnswerIsLate("ResetPassword", Moves.Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn",
			"type Menu/_12SignIn/Email " + email, "tap Menu/_12SignIn/ForgotPassword", "tap Menu/_12SignIn/ForgotPassword", "wait 6"));
	}

	[Fact]
	public void AccountSettingsLoadTheAccountValidateAndSave()
	{
		// The first account's e-mail is used only to provoke the "in use" refusal.
		var (_, otherEmail, _) = Moves.Account();
		var (name, email, prefs) = Moves.Account();
		// A fresh prefs file is signed out, so the account page offers sign-in instead of the
		// form.
		string signedOut = GameRun.Play(Moves.Yes, "tap Menu/_02MainMenu/Settings");
		Assert.Contains("+ text: Menu/_13Settings/Pages/Account/SignedOut/GoSignIn = GoSignIn", signedOut);
		string form = "Menu/_13Settings/Pages/Account/Form/";
		// Reusing the second account's prefs starts the run signed in as that account. The steps
		// are: a short name, a valid name change with a wrong password, the right password with a
		// taken e-mail, and then the account's own e-mail, which saves.
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, "tap Menu/_02MainMenu/Settings", "wait 1",
			"type " + form + "Name abc", "tap " + form + "Save", Moves.Ok, "type " + form + "Name " + name + "x",
			"type " + form + "Password wrong12", "tap " + form + "Save", "wait 1", Moves.Ok, "type " + form + "Password secret1",
			"type " + form + "Email " + otherEmail, "tap " + form + "Save", "wait 1", Moves.Ok, "type " + form + "Email " + email,
			"tap " + form + "Save", "wait 1", Moves.Ok, "tap Menu/_13Settings/Back", "tap Menu/_02MainMenu/Profile");
		// Before any typing, the form is filled with the account's current name and e-mail.
		Assert.Contains("+ text: " + form + "Name = " + name, output);
		Assert.Contains("+ text: " + form + "Email = " + email, output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Your display name needs at least 4 characters.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Wrong password.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = That e-mail is in use.", output);
		Assert.Contains("+ text: Popups/TextSmall/Text = Your account is updated.", output);
		// The name typed with the right password was saved, as the profile shows the name with "x"
		// added.
		Assert.Contains("+ text: Menu/_10Profile/Name = " + name + "x", output);
	}

	[Fact]
	public void FacebookSignsUpSignsInUpdatesAndMergesAccounts()
	{
		// The sign-in stand-in's profile is fixed in the program, so each Facebook account needs its own server.
		GameServer.Server server = GameServer.Server.Start(0);
		try
		{
			// The first Facebook tap comes before the terms are ticked. Once they are ticked, the
			// account is created, and UpdateFacebook in settings reports the sign-in again.
			string signUp = GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Moves.Yes, "tap Menu/_02MainMenu/SignUp",
				"tap Menu/_11SignUp/SignUpWithFacebook", Moves.Ok, "tap Menu/_11SignUp/AcceptTerms", "tap Menu/_11SignUp/SignUpWithFacebook",
				"wait 1", Moves.Ok, "tap Menu/_02MainMenu/Settings", "wait 1", "tap Menu/_13Settings/Pages/Account/Facebook/UpdateFacebook", "wait 1");
			Assert.Contains("+ text: Popups/TextSmall/Text = Please accept the terms of use first.", signUp);
			Assert.Contains("+ text: Popups/TextSmall/Text = You are signed in with Facebook.", signUp);
			// Exactly two such popups appear: one for the sign-up and one for UpdateFacebook.
			Assert.Equal(2, signUp.Split('\n').Count(l => l == "+ text: Popups/TextSmall/Text = You are signed in with Facebook."));
			Assert.Contains("+ text: Menu/_02MainMenu/Profile = Profile", signUp);
			string signIn = null;
			string printed = GameRun.ServerPrinted(() => signIn = GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Moves.Yes, "tap Menu/_02MainMenu/SignUp",
				"tap Menu/_11SignUp/GoSignIn", "tap Menu/_12SignIn/SignInWithFacebook", "wait 1", "tap Menu/_02MainMenu/Profile", "tap Menu/_10Profile/Back",
				"tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go", "tap Menu/_05SelectPlayer/Choose", "tap Menu/_06Boost/Play", "wait 1"));
			Assert.Contains("+ text: Menu/_10Profile/Name = Test User", signIn);
			// The two checks leave out what is printed between the scheme and the challenge path.
			Assert.Contains("Open Graph action shootout:join on challenge http://", printed);
			Assert.Contains("/shootout/challenge/3f1b6c2a8e4d4b9c9a7e5d3c1b0a2f4e", printed);
			OneRequestAndTheSpinnerGoes(Moves.PlayWhereAnAnswerIsLate("SignInWithFacebook", Moves.Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/GoSignIn",
				"tap Menu/_12SignIn/SignInWithFacebook", "tap Menu/_12SignIn/SignInWithFacebook", "wait 6"));
		}
		finally
		{
			server.Stop();
		}
		// A fresh server holds no Facebook account yet, so the sign-up below meets only the two
		// e-mail accounts created here.
		server = GameServer.Server.Start(0);
		try
		{
			// The e-mail given here is the one the merge run expects to see filled into the
			// sign-in form.
			GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Moves.SignUp("Merger", "test.user@example.com"));
			GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Moves.SignUp("Other", "other@example.com"));
			// Signing in to another account than the one to merge goes on to the main menu.
			string other = GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Moves.Yes, "tap Menu/_02MainMenu/SignUp",
				"tap Menu/_11SignUp/AcceptTerms", "tap Menu/_11SignUp/SignUpWithFacebook", "wait 1", Moves.Yes, "type Menu/_12SignIn/Email other@example.com",
				"type Menu/_12SignIn/Password secret1", "tap Menu/_12SignIn/SignIn", "wait 1", "tap Menu/_02MainMenu/Profile");
			Assert.Contains("+ text: Menu/_10Profile/Name = Other", other);
			// Here only the password is typed. The Facebook sign-up offers to merge, fills in the
			// matching account's e-mail, and signing in loads that account.
			string merge = GameRun.PlayWith(GameRun.NewPrefs(), server.BaseUrl, Moves.Yes, "tap Menu/_02MainMenu/SignUp",
				"tap Menu/_11SignUp/AcceptTerms", "tap Menu/_11SignUp/SignUpWithFacebook", "wait 1", Moves.Yes,
				"type Menu/_12SignIn/Password secret1", "tap Menu/_12SignIn/SignIn", "wait 1", "tap Menu/_02MainMenu/Profile");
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
		// The prefs file is written in the Ints, Floats and Strings layout, holding a stored token
		// the server does not accept.
		File.WriteAllText(prefs, "{\"Ints\":{\"WantsNotification\":1},\"Floats\":{},\"Strings\":{\"TokenID\":\"expired\",\"DisplayName\":\"Ghost\"}}");
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, "show");
		// With a rejected token, the start screen is sign-in.
		Assert.Contains("screen: _12SignIn", output);
		// The stored token is emptied in the prefs file.
		Assert.Contains("\"TokenID\":\"\"", File.ReadAllText(prefs));
	}
}
