// Example program: the Gameplay scene as the editor would have built it: the cameras, GameLogic with its
// cartoons (each starts its sound through SFXArray), the initiation animation (its event reaches
// GameLogic.StartSetNow through StartSetProxy), the tutorial, the shot indicator balls and the music; the
// arrows, power bar, ball, pitch, kicker, swipe and timing feedback; the abort button; and the Menu with the
// retry (_08Retry) and score summary (_09ScoreSummary) screens; the popups as in the Menu scene. The
// persistent managers come from the Menu scene.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Objects are made in a fixed order, and some steps rely on it: the cartoon names are set
	/// before their clips are made, and the Menu object with its screens comes after the popups.
	/// </summary>
	static void BuildGameplayScene()
	{
		Add<CameraController>(null, "MainCamera").gameObject.AddComponent<Camera>();
		GameLogic logic = Add<GameLogic>(null, "GameLogic");
		// These names have to be set before the Anim call below, because the goal and fail clips
		// are made from whatever mGoalCartoon and mFailCartoon hold at that moment; mStartCartoon
		// is not set here and keeps its existing value.
		logic.mGoalCartoon = "GoalCartoon";
		logic.mFailCartoon = "FailCartoon";
		logic.mGUICam = Add<Camera>(null, "GUICamera");
		logic.mCartoonPlayer = Add<CartoonPlayer>(null, "CartoonPlayer");
		// Anim makes the start clip the default one. Sounding puts a PlaySFX event at time 0 of
		// each clip, carrying that sound's index in SoundNames: Whistle gives 4, Goal 6 and Miss
		// 7.
		logic.mCartoonPlayer.mAnimation = GameplayParts.Anim(logic.mCartoonPlayer.gameObject, GameplayParts.Sounding(Clip(logic.mStartCartoon, 1.5f), "Whistle"),
			GameplayParts.Sounding(Clip(logic.mGoalCartoon, 2f), "Goal"), GameplayParts.Sounding(Clip(logic.mFailCartoon, 2f), "Miss"));
		// There is one SoundEffect per SoundNames entry, in the same order, so the intParameter of
		// each PlaySFX event selects the matching effect; for example index 6 is the Goal effect.
		logic.mCartoonPlayer.gameObject.AddComponent<SFXArray>().mSFXs = System.Array.ConvertAll(SoundNames, n => Sfx(logic.mCartoonPlayer.gameObject, n));
		GameObject initiation = Obj("Initiation", null);
		// The proxy sits on the same object as the initiation Animation because animation events
		// go to components on that object, not to GameLogic.
		initiation.AddComponent<StartSetProxy>();
		logic.mInitiation = GameplayParts.Anim(initiation, Clip(logic.mInitiationAnimName, 1f, "StartSetNow"));
		logic.mTutorial = GameplayParts.Tutorial();
		logic.mIndicators = GameplayParts.Balls(Obj("ShotIndicators", null));
		logic.mMusicManager = Add<StartMusic>(null, "Music");
		// The gameplay music has two tracks to choose from, with fade-in speed 0.5 and fade-out
		// speed 1.
		logic.mMusicManager.MusicTrack = new string[] { "Music/Gameplay1", "Music/Gameplay2" };
		logic.mMusicManager.Volume = 1f;
		logic.mMusicManager.FadeSpeed = 0.5f;
		logic.mMusicManager.FadeOutSpeed = 1f;

		ArrowHandler arrows = Add<ArrowHandler>(null, "ArrowHandler");
		// While this child is active, ExampleGame.Snapshot turns its rotation into one of eight
		// directions, so the arrow's angle is what gets reported.
		arrows.mArrow = Text(arrows.gameObject, "Arrow", "arrow").gameObject;
		PowerBar power = Add<PowerBar>(null, "PowerBar");
		power.mBar = power.gameObject.AddComponent<UIProgressBar>();
		power.mBar.width = 300f;
		power.mTargetIndicator = Obj("Target", power.gameObject);
		FootballHandler ball = Add<FootballHandler>(null, "Football");
		// The football gets a single kick clip, made from the handler's own mKickAnimName and
		// lasting 0.8.
		ball.mAnimation = GameplayParts.Anim(ball.gameObject, Clip(ball.mKickAnimName, 0.8f));
		GameplayBackground background = Add<GameplayBackground>(null, "GameplayBackground");
		ScrollObject pitch = Add<ScrollObject>(background.gameObject, "Pitch");
		pitch.mBotPosition = Obj("PitchBottom", background.gameObject).transform;
		// The pitch's bottom reference point sits 10 units below the origin.
		pitch.mBotPosition.position = new Vector3(0f, -10f, 0f);
		// The pitch is the only object the background scrolls.
		background.mScrollObjects = new ScrollObject[] { pitch };
		AvatarHandler avatar = Add<AvatarHandler>(null, "Avatar");
		// Snapshot lists this renderer as an image only while it is enabled and its material has a
		// main texture.
		avatar.mRenderer = avatar.gameObject.AddComponent<MeshRenderer>();

		SwipeFeedbackHandler swipe = Add<SwipeFeedbackHandler>(null, "SwipeFeedback");
		swipe.mTrail = swipe.gameObject.AddComponent<TrailRenderer>();
		swipe.mTrail.time = 0.3f;
		swipe.mParticles = Add<ParticleSystem>(swipe.gameObject, "Sparks");
		swipe.mSpeedBoomParticles = Add<ParticleSystem>(swipe.gameObject, "SpeedBoomSparks");
		// The swipe start plays Kick and the speed boom plays Whistle; Sfx looks up both names in
		// SoundNames.
		swipe.mSwipeStart = Sfx(swipe.gameObject, "Kick");
		swipe.mSpeedBoom = Sfx(swipe.gameObject, "Whistle");
		// A speed boom shakes with force 0.3 for 0.5.
		swipe.mBoomShakeForce = 0.3f;
		swipe.mBoomShakeTime = 0.5f;
		TimingFeedback timing = Add<TimingFeedback>(null, "TimingFeedback");
		timing.gameObject.AddComponent<BTButton>();
		// Pulse rises from 0 to 1 at the halfway point and falls back to 0 at 1.
		timing.mScaleSpeed = GameplayParts.Pulse();
		timing.mBlinkColor = Color.yellow;
		// The abort button takes the player back to the Menu level and opens the main menu screen
		// there.
		GameplayParts.Abort(null, "ButtonAbortPlay", "Quit", MainMenuID);
		// BuildPopups also runs for the Menu scene. Here it makes a new Popups root and reassigns
		// PopupRoot, Templates and WrongVersionPopup to this scene's objects.
		BuildPopups();

		// The retry and score summary screens are direct children of this Menu object, so Snapshot
		// prints whichever of them is active as a screen line. Both start inactive.
		GameObject menu = Obj("Menu", null);
		menu.AddComponent<MenuManager>();
		GameplayParts.RetryScreen(Obj("_08Retry", menu));
		GameplayParts.SummaryScreen(Obj("_09ScoreSummary", menu));
	}

	static class GameplayParts
	{
		/// <summary>
		/// Every indicator row gets this many balls: the gameplay row, the retry row and the
		/// summary row.
		/// </summary>
		const int ShotBalls = 5; //< the most shots a session has (ChallengeDataHandler)

		/// <summary>
		/// The first clip becomes the default, and each clip is registered under its own name so it
		/// can be played by name. An empty clips array throws at clips[0].
		/// </summary>
		public static Animation Anim(GameObject go, params AnimationClip[] clips)
		{
			Animation animation = go.AddComponent<Animation>();
			animation.clip = clips[0];
			foreach(AnimationClip clip in clips)
				animation.AddClip(clip, clip.name);
			return animation;
		}

		/// <summary>
		/// The clip, with an event at its start that has SFXArray play that sound (its index in SoundNames).
		/// </summary>
		public static AnimationClip Sounding(AnimationClip clip, string sound)
		{
			// A sound that is not in SoundNames gives IndexOf -1, and -1 becomes the event's
			// parameter.
			clip.AddEvent(new AnimationEvent { time = 0f, functionName = "PlaySFX", intParameter = System.Array.IndexOf(SoundNames, sound) });
			return clip;
		}

		public static AnimationCurve Pulse()
		{
			// The timing feedback and the tutorial bar both use this curve for their scale speed.
			return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		}

		/// <summary>
		/// One ball a shot, each with its four state objects.
		/// </summary>
		public static ShotIndicatorBall[] Balls(GameObject parent)
		{
			// Each ball gets four state children (goal, fail, current and remaining) and starts in
			// the REMAIN state, whose child holds a dash.
			ShotIndicatorBall[] balls = new ShotIndicatorBall[ShotBalls];
			for(int i = 0; i < balls.Length; i++)
			{
				ShotIndicatorBall ball = balls[i] = Add<ShotIndicatorBall>(parent, "Ball" + i);
				ball.mGOAL = Text(ball.gameObject, "Goal", "goal").gameObject;
				ball.mFAIL = Text(ball.gameObject, "Fail", "miss").gameObject;
				ball.mCURRENT = Text(ball.gameObject, "Current", "now").gameObject;
				ball.mREMAIN = Text(ball.gameObject, "Remain", "-").gameObject;
				ball.Change(ScoreSummaryManager.ShotIndicator.REMAIN);
			}
			return balls;
		}

		/// <summary>
		/// The league's marker: one child a league, Qualifying to Final.
		/// </summary>
		public static IndicateIndex Leagues(GameObject parent)
		{
			// Children are added in league order, so child 0 is Qualifying and child 3 is Final.
			// This matches mLeague 0 to 3 on the challenge card's league buttons.
			IndicateIndex leagues = Add<IndicateIndex>(parent, "League");
			foreach(string league in new string[] { "Qualifying", "QuarterFinal", "SemiFinal", "Final" })
				Text(leagues.gameObject, league, league);
			return leagues;
		}

		/// <summary>
		/// Leaves the session for that menu screen, asking first in a challenge.
		/// </summary>
		public static GameObject Abort(GameObject parent, string name, string label, string screen)
		{
			// The confirmation popup is positioned at the button's own transform.
			ButtonAbortPlay abort = Btn<ButtonAbortPlay>(parent, name, label);
			abort.mLevel = "Menu";
			abort.mMenuScreenOnLoad = screen;
			abort.mPopupPos = abort.transform;
			// The four strings have the same key form as the other requests that set UseTags; they
			// are not shown as written.
			abort.mRequest = new ChoicePopups.ChoicePopupRequest { Title = "POPUP_ABORT_TITLE", Text = "POPUP_ABORT_DESC",
				A_ButtonText = "POPUP_ABORT_BUTTON_A", B_ButtonText = "POPUP_ABORT_BUTTON_B", UseTags = true };
			return abort.gameObject;
		}

		/// <summary>
		/// Back to the Menu scene, showing that screen there.
		/// </summary>
		public static GameObject Forward(GameObject parent, string name, string label, string screen)
		{
			// The button carries two components: ButtonSwitchScreen records the screen to open
			// after the next load, and ButtonLoadLevel loads Menu.
			ButtonSwitchScreen onLoad = Btn<ButtonSwitchScreen>(parent, name, label);
			onLoad.mScreenID = screen;
			onLoad.mOnNextLoad = true;
			onLoad.gameObject.AddComponent<ButtonLoadLevel>().mLevel = "Menu";
			return onLoad.gameObject;
		}

		/// <summary>
		/// Counts one of the four score lines after the other from 0 to 1.
		/// </summary>
		public static AnimationClip CountClip(string name, float step)
		{
			// The clip lasts four steps, and line i counts from 0 to 1 during step i. With step
			// 0.75, power counts from 0 to 0.75, precision from 0.75 to 1.5, goal from 1.5 to 2.25
			// and total from 2.25 to 3.
			AnimationClip clip = Clip(name, 4f * step);
			string[] fields = { "powerScoreAnim", "precisionScoreAnim", "goalScoreAnim", "totalScoreAnim" };
			for(int i = 0; i < fields.Length; i++)
				clip.SetCurve("", typeof(ScoreSummaryManager), fields[i], AnimationCurve.Linear(i * step, 0f, (i + 1) * step, 1f));
			return clip;
		}

		public static GameplayTutorial Tutorial()
		{
			GameplayTutorial tutorial = Add<GameplayTutorial>(null, "GameplayTutorial");
			GameObject root = tutorial.mTutorialRoot = Obj("TutorialRoot", tutorial.gameObject);
			Text(root, "Text", "Swipe along each arrow as it shows, in time");
			// The swipes shown fill the bar to its target: 15 steps of mIncreasePerCall.
			AnimationClip clip = Clip(tutorial.mAnimName, 5f);
			// The events fire every 0.3, from 0.3 to 4.5, so all 15 land inside the 5-long clip.
			for(int i = 1; i <= 15; i++)
				clip.AddEvent(new AnimationEvent { time = 0.3f * i, functionName = "IncreaseBar" });
			// The animation sits on the root so that its IncreaseBar events reach the
			// TutorialPowerBarProxy there, which holds the bar.
			tutorial.mAnimation = Anim(root, clip);
			TutorialPowerBar bar = Add<TutorialPowerBar>(root, "TutorialPowerBar");
			root.AddComponent<TutorialPowerBarProxy>().mTutorialPowerBar = bar;
			bar.mBar = Add<UIProgressBar>(bar.gameObject, "Bar");
			bar.mTargetIndicator = Add<MeshRenderer>(bar.gameObject, "Target").gameObject;
			bar.mNotGoalIndicator = Add<MeshRenderer>(bar.gameObject, "NotGoal");
			bar.mGoalIndicator = Add<MeshRenderer>(bar.gameObject, "Goal");
			bar.mScaleSpeed = Pulse();
			bar.mScaleTime = 0.5f;
			bar.mFireModeSFX = Sfx(bar.gameObject, "Whistle");
			bar.mParticleEffect = Add<ParticleSystem>(bar.gameObject, "Particles");
			// The tutorial root starts hidden, and something has to switch it on before the
			// tutorial shows.
			root.SetActive(false);
			return tutorial;
		}

		public static void RetryScreen(GameObject screen)
		{
			RetryController retry = screen.AddComponent<RetryController>();
			// The title and both cost texts start empty.
			retry.mChallengeTitle = Text(screen, "ChallengeTitle", "");
			retry.mShotIndicators = Balls(Obj("ShotIndicators", screen));
			retry.mLeagueIndicator = Leagues(screen);
			retry.mCost0 = Text(screen, "Cost", "");
			// The second cost text is a child of the Retry button, which calls
			// RetryController.Retry when tapped; the GiveUp button calls GiveUp in the same way.
			retry.mCost1 = Text(Call(screen, "Retry", retry, "Retry").gameObject, "Cost", "");
			Call(screen, "GiveUp", retry, "GiveUp");
			screen.SetActive(false);
		}

		public static void SummaryScreen(GameObject screen)
		{
			ScoreSummaryManager summary = screen.AddComponent<ScoreSummaryManager>();
			// These four are text keys, not shown strings.
			summary.GOOD_GAME = "SCORE_SUMMARY_GOOD_GAME";
			summary.GOAL = "SCORE_SUMMARY_GOAL";
			summary.NICE_TRY = "SCORE_SUMMARY_NICE_TRY";
			summary.PRACTICE = "SCORE_SUMMARY_PRACTICE";
			summary.mTitle = Text(screen, "Title", "");
			summary.mSubTitle = Text(screen, "SubTitle", "");
			summary.mSupportPointsGainedObject = Obj("SupportPointsGained", screen);
			summary.mSupportPointsText = Text(summary.mSupportPointsGainedObject, "Points", "");
			summary.mPlayChallengeObject = Text(screen, "PlayChallenge", "Play a challenge to win prizes").gameObject;
			summary.mDoCombos = Text(screen, "DoCombos", "Do combos to earn supporter points").gameObject;
			summary.mLeagueIndicator = Leagues(screen);
			summary.mShotIndicators = Balls(Obj("ShotIndicators", screen));
			summary.mPreviousShotsObject = Obj("PreviousShots", screen);
			summary.mPreviousShotsScore = Text(summary.mPreviousShotsObject, "Score", "");
			summary.mPowerScore = Text(screen, "Power", "");
			summary.mPrecisionScore = Text(screen, "Precision", "");
			summary.mGoalScore = Text(screen, "Goal", "");
			summary.mFormBonusObject = Obj("FormBonus", screen);
			summary.mFormBonusScore = Text(summary.mFormBonusObject, "Score", "");
			summary.mTotalScore = Text(screen, "Total", "");
			// Both cancel buttons go through the abort confirmation; one returns to the challenge
			// list and the other to the main menu.
			summary.mCancelToSelectChallenge = Abort(screen, "ButtonCancelToChallenges", "Quit", ChallengesID);
			summary.mCancelToMainMenu = Abort(screen, "ButtonCancelToMainMenu", "Quit", MainMenuID);
			ButtonNextShot next = Btn<ButtonNextShot>(screen, "ButtonNextShot", "Next shot");
			// The next-shot button also carries a ButtonSwitchScreen with mShowNoMenu set.
			next.gameObject.AddComponent<ButtonSwitchScreen>().mShowNoMenu = true;
			summary.mForwardToNextShot = next.gameObject;
			// Unlike the cancel buttons, these leave without asking: they record the screen for
			// the next load and then load Menu.
			summary.mForwardToSelectChallenge = Forward(screen, "ButtonToChallenges", "Challenges", ChallengesID);
			summary.mForwardToMainMenu = Forward(screen, "ButtonToMainMenu", "Main menu", MainMenuID);
			ButtonShareToFacebookScoreSummary share = Btn<ButtonShareToFacebookScoreSummary>(screen, "ButtonShareToFacebookScoreSummary", "Share");
			share.mManager = summary;
			summary.mShareToFacebook = share.gameObject;
			// ScoreAnim (length 3, and the default) and FailAnim (length 1) both drive the same
			// four count fields.
			summary.mScoreAnim = Anim(screen, CountClip("ScoreAnim", 0.75f), CountClip("FailAnim", 0.25f));
			// Tapping this button calls FinishCounting on the summary manager.
			summary.mFinishCountingButton = Call(screen, "FinishCounting", summary, "FinishCounting").gameObject;
			// The counting uses the Count sound, index 8 in SoundNames.
			summary.mScoreCount = Sfx(screen, "Count");
			HintController hint = Add<HintController>(screen, "Hint");
			hint.mHintText = Text(hint.gameObject, "Text", "");
			screen.SetActive(false);
		}
	}
}
