using System.Collections.Generic;

/// <summary>
/// The boosts bought for the coming session and the player's form, read by the shot scoring.
/// </summary>
public class BonusData
{
	public static List<Bonus> Bonuses = new List<Bonus>();
	public static double Form = 0.0;
	
	public static void SetForm(double form)
	{
		Form = form;
	}
	
	public static void AddBonus(Bonus bonus)
	{
		Bonuses.Add(bonus);
	}
}
