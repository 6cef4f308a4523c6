/*
 * Plays one scripted session, expecting the main menu, a no-connection popup while offline, and
 * recovery after retrying.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void ConnectsAtStartAndShowsTheOnlineMainMenuAndWithoutNetworkOffersARetry()
	{
		string output = GameRun.Play("wait 2", "show", Moves.Yes, "net off", "tap Menu/_02MainMenu/Play", "net on", Moves.Yes);
		Assert.Contains("screen: _02MainMenu", output);
		Assert.Contains("+ text: Popups/Choice/Title = No connection", output);
		// Searching only after the last popup text checks that the menu returns once the retry is
		// accepted.
		Assert.Contains("+ screen: _02MainMenu", output.Substring(output.LastIndexOf("No connection")));
	}
}
