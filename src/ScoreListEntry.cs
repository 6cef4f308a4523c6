/// <summary>
/// Holds one score row; the full constructor also stores the score as text, while the empty one
/// leaves every field unset.
/// </summary>
public class ScoreListEntry
{
    public int mScoreValue;

    public string mScore;
    public string mCompetitionName;
    public string mDate;

    public ScoreListEntry()
    { }

    public ScoreListEntry(int scoreValue, string competitionName, string date)
    {
        mScoreValue = scoreValue;
        mScore = mScoreValue.ToString();
        mCompetitionName = competitionName;
        mDate = date;
    }
}
