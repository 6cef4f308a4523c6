using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ten best scores played on this device, best first, kept in PlayerPrefs as
/// "Highscore<i>Score", "Highscore<i>Competition" and "Highscore<i>Date".
/// </summary>
public class HighscoreHandler
{
	public const int MAX_SCORES = 10;
	
	/// <summary>
	/// Adds the score to the list (dropping the eleventh) and says whether it beats every earlier score.
	/// </summary>
	public static bool TestScore(int score, string competition)
	{
		List<ScoreListEntry> scores = Load();
		bool best = scores.Count == 0 || score > scores[0].mScoreValue;
		
		int index = 0;
		while (index < scores.Count && scores[index].mScoreValue >= score)
			index++;
		scores.Insert(index, new ScoreListEntry(score, competition, DateTime.Now.ToString("yyyy-MM-dd")));
		if (scores.Count > MAX_SCORES)
			scores.RemoveAt(MAX_SCORES);
		
		for (int i = 0; i < scores.Count; i++)
		{
			PlayerPrefs.SetInt("Highscore" + i + "Score", scores[i].mScoreValue);
			PlayerPrefs.SetString("Highscore" + i + "Competition", scores[i].mCompetitionName);
			PlayerPrefs.SetString("Highscore" + i + "Date", scores[i].mDate);
		}
		return best;
	}
	
	/// <summary>
	/// Always ten rows, best first; null where there is no score yet.
	/// </summary>
	public static ScoreListEntry[] GetHighscores()
	{
		ScoreListEntry[] rows = new ScoreListEntry[MAX_SCORES];
		Load().CopyTo(rows);
		return rows;
	}
	
	static List<ScoreListEntry> Load()
	{
		List<ScoreListEntry> scores = new List<ScoreListEntry>();
		for (int i = 0; i < MAX_SCORES && PlayerPrefs.HasKey("Highscore" + i + "Score"); i++)
		{
			scores.Add(new ScoreListEntry(PlayerPrefs.GetInt("Highscore" + i + "Score"),
				PlayerPrefs.GetString("Highscore" + i + "Competition"), PlayerPrefs.GetString("Highscore" + i + "Date")));
		}
		return scores;
	}
}
