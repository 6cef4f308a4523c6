/*
 * Builds one challenge from a deserialized JSON object, a string-keyed dictionary holding strings,
 * lists and booleans. Required fields are read directly, so a missing key throws
 * KeyNotFoundException and a mistyped value throws InvalidCastException. Nested rounds and winner
 * scores are built by ChallengeRound and ChallengeScoreEntry from their sub-objects. Availability
 * and unlock cost are then derived from the prerequisite fields, and SetAvailability lets other
 * code overwrite that state later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class ChallengeData
{
    public string mChallengeID { get; private set; }
    public string mName { get; private set; }
    public string[] mPrizes { get; private set; }
    public string mRules { get; private set; }
    public ChallengeRound[] mRounds { get; private set; }
    public DateTime mStartDate { get; private set; }
    public DateTime mEndDate { get; private set; }
    /// <summary>
    /// Stays null when the response has no WinnerScores key.
    /// </summary>
    public ChallengeScoreEntry[] Winners { get; private set; }
    /// <summary>
    /// Filled only when prerequisites are not met and the key is present; otherwise null.
    /// </summary>
    public string[] mPrerequisites { get; private set; }
    public bool mPrerequisitesMet { get; private set; }
    /// <summary>
    /// Keeps the enum's default value unless the constructor sets AVAILABLE or CAN_UNLOCK.
    /// </summary>
    public ChallengeAvailability mAvailability { get; private set; }
    /// <summary>
    /// Zero unless an unmet prerequisite list with at least one entry is present.
    /// </summary>
    public int mCost { get; private set; }

    public ChallengeData(object data)
    {
        Dictionary<string, object> parsedData = (Dictionary<string, object>)data;

        this.mChallengeID = (string)parsedData["ChallengeId"];

        this.mName = (string)parsedData["Name"];

        List<object> prizes = (List<object>)parsedData["Prizes"];
        this.mPrizes = new string[prizes.Count];
        for (int i = 0; i < mPrizes.Length; i++)
        {
            mPrizes[i] = (string)prizes[i];
        }

        this.mRules = (string)parsedData["Rules"];
        
        List<object> parsedRounds = (List<object>)parsedData["Rounds"];
        this.mRounds = new ChallengeRound[parsedRounds.Count];
        for (int i = 0; i < this.mRounds.Length; i++)
        {
            this.mRounds[i] = new ChallengeRound(parsedRounds[i]);
        }

        // A null format provider uses the current culture's formats, and AdjustToUniversal
        // converts a string that carries an offset to UTC.
        this.mStartDate = DateTime.Parse((string)parsedData["StartDate"], null, DateTimeStyles.AdjustToUniversal);
        this.mEndDate = DateTime.Parse((string)parsedData["EndDate"], null, DateTimeStyles.AdjustToUniversal);

        if (parsedData.ContainsKey("WinnerScores"))
        {
            List<object> parsedWinners = (List<object>)parsedData["WinnerScores"];
            this.Winners = new ChallengeScoreEntry[parsedWinners.Count];
            for (int i = 0; i < this.Winners.Length; i++)
            {
                Winners[i] = new ChallengeScoreEntry(parsedWinners[i]);
            }
        }

        if (parsedData.ContainsKey("PrerequisitesMet"))
        {
            this.mPrerequisitesMet = (bool)parsedData["PrerequisitesMet"];
            // A met prerequisite check makes the challenge AVAILABLE at once and skips the
            // prerequisite parsing below.
            if (mPrerequisitesMet) { this.mAvailability = ChallengeAvailability.AVAILABLE; }
        }
        else
        {
            Debug.Log("parsedData did not contain a key for 'PrerequisitesMet'");
        }

        // Also entered when PrerequisitesMet is absent, since mPrerequisitesMet then keeps its
        // false default.
        if (!mPrerequisitesMet)
        {
            if (parsedData.ContainsKey("Prerequisites"))
            {
                List<object> prerequisites = (List<object>)parsedData["Prerequisites"];
                this.mPrerequisites = new string[prerequisites.Count];
                for (int i = 0; i < this.mPrerequisites.Length; i++)
                {
                    mPrerequisites[i] = (string)prerequisites[i];
                }

                // An empty list leaves availability and cost unchanged.
                if (this.mPrerequisites.Length > 0)
                {
                    //////////////////////////////////////////////////////
                    //  Default behaviour is only one prerequisite
                    //  and you can unlock straight away
                    //////////////////////////////////////////////////////
                    this.mAvailability = ChallengeAvailability.CAN_UNLOCK;
                    // Only element 0 is priced, so for prerequisites ["x","y"] the cost is
                    // PriceManager.Get("x") and "y" affects nothing.
                    this.mCost = PriceManager.Get(mPrerequisites[0]);                    
                }
            }
            else
            {
                Debug.Log("parsedData did not contain a key for 'Prerequisites'");
            }
        }
    }

    public void SetAvailability(ChallengeAvailability availability)
    {
        this.mAvailability = availability;
    }
}
