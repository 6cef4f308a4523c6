using UnityEngine;

/// <summary>
/// The shots of a session for each league: later leagues ask more swipes a shot and add the
/// diagonals.
/// </summary>
public class ChallengeDataHandler
{
	static readonly Vector2 U = new Vector2(0f, 1f), D = new Vector2(0f, -1f), L = new Vector2(-1f, 0f), R = new Vector2(1f, 0f);
	static readonly Vector2 UL = new Vector2(-0.7071f, 0.7071f), UR = new Vector2(0.7071f, 0.7071f);
	static readonly Vector2 DL = new Vector2(-0.7071f, -0.7071f), DR = new Vector2(0.7071f, -0.7071f);
	
	// One entry per league from Qualifying to Final, five shots each.
	static readonly Vector2[][][] mLeagues = new Vector2[][][]
	{
		new Vector2[][] { new[] { U, U }, new[] { L, U }, new[] { R, U }, new[] { U, L }, new[] { U, R } },
		new Vector2[][] { new[] { U, L, U }, new[] { R, U, U }, new[] { U, D, U }, new[] { L, R, U }, new[] { D, U, R } },
		new Vector2[][] { new[] { UL, U, UR }, new[] { R, DL, U }, new[] { UR, L, U, U }, new[] { D, UL, R, U }, new[] { L, DR, UL, U } },
		new Vector2[][] { new[] { UL, DR, U, UR }, new[] { D, UR, L, DL, U }, new[] { R, UL, DR, U, UL }, new[] { DL, UR, D, UL, R }, new[] { UR, DL, UL, DR, U } },
	};
	
	public static GameSessionData GetData(League league)
	{
		int round = Mathf.Clamp((int)league, 0, mLeagues.Length - 1);
		GameSessionData data = new GameSessionData();
		data.mRoundNumber = round;
		data.mShots = new GameDataSet[mLeagues[round].Length];
		for (int i = 0; i < data.mShots.Length; i++)
			data.mShots[i] = new GameDataSet(mLeagues[round][i]);
		return data;
	}
	
	/// <summary>
	/// The first league's session.
	/// </summary>
	public static GameSessionData GetDefaultData()
	{
		return GetData(League.Qualifying);
	}
}
