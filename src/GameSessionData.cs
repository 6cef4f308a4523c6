using UnityEngine;

/// <summary>
/// The shots of one session and the round (league index) they are played in.
/// </summary>
public class GameSessionData
{
	public GameDataSet[] mShots;
	public int mRoundNumber;
}

/// <summary>
/// One shot: the swipe directions its arrows ask for, in order, as unit vectors on the screen
/// (x right, y up).
/// </summary>
public class GameDataSet
{
	public Vector2[] mDirections;
	
	public GameDataSet(params Vector2[] directions)
	{
		mDirections = directions;
	}
}
