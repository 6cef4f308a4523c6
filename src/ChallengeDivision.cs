/*
 * Holds a player's division within a challenge round, parsed from an optional JSON object. A null
 * object gives a division whose mInitiaited is false and whose other properties keep their
 * defaults. Otherwise Status is required, and the remaining keys fall back to defaults when
 * absent.
 */
using System.Collections.Generic;

public class ChallengeDivision
{
    public bool mInitiaited { get; private set; }
    public string mStatus { get; private set; }
    public int mDivisionNumber { get; private set; }
    public double mHighestScore { get; private set; }
    public string mHighestPlayerName { get; private set; }
    public ChallengeScoreEntry mQualifyingScore { get; private set; }
    public double mOwnScore { get; private set; }

    public ChallengeDivision(object data)
    {
        if (data == null) { mInitiaited = false; return; }

        mInitiaited = true;

        Dictionary<string, object> parsedData = (Dictionary<string, object>)data;
        //     Ok we have data...

        this.mStatus = (string) parsedData["Status"];
        // Numbers go through ToString and Parse, so a value deserialized as either a whole or a
        // fractional number is accepted. A missing DivisionNumber yields -1.
        this.mDivisionNumber = (parsedData.ContainsKey("DivisionNumber") ? int.Parse(parsedData["DivisionNumber"].ToString()) : -1);
        this.mHighestScore = (parsedData.ContainsKey("HighestScore") ? double.Parse(parsedData["HighestScore"].ToString()) : 0);
        this.mHighestPlayerName = (parsedData.ContainsKey("HighestPlayerName") ? (string) parsedData["HighestPlayerName"] : string.Empty);
        this.mQualifyingScore = (parsedData.ContainsKey("LowestQualifying") ? new ChallengeScoreEntry(parsedData["LowestQualifying"]) : null);
        this.mOwnScore = (parsedData.ContainsKey("Score") ? double.Parse(parsedData["Score"].ToString()) : 0);
    }
}
