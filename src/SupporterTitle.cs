/// <summary>
/// Pairs a name tag with a score; mName resolves the tag through NeoLanguageManager.Get on every
/// read.
/// </summary>
public class SupporterTitle {
    public string mNameTag;
    public double mScore;

    public SupporterTitle(string name, double score)
    {
        mNameTag = name;
        mScore = score;
    }

    public string mName
    {
        get
        {
            return NeoLanguageManager.Get(mNameTag);
        }
    }
}
