// Example program: the Menu scene's core as the editor would have built it: the persistent managers
// ("Managers"), the menu screens ("Menu", each screen a direct child named by its id) except the
// challenge, player and boost screens (MenuChallenges.cs), the popups and the managers that show them
// ("Popups"), and the developer tools ("DevTools", switched on and off with the menu key).
// Screen ids: _01Splash, _02MainMenu, _03Challenges, _04HallOfFame, _05SelectPlayer, _06Boost (these
// four in MenuChallenges.cs), _10Profile, _11SignUp, _12SignIn, _13Settings (account, game and
// language pages).
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Page names each screen object by its id, so these strings are also the names Snapshot prints
	/// in its screen lines.
	/// </summary>
	public const string MainMenuID = "_02MainMenu", ChallengesID = "_03Challenges", HallOfFameID = "_04HallOfFame",
		SelectPlayerID = "_05SelectPlayer", BoostID = "_06Boost", ProfileID = "_10Profile", SignUpID = "_11SignUp",
		SignInID = "_12SignIn", SettingsID = "_13Settings";

	/// <summary>
	/// What MenuChallenges.cs wires to: the Menu (screens are its direct children; ChallengeUpdater and
	/// PlayerManager sit on it), the popups' root, an inactive holder for templates, the get-tokens and
	/// wrong-version popups.
	/// </summary>
	public static GameObject MenuRoot, PopupRoot, Templates;
	/// <summary>
	/// BuildPopups sets these, and each scene that calls it reassigns them.
	/// </summary>
	public static Popup GetTokensPopup, WrongVersionPopup;
	/// <summary>
	/// BuildMenuCore sets this with an empty manager list, which BuildMenuChallenges then replaces.
	/// </summary>
	public static ChallengeUpdater Updater;

	/// <summary>
	/// The sound bank's entries (index = SoundPosition.mSoundIndex); Sfx makes a SoundEffect for one.
	/// </summary>
	public static readonly string[] SoundNames = { "Click", "Toggle", "Purchase", "Unlock", "Whistle", "Kick", "Goal", "Miss", "Count", "Crowd" };

	/// <summary>
	/// The effect is named after the sound with "Sound" appended; for example "Click" gives
	/// ClickSound with index 0. A name that is not in SoundNames gives index -1.
	/// </summary>
	public static SoundEffect Sfx(GameObject parent, string sound)
	{
		SoundEffect made = Add<SoundEffect>(parent, sound + "Sound");
		made.mSound = new SoundPosition { mSoundIndex = Array.IndexOf(SoundNames, sound) };
		return made;
	}

	/// <summary>
	/// The players, in unlock order; their GUIDs are the items the server prices (the first is free).
	/// </summary>
	public static Player[] Roster()
	{
		// ids and names pair up by position (ids[i] belongs to names[i]), so the two arrays must
		// keep the same length and order.
		string[] ids = { "3b33aacfb85242a1a1bc5ac8eb1c6f34", "4d7f9cdeeeac4d2d8314efb4bc7cc71d", "2b081e1bcb144d80b35f7687b7055170",
			"2b17287f098c4dffbf11353d75781fb3", "e3496d6ffcc7461ba528de13b3ac7730", "e8f69666fdc34df2b9a9145e0b7242f1" };
		string[] names = { "Rookie", "Winger", "Playmaker", "Striker", "Captain", "Legend" };
		// Power and precision rise by 0.1 for each step in unlock order: the first player has 0.4
		// and the sixth 0.4 + 5 × 0.1 = 0.9. The avatar texture is "Players/" followed by the
		// name, for example Players/Rookie.
		return ids.Select((id, i) => new Player { mGUID = id, mName = names[i], mDescription = names[i], mPower = 0.4f + i * 0.1f,
			mPrecision = 0.4f + i * 0.1f, mAvatar = new Avatar { mTextureName = "Players/" + names[i] } }).ToArray();
	}

	/// <summary>
	/// A button (BTButton with its label) and the script that listens to it.
	/// </summary>
	public static T Btn<T>(GameObject parent, string name, string label = null) where T : Component
	{
		// A null label falls back to the object name, so a button made as "Back" with no label
		// reads Back.
		GameObject made = Obj(name, parent);
		made.AddComponent<SpriteText>().Text = label ?? name;
		made.AddComponent<BTButton>();
		// Looking for an existing component first means Btn<BTButton> returns the BTButton just
		// added instead of adding a second one.
		return made.GetComponent<T>() ?? made.AddComponent<T>();
	}

	/// <summary>
	/// A button that calls a method by name.
	/// </summary>
	public static BTButton Call(GameObject parent, string name, MonoBehaviour target, string method)
	{
		BTButton made = Btn<BTButton>(parent, name);
		// The target and method name are only stored here; the method is called when the button is
		// tapped.
		made.scriptWithMethodToInvoke = target;
		made.methodToInvoke = method;
		return made;
	}

	/// <summary>
	/// A screen-switching button; its tap also invokes a click sound's ButtonClick.
	/// </summary>
	public static ButtonSwitchScreen Go(GameObject parent, string name, string id, bool checkOnline = false)
	{
		ButtonSwitchScreen made = Btn<ButtonSwitchScreen>(parent, name);
		BTButton button = made.GetComponent<BTButton>();
		// The click sound gets its own SoundEffect child under the button, and tapping the button
		// invokes ButtonClick on it.
		button.scriptWithMethodToInvoke = Sfx(made.gameObject, "Click");
		button.methodToInvoke = "ButtonClick";
		made.mScreenID = id;
		made.mCheckOnline = checkOnline;
		// Every Go button names _01Splash as its offline screen, whether or not it checks online.
		made.mOfflineScreenID = "_01Splash";
		return made;
	}

	/// <summary>
	/// A text field: typing sets the UITextField and the SpriteText on the same object.
	/// </summary>
	public static UITextField Field(GameObject parent, string name)
	{
		GameObject made = Obj(name, parent);
		SpriteText text = made.AddComponent<SpriteText>();
		UITextField field = made.AddComponent<UITextField>();
		// The UITextField is linked to the SpriteText on the same object. Callers mostly keep
		// spriteText, which is what the sign-up, sign-in and forgot-password buttons read.
		field.spriteText = text;
		return field;
	}

	public static TextScrollPopups.ScrollTextPopupRequest Msg(string title, string text, bool tag = false, bool error = true)
	{
		// Every message uses the small popup. Error defaults to true, so success messages pass
		// false for it, and keyed texts such as UserExists pass true for tag.
		return new TextScrollPopups.ScrollTextPopupRequest { Title = title, Text = text, ReturnButtonText = "OK", Small = true, UseTag = tag, Error = error };
	}

	public static ButtonDismissPopup Close(Popup popup, string name = "Close")
	{
		// The default name shows OK; any other name, such as Post or Cancel, becomes the label.
		ButtonDismissPopup made = Btn<ButtonDismissPopup>(popup.gameObject, name, name == "Close" ? "OK" : name);
		made.mPopup = popup;
		return made;
	}

	static GameObject Hidden(GameObject parent, string name)
	{
		GameObject made = Obj(name, parent);
		// The object starts inactive, so everything under it, such as templates, is inactive in
		// the hierarchy too.
		made.SetActive(false);
		return made;
	}

	static GameObject Page(string id)
	{
		GameObject page = Obj(id, MenuRoot);
		// Only _01Splash starts active, so loading Menu shows the splash screen first.
		page.SetActive(id == "_01Splash");
		return page;
	}

	static SpriteText Tagged(GameObject parent, string name, string tag)
	{
		SpriteText made = Text(parent, name, tag);
		// The tag is also the starting text, and a TextGetTag holding the same tag is added beside
		// it.
		made.gameObject.AddComponent<TextGetTag>().mTag = tag;
		return made;
	}

	static UIListItemContainer Item(GameObject parent, string name)
	{
		return Add<UIListItemContainer>(parent, name);
	}

	static void BuildMenuCore()
	{
		// The managers and popups come first, because BuildPopups sets WrongVersionPopup, which
		// the splash, the challenge Go button and quick start are given later.
		BuildManagers();
		BuildPopups();
		MenuRoot = Obj("Menu", null);
		MenuRoot.AddComponent<MenuManager>();
		MenuRoot.AddComponent<AndroidKeyListener>();
		Updater = MenuRoot.AddComponent<ChallengeUpdater>();
		// The list starts empty; BuildMenuChallenges fills it with the two challenge managers.
		Updater.mManagers = new SelectChallengeManager[0];
		// PlayerManager gets its own Roster array, separate from the one the portrait and quick
		// start use.
		MenuRoot.AddComponent<PlayerManager>().mPlayers = Roster();
		StartTeamMusic music = MenuRoot.AddComponent<StartTeamMusic>();
		music.DefaultMusicTrack = new StartTeamMusic.TeamMusic { MusicTrack = "Music/Menu", Volume = 1f, FadeSpeed = 1f, FadeOutSpeed = 1f };
		// Besides the default, there is one team-specific track, which is set to play on awake.
		music.TeamMusicTracks = new[] { new StartTeamMusic.TeamMusic { SelectedTeam = Team.SLALRITO, MusicTrack = "Music/MenuSLAlrito", Volume = 1f, FadeSpeed = 1f, FadeOutSpeed = 1f, PlayOnAwake = true } };
		SignUpWithFacebook facebook = MenuRoot.AddComponent<SignUpWithFacebook>();
		// The only read permission requested is email.
		facebook.mDesiredReadPermissions = new[] { "email" };
		facebook.mMainMenu = MainMenuID;
		facebook.mSignInMenuID = SignInID;
		// One request object fills both no-internet fields.
		facebook.mNoInternet = facebook.mNoInternetConnection = Msg("POPUP_NO_INTERNET_TITLE", "POPUP_NO_INTERNET_DESC", true);
		facebook.mNoAuthority = Msg("Facebook", "The game needs your permission to use your Facebook account.");
		facebook.mLoginFailed = Msg("Facebook", "The Facebook sign-in failed.");
		facebook.mNotLoggedIn = Msg("Facebook", "You are not signed in to Facebook.");
		facebook.mErrorCreatingUser = Msg("Facebook", "Your account could not be created.");
		facebook.mErrorLogin = Msg("Facebook", "You could not be signed in.");
		facebook.mErrorChangingAccountInfo = Msg("Facebook", "Your account could not be updated.");
		facebook.mSignUpInstead = Msg("Facebook", "No account uses this Facebook login yet: please sign up.");
		// The success message is the only Facebook request here with error set to false.
		facebook.mSuccess = Msg("Facebook", "You are signed in with Facebook.", false, false);

		// _01Splash: connects at start.
		GameObject splash = Page("_01Splash");
		// The splash manager receives the wrong-version popup, the main menu id to go on to, and
		// the two choice requests for no internet and no server.
		SplashManager splashManager = splash.AddComponent<SplashManager>();
		splashManager.mWrongVersionPopup = WrongVersionPopup;
		splashManager.mMainMenuID = MainMenuID;
		// Both choice requests use tags and are marked as errors, and all four of their strings
		// are keys.
		splashManager.mNoInternetRequest = new ChoicePopups.ChoicePopupRequest { Title = "POPUP_NO_INTERNET_TITLE", Text = "POPUP_NO_INTERNET_DESC", A_ButtonText = "POPUP_NO_INTERNET_BUTTON_A", B_ButtonText = "POPUP_NO_INTERNET_BUTTON_B", UseTags = true, Error = true };
		splashManager.mNoServerRequest = new ChoicePopups.ChoicePopupRequest { Title = "POPUP_NO_SERVER_TITLE", Text = "POPUP_NO_SERVER_DESC", A_ButtonText = "POPUP_NO_SERVER_BUTTON_A", B_ButtonText = "POPUP_NO_SERVER_BUTTON_B", UseTags = true, Error = true };
		Btn<ButtonGoOffline>(splash, "GoOffline", "Go offline");
		Rotator ball = Add<Rotator>(splash, "Ball");
		// The splash ball turns about the z axis at speed 180, half the speed of the popup
		// spinner.
		ball.mRotationAxis = Vector3.forward;
		ball.mRotationSpeed = 180f;
		Obj("Background", splash).AddComponent<MeshRenderer>();
		// Find looks up the Background child by name, so UVAnimationElf ends up on the same object
		// as the MeshRenderer above.
		splash.transform.Find("Background").gameObject.AddComponent<UVAnimationElf>();

		// _02MainMenu
		GameObject main = Page(MainMenuID);
		ButtonSwitchScreen play = Go(main, "Play", ChallengesID, true);
		// Play checks online, forces a challenge update, and then opens the challenge list.
		play.mForceChallengesUpdate = true;
		play.gameObject.AddComponent<MeshRenderer>();
		// The glow runs from white to yellow over a time of 1, along a straight curve from 0 to 1.
		PlayGlow glow = play.gameObject.AddComponent<PlayGlow>();
		glow.mStartColor = Color.white;
		glow.mEndColor = Color.yellow;
		glow.mTime = 1f;
		glow.mGlowCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		Go(main, "HallOfFame", HallOfFameID, true);
		Btn<ButtonStartPractise>(main, "Practice");
		// SignUpButtonManager gets the sign-up, profile and go-online buttons; go-online leads
		// back to the splash screen.
		SignUpButtonManager loginButtons = main.AddComponent<SignUpButtonManager>();
		loginButtons.SignUpButton = Go(main, "SignUp", SignUpID).gameObject;
		loginButtons.ProfileButton = Go(main, "Profile", ProfileID).gameObject;
		loginButtons.GoOnlineButton = Go(main, "GoOnline", "_01Splash").gameObject;
		Go(main, "Settings", SettingsID);
		Btn<ButtonShowGetTokens>(main, "GetTokens", "+");
		Add<ShowWalletAmount>(main, "Credits").gameObject.AddComponent<SpriteText>();
		// The Facebook page button is flagged as such and has no per-platform URLs.
		ButtonGoToInternet facebookPage = Btn<ButtonGoToInternet>(main, "FacebookPage");
		facebookPage.isFacebookButton = true;
		facebookPage.mURLs = new GoToInternetHow[0];
		ButtonGoToInternet web = Btn<ButtonGoToInternet>(main, "Website");
		web.mDefaultWebPage = "http://shootoutchallenge.example/";
		// The website button has a default page and one override for Android together with the
		// listed team.
		web.mURLs = new[] { new GoToInternetHow { platform = RuntimePlatform.Android, team = Team.SLALRITO, URL = "http://slalrito.example/shootout" } };
		// TeamText puts its prefix in front of the team text.
		Text(main, "Team", "").gameObject.AddComponent<TeamText>().AddTextBefore = "Shootout Challenge: ";
		TeamCredits credits = Add<TeamCredits>(main, "TeamCredits");
		credits.SelectedTeam = Team.SLALRITO;
		Text(credits.gameObject, "Credits", "Made with SL Alrito");
		// The two badges are set to two different teams.
		Add<TeamDependentAsset>(main, "TeamBadge").SelectedTeam = Team.SLALRITO;
		Add<TeamDependentAsset>(main, "OtherTeamBadge").SelectedTeam = Team.ASROMA;
		VersionNumber version = Add<VersionNumber>(main, "Version");
		version.mSpriteText = version.gameObject.AddComponent<SpriteText>();
		version.mStorage = version.gameObject.AddComponent<VersionStorage>();
		// The version text reads from a VersionStorage on the same object, which holds 1.0.
		version.mStorage.mVersion = "1.0";
		GameObject portrait = Obj("PlayerPortrait", main);
		portrait.AddComponent<MeshRenderer>();
		// The texture names come from the roster in unlock order, one for each of the six players.
		portrait.AddComponent<SwitchPlayerTexture>().mTextureNames = Roster().Select(p => p.mAvatar.mTextureName).ToArray();

		// _10Profile
		GameObject profile = Page(ProfileID);
		ProfileMenuManager profileManager = profile.AddComponent<ProfileMenuManager>();
		profileManager.mNameDisplay = Text(profile, "Name", "");
		profileManager.mSupporterTitle = Text(profile, "Title", "");
		// There are fifteen title icon objects, TitleIcon0 to TitleIcon14.
		profileManager.mSupporterTitleIcons = Enumerable.Range(0, 15).Select(i => Obj("TitleIcon" + i, profile)).ToArray();
		// Each of the three roots gets ten texts named Score0 to Score9, including the
		// Competitions and Dates roots.
		Transform[] roots = new[] { "Scores", "Competitions", "Dates" }.Select(n => Obj(n, profile).transform).ToArray();
		foreach(Transform root in roots)
		{
			for(int i = 0; i < 10; i++)
				Text(root.gameObject, "Score" + i, "");
		}
		profileManager.mScoreRoot = roots[0];
		profileManager.mCompetitionNameRoot = roots[1];
		profileManager.mDateRoot = roots[2];
		// PRO_T is one of the share ids that BuildPopups gives SocialManager.
		Btn<ButtonShareToFacebookProfile>(profile, "Share").mShareID = "PRO_T";
		Go(profile, "Back", MainMenuID);

		// _11SignUp
		GameObject signUp = Page(SignUpID);
		// The sign-up button reads four fields. ExampleGame's type command writes to the
		// UITextField on each of these objects.
		ButtonSignUp signUpButton = Btn<ButtonSignUp>(signUp, "SignUp");
		signUpButton.mDisplayNameText = Field(signUp, "Name").spriteText;
		signUpButton.mEmailText = Field(signUp, "Email").spriteText;
		signUpButton.mRetypeEmailText = Field(signUp, "RetypeEmail").spriteText;
		signUpButton.mPasswordText = Field(signUp, "Password").spriteText;
		signUpButton.mMainMenu = MainMenuID;
		signUpButton.mNameTooShort = Msg("Sign up", "Your display name needs at least 4 characters.");
		signUpButton.mFaultyEmail = Msg("Sign up", "The two e-mail addresses differ.");
		signUpButton.mWrongEmailFormat = Msg("Sign up", "That is not a valid e-mail address.");
		signUpButton.mPasswordTooShort = Msg("Sign up", "Your password needs at least 6 characters.");
		// UserExists is a tag, so tag is passed as true.
		signUpButton.mSameEmailAsOtherPlayer = Msg("Sign up", "UserExists", true);
		signUpButton.mSameDisplayNameAsOtherPlayer = Msg("Sign up", "That display name is taken.");
		signUpButton.mSuccess = Msg("Sign up", "Welcome! Your account is ready.", false, false);
		signUpButton.mNoInternetConnection = Msg("POPUP_NO_INTERNET_TITLE", "POPUP_NO_INTERNET_DESC", true);
		// SignUpManager links the sign-up button with the accept-terms button and the check-mark
		// object.
		SignUpManager terms = signUp.AddComponent<SignUpManager>();
		terms.mSignUpButton = signUpButton.gameObject;
		terms.mTermsButton = Btn<BTButton>(signUp, "AcceptTerms");
		terms.mTermsAcceptCheck = Obj("TermsAccepted", signUp);
		ButtonViewTextAssetScrollPopup termsText = Btn<ButtonViewTextAssetScrollPopup>(signUp, "Terms");
		termsText.mRequest = new TextScrollPopups.ScrollTextPopupRequest { Title = "Terms of use", ReturnButtonText = "OK" };
		// The terms text comes from a TextAsset built in code, and no localized assets are listed.
		termsText.mAsset = new TextAsset("By playing you accept the rules of the game and of its challenges.\nPrizes are given by the club.", null, "Terms");
		termsText.mI18NAssets = new I18NTextAsset[0];
		ButtonSignUpWithFacebook facebookSignUp = Btn<ButtonSignUpWithFacebook>(signUp, "SignUpWithFacebook");
		// Facebook sign-up checks the same accept mark as the sign-up form.
		facebookSignUp.mTermsAccept = terms.mTermsAcceptCheck;
		facebookSignUp.mNoTermsAccepted = Msg("Sign up", "Please accept the terms of use first.");
		Go(signUp, "GoSignIn", SignInID);
		Go(signUp, "Back", MainMenuID);

		// _12SignIn
		GameObject signIn = Page(SignInID);
		// The sign-in button reads the e-mail and password fields and has four messages: success,
		// failure, invalid credentials and no internet.
		ButtonSignIn signInButton = Btn<ButtonSignIn>(signIn, "SignIn");
		UITextField email = Field(signIn, "Email");
		signInButton.mEmailText = email.spriteText;
		signInButton.mPasswordText = Field(signIn, "Password").spriteText;
		signInButton.mMainMenu = MainMenuID;
		signInButton.mSuccessRequest = Msg("Sign in", "You are signed in.", false, false);
		signInButton.mFailRequest = Msg("Sign in", "You could not be signed in.");
		signInButton.mInvalidCredentials = Msg("Sign in", "IncorrectCredentials", true);
		signInButton.mNoInternet = Msg("POPUP_NO_INTERNET_TITLE", "POPUP_NO_INTERNET_DESC", true);
		email.gameObject.AddComponent<SetToFBEmail>().TextField = email;
		ButtonForgotPassword forgot = Btn<ButtonForgotPassword>(signIn, "ForgotPassword");
		// Forgot password reads the same e-mail text as sign-in.
		forgot.mEmailText = email.spriteText;
		forgot.mFail = Msg("Forgot password", "Please type the e-mail address of your account.");
		forgot.mSuccess = Msg("Forgot password", "We sent you an e-mail to reset your password.", false, false);
		forgot.mDisableWhenRegularSignUp = new[] { Text(signIn, "ResetHint", "Type your e-mail address and tap Forgot password.").gameObject };
		// The password field's object goes to the reset-only list, and the reset hint text goes to
		// the regular sign-up list.
		forgot.mDisableWhenResetPasswordEmailOnly = new[] { signInButton.mPasswordText.gameObject };
		Btn<ButtonSignInWithFacebook>(signIn, "SignInWithFacebook");
		Go(signIn, "GoSignUp", SignUpID);
		Go(signIn, "Back", MainMenuID);

		// Settings and the developer tools are built last; BuildSettings looks up the
		// LanguageChoice popup that BuildPopups made.
		BuildSettings();
		BuildDevTools();
	}

	/// <summary>
	/// The persistent managers: one object kept across loads (a later copy destroys itself).
	/// </summary>
	static void BuildManagers()
	{
		GameObject m = Obj("Managers", null);
		TeamCentralControl team = m.AddComponent<TeamCentralControl>();
		// In TEST status the test URL is ServerURL, so ServerURL must be set before this scene is
		// built. ExampleGame.Start sets it before loading Menu.
		team.CurrentAppStatus = AppStatus.TEST;
		team.mURLTest = ServerURL;
		team.mAPIKeyTest = "test";
		// There is a single team entry, and its live and staging URLs and keys are empty.
		team.mTeamData = new[] { new TeamData { TeamName = "SL Alrito", Team = Team.SLALRITO, PackageName = "com.example.shootout.slalrito",
			ProductName = "SL Alrito Shootout", TeamDomain = "slalrito.example", URLLive = "", APIKeyLive = "", URLStaging = "", APIKeyStaging = "",
			BackendVersion = 2, AndroidLicenseKey = "", RemoveFromIAPTitle = " (SL Alrito Shootout)", ITunesAppID = "100000001", PushwooshAppID = "",
			PushwooshProjectID = "", FacebookDisplayName = "SL Alrito Shootout", FacebookAppID = "100000002", FacebookPageID = "slalrito",
			FacebookAppNamespace = "shootout", Languages = new AvailableLanguage { English = true, French = true, Spanish = true } } };
		m.AddComponent<WebRequester>();
		m.AddComponent<Wallet>();
		PopupManager popups = m.AddComponent<PopupManager>();
		// Popups are shown at PopupView, and the background panel starts hidden.
		popups.PopupViewPosition = Obj("PopupView", m).transform;
		popups.PopupBackground = Add<UIPanel>(m, "PopupBackground");
		popups.PopupBackground.gameObject.SetActive(false);
		SoundManager sound = m.AddComponent<SoundManager>();
		// Six audio sources: 0 for one-shots, 1 and 2 for the two loops, and 3 to 5 for
		// repeated-pitch sounds.
		AudioSource[] sources = Enumerable.Range(0, 6).Select(i => Add<AudioSource>(m, "AudioSource" + i)).ToArray();
		sound.mOneShotSource = sources[0];
		sound.mLoopSource1 = sources[1];
		sound.mLoopSource2 = sources[2];
		sound.mRepeatPitchSources = sources.Skip(3).ToArray();
		// The bank follows SoundNames order, so the mSoundIndex that Sfx sets finds the same
		// entry. Each sound has one clip made with 0.5 and its name, and only Crowd is a loop.
		Add<SoundBank>(m, "SoundBank").mSounds = SoundNames.Select(n => new Sound { Name = n, mAudioClips = new[] { new AudioClip(0.5f, n) },
			mFamily = n == "Crowd" ? SoundFamily.Loop : SoundFamily.OneShot, mCategory = SoundCategory.GUI_Event }).ToArray();
		EliasMusicManager music = m.AddComponent<EliasMusicManager>();
		// The music pool's default amount is 3, and it copies the Track template, which lies under
		// a hidden Templates child.
		music.mAudioSourcePool = Add<LolPool>(m, "MusicPool");
		music.mAudioSourcePool.defaultAmount = 3;
		music.mAudioSourcePool.mObjectTemplate = Add<AudioSource>(Hidden(music.mAudioSourcePool.gameObject, "Templates"), "Track").gameObject;
		// A successful purchase plays the Purchase sound.
		m.AddComponent<IAPManager>().mPurchaseSucceed = Sfx(m, "Purchase");
		VeldeRiaNotifications push = m.AddComponent<VeldeRiaNotifications>();
		push.mAndroid = m.AddComponent<PushNotificationsAndroid>();
		// Both push-notification components sit on the Managers object, next to the component that
		// holds them.
		push.mIOS = m.AddComponent<PushNotificationsIOS>();
		m.AddComponent<SyncedWebLanguageRequester>();
	}

	/// <summary>
	/// The popups, and on their root the managers that show them.
	/// </summary>
	static void BuildPopups()
	{
		// Each call makes a new Popups root, with Templates as its hidden child.
		PopupRoot = Obj("Popups", null);
		Templates = Hidden(PopupRoot, "Templates");
		PopupRoot.AddComponent<LanguageSettingsManager>();

		WrongVersionPopup = Popup<Popup>(PopupRoot, "WrongVersion");
		Tagged(WrongVersionPopup.gameObject, "Text", "IncorrectVersionId");
		// The Update button calls Click on a ButtonNewVersion placed on the popup itself.
		Call(WrongVersionPopup.gameObject, "Update", WrongVersionPopup.gameObject.AddComponent<ButtonNewVersion>(), "Click");

		LanguageChoicePopup language = Popup<LanguageChoicePopup>(PopupRoot, "LanguageChoice");
		// The language button template lies in Templates, and its mText is the label SpriteText
		// that Btn added.
		LanguageSettingButton languageButton = Btn<LanguageSettingButton>(Templates, "Language");
		languageButton.mText = languageButton.GetComponent<SpriteText>();
		languageButton.mSelected = Text(languageButton.gameObject, "Selected", "(chosen)").gameObject;
		language.mLanguageButtonPrefab = languageButton;
		language.mPopUpTrans = language.transform;
		language.mMaxHorizontal = 3f;
		language.mVerticalSpacing = 1f;
		Close(language);

		// ToastManager fills the toast's title and message texts, and a ButtonDismissToast closes
		// the toast.
		ToastManager toasts = PopupRoot.AddComponent<ToastManager>();
		toasts.mToast = Popup<Popup>(PopupRoot, "Toast");
		toasts.mTitle = Text(toasts.mToast.gameObject, "Title", "");
		toasts.mMessage = Text(toasts.mToast.gameObject, "Message", "");
		Btn<ButtonDismissToast>(toasts.mToast.gameObject, "Dismiss").mPopup = toasts.mToast;
		GameObject toast = toasts.mToast.gameObject;
		toast.AddComponent<ParticleSystem>();
		toast.AddComponent<ParticlePlaybackSpeed>().mPlayBackSpeed = 1.5f;
		// The effect to play is the ParticleSystem just added to the toast.
		toast.AddComponent<PlayParticleEffect>().mParticleEffect = toast.GetComponent<ParticleSystem>();
		PlayAnimation shine = toast.AddComponent<PlayAnimation>();
		// The shine uses the Animation already on the toast object, and its clip is added under
		// its own name so that it can be played.
		shine.mAnim = toast.GetComponent<Animation>();
		shine.mClip = Clip("Toast_shine", 0.5f);
		shine.mAnim.AddClip(shine.mClip, shine.mClip.name);
		// The particles start before the shine, which stops the show clip and so its later events.
		toasts.mToast.mActivateAnimation.AddEvent(new AnimationEvent { time = 0.2f, functionName = "Play" });
		// Play comes at 0.2 and PlayAnimClip at 0.25, 0.05 later; the show clip fires no events
		// after 0.25.
		toasts.mToast.mActivateAnimation.AddEvent(new AnimationEvent { time = 0.25f, functionName = "PlayAnimClip" });

		ChoicePopups choices = PopupRoot.AddComponent<ChoicePopups>();
		// parts holds four texts per popup: index i * 4 is the title, +1 the text, and +2 and +3
		// the A and B labels. The big popup is i = 0 and the small one i = 1.
		SpriteText[] parts = new SpriteText[8];
		// symbols and labels hold one entry per button at i * 2 + b: 0 and 1 for the big popup's A
		// and B, 2 and 3 for the small popup's. For example, the small popup's B label is parts[7]
		// and labels[3].
		GameObject[] errors = new GameObject[2], symbols = new GameObject[4], labels = new GameObject[4];
		for(int i = 0; i < 2; i++)
		{
			Popup choice = Popup<Popup>(PopupRoot, i == 0 ? "Choice" : "ChoiceSmall");
			parts[i * 4] = Text(choice.gameObject, "Title", "");
			parts[i * 4 + 1] = Text(choice.gameObject, "Text", "");
			errors[i] = Obj("Error", choice.gameObject);
			for(int b = 0; b < 2; b++)
			{
				GameObject button = Obj(b == 0 ? "A" : "B", choice.gameObject);
				button.AddComponent<BTButton>();
				// ChooseA is true only on the A button.
				button.AddComponent<ButtonABChoice>().ChooseA = b == 0;
				parts[i * 4 + 2 + b] = Text(button, "Label", "");
				labels[i * 2 + b] = parts[i * 4 + 2 + b].gameObject;
				symbols[i * 2 + b] = Obj("Symbol", button);
			}
			if(i == 0)
				choices.mPopup = choice;
			else
				choices.mSmallPopup = choice;
		}
		choices.mTitle = parts[0];
		choices.mText = parts[1];
		choices.mA_ButtonText = parts[2];
		choices.mB_ButtonText = parts[3];
		choices.mSmallTitle = parts[4];
		choices.mSmallText = parts[5];
		choices.mA_SmallButtonText = parts[6];
		choices.mB_SmallButtonText = parts[7];
		choices.mError = errors[0];
		choices.mSmallError = errors[1];
		choices.mSymbols = symbols;
		choices.mTexts = labels;

		// TextScrollPopups has a full popup with a scroll list and a small popup with plain text,
		// each with its own title, text and error object.
		TextScrollPopups texts = PopupRoot.AddComponent<TextScrollPopups>();
		texts.mPopup = Popup<Popup>(PopupRoot, "TextScroll");
		texts.mTitle = Text(texts.mPopup.gameObject, "Title", "");
		texts.mText = Text(texts.mPopup.gameObject, "Text", "");
		texts.mError = Obj("Error", texts.mPopup.gameObject);
		texts.mScroll = Add<UIScrollList>(texts.mPopup.gameObject, "Scroll");
		// The text part template lies in Templates, while the image container sits in the popup
		// itself.
		texts.mScrollTextTemplate = Item(Templates, "TextPart").gameObject;
		Text(texts.mScrollTextTemplate, "Text", "");
		texts.mScrollImageContainer = Item(texts.mPopup.gameObject, "ImagePart").gameObject;
		texts.mScrollImage = Add<MeshRenderer>(texts.mScrollImageContainer, "Image");
		// The indicator knob moves between the Top and Bottom children as the text scrolls.
		ScrollPositionIndicator indicator = Add<ScrollPositionIndicator>(texts.mPopup.gameObject, "ScrollIndicator");
		indicator.mList = texts.mScroll;
		indicator.mIndicator = Obj("Knob", indicator.gameObject).transform;
		indicator.mIndicatorGraphics = indicator.mIndicator.gameObject.AddComponent<MeshRenderer>();
		indicator.mTop = Obj("Top", indicator.gameObject).transform;
		indicator.mBot = Obj("Bottom", indicator.gameObject).transform;
		// Both text popups get an OK close button.
		Close(texts.mPopup);
		texts.mSmallPopup = Popup<Popup>(PopupRoot, "TextSmall");
		texts.mSmallTitle = Text(texts.mSmallPopup.gameObject, "Title", "");
		texts.mSmallText = Text(texts.mSmallPopup.gameObject, "Text", "");
		texts.mSmallError = Obj("Error", texts.mSmallPopup.gameObject);
		Close(texts.mSmallPopup);

		// The spinner popup carries a hint text and a football turning at speed 360.
		SpinningFootballManager spinner = PopupRoot.AddComponent<SpinningFootballManager>();
		spinner.mSpinningFootball = Popup<Popup>(PopupRoot, "SpinningFootball");
		spinner.mHintText = Text(spinner.mSpinningFootball.gameObject, "Hint", "");
		Rotator football = Add<Rotator>(spinner.mSpinningFootball.gameObject, "Football");
		football.mRotationAxis = Vector3.forward;
		football.mRotationSpeed = 360f;
		// This is a second HintController, on the Popups root, separate from the one on the score
		// summary.
		PopupRoot.AddComponent<HintController>().mHintText = Text(PopupRoot, "Hint", "");

		SocialManager social = PopupRoot.AddComponent<SocialManager>();
		social.mSelectedTeam = Team.SLALRITO;
		social.mPopup = Popup<Popup>(PopupRoot, "Share");
		social.mExplanation = Text(social.mPopup.gameObject, "Explanation", "");
		social.mDesiredPublishPermissions = new[] { "publish_actions" };
		// The array has length team value + 1, so the team's value indexes it. Only that slot is
		// filled, and any lower slots stay null.
		social.mFacebookShareArrays = new FeedShareArray[(int)Team.SLALRITO + 1];
		// Each share location is ServerURL + "share/" + id + ".json"; for example HIGHSCORE gives
		// share/HIGHSCORE.json under the server address.
		social.mFacebookShareArrays[(int)Team.SLALRITO] = new FeedShareArray { mShares = new[] { "STARTPLAYING", "GENERIC", "HSH_NH", "HIGHSCORE", "STH_N",
			"CHT_NL", "CHT_W", "CHA_TS", "CHA_CQ", "CHA_W", "CHA_TSF", "CHA_DQ", "PRO_T", "SCO_S" }.Select(id => new FeedShare { id = id, location = ServerURL + "share/" + id + ".json" }).ToArray() };
		// Both buttons are dismiss buttons whose BTButton is pointed at SocialManager: Post calls
		// ShowSharePrompt and Cancel calls DontShare.
		foreach(string method in new[] { "ShowSharePrompt", "DontShare" })
		{
			BTButton button = Close(social.mPopup, method == "DontShare" ? "Cancel" : "Post").GetComponent<BTButton>();
			button.scriptWithMethodToInvoke = social;
			button.methodToInvoke = method;
		}

		// GetTokensManager shows selection, loading and error parts inside the get-tokens popup,
		// and GetTokensPopup keeps a static reference to it.
		GetTokensManager tokens = PopupRoot.AddComponent<GetTokensManager>();
		GetTokensPopup = tokens.mPopup = Popup<Popup>(PopupRoot, "GetTokens");
		GameObject shop = GetTokensPopup.gameObject;
		tokens.mSelectionObject = Obj("Selection", shop);
		tokens.mSelectionScroll = Add<UIScrollList>(tokens.mSelectionObject, "Scroll");
		tokens.mLoadingObject = Obj("Loading", shop);
		tokens.mErrorMessageObject = Obj("Error", shop);
		tokens.mErrorMessage = Text(tokens.mErrorMessageObject, "Message", "");
		tokens.mCurrentTokensText = Text(shop, "Credits", "");
		tokens.mTeamText = Text(shop, "Team", "");
		tokens.mConfirmButton = Btn<ButtonInitiateGetTokenPurchase>(shop, "Confirm").gameObject;
		tokens.mSelectionMarker = Obj("Marker", shop);
		Close(GetTokensPopup);
		// The need-money, description and product templates all lie in Templates, each with fixed
		// or empty texts.
		tokens.mNeedMoneyTemplate = Item(Templates, "NeedMoney").gameObject;
		Text(tokens.mNeedMoneyTemplate, "Text", "You need more credits for that.");
		tokens.mDescriptionTemplate = Item(Templates, "Description").gameObject;
		Text(tokens.mDescriptionTemplate, "Text", "Credits buy challenges, players, boosts and retries.");
		SelectTokenHelper product = Item(Templates, "Product").gameObject.AddComponent<SelectTokenHelper>();
		tokens.mSelectionTemplate = product.gameObject;
		product.TITLE = Text(product.gameObject, "Title", "");
		product.DESCRIPTION = Text(product.gameObject, "Description", "");
		product.HOWMUCH = Text(product.gameObject, "Amount", "");
		product.TOTALSUM = Text(product.gameObject, "Total", "");
		product.THISMUCH = Text(product.gameObject, "Price", "");
		product.BSTP = Btn<ButtonSelectTokenPurchase>(product.gameObject, "Select");
		// The product template's select button gets a new TokenIAP.
		product.BSTP.mIAP = new TokenIAP();
	}

	/// <summary>
	/// _13Settings: a scroll list of pages (account, game, language) with arrows and tabs.
	/// </summary>
	static void BuildSettings()
	{
		GameObject settings = Page(SettingsID);
		SettingsManager manager = settings.AddComponent<SettingsManager>();
		UIScrollList list = manager.mSettingsScrollList = Add<UIScrollList>(settings, "Pages");
		// Each time the list is enabled it scrolls back to its initial item.
		list.gameObject.AddComponent<ScrollToInitialItemOnEnable>().mScrollList = list;
		string[] names = { "Account", "Game", "Language" };
		// Pages follow the order of names: 0 is account, 1 is game, 2 is language.
		UIListItemContainer[] pages = names.Select(n => Item(list.gameObject, n)).ToArray();
		manager.mAccountSettingsContainer = pages[0].gameObject;
		manager.mGameSettingsContainer = pages[1].gameObject;
		manager.mLanguageSettingsContainer = pages[2].gameObject;
		ButtonScrollListItem[] arrowButtons = new[] { "Left", "Right" }.Select(n => Btn<ButtonScrollListItem>(settings, n)).ToArray();
		for(int i = 0; i < 2; i++)
		{
			arrowButtons[i].mUIScrollList = list;
			// i * 2 - 1 gives -1 for Left and +1 for Right.
			arrowButtons[i].mDir = i * 2 - 1;
		}
		manager.mLeftButton = arrowButtons[0].gameObject;
		manager.mRightButton = arrowButtons[1].gameObject;
		SettingsArrowManager arrows = list.gameObject.AddComponent<SettingsArrowManager>();
		arrows.mScreens = pages.Select(p => p.transform).ToArray();
		// Each page has one arrow group, a "Shown" text such as "< Account >".
		arrows.mScreenArrows = pages.Select(p => new ScreenArrowGroup { mArrows = new[] { Text(p.gameObject, "Shown", "< " + p.name + " >").gameObject } }).ToArray();
		SettingsBlockadeManager blockade = list.gameObject.AddComponent<SettingsBlockadeManager>();
		blockade.mScrollTrans = list.transform;
		// Each page gets one Blockade object.
		blockade.mObjects = pages.Select(p => Obj("Blockade", p.gameObject)).ToArray();
		GameObject tabs = Obj("Tabs", settings);
		for(int i = 0; i < pages.Length; i++)
		{
			// Each tab scrolls the list to its page over 0.2.
			ButtonMakeScrollListScrollToItem tab = Btn<ButtonMakeScrollListScrollToItem>(tabs, names[i]);
			tab.mScrollList = list;
			tab.mSceneListItem = pages[i];
			tab.mTime = 0.2f;
		}
		Go(settings, "Back", MainMenuID);

		GameObject account = pages[0].gameObject;
		// ChangeAccountSettingsManager switches between a signed-out part, a loading part, a
		// Facebook part and the form.
		ChangeAccountSettingsManager change = account.AddComponent<ChangeAccountSettingsManager>();
		change.mGoSignIn = Obj("SignedOut", account);
		Go(change.mGoSignIn, "GoSignIn", SignInID);
		change.mSpinningFootBall = Obj("Loading", account);
		change.mSignedInWithFacebook = Obj("Facebook", account);
		Btn<ButtonUpdateFacebookSettings>(change.mSignedInWithFacebook, "UpdateFacebook");
		GameObject form = change.mChangeAccountSettingsMenu = Obj("Form", account);
		// The name and e-mail fields each fill two manager fields with the same UITextField.
		change.mDNameField = change.mDisplayNameText = Field(form, "Name");
		change.mEmailField = change.mEmailText = Field(form, "Email");
		change.mNewPasswordText = Field(form, "NewPassword");
		change.mPasswordText = Field(form, "Password");
		Call(form, "Save", change, "ChangeSettings");
		Btn<ButtonChangePassword>(form, "ChangePassword");
		change.mNameTooShort = Msg("Account", "Your display name needs at least 4 characters.");
		change.mWrongEmailFormat = Msg("Account", "That is not a valid e-mail address.");
		change.mNewPasswordTooShort = Msg("Account", "Your new password needs at least 6 characters.");
		// These two messages use tagged texts, so tag is true.
		change.mSameEmailAsOtherPlayer = Msg("Account", "EmailAddressInUse", true);
		change.mIncorrectPassword = Msg("Account", "IncorrectPassword", true);
		change.mSuccess = Msg("Account", "Your account is updated.", false, false);

		GameObject game = pages[1].gameObject;
		ButtonToggleSound sound = Btn<ButtonToggleSound>(game, "Sound");
		sound.XXX = Text(sound.gameObject, "Off", "off").gameObject;
		// The sound toggle plays the Toggle sound.
		sound.mON = Sfx(sound.gameObject, "Toggle");
		ButtonToggleResolutionQuality quality = Btn<ButtonToggleResolutionQuality>(game, "Quality");
		quality.XXX = Text(quality.gameObject, "Low", "low").gameObject;
		quality.mHIGH = quality.mLOW = Sfx(quality.gameObject, "Toggle");

		ButtonViewPopup languages = Btn<ButtonViewPopup>(pages[2].gameObject, "ChooseLanguage");
		// Find needs BuildPopups to have run first; if no child has that name, Find returns null
		// and GetComponent throws.
		languages.mPopup = PopupRoot.transform.Find("LanguageChoice").GetComponent<Popup>();
		languages.mPolite = true;
	}

	/// <summary>
	/// The developer tools, off until the menu key switches each on (ScriptStateController).
	/// </summary>
	static void BuildDevTools()
	{
		// The developer tools sit on their own root object, outside Menu and Popups.
		GameObject tools = Obj("DevTools", null);
		ScreenResolutionTesting resolutions = tools.AddComponent<ScreenResolutionTesting>();
		// Two test resolutions are listed, 800 × 480 and 1280 × 720.
		resolutions.mResolution = new[] { new Vector2(800, 480), new Vector2(1280, 720) };
		// All five tools are disabled, and each gets its own ScriptStateController aimed at it, so
		// DevTools ends up with five controllers.
		foreach(MonoBehaviour tool in new MonoBehaviour[] { resolutions, tools.AddComponent<LionDrive>(), tools.AddComponent<StringEncryption>(), tools.AddComponent<ChallengeDataTest>(), tools.AddComponent<TestPriceGet>() })
		{
			tool.enabled = false;
			tools.AddComponent<ScriptStateController>().mTarget = tool;
		}
	}
}
