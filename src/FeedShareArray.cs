using System;

/// <summary>
/// The shares of one team.
/// </summary>
[Serializable]
public class FeedShareArray
{
	public FeedShare[] mShares;
}
