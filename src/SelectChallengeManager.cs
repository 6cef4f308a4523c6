using UnityEngine;
using System.Collections.Generic;
using System;

public class SelectChallengeManager : MonoBehaviour
{
	public  ChallengeTemplate mChallengeTemplate; //< model for Challenges
	public  UIScrollList      mChallengeList;     //< scroll list
	public  Transform         mChallengeNearestThisIsSelected;
	
	public  GameObject		 mDotTemplate;
	public  Transform		 mDotCenter;
	public  Vector3			 mDotPosDiff;
	public  float			 mSelectedDotScale;
	public  float 			 mSelectedDotScaleSpeed;
	
	private GameObject[]	 mDots;
	
	public  GameObject		mLeftArrow;
	public	GameObject		mRightArrow;
	
	// Hall of Fame info
	public bool 			beHallOfFame;            //< show the Hall of Fame?
	private  ChallengeData[] mChallenges;              //< live information
	private ChallengeTemplate[] mChallengeScreens;      //< information visible in the scroll list
	public Transform		NoHofChallangesText;
	
	// Currently selected info
	public static string CurrentlySelectedChallengeName = string.Empty;
    public static League CurrentLeague { get; set; }
	
	public static string CurrentlySelectedChallengeGuid
	{
		get
		{
			if(Local == null)
			{
				return string.Empty;
			}
			
			return Local.GetSelectedChallengeID();
		}
	}
	
	public static bool CanStartSelected { get; private set; }
	
	public GameObject mGoButton; // the Go button
	public GameObject mBuyButton; // the Buy button
	public SpriteText mBuyCost; // the number displayed when the buy button is active
	public GameObject mNoBuyButton; // the Buy button when the player has not reached a high score necessary
	public SpriteText mNoBuyCost; // the number displayed when the buy button is active
	public GameObject mAddTokensButton; // the add credits button (only displayed to logged in users)
	public SoundEffect	mUnlockChallengeSFX; // the sound fx to play when a challenge is unlocked
	
	private bool mUserIsLoggedIn;

	// Singletons
	private static SelectChallengeManager Local;

	private bool mHasUpdatedState = false;
	private int mSavedCurIndex = -2;
	
	private void Awake()
	{
		if(Local == null)
		{
			Local = this;
		}
	}

	// Use this for initialization
	void Start () 
	{
		if(mChallengeScreens == null)
		{
			mChallengeScreens = new ChallengeTemplate[0];
		}
		if(mDots == null)
		{
			mDots = new GameObject[0];
		}
	}
	
	private bool mFirstEnter = true;
	private void OnEnable()
	{
		mUserIsLoggedIn = !string.IsNullOrEmpty(WebServiceParameters.TokenID);
		
		mChallengeScreens = new ChallengeTemplate[0];
		mChallengeList.ClearList(true);
		DisableAllNavButtons();
		
		if(mDots != null)
		{
			for(int i=0; i<mDots.Length; i++)
			{
				Destroy(mDots[i]);
			}
		}
		mDots = new GameObject[0];
	}
	
