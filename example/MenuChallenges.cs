// Example program: the Menu scene's challenge, hall-of-fame, player and boost screens (children of the
// Menu object, named by the ids in MenuScene.cs) as the editor would have built them. The card and dot
// templates lie in the inactive Templates holder, as prefabs do: their copies are active.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// This must run after the core Menu build, which sets Templates (through BuildPopups),
	/// MenuRoot and Updater. If Updater were still null, the assignment below would throw.
	/// </summary>
	static void BuildMenuChallenges()
	{
		// One dot template serves both challenge pages and the player page.
		GameObject dot = Btn<ButtonMakeScrollListScrollToItem>(Templates, "Dot", "o").gameObject;
		ChallengeTemplate card = ChallengeCard();
		// The live challenge manager comes first and the hall-of-fame manager second. This
		// replaces the empty array that the core build assigned.
		Updater.mManagers = new[] { ChallengePage(ChallengesID, false, card, dot), ChallengePage(HallOfFameID, true, card, dot) };
		PlayerPage(dot);
		BoostPage();
	}

	/// <summary>
	/// A part that the code switches on and off; the label stands in for its art.
	/// </summary>
	static GameObject Part(GameObject parent, string name, string label = null)
	{
		// Without a label the part gets no SpriteText and has no text of its own; with one, the
		// label is its only text.
		GameObject part = Obj(name, parent);
		if(label != null)
			part.AddComponent<SpriteText>().Text = label;
		return part;
	}

	/// <summary>
	/// The row of cards of a select screen's manager (the challenge and player managers name these
	/// fields alike): the list, the marker whose nearest card counts as selected, the dots and the
	/// arrows on both sides (with the scroll script T).
	/// </summary>
	static UIScrollList Row<T>(MonoBehaviour manager, GameObject dot, out Transform marker) where T : ButtonAction
	{
		// Every setting goes through Set by field name, so Row works for any manager with public
		// fields of these names and types. Both SelectChallengeManager and SelectPlayerManager use
		// it.
		GameObject screen = manager.gameObject;
		UIScrollList list = Add<UIScrollList>(screen, "List");
		// The out marker is assigned before Row returns, so callers can pass their manager's own
		// field and have it filled directly.
		marker = Obj("Selected", screen).transform;
		Set(manager, "mDotCenter", Obj("Dots", screen).transform);
		Set(manager, "mDotTemplate", dot);
		// The dots are one unit apart along x, and the selected dot grows to scale 1.5 at speed 4.
		Set(manager, "mDotPosDiff", Vector3.right);
		Set(manager, "mSelectedDotScale", 1.5f);
		Set(manager, "mSelectedDotScaleSpeed", 4f);
		for(int i = 0; i < 2; i++)
		{
			T arrow = Btn<T>(screen, i == 0 ? "Left" : "Right", i == 0 ? "<" : ">");
			// i * 2 - 1 gives -1 for Left and +1 for Right.
			Set(arrow, "mDir", i * 2 - 1);
			Set(arrow, "mManager", manager);
			// The links run both ways: each arrow holds the manager, and the manager holds both
			// arrow objects.
			Set(manager, i == 0 ? "mLeftArrow" : "mRightArrow", arrow.gameObject);
		}
		return list;
	}

	static void Set(object target, string field, object value)
	{
		// GetField without binding flags finds only public fields. An unknown name gives null,
		// which makes SetValue throw a NullReferenceException; a value of the wrong type makes
		// SetValue throw an ArgumentException.
		target.GetType().GetField(field).SetValue(target, value);
	}

	static ChallengeTemplate ChallengeCard()
	{
		// The card is a list item kept in the hidden Templates holder.
		GameObject go = Item(Templates, "ChallengeCard").gameObject;
		ChallengeTemplate card = go.AddComponent<ChallengeTemplate>();
		// Each key names a ChallengeTemplate field, which receives the key with the prefix; for
		// example ENDS_IN gets "SELECT_CHALLENGE_ENDS_IN". A key with no matching field makes
		// GetField return null and the call throw.
		foreach(string key in new[] { "ENDS", "ENDS_IN", "ENDED", "DIVISION", "FINAL_RESULT", "USERS_QUALIFY", "USERS_QUALIFIED", "LEAGUE_STARTS", "LEAGUE_STARTS_IN", "LEAGUE_ENDS", "LEAGUE_ENDS_IN", "PLAY_TO_COMPETE" })
			typeof(ChallengeTemplate).GetField(key).SetValue(card, "SELECT_CHALLENGE_" + key);
		// These three values do not follow the prefix-plus-field-name pattern, so they are set one
		// by one.
		card.CUR_STAN_DIV = "SELECT_CHALLENGE_CURRENT_STANDING_DIVISION";
		card.CUR_STAN_FIN = "SELECT_CHALLENGE_CURRENT_STANDING_FINAL";
		card.NOT_PARTICIPATE = "SELECT_CHALLENGE_NOT_PARTICIPATING";
		card.mChallengeTitle = Text(go, "Title", "");
		card.mPrizeIntro = Text(go, "PrizeIntro", "");
		card.mShortPrize = Text(go, "ShortPrize", "");
		// There are four leagues, indexed 0 to 3 in the same order as Leagues in GameplayScene.cs.
		// Each ButtonMarkLeague stores its index and the card it belongs to.
		card.mLeagueButtons = new LeagueButton[4];
		for(int i = 0; i < 4; i++)
		{
			LeagueButton league = card.mLeagueButtons[i] = new LeagueButton();
			league.mRootObject = Obj("League" + i, go);
			league.mGrayButton = Part(league.mRootObject, "Gray", "[not started]");
			ButtonMarkLeague mark = Btn<ButtonMarkLeague>(league.mRootObject, "Button", "");
			mark.mChallenge = card;
			mark.mLeague = i;
			league.mLeagueButton = mark.gameObject;
			league.mLeagueConnector = Part(league.mRootObject, "Connector", "[selected]");
			league.mLeagueQualify = Part(league.mRootObject, "Qualify", "[qualified]");
			league.mLeagueTitle = Text(league.mRootObject, "Title", "");
			league.mLeagueDate = Text(league.mRootObject, "Date", "");
		}
		card.mDVHdivision = Text(go, "Division", "");
		card.mTopScoreObject = Part(go, "TopScore");
		card.mTopScore = Text(card.mTopScoreObject, "Score", "");
		card.mTopScoreName = Text(card.mTopScoreObject, "Name", "");
		card.mLowQualObject = Part(go, "LowestQualifying");
		card.mLowQual = Text(card.mLowQualObject, "Score", "");
		card.mLowQualName = Text(card.mLowQualObject, "Name", "");
		card.mYouWinMessageObject = Part(go, "YouWin", "You win!");
		card.mBestScoreObject = Part(go, "BestScore");
		card.mBestScore = Text(card.mBestScoreObject, "Score", "");
		card.mBestScoreName = Text(card.mBestScoreObject, "Name", "");
		card.mBestScoreSlider = Add<UISlider>(card.mBestScoreObject, "Slider");
		card.mBestScorePercentage = Text(card.mBestScoreObject, "Percentage", "");
		ButtonShareToFacebookChallenge share = Btn<ButtonShareToFacebookChallenge>(go, "Share");
		share.mTemplate = card;
		card.mShareButton = share.gameObject;
		// The share button starts inactive on the template.
		card.mShareButton.SetActive(false);
		card.mOtherMessageObject = Part(go, "OtherMessage");
		card.mOtherMessage = Text(card.mOtherMessageObject, "Text", "");
		// The Rules and Prize buttons call ViewRules and ViewPrize on the card itself.
		card.mRulesButton = Call(go, "Rules", card, "ViewRules");
		card.mPrizeButton = Call(go, "Prize", card, "ViewPrize");
		card.mSTAMPCurrentlyQualified = Part(go, "StampCurrentlyQualified", "[currently qualified]");
		card.mSTAMPCurrentTopScore = Part(go, "StampCurrentTopScore", "[current top score]");
		card.mSTAMPQualified = Part(go, "StampQualified", "[qualified]");
		card.mSTAMPWinner = Part(go, "StampWinner", "[winner]");
		card.mLockedSymbol = Part(go, "Locked", "[locked]");
		return card;
	}

	static SelectChallengeManager ChallengePage(string id, bool hallOfFame, ChallengeTemplate card, GameObject dot)
	{
		// Page names the screen object by its id and, for any id other than _01Splash, leaves it
		// inactive.
		GameObject screen = Page(id);
		SelectChallengeManager manager = screen.AddComponent<SelectChallengeManager>();
		manager.beHallOfFame = hallOfFame;
		manager.mChallengeTemplate = card;
		// The out argument fills mChallengeNearestThisIsSelected directly with the marker that Row
		// makes.
		manager.mChallengeList = Row<ButtonScrollChallenges>(manager, dot, out manager.mChallengeNearestThisIsSelected);
		Go(screen, "Back", MainMenuID);
		// The cross button opens the other page, with the online check on and a forced challenge
		// update; Go gives it _01Splash as its offline screen.
		Go(screen, hallOfFame ? "Live" : "HallOfFame", hallOfFame ? ChallengesID : HallOfFameID, true).mForceChallengesUpdate = true;
		// The hall-of-fame page returns here with only its no-challenges text, so it gets no Go,
		// unlock, help or scroll-position indicator.
		if(hallOfFame)
		{
			manager.NoHofChallangesText = Text(screen, "NoChallenges", "No challenge has ended yet").transform;
			return manager;
		}
		// Go leads on to player selection and also receives the sign-up screen id and the
		// wrong-version popup.
		ButtonSelectChallenge select = Btn<ButtonSelectChallenge>(screen, "Go");
		select.mManager = manager;
		select.mSwitchToScreenID = SelectPlayerID;
		select.mSignUpID = SignUpID;
		select.mWrongVersionPopup = WrongVersionPopup;
		// The Go button has exactly one renderer in mRenderers: the MeshRenderer on its own
		// object.
		select.mRenderers = new[] { select.gameObject.AddComponent<MeshRenderer>() };
		manager.mGoButton = select.gameObject;
		ButtonBuyChallenge buy = Btn<ButtonBuyChallenge>(screen, "Unlock");
		buy.mManager = manager;
		manager.mBuyButton = buy.gameObject;
		manager.mBuyCost = Text(screen, "UnlockCost", "");
		manager.mNoBuyButton = Part(screen, "NoUnlock", "Cannot unlock yet");
		manager.mNoBuyCost = Text(screen, "NoUnlockCost", "");
		// Both cost texts also get a MeshRenderer on their own objects.
		manager.mBuyCost.gameObject.AddComponent<MeshRenderer>();
		manager.mNoBuyCost.gameObject.AddComponent<MeshRenderer>();
		manager.mAddTokensButton = Btn<ButtonShowGetTokens>(screen, "AddTokens", "+").gameObject;
		manager.mUnlockChallengeSFX = Sfx(screen, "Unlock");
		// Help uses the full-size scroll popup, because the request does not set Small.
		Btn<ButtonViewTextScrollPopup>(screen, "Help", "?").mRequest = new TextScrollPopups.ScrollTextPopupRequest { Title = "Challenges", ReturnButtonText = "OK",
			Text = "Each challenge has four leagues: qualifying, quarter final, semi final and final.\nThe best scores of each league go on to the next one; the best in the final wins the prize." };
		// The indicator moves between x = -2 and x = 2 at height y = -6.
		ScrollPositionIndicator indicator = screen.AddComponent<ScrollPositionIndicator>();
		indicator.mList = manager.mChallengeList;
		indicator.mIndicatorGraphics = Add<MeshRenderer>(screen, "Indicator");
		indicator.mIndicator = indicator.mIndicatorGraphics.transform;
		indicator.mTop = Obj("IndicatorStart", screen).transform;
		indicator.mBot = Obj("IndicatorEnd", screen).transform;
		indicator.mTop.position = new Vector3(-2f, -6f, 0f);
		indicator.mBot.position = new Vector3(2f, -6f, 0f);
		return manager;
	}

	static void PlayerPage(GameObject dot)
	{
		// The player card template also lies under Templates, like the challenge card.
		GameObject go = Item(Templates, "PlayerCard").gameObject;
		PlayerTemplate card = go.AddComponent<PlayerTemplate>();
		card.mPlayerName = Text(go, "Name", "");
		card.mPlayerDescription = Text(go, "Description", "");
		card.mPlayerPortait = Add<MeshRenderer>(go, "Portrait");
		card.mUnlockProgressObject = Part(go, "UnlockProgress");
		card.mUnlockSlider = Add<UISlider>(card.mUnlockProgressObject, "Slider");
		card.mUnlockProgressText = Text(card.mUnlockProgressObject, "Points", "");
		card.mUnlockTextsObject = Part(go, "UnlockTexts", "Points to unlock:");
		card.mUnlockRequirementsObject = Part(go, "UnlockRequirements", "Unlock first:");
		card.mUnlockRequirementsText = Text(card.mUnlockRequirementsObject, "Player", "");
		card.mPowerBar = Add<UISlider>(go, "PowerBar");
		card.mPrecisionBar = Add<UISlider>(go, "PrecisionBar");
		card.mSTAMPLocked = Part(go, "StampLocked", "[locked]");
		card.mSTAMPReady = Part(go, "StampReady", "[ready]");

		GameObject screen = Page(SelectPlayerID);
		SelectPlayerManager manager = screen.AddComponent<SelectPlayerManager>();
		manager.mPlayerTemplate = card;
		// The player page uses the same Row as the challenge pages, with ButtonScrollPlayers on
		// the arrows.
		manager.mPlayerList = Row<ButtonScrollPlayers>(manager, dot, out manager.mPlayerNearestThisIsSelected);
		Go(screen, "Back", ChallengesID);
		ButtonSelectPlayer select = Btn<ButtonSelectPlayer>(screen, "Choose");
		select.mManager = manager;
		// Choose leads on to the boost screen.
		select.mSwitchToScreenID = BoostID;
		manager.mForwardObject = select.gameObject;
		ButtonBuyPlayer buy = Btn<ButtonBuyPlayer>(screen, "Buy");
		buy.mManager = manager;
		manager.mBuyObject = buy.gameObject;
		manager.mBuyCost = Text(manager.mBuyObject, "Cost", "");
		manager.mNoBuyObject = Part(screen, "NoBuy", "Locked");
		manager.mNoBuyCost = Text(manager.mNoBuyObject, "Cost", "");
	}

	static BoostPlayerButton Boost(GameObject screen, string name, out SpriteText cost)
	{
		// BoostPlayerButton is created with new, as a plain object that holds references, not a
		// component.
		BoostPlayerButton boost = new BoostPlayerButton();
		boost.mButton = Btn<BTButton>(screen, name);
		GameObject go = boost.mButton.gameObject;
		boost.mNotSelected = Part(go, "NotSelected", "[ ]");
		boost.mSelected = Part(go, "Selected", "[x]");
		boost.mGrey = Part(go, "Grey", "[form full]");
		// A single Toggle SoundEffect serves as both the on and the off sound.
		boost.mToggleOn = boost.mToggleOff = Sfx(go, "Toggle");
		// The cost text goes back through the out parameter so the caller can store it in the
		// manager field of its choice.
		cost = Text(go, "Cost", "");
		return boost;
	}

	static void BoostPage()
	{
		GameObject screen = Page(BoostID);
		BoostPlayerManager manager = screen.AddComponent<BoostPlayerManager>();
		SpriteText training;
		manager.mEnergyDrink = Boost(screen, "EnergyDrink", out manager.mEnergyDrinkCost);
		manager.mEnergyBar = Boost(screen, "EnergyBar", out manager.mEnergyBarCost);
		manager.mCustomShoes = Boost(screen, "CustomShoes", out manager.mCustomShoesCost);
		manager.mCustomLaces = Boost(screen, "CustomLaces", out manager.mCustomLacesCost);
		// Match training has one cost text, which is wrapped in a one-element array for
		// mMatchTrainingCosts.
		manager.mMatchTraining = Boost(screen, "MatchTraining", out training);
		manager.mMatchTrainingCosts = new[] { training };
		manager.mAllButton = Btn<BTButton>(screen, "All", "");
		manager.mAddAllText = Part(manager.mAllButton.gameObject, "AddAll", "Add all");
		manager.mClearAllText = Part(manager.mAllButton.gameObject, "ClearAll", "Clear all");
		// The all button also uses one shared Toggle sound for on and off.
		manager.mAllButtonToggleOn = manager.mAllButtonToggleOff = Sfx(screen, "Toggle");
		// Both play buttons call Play on the manager; the buy-cost text below is a child of the
		// second one.
		manager.mNoBonusPlay = Call(screen, "Play", manager, "Play").gameObject;
		manager.mBonusPlay = Call(screen, "BuyAndPlay", manager, "Play").gameObject;
		manager.mBuyCost = Text(manager.mBonusPlay, "Cost", "");
		manager.mPowerBar = Add<UISlider>(screen, "PowerBar");
		manager.mPrecisionBar = Add<UISlider>(screen, "PrecisionBar");
		manager.mFormBar = Add<UISlider>(screen, "FormBar");
		manager.mHintPowerBoost = Part(screen, "HintPower", "Boosts power");
		manager.mHintPrecisionBoost = Part(screen, "HintPrecision", "Boosts precision");
		manager.mPlayerName = Text(screen, "PlayerName", "");
		// Back returns to player selection.
		Go(screen, "Back", SelectPlayerID);
		ButtonStartGame quick = Btn<ButtonStartGame>(screen, "QuickStart");
		// Roster builds new Player objects on every call, so quick start gets its own instance
		// with the first player's values.
		quick.TEMP_PLAYER = Roster()[0];
		quick.mWrongVersion = WrongVersionPopup;
	}
}
