/*
 * Parses one round of a challenge from a deserialized JSON object. Every key except Division is
 * required, and a missing one throws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class ChallengeRound
{
	public string mName { get; private set; }
    public DateTime mStartDate { get; private set; }
    public DateTime mEndDate { get; private set; }
    public long mQualifyingPlayers { get; private set; }
    public string mType { get; private set; }
    public ChallengeDivision Division { get; private set; }

	public ChallengeRound(object data)
	{
        Dictionary<string, object> parsedData = (Dictionary<string, object>)data;

        this.mName = (string)parsedData["Name"];
        this.mStartDate = DateTime.Parse((string)parsedData["StartDate"], null, DateTimeStyles.AdjustToUniversal);
        this.mEndDate = DateTime.Parse((string)parsedData["EndDate"], null, DateTimeStyles.AdjustToUniversal);
        // The unboxing cast needs a boxed long; a fractional or otherwise typed value throws
        // InvalidCastException.
        this.mQualifyingPlayers = (long)parsedData["QualifyingPlayers"];
        this.mType = (string)parsedData["Type"];
        // Division is null when the key is absent. A present key holding null yields a
        // ChallengeDivision with mInitiaited false, so callers can tell the two cases apart.
        if (parsedData.ContainsKey("Division"))
        {
            Division = new ChallengeDivision(parsedData["Division"]);
        }
        else
        {
            Division = null;
        }
	}
}
