using UnityEngine;

public enum GameplayQualityLevel
{
	High,
	Low,
}

/// <summary>
/// The player's quality setting, kept in PlayerPrefs: Low plays the shots at half resolution and
/// without the swipe effects.
/// </summary>
public class GameplayQuality
{
	public static GameplayQualityLevel ResolutionQuality
	{
		get { return (GameplayQualityLevel)PlayerPrefs.GetInt("ResolutionQuality", (int)GameplayQualityLevel.High); }
		set { PlayerPrefs.SetInt("ResolutionQuality", (int)value); }
	}
	
	public static bool ResolutionIsLow
	{
		get { return ResolutionQuality == GameplayQualityLevel.Low; }
	}
	
	public static bool EffectIsHigh
	{
		get { return ResolutionQuality == GameplayQualityLevel.High; }
	}
}