	// Update is called once per frame
	private Ray mRay;
	private RaycastHit mHit;
	void Update () 
	{
		// first make sure we have challenges
		if(mChallengeScreens != null && mDots != null)
		{
			// The selection is whichever challenge screen lies nearest
			// mChallengeNearestThisIsSelected; a change of index clears mHasUpdatedState so the
			// bottom-right buttons are rebuilt once for the new selection.
			int aSelected = GetSelectedChallengeIndex();
			if(mSavedCurIndex != aSelected)
			{
				mSavedCurIndex = aSelected;
				mHasUpdatedState = false;
			}
			
			// control arrows
			if(aSelected <= 0 && mLeftArrow.activeSelf)
			{
				mLeftArrow.SetActive(false);
			}
			else if(aSelected > 0 && !mLeftArrow.activeSelf)
			{
				mLeftArrow.SetActive(true);
			}
			
			if(aSelected >= mChallengeScreens.Length-1 && mRightArrow.activeSelf)
			{
				mRightArrow.SetActive(false);
			}
			else if(aSelected < mChallengeScreens.Length-1 && !mRightArrow.activeSelf)
			{
				mRightArrow.SetActive(true);
			}
			
			// compute askable
			CanStartSelected = (aSelected >= 0 && aSelected < mChallenges.Length && 
				System.DateTime.UtcNow >= mChallenges[aSelected].mStartDate);
			
			// go through the dots
			for(int i=0; i<mDots.Length; i++)
			{
				if(mDots[i] != null)
				{
					if(i == aSelected)
					{
						Vector3 vec = mDots[i].transform.localScale;
						vec = Vector3.MoveTowards(vec, mSelectedDotScale*Vector3.one, Time.deltaTime*mSelectedDotScaleSpeed);
						mDots[i].transform.localScale = vec;
					}
					else
					{
						Vector3 vec = mDots[i].transform.localScale;
						vec = Vector3.MoveTowards(vec, Vector3.one, Time.deltaTime*mSelectedDotScaleSpeed);
						mDots[i].transform.localScale = vec;
					}
				}
			}
			
			// Runs once per selection change because mHasUpdatedState is set in every case;
			// clearing that flag is how a purchase forces the buttons to be rebuilt.
			if(CanStartSelected == true && !beHallOfFame && !mHasUpdatedState)
			{
				switch(mChallengeScreens[aSelected].mAvailability)
				{
				case ChallengeAvailability.UNAVAILABLE:
					// nothing to do here
					DisableBottomRightButtons();
					mHasUpdatedState = true;
					break;
				case ChallengeAvailability.AVAILABLE:
					DisableBottomRightButtons();
					if(mUserIsLoggedIn)
					{
						mAddTokensButton.SetActive(true);
					}
					// show go button
					mGoButton.SetActive(true);
					mGoButton.GetComponent<UIButton>().SetState(0);
					mHasUpdatedState = true;
					break;
				case ChallengeAvailability.CAN_UNLOCK:
					DisableBottomRightButtons();
					if(mUserIsLoggedIn)
					{
						// Buying is only offered to logged-in users, since a purchase needs their
						// session.
						mAddTokensButton.SetActive(true);
						mBuyButton.SetActive(true);
						mBuyCost.renderer.enabled = true;
						mBuyCost.Text = mChallenges[aSelected].mCost.ToString();
					}
					mHasUpdatedState = true;
				break;
				case ChallengeAvailability.CANNOT_UNLOCK:
					DisableBottomRightButtons();
					if(mUserIsLoggedIn)
					{
						mAddTokensButton.SetActive(true);
						// CANNOT_UNLOCK shows the same Buy button as CAN_UNLOCK here; mNoBuyButton
						// is never switched on.
						mBuyButton.SetActive(true);
						mBuyCost.renderer.enabled = true;
						mBuyCost.Text = mChallenges[aSelected].mCost.ToString();
					}
					mHasUpdatedState = true;
				break;
				}
			}
			else if(!CanStartSelected && !mHasUpdatedState)
			{
				// A challenge that has not started offers no button.
				DisableBottomRightButtons();
				mHasUpdatedState = true;
			}
		}
		
		UpdateDotSweepSelection();
	}
	
	void DisableBottomRightButtons()
	{
		if(!beHallOfFame)
		{
			// disable all possible buttons
			mGoButton.SetActive(false);
			mBuyButton.SetActive(false);
			mBuyCost.renderer.enabled = false;
			mNoBuyButton.SetActive(false);
			mNoBuyCost.renderer.enabled = false;
		}
	}
	
	void DisableAllNavButtons()
	{
		if(!beHallOfFame)
		{
			// disable all possible buttons
			mGoButton.SetActive(false);
			mBuyButton.SetActive(false);
			mBuyCost.renderer.enabled = false;
			mNoBuyButton.SetActive(false);
			mNoBuyCost.renderer.enabled = false;
			mAddTokensButton.SetActive(false);
		}
	}
	
	private void UpdateDotSweepSelection()
	{
	}
			
	
	public void RefreshChallengeData(object data)
	{
		RefreshChallengeData(ChallengeList.Parse(data));
	}
	
