/*
 * Shows the signed-in player's display name, supporter title with its matching icon, and a ten-row
 * highscore table. On first enable it builds the rows by collecting SpriteText children under
 * three roots and placing each by the number in its name; later enables reuse them. Values are
 * written only when a token exists.
 */
using UnityEngine;

/// <summary>
/// One highscore row: the three text cells that share an index.
/// </summary>
public class ScoreListHolder {
	public SpriteText mScore;
	public SpriteText mCompetitionName;
	public SpriteText mDate;
}

public class ProfileMenuManager : MonoBehaviour {	
	public SpriteText mNameDisplay;
	public SpriteText mSupporterTitle;
	public GameObject[] mSupporterTitleIcons;
	public Transform mScoreRoot;
	public Transform mCompetitionNameRoot;
	public Transform mDateRoot;
	ScoreListHolder[] mHighScores;

	void OnEnable () {
		if ( mHighScores == null ) {
			if ( mScoreRoot == null || mCompetitionNameRoot == null || mDateRoot == null ) {
				Debug.LogError("Missing one of the roots for the highscore list!");
				return;
			}
			// Fixed at ten rows; each root needs at least ten SpriteText children.
			mHighScores = new ScoreListHolder[10];				
			for ( int i = 0; i < mHighScores.Length; i++ ) {					
				mHighScores[i] = new ScoreListHolder();				
			}			
			SpriteText[] rowTexts = mScoreRoot.GetComponentsInChildren<SpriteText>();			
			for ( int i = 0; i < 10; i++ ) {				
				// The row comes from the child's name with "Score" removed, so "Score3" fills row
				// 3; the other two roots use the same naming.
				mHighScores[int.Parse(rowTexts[i].name.Replace("Score", string.Empty))].mScore = rowTexts[i];	
			}
			rowTexts = mCompetitionNameRoot.GetComponentsInChildren<SpriteText>();
			for ( int i = 0; i < 10; i++ ) {				
				mHighScores[int.Parse(rowTexts[i].name.Replace("Score", string.Empty))].mCompetitionName = rowTexts[i];	
			}
			rowTexts = mDateRoot.GetComponentsInChildren<SpriteText>();
			for ( int i = 0; i < 10; i++ ) {				
				mHighScores[int.Parse(rowTexts[i].name.Replace("Score", string.Empty))].mDate = rowTexts[i];	
			}			
		}
		if ( string.IsNullOrEmpty(WebServiceParameters.TokenID) ) {
			SetDefaults();
		}
		else {
			SetValues();
		}
	}

	void SetDefaults () {
	}
	
	void SetValues () {
		if ( !string.IsNullOrEmpty(WebServiceParameters.DisplayName) ) {
			mNameDisplay.Text = WebServiceParameters.DisplayName;
		}		
		mSupporterTitle.Text = SupporterTitleHandler.GetTitle();
		int index = SupporterTitleHandler.CurrentTitle;
		// Only the icon at CurrentTitle is active; an index outside the array leaves every icon
		// hidden.
		for ( int i = 0; i < mSupporterTitleIcons.Length; i++ ) {
			mSupporterTitleIcons[i].SetActive(i == index);
		}
		ScoreListEntry[] highscoreEntries = HighscoreHandler.GetHighscores();		
		// Entry i fills row i; rows past the returned count keep their earlier text.
		for ( int i = 0; i < highscoreEntries.Length; i++ ) {
			AddToScoreList(i, highscoreEntries[i]);
		}
	}

	void AddToScoreList ( int index, ScoreListEntry score ) {
		if ( mHighScores == null ) {
			return;
		}
		// A null entry blanks all three cells of its row.
		if ( score == null ) {			
			mHighScores[index].mScore.Text = string.Empty;
			mHighScores[index].mCompetitionName.Text = string.Empty;
			mHighScores[index].mDate.Text = string.Empty;
		}
		else {			
			mHighScores[index].mScore.Text = NumberStringFormat.Format(score.mScore);			
			mHighScores[index].mCompetitionName.Text = score.mCompetitionName;
			mHighScores[index].mDate.Text = score.mDate;
		}
	}
}
