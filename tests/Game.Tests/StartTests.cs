using Xunit;

public class StartTests
{
	[Fact]
	public void ConnectsAtStartAndShowsTheOnlineMainMenu()
	{
		string output = GameRun.Play("wait 2", "show");
		Assert.Contains("screen: _02MainMenu", output);
	}
}
