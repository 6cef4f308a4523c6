using System;
using UnityEngine;

/// <summary>
/// The part of a challenge card for one league: its objects, texts and the round's time window.
/// </summary>
[Serializable]
public class LeagueButton
{
	public DateTime   mStart;
	public DateTime   mEnd;
	public GameObject mRootObject;
	public GameObject mGrayButton;
	public GameObject mLeagueButton;
	public GameObject mLeagueConnector;
	public GameObject mLeagueQualify;
	public SpriteText mLeagueTitle;
	public SpriteText mLeagueDate;
}
