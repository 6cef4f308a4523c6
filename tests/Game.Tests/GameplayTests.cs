/*
 * Drives whole runs of the game through GameRun.Play with command lists built from Moves, then
 * checks the printed output for the texts, screens and popups each case should show. The last two
 * tests instead call the score calculator and challenge data in-process. Practice, Shot and Goals
 * fix the timing so each swipe lands inside its arrow's window. Every challenge run must start
 * with SignUp before PlayChallenge. The cases cover goals and misses, paid retries, a score that
 * fails to send, aborting, and how form and league change scores.
 */
using System.Linq;
using Xunit;
using static Moves;

public class GameplayTests
{
	/// <summary>
	/// Prefix of every text line the score summary screen prints; the assertions append a field
	/// name and its value.
	/// </summary>
	const string Summary = "+ text: Menu/_09ScoreSummary/";
	/// <summary>
	/// Uses the same 7.0666667 s wait as PlayChallenge, so the first 0.1 s swipe of a practice also
	/// lets go about 0.6 s after its arrow shows.
	/// </summary>
	static readonly string[] Practice = { Ready, "tap Menu/_02MainMenu/Practice", "wait 7.0666667" };
	/// <summary>The swipes along the arrows of the five shots of a qualifying session.</summary>
	static readonly string[][] Goals = { new[] { Up, Up }, new[] { Left, Up }, new[] { Right, Up }, new[] { Up, Left }, new[] { Up, Right } };

	/// <summary>The swipes of one shot (the first 0.6 s after its arrow shows, each next one 0.67 s after its own), then the kick and cartoon.</summary>
	static string[] Shot(string[] swipes)
	{
		// The 3 s wait after the last swipe lets the kick and its cartoon finish before the next
		// command runs.
		return Join(swipes, "wait 3");
	}

	[Fact]
	public void PracticeHasNoRetryAnOffArrowSwipeMissesToTheSummaryAndAbortLeavesAtOnce()
	{
		// The first practice shot asks for Up, Left, Up, which is exactly what the goal test below
		// swipes. The leading Down is therefore off the arrow, and the shot is a miss.
		string output = GameRun.Play(Join(Practice, Shot(new[] { Down, Left, Up }), "tap ButtonAbortPlay"));
		Assert.Contains(Summary + "SubTitle = Practice", output);
		Assert.Contains(Summary + "Title = Nice try!", output);
		Assert.Contains("+ text: ShotIndicators/Ball0/Fail = miss", output);
		// Practice never opens the retry screen after a miss. Aborting it needs no confirmation
		// popup, unlike the challenge case further down.
		Assert.DoesNotContain("_08Retry", output);
		Assert.DoesNotContain("popup: Popups/ChoiceSmall", output);
		// Searching only after the Menu scene loads proves that the abort lands on the main menu
		// and not on an earlier screen.
		Assert.Contains("+ screen: _02MainMenu", output.Substring(output.IndexOf("+ scene: Menu")));
	}

	[Fact]
	public void SwipesAlongTheArrowsInTimeScoreAGoal()
	{
		string output = GameRun.Play(Join(Practice, Shot(new[] { Up, Left, Up }), "tap Menu/_09ScoreSummary/FinishCounting"));
		Assert.Contains("+ arrow: left", output);
		Assert.Contains(Summary + "Title = Goal!", output);
		Assert.Contains("+ text: ShotIndicators/Ball0/Goal = goal", output);
		Assert.Contains(Summary + "Power = 369", output);
		Assert.Contains(Summary + "Precision = 450", output);
		Assert.Contains(Summary + "Goal = 225", output);
		Assert.Contains("+ image: Avatar = Rookie", output);
		Assert.Contains("Audio plays Goal", output);
	}

