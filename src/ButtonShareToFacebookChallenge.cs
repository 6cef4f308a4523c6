/*
 * Shares a challenge result to Facebook when its button is pressed. It picks one share id by
 * testing the player's standing in the current round in a fixed order: final-round winner, top
 * score, currently qualified, reached a later round, and otherwise a generic share. Each helper
 * builds a dictionary that maps placeholder keys to values, reading the round again through
 * FindCurrentLeague. It then hands the share id and the dictionary to
 * SocialManager.ShareOnFacebook.
 */
using UnityEngine;

public class ButtonShareToFacebookChallenge : ButtonShareToFacebook {
	
	public ChallengeTemplate mTemplate;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		// Nothing happens unless the event matches, a template is linked and it holds at least one
		// round, so the index lookups below have rounds to read.
		if(ptr.evt == mEvent && ptr.targetObj == mButton && mTemplate != null && mTemplate.Data.mRounds != null && mTemplate.Data.mRounds.Length > 0)
		{
			int currentRound = mTemplate.FindCurrentLeague();
			ChallengeRound round = mTemplate.Data.mRounds[currentRound];
			// This test comes before the top-score test, because a final-round winner would also
			// pass the equality test below and would then share as TopScoreFinal. Scores count as
			// equal here when they differ by less than 1, so 980.4 and 980.9 match.
			if(round.Division!=null && round.Division.mStatus=="Ended" && System.Math.Abs(round.Division.mHighestScore - round.Division.mOwnScore )< 1 && round.Division.mHighestPlayerName==WebServiceParameters.DisplayName && currentRound == (int)League.Final)
			{
				Winner();
				return;
			}
			
			// This test uses exact equality, unlike the winner test, so an own score of 980.4
			// against a highest score of 980.9 is not a top score.
			if(round.Division !=null && round.Division.mHighestScore == round.Division.mOwnScore) 
			{
				if(currentRound == (int)League.Final) 
				{
					TopScoreFinal();
				}
				else 
				{
					TopScore();
				}
				return;
			}
			// Compares the player's own score against the qualifying score.
			if(round.Division != null && round.Division.mOwnScore >= round.Division.mQualifyingScore.Score)
			{
				CurrentlyQualified();
				return;
			}

			// Reached only when the player is not qualified in the current round. An index above
			// zero means an earlier round was passed.
			if(currentRound>0)
			{
				DidQualify();
				return;
			}
			
			// Round zero with no other match shares without tags.
			SocialManager.ShareOnFacebook("GENERIC");
			
		}
	}

	void TopScore()
	{
		string shareid = "CHA_TS";
		System.Collections.Generic.Dictionary<string, string> tags = new System.Collections.Generic.Dictionary<string, string>();
		// The score is floored before formatting, so 1234.7 becomes "1234".
		tags.Add("<score>" , System.Math.Floor(mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()].Division.mOwnScore).ToString());
		tags.Add("<challenge name>" , mTemplate.Data.mName);
		tags.Add("<league name>" , mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()].mName);
		SocialManager.ShareOnFacebook(shareid, tags);
	}
	void CurrentlyQualified()
	{
		string shareid = "CHA_CQ";
		System.Collections.Generic.Dictionary<string, string> tags = new System.Collections.Generic.Dictionary<string, string>();
		tags.Add("<score>" , System.Math.Floor(mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()].Division.mOwnScore).ToString());
		tags.Add("<challenge name>" , mTemplate.Data.mName);
		tags.Add("<league name>" , mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()].mName);
		SocialManager.ShareOnFacebook(shareid, tags);
	}
	void Winner()
	{
		string shareid = "CHA_W";
		System.Collections.Generic.Dictionary<string, string> tags = new System.Collections.Generic.Dictionary<string, string>();
		tags.Add("<score>" , System.Math.Floor(mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()].Division.mOwnScore).ToString());
		tags.Add("<challenge name>" , mTemplate.Data.mName);
		// The winner share uses the first prize entry in place of a league name.
		tags.Add("<short prize text>",mTemplate.Data.mPrizes[0]);
		SocialManager.ShareOnFacebook(shareid, tags);
	}
	void TopScoreFinal()
	{
		string shareid = "CHA_TSF";
		System.Collections.Generic.Dictionary<string, string> tags = new System.Collections.Generic.Dictionary<string, string>();
		tags.Add("<score>" , System.Math.Floor(mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()].Division.mOwnScore).ToString());
		tags.Add("<challenge name>" , mTemplate.Data.mName);
		tags.Add("<league name>" , mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()].mName);
		SocialManager.ShareOnFacebook(shareid, tags);
	}
	void DidQualify()
	{
		string shareid = "CHA_DQ";
		System.Collections.Generic.Dictionary<string, string> tags = new System.Collections.Generic.Dictionary<string, string>();
		// The score comes from the previous round, the one the player qualified through, while the
		// league name comes from the current round. InputAction calls this only when the index is
		// above zero, so index minus one stays in range.
		tags.Add("<score>" , System.Math.Floor(mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()-1].Division.mOwnScore).ToString());
		tags.Add("<challenge name>" , mTemplate.Data.mName);
		tags.Add("<league name>" , mTemplate.Data.mRounds[mTemplate.FindCurrentLeague()].mName);
		SocialManager.ShareOnFacebook(shareid, tags);
	}
}
