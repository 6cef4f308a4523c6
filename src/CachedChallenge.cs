/// <summary>
/// Remembers the challenge last started from the challenge screen.
/// </summary>
public class CachedChallenge
{
	public static string recentlyPlayedChallenge = string.Empty;
}
