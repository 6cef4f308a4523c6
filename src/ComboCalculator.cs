/// <summary>
/// Counts combos: each swipe rated Great or better that follows another such swipe is one combo.
/// The streak runs across the shots of a session; the combo count is per shot.
/// </summary>
public class ComboCalculator
{
	public const ResultRating MIN_COMBO_RATING = ResultRating.Great;
	
	static int mStreak = 0;
	
	/// <summary>
	/// Combos in the current shot.
	/// </summary>
	public static int Combos { get; private set; }
	
	/// <summary>
	/// True between the shots of a session (the streak goes on); false for a new session.
	/// </summary>
	public static void Reset(bool keepStreak)
	{
		Combos = 0;
		if (!keepStreak)
			mStreak = 0;
	}
	
	public static void AddSwipe(ResultRating rating)
	{
		if (rating < MIN_COMBO_RATING)
		{
			mStreak = 0;
			return;
		}
		mStreak++;
		if (mStreak >= 2)
			Combos++;
	}
}