	[Fact]
	public void TheSummaryCountsEachShotAndTheLastAddsTheFormBonusAndSubmitsTheScore()
	{
		// Four shots are each followed by NextShot, then the fifth is played without it. The
		// closing 4 s wait covers the last summary counting up and the score being submitted.
		string output = GameRun.Play(Join(SignUp(), PlayChallenge, Goals.Take(4).SelectMany(g => Join(Shot(g), NextShot)).ToArray(), Shot(Goals[4]), "wait 4"));
		Assert.Contains(Summary + "ButtonNextShot = Next shot", output);
		// Only checks that a hint line is printed; any text after the equals sign matches.
		Assert.Contains(Summary + "Hint/Text = ", output);
		Assert.Contains(Summary + "PreviousShots/Score = 1 855", output);
		Assert.Contains(Summary + "Title = Good game!", output);
		Assert.Contains(Summary + "FormBonus/Score = 185", output);
		Assert.Contains(Summary + "SupportPointsGained/Points = 45", output);
		Assert.Contains(Summary + "Total = 2 505", output);
		Assert.Contains(Summary + "ButtonToChallenges = Challenges", output);
		Assert.Contains("+ text: Popups/Toast/Title = Personal best!", output);
	}

	[Fact]
	public void AChallengeMissOffersAPaidRetryOrGivingUp()
	{
		// One goal, then the second shot is missed twice. The first miss is retried for credits,
		// the second is given up, and the run goes back through the challenges screen to the main
		// menu.
		string output = GameRun.Play(Join(SignUp(), PlayChallenge, Shot(Goals[0]), NextShot, Shot(new[] { Down, Up }), "tap Menu/_08Retry/Retry", "wait 2",
			Shot(new[] { Down, Up }), "tap Menu/_08Retry/GiveUp", "wait 4", "tap Menu/_09ScoreSummary/ButtonToChallenges", "tap Menu/_03Challenges/Back"));
		Assert.Contains("+ text: Menu/_08Retry/ChallengeTitle = Spring Cup", output);
		Assert.Contains("+ text: Menu/_08Retry/Retry/Cost = 59", output);
		Assert.Contains("+ text: Menu/_08Retry/ShotIndicators/Ball1/Fail = miss", output);
		// The second ball is marked current once for the first try and once more after the retry,
		// which makes exactly two such lines.
		Assert.Equal(2, output.Split('\n').Count(l => l == "+ text: ShotIndicators/Ball1/Current = now"));
		Assert.Contains(Summary + "Total = 501", output);
		// The 500 starting credits minus the one 59-credit retry leave 441.
		Assert.Contains("+ text: Menu/_02MainMenu/Credits = 441", output);
		// A second tap before the late answer buys no second retry.
		var (_, calls) = PlayWhereAnAnswerIsLate("BuyItems", Join(SignUp(), PlayChallenge, Shot(new[] { Down, Up }), "tap Menu/_08Retry/Retry", "tap Menu/_08Retry/Retry", "wait 4"));
		Assert.Equal(1, calls);
	}

	[Fact]
	public void RetryingWithTooFewCreditsOpensGetTokens()
	{
		var (email, token) = NewAccount();
		// Eight retry items at 59 each cost 472 of the 500 starting credits. That leaves 28, too
		// few for one more retry.
		Api("BuyItems", token, "\"Items\":[" + string.Join(",", Enumerable.Repeat("\"" + RetryItem + "\"", 8)) + "]");
		string output = GameRun.Play(Join(SignIn(email), PlayChallenge, Shot(new[] { Down, Up }), "tap Menu/_08Retry/Retry"));
		Assert.Contains("+ screen: _08Retry", output);
		Assert.Contains("+ popup: Popups/GetTokens", output);
		Assert.Contains("+ text: Popups/GetTokens/Credits = 28", output);
	}

	/// <summary>A goal, then a miss given up: the session ends and its score is sent.</summary>
	static readonly string[] GoalThenGiveUp = Join(PlayChallenge, Shot(Goals[0]), NextShot, Shot(new[] { Down, Up }));