	/// <summary>
	/// Free challenges (cost 0) sort before all paid ones, and paid ones sort by ascending cost,
	/// e.g. costs 50, 0, 20 become 0, 20, 50.
	/// </summary>
	private int ChallengeDataCostComparison(ChallengeData x, ChallengeData y)
	{
		if(x.mCost == 0)
		{
			if(y.mCost == 0)
			{
				return 0;
			}
			return -1;
		}
		else
		{
			if(y.mCost == 0)
			{
				return 1;
			}
		}
		
		int aComparison = x.mCost.CompareTo(y.mCost);
		if(aComparison != 0)
		{
			return aComparison;
		}
		
		return x.mCost.CompareTo(y.mCost);
	}
	
	/// <summary>
	/// Puts AVAILABLE challenges first and treats every other availability as equal. List.Sort is
	/// not stable, so order within each group is not kept.
	/// </summary>
	private int ChallengeAvailabilityComparison(ChallengeData x, ChallengeData y)
	{
		if(x.mAvailability == ChallengeAvailability.AVAILABLE)
		{
			if(y.mAvailability == ChallengeAvailability.AVAILABLE)
			{
				return 0;
			}
			return -1;
		}
		else
		{
			if(y.mAvailability == ChallengeAvailability.AVAILABLE)
			{
				return 1;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Rebuilds the whole list: sorts, keeps only the challenges that belong on this screen (live
	/// or hall of fame), creates a scroll item and a dot per kept challenge, then picks which item
	/// to show.
	/// </summary>
	public void RefreshChallengeData(ChallengeData[] data)
	{	
		mChallengeScreens = new ChallengeTemplate[0];
		
		// clean-up old challenges and reset scroll list to first position
		mChallengeList.ClearList(true);
		
		// sort data
		List<ChallengeData> aList = new List<ChallengeData>();
		foreach(ChallengeData aData in data)
		{
			aList.Add(aData);
		}
		// mUserIsLoggedIn is set in OnEnable, so data that arrives before the screen is enabled is
		// sorted by the previous login state.
		if(mUserIsLoggedIn)
		{
			aList.Sort(ChallengeDataCostComparison);
		}
		else
		{
			aList.Sort(ChallengeAvailabilityComparison);
		}
		mChallenges = aList.ToArray();
		aList.Clear();
		
		// filter the right challenges
		ChallengeData[] aList2 = new ChallengeData[0];
		System.DateTime aDT = System.DateTime.UtcNow;
		for(int i=0; i<mChallenges.Length; i++)
		{
			// A challenge that has not started yet belongs only on the live screen, and one that
			// has ended belongs only in the hall of fame; anything else is judged by its current
			// round.
			if(aDT < mChallenges[i].mStartDate && !beHallOfFame)
			{
				ArrayHelper.AddObjectToArray(mChallenges[i], aList2, out aList2);
			}
			else
			if(aDT >= mChallenges[i].mEndDate && beHallOfFame)
			{
				ArrayHelper.AddObjectToArray(mChallenges[i], aList2, out aList2);
			}
			else
			{
				for(int j=0; j<mChallenges[i].mRounds.Length; j++)
				{
					// Only the first round whose time window holds now decides the outcome; the
					// break stops the search there. A challenge with no running round is left out.
					if(aDT >= mChallenges[i].mRounds[j].mStartDate && 
						aDT < mChallenges[i].mRounds[j].mEndDate)
					{
						if(mChallenges[i].mRounds[j].Division == null)
						{
							// With no division info, the first round counts as live and later
							// rounds count as hall of fame.
							if(j == 0 && !beHallOfFame)
							{
								ArrayHelper.AddObjectToArray(mChallenges[i], aList2, out aList2);
							}
							else
							if(j > 0 && beHallOfFame)
							{
								ArrayHelper.AddObjectToArray(mChallenges[i], aList2, out aList2);
							}
						}
						else
						if((mChallenges[i].mRounds[j].Division.mStatus == "CanPlay") != beHallOfFame)
						{
							ArrayHelper.AddObjectToArray(mChallenges[i], aList2, out aList2);
						}
						else
						if((mChallenges[i].mRounds[j].Division.mStatus == "WaitingForResults" && 
							mChallenges[i].mRounds[j].Division.mOwnScore > 2) != beHallOfFame && mChallenges[i].mRounds[j].Division.mStatus != "CanPlay")
						{
							ArrayHelper.AddObjectToArray(mChallenges[i], aList2, out aList2);
						}
						break;
					}
				}
			}
		}
		mChallenges = aList2;
		
		// go through the challenges
		int anIndexToShow = 0;
		int aNewIndex = mChallenges.Length - 1;
		for(int i=0; i<mChallenges.Length; i++)
		{
			// add a new element for each of them
			GameObject obj = Instantiate(mChallengeTemplate.gameObject) as GameObject;
			
			// give it the challenge information
			ChallengeTemplate aCTemplate = obj.GetComponent<ChallengeTemplate>();
			
			mChallengeList.AddItem(obj);
			if(aCTemplate != null)
			{
				ArrayHelper.AddObjectToArray(aCTemplate, mChallengeScreens, out mChallengeScreens);
				
				// A challenge whose start equals now counts as not started here, while the filter
				// above uses >=, so at that exact tick the two disagree.
				bool canStart = mChallenges[i].mStartDate.CompareTo(DateTime.UtcNow) < 0;
				if(beHallOfFame)
				{
					aCTemplate.SetTemplateAvailability(ChallengeAvailability.HALL_OF_FAME);
				}
				else
				if(canStart && mChallenges[i].mPrerequisitesMet)
				{
					aCTemplate.SetTemplateAvailability(ChallengeAvailability.AVAILABLE);
				}
				else
				if(canStart && !mChallenges[i].mPrerequisitesMet)
				{
					aCTemplate.SetTemplateAvailability(ChallengeAvailability.CAN_UNLOCK);
				}
				else
				if(!canStart && mChallenges[i].mPrerequisitesMet)
				{
					aCTemplate.SetTemplateAvailability(ChallengeAvailability.UNAVAILABLE);
				}
				else
				{
					aCTemplate.SetTemplateAvailability(ChallengeAvailability.CANNOT_UNLOCK);
				}
				aCTemplate.HallOfFame(beHallOfFame);
				int aNewBefore = ChallengeTemplate.mNewChallenges;
				aCTemplate.MakeMeBeautiful(mChallenges[i]);
				aNewIndex = ChallengeTemplate.mNewChallenges > aNewBefore ? i : aNewIndex;
				
				// A challenge chosen before wins the initial scroll position; without one, the
				// last challenge whose template reports a current league (index >= 0) is used.
				if(!string.IsNullOrEmpty(WebServiceParameters.CurrentlySelectedChallengeID))
				{
					if(mChallenges[i].mChallengeID == WebServiceParameters.CurrentlySelectedChallengeID)
					{
						anIndexToShow =  i;
					}
				}
				else
				{
					var activeLeagueIndex = aCTemplate.FindCurrentLeague();
					anIndexToShow = activeLeagueIndex >= 0 ? i : anIndexToShow;
				}
			}
		}
		
		var numberNewChallenges = ChallengeTemplate.mNewChallenges;
		// The counter is a static on ChallengeTemplate, filled in while the templates are built,
		// and it is reset below so each batch raises one toast.
		if(numberNewChallenges > 1)
		{
			ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_NEW_CHALLENGES_AVAILABLE_TITLE"), 
														 NeoLanguageManager.Get("TOAST_NEW_CHALLENGES_AVAILABLE_DESC"));
		}
		else if(numberNewChallenges == 1)
		{
			ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_NEW_CHALLENGE_AVAILABLE_TITLE"), 
														 NeoLanguageManager.Get("TOAST_NEW_CHALLENGE_AVAILABLE_DESC_PART_0") + 
														 " "+mChallenges[aNewIndex].mName+" " +
														 NeoLanguageManager.Get("TOAST_NEW_CHALLENGE_AVAILABLE_DESC_PART_1") +
														 " " + (mChallenges[aNewIndex].mPrizes.Length > 0 ? mChallenges[aNewIndex].mPrizes[0] : NeoLanguageManager.Get("SELECT_CHALLENGE_NO_PRIZE")) + "!");
		}
		// reset new challenge counter
		ChallengeTemplate.mNewChallenges = 0;
		
		// make sure the 0 or 1 item is showing
		if(mFirstEnter)
		{
			mChallengeList.ScrollToItem(0, 0.01f);
			mFirstEnter = false;
		}
		else
		{
			mChallengeList.ScrollToItem(anIndexToShow, 0.01f);
		}
		
		// display the number of dots needed
		// clean up possible ones already present
		if(mDots != null)
		{
			for(int i=0; i<mDots.Length; i++)
			{
				Destroy(mDots[i]);
			}
		}
		// alright, create the dots!
		mDots = new GameObject[mChallengeScreens.Length];
		// Dots are centred on mDotCenter: with 3 dots and a step d, they sit at center - d,
		// center, center + d.
		Vector3 vecMin = mDotCenter.position - mDotPosDiff*(mDots.Length-1)/2.0f;
		for(int i=0; i<mDots.Length; i++)
		{
			// Instantiate a new dot
			Vector3 vecDotPos = vecMin + mDotPosDiff*i;
			mDots[i] = Instantiate(mDotTemplate, vecDotPos, Quaternion.identity) as GameObject;
			mDots[i].transform.parent = mDotCenter;
			ButtonMakeScrollListScrollToItem aScrollButton = mDots[i].GetComponentInChildren<ButtonMakeScrollListScrollToItem>();
			if(aScrollButton != null)
			{
				aScrollButton.mScrollList = mChallengeList;
				// Index i is valid only while every created item had a ChallengeTemplate, because
				// mChallengeScreens skips items that lack one.
				aScrollButton.mListItem = mChallengeScreens[i].GetComponent<UIListItemContainer>();
				aScrollButton.mTime = 0.2f;
			}
		}
		
		if(NoHofChallangesText != null)
		{
			// aList2 and mChallenges hold the same array at this point, so this is true only when
			// the hall of fame has nothing to show.
			NoHofChallangesText.gameObject.SetActive(beHallOfFame && aList2.Length < 1);
		}
	}
	
	/// <summary>
	/// Returns the first non-null round whose window contains now (start inclusive, end exclusive);
	/// current is null when there is none.
	/// </summary>
	private bool FindCurrentChallengeRound(ChallengeRound[] rounds, out ChallengeRound current)
	{
        System.DateTime aDT = System.DateTime.UtcNow;
		for(int i=0; i<rounds.Length; i++)
		{
			if(rounds[i] != null && aDT.CompareTo(rounds[i].mStartDate) >= 0 && aDT.CompareTo(rounds[i].mEndDate) < 0)
			{
				current = rounds[i];
				return true;
			}
		}
		current = null;
		return false;
	}
	
	/// <summary>
	/// Screens farther than 100000 units from the marker are never picked; if none are nearer, the
	/// result is null.
	/// </summary>
	public ChallengeTemplate GetSelectedChallenge()
	{
		// Make sure we have entries to choose from
		if(mChallengeScreens != null)
		{
			// create comparison ariables
			float aMin 			= 100000.0f;
			int aMinIndex		= -1;
			
			// now compute smallest distance of all the Challenges
			for(int i=0; i<mChallengeScreens.Length; i++)
			{
				if(mChallengeScreens[i] != null)
				{
					Vector3 aDiffVec 	= mChallengeNearestThisIsSelected.position - mChallengeScreens[i].transform.position;
					float aDist			= aDiffVec.magnitude;
					if(aDist < aMin)
					{
						aMin 		= aDist;
						aMinIndex	= i;
					}
				}
			}
			
			// if an element was found we can return it
			if(aMinIndex >= 0 && aMinIndex < mChallengeScreens.Length && mChallengeScreens[aMinIndex] != null)
			{
				return mChallengeScreens[aMinIndex];
			}
		}
		
		// else there is no current Challenge selected
		return null;
	}
	
	/// <summary>
	/// Gives "NO_CH" rather than null or empty when nothing is selected.
	/// </summary>
	public string GetSelectedChallengeID()
	{
		// Make sure we have entries to choose from
		if(mChallengeScreens != null)
		{
			// create comparison ariables
			float aMin 			= 100000.0f;
			int aMinIndex		= -1;
			
			// now compute smallest distance of all the Challenges
			for(int i=0; i<mChallengeScreens.Length; i++)
			{
				if(mChallengeScreens[i] != null)
				{
					Vector3 aDiffVec 	= mChallengeNearestThisIsSelected.position - mChallengeScreens[i].transform.position;
					float aDist			= aDiffVec.magnitude;
					if(aDist < aMin)
					{
						aMin 		= aDist;
						aMinIndex	= i;
					}
				}
			}
			
			// if an element was found we can return it
			if(aMinIndex >= 0 && aMinIndex < mChallengeScreens.Length && mChallengeScreens[aMinIndex] != null)
			{
				return mChallengeScreens[aMinIndex].ChallengeID;
			}
		}
		
		// else there is no current Challenge selected
		return "NO_CH";
	}
	
	public string GetSelectedChallengeTitle()
	{
		// Make sure we have entries to choose from
		if(mChallengeScreens != null)
		{
			// create comparison ariables
			float aMin 			= 100000.0f;
			int aMinIndex		= -1;
			
			// now compute smallest distance of all the Challenges
			for(int i=0; i<mChallengeScreens.Length; i++)
			{
				if(mChallengeScreens[i] != null)
				{
					Vector3 aDiffVec 	= mChallengeNearestThisIsSelected.position - mChallengeScreens[i].transform.position;
					float aDist			= aDiffVec.magnitude;
					if(aDist < aMin)
					{
						aMin 		= aDist;
						aMinIndex	= i;
					}
				}
			}
			
			// if an element was found we can return it
			if(aMinIndex >= 0 && aMinIndex < mChallengeScreens.Length && mChallengeScreens[aMinIndex] != null)
			{
				return mChallengeScreens[aMinIndex].mChallengeTitle.Text;
			}
		}
		
		// else there is no current Challenge selected
		return "NO_CH";
	}
	
	public int GetSelectedChallengeIndex()
	{
		// Make sure we have entries to choose from
		if(mChallengeScreens != null)
		{
			// create comparison ariables
			float aMin 			= 100000.0f;
			int aMinIndex		= -1;
			
			// now compute smallest distance of all the Challenges
			for(int i=0; i<mChallengeScreens.Length; i++)
			{
				if(mChallengeScreens[i] != null)
				{
					Vector3 aDiffVec 	= mChallengeNearestThisIsSelected.position - mChallengeScreens[i].transform.position;
					float aDist			= aDiffVec.magnitude;
					if(aDist < aMin)
					{
						aMin 		= aDist;
						aMinIndex	= i;
					}
				}
			}
			
			// if an element was found we can return it
			if(aMinIndex >= 0 && aMinIndex < mChallengeScreens.Length && mChallengeScreens[aMinIndex] != null)
			{
				return aMinIndex;
			}
		}
		
		// else there is no current Challenge selected
		return -1;
	}
	
	/// <summary>
	/// dir is added to the selected index and wraps once around the ends, so -1 from the first item
	/// goes to the last; a dir with magnitude above the list length can still fall outside and does
	/// nothing.
	/// </summary>
	public void ScrollLeftRight(int dir)
	{
		if(mChallengeScreens != null)
		{
			// create comparison ariables
			float aMin 			= 100000.0f;
			int aMinIndex		= -1;
			
			// now compute smallest distance of all the Challenges
			for(int i=0; i<mChallengeScreens.Length; i++)
			{
				if(mChallengeScreens[i] != null)
				{
					Vector3 aDiffVec 	= mChallengeNearestThisIsSelected.position - mChallengeScreens[i].transform.position;
					float aDist			= aDiffVec.magnitude;
					if(aDist < aMin)
					{
						aMin 		= aDist;
						aMinIndex	= i;
					}
				}
			}
			
			// found correct index now get it and the next/previous one 
			// and scroll it to the correct location
			if(aMinIndex >= 0 && aMinIndex < mChallengeScreens.Length && mChallengeScreens[aMinIndex] != null)
			{
				int aNextIndex = aMinIndex + dir;
				if(aNextIndex < 0)
				{
					aNextIndex += mChallengeScreens.Length;
				}
				else
				if(aNextIndex >= mChallengeScreens.Length)
				{
					aNextIndex -= mChallengeScreens.Length;
				}
				if(aNextIndex >= 0 && aNextIndex < mChallengeScreens.Length && mChallengeScreens[aNextIndex] != null)
				{
					UIListItemContainer anItemContainer = mChallengeScreens[aNextIndex].GetComponent<UIListItemContainer>();
					if(anItemContainer != null)
					{
						mChallengeList.ScrollToItem(anItemContainer, 0.2f);
					}
				}
			}
		}
	}
	
	private ChallengeData mChallengeBeingBought;
	
	public void BuyChallenge()
	{
		// game start code
		int aMinIndex									= GetSelectedChallengeIndex();
		ChallengeTemplate aTemplate 						= GetSelectedChallenge();
		// aTemplate is null when nothing is selected. Any state other than CAN_UNLOCK, or too few
		// credits, opens the get-credits screen instead of buying.
		if(aTemplate.mAvailability == ChallengeAvailability.CAN_UNLOCK && Wallet.Credits >= aTemplate.mCost)
		{
			List<string> items 				= new List<string>();
			// The purchase is for the challenge's first prerequisite item, so mPrerequisites must
			// not be empty.
			items.Add(mChallenges[aMinIndex].mPrerequisites[0]);
			
			// Kept so the completion callback knows which challenge was bought, even if the
			// selection has changed meanwhile.
			mChallengeBeingBought			= mChallenges[aMinIndex];
			Debug.Log("Request purchase of item: " + mChallengeBeingBought.mPrerequisites[0]);
			
			WebServices.BuyItems(BoostPlayerManager.TmpSessionID, items, aTemplate.mCost).OnCompleteEvent = BuyChallengeRequestDone;
			// Every increase here is matched by one decrease at the start of
			// BuyChallengeRequestDone, whether the request succeeded or failed.
			SpinningFootballManager.IncreaseSpinningFootball();
		}
		else
		{
			GetTokensManager.NeedMoreMoney	= true;
			GetTokensManager.ShowGetTokens();
		}
	}

	
	private void BuyChallengeRequestDone(WebResult result)
	{
		SpinningFootballManager.DecreaseSpinningFootball();
		
		if(!result.Success)
		{
			TextScrollPopups.RequestPopup(new TextScrollPopups.ScrollTextPopupRequest()
			{
				Text = (Application.internetReachability == NetworkReachability.NotReachable ? NeoLanguageManager.Get("ERROR_NO_INTERNET_CONNECTION") : NeoLanguageManager.Get(result.Error)),
				ReturnButtonText = NeoLanguageManager.Get("BUTTON_OK"),
				Title			= NeoLanguageManager.Get(result.Error),
				Small 			= true,
				Error			= true,
			});
			
			Debug.Log("Purchase of item '" + mChallengeBeingBought.mPrerequisites[0] + "' failed");
		}
		else
		{
			Debug.Log("Purchase of item '" + mChallengeBeingBought.mPrerequisites[0] 
				+ "' succeeded\nProceeding to update Challenge Screens");
			
			// The server may leave out the new balance; when it does, the local wallet is not
			// changed.
			if(result.Data.ContainsKey("CreditsLeft"))
			{
				Wallet.SetCredits(int.Parse(result.Data["CreditsLeft"].ToString()));
			}
			
			if(mChallengeBeingBought != null)
			{
				mChallengeBeingBought.SetAvailability(ChallengeAvailability.AVAILABLE);
				ChallengeUpdater.ForceUpdateAllOnNextCheck();
				mHasUpdatedState		= false;
				
				mUnlockChallengeSFX.Play();
			}
			// Rebuilds every screen because the purchase changed the data behind one of them; this
			// relies on mChallengeScreens and mChallenges still lining up one to one.
			for(int i=0; i<mChallengeScreens.Length; i++)
			{
				mChallengeScreens[i].MakeMeBeautiful(mChallenges[i]);
			}
		}
	}
	
}
