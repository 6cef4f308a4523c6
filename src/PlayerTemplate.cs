/*
 * Shows one Player on a menu card (name, description, portrait, power and precision bars) and
 * sorts it into one of three states. MakeMeBeautiful stores the player, fills the card and shows
 * the stamp or unlock panel for its state. OnEnable repeats this, so the card is rebuilt each time
 * it is re-enabled. When no player is set, State and Cost return fixed fallbacks, and ChoosePlayer
 * hands only an unlocked player to PlayerManager.
 */
using UnityEngine;

public class PlayerTemplate : MonoBehaviour 
{
	//===============================================
	
	public enum PlayerState
	{
		UNLOCKED = 0,
		CANUNLOCK,
		LOCKED
	};
	
	//===============================================
	
	public SpriteText 		mPlayerName;
	public SpriteText 		mPlayerDescription;
	public MeshRenderer 	mPlayerPortait;
	
	public GameObject		mUnlockProgressObject;
	public UISlider 		mUnlockSlider;
	public SpriteText 		mUnlockProgressText;
	
	public GameObject		mUnlockTextsObject;
	
	public GameObject 		mUnlockRequirementsObject;
	public SpriteText		mUnlockRequirementsText;
	
	public UISlider			mPowerBar;
	public UISlider			mPrecisionBar;
	
	public GameObject		mSTAMPLocked;
	public GameObject		mSTAMPReady;
	
	//===============================================
	
	private Player mPlayer;
	public Player PlayerObject
	{
		get { return mPlayer; }
	}
	private PlayerState mState = PlayerState.LOCKED;
	public PlayerState State
	{
		// With no player assigned this reports LOCKED, whatever mState holds.
		get { return (mPlayer != null ? mState : PlayerState.LOCKED); }
	}
	public int Cost
	{
		// With no player assigned this returns a large fixed cost instead of reading a null
		// player.
		get { return (mPlayer != null ? mPlayer.mCoinCost : 99999999); }
	}
	
	
	void OnEnable() 
	{
		// The card is rebuilt only after MakeMeBeautiful has assigned a player.
		if(mPlayer != null)
		{
			MakeMeBeautiful(mPlayer);
		}
	}
	
	
	public void MakeMeBeautiful(Player pl)
	{
		// Stamps are cleared even for a null player, whose texts and bars keep their old values.
		ClearStamps();
		
		// set player
		mPlayer							= pl;
		if(mPlayer != null)
		{
			// set information
			mPlayerName.Text				= mPlayer.mName;
			mPlayerDescription.Text			= mPlayer.mDescription;
			mPlayerPortait.material.SetTexture("_MainTex", mPlayer.mPortrait);
			mPowerBar.Value					= mPlayer.PowerBar;
			mPrecisionBar.Value				= mPlayer.PrecisionBar;
			
			// All three panels are hidden first, so each branch below re-enables only what it
			// needs.
			ActiveRecursively.Set(mUnlockProgressObject, false);
			ActiveRecursively.Set(mUnlockTextsObject, false);
			ActiveRecursively.Set(mUnlockRequirementsObject, false);
			if(mPlayer.IsUnlocked)
			{
				mState						= PlayerState.UNLOCKED;
				PlaceStamp(MenuStamps.READY);
			}
			else if(mPlayer.Progress >= 0)
			{
				// A non-negative Progress means unlocking is underway, e.g. Progress 3 with
				// UnlockCost 10 shows "3 / 10".
				mState						= PlayerState.CANUNLOCK;
				ActiveRecursively.Set(mUnlockProgressObject, true);
				ActiveRecursively.Set(mUnlockTextsObject, true);
				mUnlockSlider.Value			= mPlayer.ProgressBar;
				mUnlockProgressText.Text	= mPlayer.Progress.ToString() + " / " + mPlayer.UnlockCost.ToString();
			}
			else
			{
				mState 						= PlayerState.LOCKED;
				PlaceStamp(MenuStamps.LOCKED);
				ActiveRecursively.Set(mUnlockRequirementsObject, true);
				Player[] aPList				= PlayerManager.GetPlayers();
				// This text stays when the player is first in the list or its name is not found.
				mUnlockRequirementsText.Text= "previous player";
				for(int i=0; i<aPList.Length; i++)
				{
					// Matching is by name, and the entry just before it is shown, e.g. for list A,
					// B, C a card for C shows "B".
					if(i > 0 && aPList[i].mName == mPlayer.mName)
					{
						mUnlockRequirementsText.Text = aPList[i-1].mName;
						break;
					}
				}
			}
		}
	}
	
	void PlaceStamp(MenuStamps Stamp)
	{
		// Clearing first keeps at most one stamp visible.
		ClearStamps();
		switch(Stamp)
		{
		case MenuStamps.LOCKED:
			mSTAMPLocked.SetActive(true);
			break;
		case MenuStamps.READY:
			mSTAMPReady.SetActive(true);
			break;
		}
	}
	
	void ClearStamps()
	{
		mSTAMPLocked.SetActive(false);
		mSTAMPReady.SetActive(false);
	}
	
	public bool ChoosePlayer()
	{
		// Players that are not unlocked are refused with false.
		if(mPlayer != null && mPlayer.IsUnlocked)
		{
			PlayerManager.SetActivePlayer(mPlayer);
			return true;
		}
		return false;
	}
}