	[Fact]
	public void AScoreNotSentAsksToRetryOrGiveUp()
	{
		// With the network off, the score sent on giving up fails and the popup asks what to do.
		// After the network is back on, B sends again and the personal best toast follows.
		string output = GameRun.Play(Join(SignUp(), GoalThenGiveUp, "net off", "tap Menu/_08Retry/GiveUp", "wait 4", "net on", "tap Popups/ChoiceSmall/B", "wait 2"));
		Assert.Contains("+ text: Popups/ChoiceSmall/Title = Score not sent", output);
		Assert.Contains("+ text: Popups/ChoiceSmall/Text = Please check your internet connection and try again.", output);
		Assert.Contains("+ text: Popups/Toast/Title = Personal best!", output);

		// Here only SubmitScore is answered by a server expecting another version, so the popup
		// asks for an update instead. A closes the popup, and no best is recorded.
		output = PlayWhereANewerVersionAnswers("SubmitScore", Join(SignUp(), GoalThenGiveUp, "tap Menu/_08Retry/GiveUp", "wait 4", "tap Popups/ChoiceSmall/A", "wait 2"));
		Assert.Contains("+ text: Popups/ChoiceSmall/Text = Your score could not be sent. Please update the game to the newest version.", output);
		Assert.Contains("- popup: Popups/ChoiceSmall", output);
		Assert.DoesNotContain("Personal best!", output);
	}

	[Fact]
	public void AbortAsksFirstInAChallengeAndTheBackKeyTwiceLeaves()
	{
		// key Escape 2 from the first shot leaves the challenge without a popup. The second
		// session is aborted twice: first kept going with A (after which show prints the state),
		// then left with B.
		string output = GameRun.Play(Join(SignUp(), PlayChallenge, "key Escape 2", "tap Menu/_02MainMenu/Play", "tap Menu/_03Challenges/Go", "tap Menu/_05SelectPlayer/Choose",
			"tap Menu/_06Boost/Play", "tap ButtonAbortPlay", "tap Popups/ChoiceSmall/A", "show", "tap ButtonAbortPlay", "tap Popups/ChoiceSmall/B"));
		// One Menu scene load for each way out: the back key and the confirmed abort.
		Assert.Equal(2, output.Split('\n').Count(l => l == "+ scene: Menu"));
		Assert.Contains("+ text: Popups/ChoiceSmall/Title = Quit the challenge?", output);
		// After A closes the popup, the state dump still shows the Gameplay scene.
		Assert.Contains("scene: Gameplay", output.Substring(output.IndexOf("- popup: Popups/ChoiceSmall")));
		Assert.Contains("+ screen: _02MainMenu", output.Substring(output.LastIndexOf("+ scene: Menu")));
	}

