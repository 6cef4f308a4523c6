/// <summary>
/// Which backend the build talks to: live, staging or the shared test server.
/// </summary>
public enum AppStatus
{
	LIVE,
	STAGING,
	TEST
}
