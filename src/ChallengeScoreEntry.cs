/*
 * Builds one score entry from a deserialized JSON object, used both for challenge winners and for
 * a division's lowest qualifying score. Every key is optional: a missing string becomes empty and
 * a missing score becomes 0.
 */
using System.Collections.Generic;

/// <summary>
/// Parse a WinerScores entry and store it into the object
/// </summary>
public class ChallengeScoreEntry
{
    public string DisplayName { get; private set; }
    public double Score { get; private set; }
    public string App { get; private set; }

    public ChallengeScoreEntry(object data)
    {
        Dictionary<string, object> parsedData = (Dictionary<string, object>)data;

        DisplayName = (parsedData.ContainsKey("DisplayName") ? (string) parsedData["DisplayName"] : string.Empty);
        Score = (parsedData.ContainsKey("Score") ? double.Parse(parsedData["Score"].ToString()) : 0);
        App = (parsedData.ContainsKey("App") ? (string)parsedData["App"] : string.Empty);
    }
}