	[Fact]
	public void ShotsScoreTheirPartsOnlyWhenEverySwipeHitsWithPowerAndTheSessionAddsTheFormBonus()
	{
		// In-process setup: a prefs file of its own, a PlayerManager on a Menu object holding the
		// test roster, reset combos, then a session of three shots.
		Moves.FreshPrefs();
		new UnityEngine.GameObject("Menu").AddComponent<PlayerManager>().mPlayers = Scenes.Roster();
		ComboCalculator.Reset(false);
		LikeServerScoreCalculator.BeginSession(3, 0.5, 0);
		LikeServerScoreCalculator.BeginShot(0, 2);
		Assert.Equal(0.82f, LikeServerScoreCalculator.AddSwipe(0f, 0.6f, true), 3);
		LikeServerScoreCalculator.AddSwipe(0f, 0.7f, true);
		// The two hitting swipes give a shot of 464, split into power 164, precision 200 and goal
		// 100, which add up to 464.
		Assert.Equal(464, LikeServerScoreCalculator.EndShot(), 3);
		Assert.Equal(new[] { 164.0, 200.0, 100.0 }, new[] { LikeServerScoreCalculator.GetPowerScore(), LikeServerScoreCalculator.GetPrecisionScore(), LikeServerScoreCalculator.GetGoalScore() }.Select(v => System.Math.Round(v, 3)));
		LikeServerScoreCalculator.BeginShot(1, 2);
		// The first swipe is 90 degrees off the arrow and rates Oops. The whole shot then scores
		// 0, even though the second swipe hits.
		LikeServerScoreCalculator.AddSwipe(90f, 0.6f, true);
		LikeServerScoreCalculator.AddSwipe(0f, 0.6f, true);
		Assert.Equal(0, LikeServerScoreCalculator.EndShot());
		Assert.Equal(ResultRating.Oops, LikeServerScoreCalculator.GetResult().mShots[1].mRatings[0]);
		LikeServerScoreCalculator.BeginShot(2, 2);
		// Both swipes follow the arrow but have no power (0.3 s, false), so the shot scores 0 and
		// so does its power part.
		LikeServerScoreCalculator.AddSwipe(0f, 0.3f, false);
		LikeServerScoreCalculator.AddSwipe(0f, 0.3f, false);
		Assert.Equal(0, LikeServerScoreCalculator.EndShot());
		Assert.Equal(0, LikeServerScoreCalculator.GetPowerScore());
		// Only the first shot scored, so the session is 464 plus a form bonus of a tenth of that
		// (46.4), giving 510.4.
		Assert.Equal(464 * 1.1, LikeServerScoreCalculator.EndSession(), 3);
		Assert.Equal(46.4, LikeServerScoreCalculator.GetFormBonus(), 3);
		Assert.Equal(new[] { 464.0, 0, 0 }, LikeServerScoreCalculator.GetShotScores().Select(v => System.Math.Round(v, 3)));
		Assert.Equal(5, LikeServerScoreCalculator.GetGainedSupporterPoints());
		// A practice after a challenge: the form the challenge left adds no bonus.
		WebServiceParameters.Form = 0.5;
		GameLogic.Initialize(string.Empty, ChallengeDataHandler.GetDefaultData(), PlayerManager.CurrentPlayer);
		LikeServerScoreCalculator.BeginShot(0, 1);
		LikeServerScoreCalculator.AddSwipe(0f, 0.6f, true);
		Assert.Equal(LikeServerScoreCalculator.EndShot(), LikeServerScoreCalculator.EndSession());
	}

	[Fact]
	public void LaterLeaguesAskMoreSwipesAShotAndScoreMore()
	{
		// Counts the swipes of all shots for each of the four leagues.
		int[] swipes = Enumerable.Range(0, 4).Select(l => ChallengeDataHandler.GetData((League)l).mShots.Sum(shot => shot.mDirections.Length)).ToArray();
		// The sorted distinct list equals the original only if each league asks for strictly more
		// swipes than the one before it.
		Assert.Equal(swipes.OrderBy(n => n).Distinct(), swipes);
		Assert.Equal(3, ChallengeDataHandler.GetData(League.Final).mRoundNumber);
		Assert.Equal(5, ChallengeDataHandler.GetDefaultData().mShots.Length);
		// The default data asks for as many swipes as the first league.
		Assert.Equal(swipes[0], ChallengeDataHandler.GetDefaultData().mShots.Sum(shot => shot.mDirections.Length));
		Moves.FreshPrefs();
		new UnityEngine.GameObject("Menu").AddComponent<PlayerManager>().mPlayers = Scenes.Roster();
		LikeServerScoreCalculator.BeginSession(1, 0, 2);
		LikeServerScoreCalculator.BeginShot(0, 1);
		LikeServerScoreCalculator.AddSwipe(0f, 0.6f, true);
		// The expected 232 × 2 means the score doubles here, with 2 as the third BeginSession
		// argument.
		Assert.Equal(232 * 2, LikeServerScoreCalculator.EndShot(), 3);
	}
}
