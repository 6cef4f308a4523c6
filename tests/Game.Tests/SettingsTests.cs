/*
 * Covers the settings pages, sound and quality kept in the prefs file, the first-run language
 * choice and language tables, notification consent, popups and the spinner, team content, links
 * and the developer tools. Most cases run the game out of process with GameRun.PlayWith on a prefs
 * file, often twice on the same file to check what a restart keeps. They read the printed + and -
 * lines for what appeared or went away. Two tests run the engine in-process and reset the host
 * afterwards; the table and hint tests call the language classes directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void SettingsPagesFollowTheArrowsAndTabs()
	{
		// Right from Account, the Language tab, then Left ends on the Game page; show prints the
		// final state.
		string output = GameRun.Play(Moves.Yes, "tap Menu/_02MainMenu/Settings", "tap Menu/_13Settings/Right", "tap Menu/_13Settings/Tabs/Language",
			"tap Menu/_13Settings/Left", "show");
		Assert.Contains("+ text: Menu/_13Settings/Pages/Account/Shown = < Account >", output);
		Assert.Contains("+ text: Menu/_13Settings/Pages/Game/Shown = < Game >", output);
		Assert.Contains("+ text: Menu/_13Settings/Pages/Language/Shown = < Language >", output);
		// A minus line for Right means the arrow is hidden on the last page, Language.
		Assert.Contains("- text: Menu/_13Settings/Right = Right", output);
		// Keeps only the state dump printed by the final show, which starts at its last Menu scene
		// line.
		string shown = output.Substring(output.LastIndexOf("scene: Menu"));
		Assert.Contains("text: Menu/_13Settings/Pages/Game/Shown = < Game >", shown);
		Assert.Contains("text: Menu/_13Settings/Right = Right", shown);
		Assert.Contains("text: Menu/_13Settings/Left = Left", shown);
	}

	[Fact]
	public void SoundOffAndLowQualityAreKeptAcrossRestarts()
	{
		string prefs = GameRun.NewPrefs(), server = GameRun.Server.BaseUrl;
		// Answers the notification popup, then turns sound off and quality down on the Game tab.
		// The click still plays before sound goes off.
		string first = GameRun.PlayWith(prefs, server, Moves.Yes, "tap Menu/_02MainMenu/Settings", "tap Menu/_13Settings/Tabs/Game",
			"tap Menu/_13Settings/Pages/Game/Sound", "tap Menu/_13Settings/Pages/Game/Quality");
		Assert.Contains("Audio plays Click", first);
		Assert.Contains("+ text: Menu/_13Settings/Pages/Game/Sound/Off = off", first);
		Assert.Contains("+ text: Menu/_13Settings/Pages/Game/Quality/Low = low", first);
		// Muting is stored as MusicEnabled 0 in the prefs file.
		Assert.Contains("\"MusicEnabled\":0", File.ReadAllText(prefs));
		// A second run on the same prefs starts muted and on low quality. Tapping Sound turns
		// sound back on, so no click plays and Off disappears.
		string again = GameRun.PlayWith(prefs, server, "tap Menu/_02MainMenu/Settings", "tap Menu/_13Settings/Pages/Game/Sound");
		Assert.Contains("+ text: Menu/_13Settings/Pages/Game/Sound/Off = off", again);
		Assert.Contains("+ text: Menu/_13Settings/Pages/Game/Quality/Low = low", again);
		Assert.DoesNotContain("Audio plays Click", again);
		Assert.Contains("- text: Menu/_13Settings/Pages/Game/Sound/Off = off", again);
		// Turning sound back on stores SoundMute 0 together with MusicEnabled 1.
		Assert.Contains("\"SoundMute\":0", File.ReadAllText(prefs));
		Assert.Contains("\"MusicEnabled\":1", File.ReadAllText(prefs));
	}

	[Fact]
	public void FirstRunOffersTheLanguageChoiceUnlessTheDeviceLanguageIsShippedAndTextsFollowItAndAWebTableSyncedEarlier()
	{
		string prefs = GameRun.NewPrefs(), server = GameRun.Server.BaseUrl;
		// With German as the device language the first run asks for a language, with English
		// preselected, and French is chosen.
		string[] german = { "--language", "German" };
		string first = GameRun.PlayWith(prefs, server, german, "show", "tap Popups/LanguageChoice/French", "tap Popups/LanguageChoice/Close");
		Assert.Contains("text: Popups/LanguageChoice/English/Selected = (chosen)", first);
		Assert.Contains("+ text: Popups/LanguageChoice/French/Selected = (chosen)", first);
		// The notification popup that follows is already in the chosen French.
		Assert.Contains("+ text: Popups/Choice/B/Label = Oui", first);
		Assert.Contains("+ text: Popups/Choice/Text = Voulez-vous être averti des nouveaux défis et des nouvelles ligues ?", first);
		string again = GameRun.PlayWith(prefs, server, german, "show", "tap Menu/_02MainMenu/Settings", "tap Menu/_13Settings/Tabs/Language",
			"tap Menu/_13Settings/Pages/Language/ChooseLanguage");
		// Before the commands begin, the second run shows no language choice. Only opening the
		// choice from settings shows French still selected.
		Assert.DoesNotContain("LanguageChoice", again.Substring(0, again.IndexOf("commands:")));
		Assert.Contains("+ text: Popups/LanguageChoice/French/Selected = (chosen)", again);
		// Spanish is shipped, so a device set to it skips the choice, starts in Spanish and loads
		// without the web error.
		string shipped = GameRun.PlayWith(GameRun.NewPrefs(), server, new[] { "--language", "Spanish" }, "show");
		Assert.DoesNotContain("LanguageChoice", shipped);
		Assert.Contains("text: Popups/Choice/B/Label = Sí", shipped);
		Assert.Contains("text: Popups/Choice/Title = Notificaciones", shipped);
		Assert.DoesNotContain("Could not load language from web", shipped);
		string cached = GameRun.NewPrefs();
		// A prefs file that marks English as synced, with a version 1 web table holding one key.
		// Answering No shows the title taken from that table.
		File.WriteAllText(cached, "{\"Ints\":{\"SLALRITO_English_web_version\":1},\"Strings\":{\"language_synced_English\":\"\","
			+ "\"SLALRITO_English_web\":\"POPUP_ANDROID_NOTIFICATIONS_DISABLED_TITLE,No notifications\"}}");
		Assert.Contains("+ text: Popups/TextScroll/Title = No notifications", GameRun.PlayWith(cached, server, Moves.No));
	}

	[Fact]
	public void InProcessAFirstRunLanguageObjectFallsBackToEnglishAndShowsItsNestedContentAndMusicKeepsANewVolume()
	{
		try
		{
			// In-process run with fresh prefs. Removing UsedLanguage and setting the system
			// language to German make the next LanguageObject act as on a first run.
			ExampleGame.Start(GameRun.Server.BaseUrl, GameRun.NewPrefs());
			UnityEngine.PlayerPrefs.DeleteKey("UsedLanguage");
			UnityEngine.Application.systemLanguage = UnityEngine.SystemLanguage.German;
			UnityEngine.GameObject flag = null;
			// Host.Build runs the setup as the engine would. The LanguageObject then keeps en
			// active (with its nested Text) and turns fr off.
			UnityEngine.Host.Build(() =>
			{
				flag = new UnityEngine.GameObject("Flag");
				Scenes.Obj("Text", Scenes.Obj("en", flag));
				Scenes.Obj("fr", flag);
				flag.AddComponent<LanguageObject>();
			});
			Assert.Equal("English", UnityEngine.PlayerPrefs.GetString("UsedLanguage"));
			Assert.True(flag.transform.Find("en/Text").gameObject.activeInHierarchy);
			Assert.False(flag.transform.Find("fr").gameObject.activeSelf);
			// Music started at volume 0.5 and pitch 1.5 must still have both values after a second
			// of play.
			EliasMusicManager.PlayMusicWithVolumeAndPitch("Music/MenuSLAlrito", 0.5f, 1.5f);
			ExampleGame.Execute("wait 1");
			UnityEngine.AudioSource music = EliasMusicManager.MusicPlaying("Music/MenuSLAlrito").source;
			Assert.Equal((0.5f, 1.5f), (music.volume, music.pitch));
		}
		finally
		{
			// Clears the engine and the proxy variables, so later tests in this process start from
			// an empty host and without them.
			UnityEngine.Host.Reset();
			Environment.SetEnvironmentVariable("http_proxy", null);
			Environment.SetEnvironmentVariable("https_proxy", null);
		}
	}

	[Fact]
	public void LanguageTablesReadQuotedTextsWithCommasAndQuotes()
	{
		// Covers CRLF and LF line ends, a quoted value with a comma and doubled quotes, an empty
		// line, a line without a comma (dropped), and a value whose extra commas stay in it.
		var table = CSVParser.parseLanguage("A,plain\r\nB,\"one, two \"\"three\"\"\"\n\nnokey\nC,x,y");
		Assert.Equal(3, table.Count);
		Assert.Equal("plain", table["A"]);
		Assert.Equal("one, two \"three\"", table["B"]);
		Assert.Equal("x,y", table["C"]);
	}

	[Fact]
	public void EveryLanguageTableHoldsEveryEnglishKeyAndHintsAreRandomWithoutRepeats()
	{
		// Each shipped language must match English key for key, in any order.
		var english = CSVParser.Load("English");
		foreach(string language in new[] { "French", "Portuguese", "Spanish", "Catalan", "Italian" })
			Assert.Equal(english.Keys.OrderBy(k => k), CSVParser.Load(language).Keys.OrderBy(k => k));
		Moves.FreshPrefs();
		NeoLanguageManager.Load("English");
		// Over forty draws, no hint comes twice in a row, and the first hint comes no more than 15
		// times.
		string[] hints = Enumerable.Range(0, 40).Select(i => NeoLanguageManager.GetRandomHint()).ToArray();
		Assert.All(hints.Skip(1).Zip(hints), pair => Assert.NotEqual(pair.First, pair.Second));
		Assert.InRange(hints.Count(h => h == english["HINT_0"]), 0, 15);
	}

	[Fact]
	public void NotificationConsentIsAskedOnceARefusalIsExplainedAndAYesSubscribesOnSignUp()
	{
		string prefs = GameRun.NewPrefs(), server = GameRun.Server.BaseUrl;
		// A No to the notification question explains the refusal and stores WantsNotification 0. A
		// second run on that prefs file does not ask again.
		string first = GameRun.PlayWith(prefs, server, "show", Moves.No);
		Assert.Contains("text: Popups/Choice/Title = Notifications", first);
		Assert.Contains("+ text: Popups/TextScroll/Title = Notifications off", first);
		Assert.Contains("\"WantsNotification\":0", File.ReadAllText(prefs));
		Assert.DoesNotContain("Notifications", GameRun.PlayWith(prefs, server, "show"));
		string yes = GameRun.NewPrefs(), name = Moves.NewName();
		// ServerPrinted captures what the server logs during the run. SignUp answers Yes, and
		// signing up subscribes the new name with an id of 32 hex digits.
		string printed = GameRun.ServerPrinted(() => GameRun.PlayWith(yes, server, Moves.SignUp(name)));
		Assert.Contains("\"WantsNotification\":1", File.ReadAllText(yes));
		Assert.Matches("Push notifications on for " + name + " at [0-9a-f]{32}", printed);
	}

	[Fact]
	public void PopupsToastsAndTheSpinnerWithAHintShowAndClose()
	{
		// A listener that accepts connections but never answers keeps start-up waiting, so the
		// spinner with a hint stays up.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		try
		{
			string waiting = GameRun.PlayWith(GameRun.NewPrefs(), "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", "show");
			Assert.Contains("popup: Popups/SpinningFootball", waiting);
			Assert.Matches("text: Popups/SpinningFootball/Hint = [A-Z].+\\.", waiting);
		}
		finally
		{
			silent.Stop();
		}
		// Closes the sign-up toast, the text popup and the share popup, then taps SignUp again;
		// show must then list no popup.
		string output = GameRun.Play(Moves.Join(Moves.SignUp(), "tap Popups/Toast/Dismiss", Moves.Ok,
			"tap Popups/Share/Cancel", "tap Menu/_02MainMenu/SignUp", "show"));
		Assert.Contains("- text: Popups/Toast/Message = Here are 500 tokens to get you started.", output);
		Assert.Contains("Particles play at Toast", output);
		Assert.Contains("- popup: Popups/TextSmall", output);
		Assert.Contains("- popup: Popups/Share", output);
		Assert.DoesNotContain("popup:", output.Substring(output.LastIndexOf("scene: Menu")));
		// The terms open from the sign-up screen in a scrolling popup and close again.
		string terms = GameRun.Play(Moves.Yes, "tap Menu/_02MainMenu/SignUp", "tap Menu/_11SignUp/Terms", "tap Popups/TextScroll/Close");
		Assert.Contains("+ text: Popups/TextScroll/Scroll/TextPart(Clone)/Text = By playing you accept the rules of the game and of its challenges. | Prizes", terms);
		Assert.Contains("- popup: Popups/TextScroll", terms);
	}

	[Fact]
	public void TeamContentAndTheVersionLabelShow()
	{
		string output = GameRun.Play(Moves.Yes, "tap Menu/_02MainMenu/GetTokens");
		Assert.Contains("text: Menu/_02MainMenu/Team = Shootout Challenge: SL Alrito", output);
		Assert.Contains("text: Menu/_02MainMenu/TeamCredits/Credits = Made with SL Alrito", output);
		Assert.Contains("text: Menu/_02MainMenu/Version = 1.0d", output);
		Assert.Contains("+ text: Popups/GetTokens/Team = SL Alrito", output);
	}

	[Fact]
	public void LinksOpenTheTeamPagesAndTheBackKeyQuits()
	{
		// Links print what they open. The back key on the main menu ends the run before show, so
		// no bye is printed, while a run that ends normally prints it.
		string output = GameRun.Play(Moves.Yes, "tap Menu/_02MainMenu/Website", "tap Menu/_02MainMenu/FacebookPage", "key Escape", "show");
		Assert.Contains("+ opened: http://slalrito.example/shootout", output);
		Assert.Contains("+ opened: http://www.facebook.com/slalrito", output);
		Assert.DoesNotContain("bye", output);
		Assert.Contains("bye", GameRun.Play(Moves.Yes, "show"));
	}

	[Fact]
	public void TheMenuKeyTogglesTheDeveloperToolsWhichLogOutAndEncrypt()
	{
		var (_, _, prefs) = Moves.Account();
		// The Menu key opens the developer tools, Encrypt runs the encryption check, and Log Out
		// signs out. After the wait, Menu closes the tools and the settings show the signed-out
		// page.
		string output = GameRun.PlayWith(prefs, GameRun.Server.BaseUrl, "key Menu", "gui Encrypt", "gui Log Out", "wait 5",
			"key Menu", "tap Menu/_02MainMenu/Settings");
		Assert.Contains("+ gui: Log Out", output);
		Assert.Contains("+ gui: 1: (1280.0, 720.0)", output);
		Assert.Contains("- gui: To Encrypt", output);
		Assert.Contains("ChallengeDataTest: Successful", output);
		Assert.Contains("\n59\n", output);
		Assert.Contains("- gui: Log Out", output);
		Assert.Contains("+ text: Menu/_13Settings/Pages/Account/SignedOut/GoSignIn = GoSignIn", output);
	}
}
