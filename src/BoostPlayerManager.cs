/*
 * Runs the pre-match boost screen. The player toggles four one-off boosts and a match-training
 * purchase, and sees the token cost and the predicted power, precision and form bars before
 * starting the challenge. Start routes every toggle and the all button to PressBoostButton, which
 * flips the chosen flags and calls RefreshLook to redraw everything from those flags. Play either
 * sends one purchase request for the chosen items or, when nothing is chosen, goes straight into
 * the join/play flow. Update polls the purchase result; on success it stores the returned credits,
 * registers the bonuses and runs the same join/play flow, using the static session id exposed
 * through TmpSessionID.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoostPlayerManager : MonoBehaviour {
	public BoostPlayerButton mEnergyDrink;
	public BoostPlayerButton mEnergyBar;
	public BoostPlayerButton mCustomShoes;
	public BoostPlayerButton mCustomLaces;
	public BoostPlayerButton mMatchTraining;

	public SpriteText mEnergyDrinkCost;
	public SpriteText mEnergyBarCost;
	public SpriteText mCustomShoesCost;
	public SpriteText mCustomLacesCost;
	/// <summary>
	/// Every label in this array gets the same full match-training price, computed in RefreshLook
	/// from the current form.
	/// </summary>
	public SpriteText[] mMatchTrainingCosts;

	public AutoSpriteControlBase mAllButton;

	public GameObject mAddAllText;
	public GameObject mClearAllText;

	public SoundEffect mAllButtonToggleOn;
	public SoundEffect mAllButtonToggleOff;

	public GameObject mNoBonusPlay;
	public GameObject mBonusPlay;
	public SpriteText mBuyCost;
	
	public UISlider mPowerBar;
	public UISlider mPrecisionBar;
	public UISlider mFormBar;

	public GameObject mHintPowerBoost;
	public GameObject mHintPrecisionBoost;

	public SpriteText mPlayerName;

	/// <summary>
	/// Form runs from 0 to 1 in five steps, and match training is priced per missing step.
	/// </summary>
	const float numberOfStepsInForm = 5;

	/// <summary>
	/// These defaults are replaced with PriceManager prices in OnEnable before anything is shown.
	/// </summary>
	int mEDCost = 19;
	int mEBCost = 19;
	int mCSCost = 19;
	int mCLCost = 19;
	int mMTCost = 40;

	/// <summary>
	/// Starts at -1 so the first Update always sees a change and copies the wallet balance.
	/// </summary>
	int mAmountOfTokens = -1;

	bool mEDchosen;
	bool mEBchosen;
	bool mCSchosen;
	bool mCLchosen;
	bool mMTchosen;
	
	/// <summary>
	/// Holds the pending purchase; while it is non-null Play returns at once, and Update clears it
	/// once the request is done.
	/// </summary>
	WebResult mBuyResult;
	WebResult mStartResult;
	
	/// <summary>
	/// The total computed by Play, passed to BuyItems with the item list.
	/// </summary>
	int expectCost;
	
	/// <summary>
	/// Static, so every instance and the TmpSessionID accessor share one value; it starts empty.
	/// </summary>
	static string tmpSessionID = string.Empty;
	/// <summary>
	/// A single handler serves all six controls; PressBoostButton tells them apart by comparing
	/// ptr.targetObj.
	/// </summary>
	void Start() {
		mEnergyDrink.mButton.AddInputDelegate(PressBoostButton);
		mEnergyBar.mButton.AddInputDelegate(PressBoostButton);
		mCustomShoes.mButton.AddInputDelegate(PressBoostButton);
		mCustomLaces.mButton.AddInputDelegate(PressBoostButton);
		mMatchTraining.mButton.AddInputDelegate(PressBoostButton);

		mAllButton.AddInputDelegate(PressBoostButton);
	}

	/// <summary>
	/// Each time the screen is shown, pending results and all selections are cleared and prices are
	/// fetched again.
	/// </summary>
	void OnEnable() {
		mStartResult = null;
		mBuyResult = null;
		
		mEDchosen = false;
		mEBchosen = false;
		mCSchosen = false;
		mCLchosen = false;
		mMTchosen = false;

		mEDCost = PriceManager.Get("f8b8c525018745ccbccc1db9598913a6");
		mEBCost = PriceManager.Get("83ea8d08a3ff421aa047213235c2d573");
		mCSCost = PriceManager.Get("b32908f00f0c41a489fde2e96c669171");
		mCLCost = PriceManager.Get("8b8fb1b665af41f9842515220853f65d");
		mMTCost = PriceManager.Get("9f4024e925124cb3b0e0132a1e8dd0bd");

		// The redraw is deferred through Invoke, so it runs after enabling has finished rather
		// than inside OnEnable.
		Invoke("RefreshLook", 0.00001f);
	}

	void PlayToggleSFX(BoostPlayerButton button, bool toggle) {
		if (toggle) {
			if (button.mToggleOn != null) button.mToggleOn.Play();
		} else {
			if (button.mToggleOff != null) button.mToggleOff.Play();
		}
	}

	/// <summary>
	/// Only TAP events change state; any other pointer event leaves the flags alone and triggers no
	/// redraw.
	/// </summary>
	public void PressBoostButton(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if (ptr.targetObj == mEnergyDrink.mButton) {
                mEDchosen = !mEDchosen;
				PlayToggleSFX(mEnergyDrink, mEDchosen);
			} else if (ptr.targetObj == mEnergyBar.mButton) {
                mEBchosen = !mEBchosen;
				PlayToggleSFX(mEnergyBar, mEBchosen);
			} else if (ptr.targetObj == mCustomShoes.mButton) {
                mCSchosen = !mCSchosen;
				PlayToggleSFX(mCustomShoes, mCSchosen);
			} else if (ptr.targetObj == mCustomLaces.mButton) {
                mCLchosen = !mCLchosen;
				PlayToggleSFX(mCustomLaces, mCLchosen);
			} else if (ptr.targetObj == mMatchTraining.mButton) {
				// A form of exactly 1 means form is already full, so training cannot be picked: it
				// is forced off and no sound plays.
				if (WebServiceParameters.Form == 1d) {
					mMTchosen = false;
				} else {
					mMTchosen = !mMTchosen;
					PlayToggleSFX(mMatchTraining, mMTchosen);
				}
			} else if (ptr.targetObj == mAllButton) {
				// The all button clears everything when every selectable item is already chosen,
				// and otherwise selects them all. With full form, training is left out of both the
				// check and the selection. For example, with only the energy drink chosen and form
				// below 1, one tap chooses all five.
				if (WebServiceParameters.Form == 1d) {
					//matchTraining Form is already full
					if (mEDchosen && mEBchosen &&mCSchosen &&mCLchosen) {
						if (mAllButtonToggleOff != null) mAllButtonToggleOff.Play();
						mEDchosen = false;
						mEBchosen = false;
						mCSchosen = false;
						mCLchosen = false;
						mMTchosen = false;
					} else {
						if (mAllButtonToggleOn != null) mAllButtonToggleOn.Play();
						mEDchosen = true;
						mEBchosen = true;
						mCSchosen = true;
						mCLchosen = true;
						mMTchosen = false;
                    }	
				} else {
					if (mEDchosen && mEBchosen &&mCSchosen &&mCLchosen && mMTchosen) {
						if (mAllButtonToggleOff != null) mAllButtonToggleOff.Play();
						mEDchosen = false;
						mEBchosen = false;
						mCSchosen = false;
						mCLchosen = false;
						mMTchosen = false;
					} else {
						if (mAllButtonToggleOn != null) mAllButtonToggleOn.Play();
						mEDchosen = true;
						mEBchosen = true;
						mCSchosen = true;
						mCLchosen = true;
						mMTchosen = true;
                    }
				}
			}
			RefreshLook();
		}
	}

	/// <summary>
	/// Rebuilds every visual purely from the chosen flags, the prices and the current form, so
	/// calling it again just redraws the same state.
	/// </summary>
	void RefreshLook() {
		mEnergyDrink.Switch(mEDchosen ? 1 : 0);
		mEnergyBar.Switch(mEBchosen ? 1 : 0);
		mCustomShoes.Switch(mCSchosen ? 1 : 0);
		mCustomLaces.Switch(mCLchosen ? 1 : 0);
		
		if (mHintPowerBoost != null) {
			if (mEDchosen || mEBchosen) {
				mHintPowerBoost.SetActive(true);
			} else {
				mHintPowerBoost.SetActive(false);
			}
		}

		if (mHintPrecisionBoost != null) {
			if (mCSchosen || mCLchosen) {
				mHintPrecisionBoost.SetActive(true);
			} else {
				mHintPrecisionBoost.SetActive(false);
			}
		}
		
		// State 2 marks training as unavailable because form is full; otherwise 1 means chosen and
		// 0 means not chosen.
		mMatchTraining.Switch(WebServiceParameters.Form == 1d ? 2 : (mMTchosen ? 1 : 0));
		
		// Uses the same rule as the all button, so the label shows clear-all exactly when the next
		// tap would clear.
		if (WebServiceParameters.Form == 1d) {
			//matchTraining Form is already full
			if (mEDchosen && mEBchosen && mCSchosen && mCLchosen) {
				ActiveRecursively.Set(mAddAllText, false);
				ActiveRecursively.Set(mClearAllText, true);
			}
			else {
				ActiveRecursively.Set(mAddAllText, true);
				ActiveRecursively.Set(mClearAllText, false);
			}
		}
		else {
			if (mEDchosen && mEBchosen && mCSchosen && mCLchosen && mMTchosen) {
				ActiveRecursively.Set(mAddAllText, false);
				ActiveRecursively.Set(mClearAllText, true);
			}
			else {
				ActiveRecursively.Set(mAddAllText, true);
				ActiveRecursively.Set(mClearAllText, false);
			}
		}

		int totalCost = 0;
		totalCost += mEDchosen ? mEDCost : 0;
		totalCost += mEBchosen ? mEBCost : 0;
		totalCost += mCSchosen ? mCSCost : 0;
		totalCost += mCLchosen ? mCLCost : 0;
		// Training costs its price times the missing form steps. For example, form 0.3 gives (1 -
		// 0.3) * 5 = 3.5, rounded up to 4, so 4 * mMTCost.
		totalCost += mMTchosen ? mMTCost * Mathf.CeilToInt((1 - ((float)WebServiceParameters.Form)) * numberOfStepsInForm) : 0;
		
		// With nothing chosen the no-bonus panel is shown instead; mBuyCost is only rewritten when
		// the total is positive.
		if (totalCost > 0) {
			ActiveRecursively.Set(mNoBonusPlay, false);
			ActiveRecursively.Set(mBonusPlay, true);
			mBuyCost.Text = totalCost.ToString();
		} else {
			ActiveRecursively.Set(mNoBonusPlay, true);
			ActiveRecursively.Set(mBonusPlay, false);
		}
		
		// Each chosen boost adds 1/11 to its bar. For example, power 0.5 with both the drink and
		// the bar chosen shows about 0.5 + 2/11 ≈ 0.68.
		float step = 1.0f / 11;

		mPowerBar.Value = PlayerManager.CurrentPlayer.PowerBar + (mEDchosen ? step : 0) + (mEBchosen ? step : 0);
		mPrecisionBar.Value = PlayerManager.CurrentPlayer.PrecisionBar + (mCSchosen ? step : 0) + (mCLchosen ? step : 0);
		// Choosing training previews a full form bar.
		mFormBar.Value = mMTchosen ? 1f : ((float)WebServiceParameters.Form);

		mPlayerName.Text = (PlayerManager.CurrentPlayer != null)?PlayerManager.CurrentPlayer.mName:mPlayerName.Text;
		mEnergyDrinkCost.Text = mEDCost.ToString();
		mEnergyBarCost.Text = mEBCost.ToString();
		mCustomShoesCost.Text = mCSCost.ToString();
		mCustomLacesCost.Text = mCLCost.ToString();
		for (int i = 0;i < mMatchTrainingCosts.Length;i++) {
			// Shows the full training price whether or not training is chosen.
			mMatchTrainingCosts[i].Text = (mMTCost * Mathf.CeilToInt((1 - ((float)WebServiceParameters.Form)) * numberOfStepsInForm)).ToString();
		}
	}
	
	/// <summary>
	/// Returns while a request is pending, so repeated taps do not send a second purchase.
	/// </summary>
	public void Play() {
		if (mStartResult != null || mBuyResult != null) return;
		
		int totalCost = 0;
		totalCost += mEDchosen ? mEDCost : 0;
		totalCost += mEBchosen ? mEBCost : 0;
		totalCost += mCSchosen ? mCSCost : 0;
		totalCost += mCLchosen ? mCLCost : 0;
		totalCost += mMTchosen ? mMTCost * Mathf.CeilToInt((1 - ((float)WebServiceParameters.Form)) * numberOfStepsInForm) : 0;

		// Any positive total goes through a purchase; a zero total skips buying and starts the
		// challenge directly.
		if (totalCost > 0) {
			//check tokens
			// This balance check is local to the client; the server still receives expectCost for
			// the purchase.
			bool enough = Wallet.Credits >= totalCost;
			if (enough) {
				List<string> items = new List<string>(5);
				if (mEDchosen) items.Add("f8b8c525018745ccbccc1db9598913a6");
				if (mEBchosen) items.Add("83ea8d08a3ff421aa047213235c2d573");
				if (mCSchosen) items.Add("b32908f00f0c41a489fde2e96c669171");
				if (mCLchosen) items.Add("8b8fb1b665af41f9842515220853f65d");
				// MTTimes uses the same step count as the price, and the training item is added
				// once per step, so the list matches the charged amount; when training is not
				// chosen the loop adds nothing.
				int MTTimes = Mathf.CeilToInt((1 - ((float)WebServiceParameters.Form)) * numberOfStepsInForm);
				for (int i = 0;i < MTTimes;i++) {
					if (mMTchosen) items.Add("9f4024e925124cb3b0e0132a1e8dd0bd");
				}

				expectCost = totalCost;
				mBuyResult = WebServices.BuyItems(tmpSessionID, items, expectCost);
				// Starts the spinner; Update stops it when the purchase result arrives.
				SpinningFootballManager.IncreaseSpinningFootball();
			} else {
				// Too few credits: nothing is sent and the get-tokens screen opens instead.
				GetTokensManager.NeedMoreMoney = true;
				GetTokensManager.ShowGetTokens();
			}
		} else {
			// A missing or zero "Joined" entry for this challenge means it has not been joined.
			// Join runs first, then Play, then the session starts, and 7 is stored only in that
			// innermost callback, so if either call never calls back, the next attempt tries Join
			// again.
			if (PlayerPrefs.GetInt("Joined" + SelectChallengeManager.CurrentlySelectedChallengeGuid, 0) <= 0) {
				OpenGraphCentral.ActOnChallenge(OGC.Join, SelectChallengeManager.CurrentlySelectedChallengeGuid, string.Empty,
												delegate() {
													OpenGraphCentral.ActOnChallenge(OGC.Play, SelectChallengeManager.CurrentlySelectedChallengeGuid, string.Empty,
																					delegate() {
																						GameplayControl.InitializeSession(tmpSessionID,
																													ChallengeDataHandler.GetData(
																														SelectChallengeManager.
																															CurrentLeague),
																													PlayerManager
																														.CurrentPlayer);
																						PlayerPrefs.SetInt("Joined" + SelectChallengeManager.CurrentlySelectedChallengeGuid, 7);
																					});
												});

			} else {
				// Already joined: only Play is sent. In leagues above BANNED, the first start per
				// challenge and league also sends Participate before the session begins.
				OpenGraphCentral.ActOnChallenge(OGC.Play, SelectChallengeManager.CurrentlySelectedChallengeGuid, string.Empty,
												delegate() {
													if (SelectChallengeManager.CurrentLeague > League.BANNED) {
														// The key combines the challenge guid with the
														// league number, so participation is tracked
														// separately for each league; it is marked before
														// the Participate call is made.
														if (PlayerPrefs.GetInt("PartIn" + SelectChallengeManager.CurrentlySelectedChallengeGuid + ((int)SelectChallengeManager.CurrentLeague).ToString(), 0) <= 0) {
															PlayerPrefs.SetInt("PartIn" + SelectChallengeManager.CurrentlySelectedChallengeGuid + ((int)SelectChallengeManager.CurrentLeague).ToString(), 7);
															OpenGraphCentral.ActOnLeague(
																OGC.Participate, SelectChallengeManager.CurrentlySelectedChallengeGuid, (int)SelectChallengeManager.CurrentLeague, string.Empty,
																delegate() {
																	GameplayControl.
																		InitializeSession(tmpSessionID,
																						ChallengeDataHandler.GetData(SelectChallengeManager.CurrentLeague),
																						PlayerManager.CurrentPlayer);
																});
														} else {
															GameplayControl.InitializeSession(tmpSessionID,
																							ChallengeDataHandler.GetData(SelectChallengeManager.CurrentLeague),
																							PlayerManager.CurrentPlayer);
														}
													} else {
														GameplayControl.InitializeSession(tmpSessionID, ChallengeDataHandler.GetData(SelectChallengeManager.CurrentLeague), PlayerManager.CurrentPlayer);
													}
												});
			}
		}
	}

	/// <summary>
	/// Static accessor for the shared session id used by purchases and InitializeSession.
	/// </summary>
	public static string TmpSessionID {
		get { return tmpSessionID; }
		set { tmpSessionID = value; }
	}

	// Update is called once per frame
	void Update() {
		// Keeps a copy of the wallet balance each frame; nothing else here reads it.
		if (mAmountOfTokens != Wallet.Credits) {
			mAmountOfTokens = Wallet.Credits;
		}

		// Polled every frame until the request reports IsDone.
		if (mBuyResult != null && mBuyResult.IsDone) {
			if (!mBuyResult.Success) {
				// check if no connection
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					mBuyResult = null;
					SpinningFootballManager.DecreaseSpinningFootball();
					MenuManager.GoToMenuScreen("_01Splash");
				} else {
					HandleError();
					mBuyResult = null;
					SpinningFootballManager.DecreaseSpinningFootball();
				}
			} else {
				// The wallet is set from the server's CreditsLeft instead of being reduced locally
				// by the expected cost.
				Wallet.SetCredits(int.Parse(mBuyResult.Data["CreditsLeft"].ToString()));
				// Bonuses are built from the chosen flags as they stand when the result arrives.
				if (mEDchosen) BonusData.AddBonus(new Bonus(BonusItemName.EnergyDrink, BonusType.Timing, 0.1, "f8b8c525018745ccbccc1db9598913a6"));
				if (mEBchosen) BonusData.AddBonus(new Bonus(BonusItemName.EnergyBar, BonusType.Timing, 0.1, "83ea8d08a3ff421aa047213235c2d573"));
				if (mCSchosen) BonusData.AddBonus(new Bonus(BonusItemName.CustomShoes, BonusType.Angle, 0.1, "b32908f00f0c41a489fde2e96c669171"));
				if (mCLchosen) BonusData.AddBonus(new Bonus(BonusItemName.CustomShoelaces, BonusType.Angle, 0.1, "8b8fb1b665af41f9842515220853f65d"));
				// Bought training fills form, so the next RefreshLook shows training as state 2.
				if (mMTchosen) WebServiceParameters.Form = 1d;
				
				SpinningFootballManager.DecreaseSpinningFootball();
				// The same join/play/participate flow as the free path in Play, run after a
				// successful purchase.
				if (PlayerPrefs.GetInt("Joined" + SelectChallengeManager.CurrentlySelectedChallengeGuid, 0) <= 0) {
					OpenGraphCentral.ActOnChallenge(OGC.Join, SelectChallengeManager.CurrentlySelectedChallengeGuid, string.Empty,
													delegate() {
														OpenGraphCentral.ActOnChallenge(OGC.Play, SelectChallengeManager.CurrentlySelectedChallengeGuid, string.Empty,
																						delegate() {
																							GameplayControl.
																								InitializeSession(tmpSessionID,
																												ChallengeDataHandler.GetData(
																													SelectChallengeManager.
																														CurrentLeague),
																												PlayerManager.
																													CurrentPlayer);
																							PlayerPrefs.SetInt("Joined" + SelectChallengeManager.CurrentlySelectedChallengeGuid, 7);
																						});
													});
				} else {
					OpenGraphCentral.ActOnChallenge(OGC.Play, SelectChallengeManager.CurrentlySelectedChallengeGuid, string.Empty,
						() => {
							if (SelectChallengeManager.CurrentLeague > League.BANNED) {
								if (PlayerPrefs.GetInt("PartIn" + SelectChallengeManager.CurrentlySelectedChallengeGuid + ((int)SelectChallengeManager.CurrentLeague).ToString(), 0) <= 0) {
									PlayerPrefs.SetInt("PartIn" + SelectChallengeManager.CurrentlySelectedChallengeGuid + ((int)SelectChallengeManager.CurrentLeague).ToString(), 7);
									OpenGraphCentral.ActOnLeague(
										OGC.Participate, SelectChallengeManager.CurrentlySelectedChallengeGuid, (int)SelectChallengeManager.CurrentLeague, string.Empty,
										() => {
											GameplayControl.
												InitializeSession(
													tmpSessionID,
													ChallengeDataHandler.GetData(
														SelectChallengeManager.
															CurrentLeague),
													PlayerManager.
														CurrentPlayer);
										});
								} else {
									GameplayControl.InitializeSession(tmpSessionID,
																	ChallengeDataHandler.GetData(SelectChallengeManager.CurrentLeague),
																	PlayerManager.
																		CurrentPlayer);
								}
							} else {
								GameplayControl.InitializeSession(tmpSessionID, ChallengeDataHandler.GetData(SelectChallengeManager.CurrentLeague), PlayerManager.
									                                                                               CurrentPlayer);
							}
						});
				}

				// Cleared only after the flow has been started, which lets Play send new requests
				// again.
				mBuyResult = null;
			}
		}
	}

	void HandleError() {
		if (mStartResult != null) {
		}

		if (mBuyResult != null) {
		}
	}
}
