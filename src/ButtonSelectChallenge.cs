/*
 * Starts the selected challenge on the server and opens the play screen once the response arrives.
 * A press needs a stored token, or the sign-up screen opens instead. It copies the challenge's ID,
 * title, league and best score into shared static state, then starts one request. Update mirrors
 * whether a start is allowed in the button state, rechecks visibility about once a second, and
 * polls the request.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonSelectChallenge : ButtonAction
{
	public SelectChallengeManager mManager;
	public string mSwitchToScreenID;
	public string mSignUpID;
	public Popup mWrongVersionPopup;

	private float mCheckTimer=1.0f;
	private Collider mCollider;
	public MeshRenderer[] mRenderers;
	
	private BTButton mButtonControl;
	
	private WebResult  mStartResult;
	
	public override void Start()
	{
		base.Start();
		mButtonControl=GetComponent<BTButton>();
		mCollider=collider;
	}
	
	void OnEnable()
	{
		Check();
	}
	
	void Update()
	{
		if(SelectChallengeManager.CanStartSelected && mButtonControl.controlState == UIButton.CONTROL_STATE.DISABLED)
		{
			mButtonControl.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else if(!SelectChallengeManager.CanStartSelected && mButtonControl.controlState != UIButton.CONTROL_STATE.DISABLED)
		{
			mButtonControl.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		
		
		mCheckTimer-=Time.deltaTime;
		if(mCheckTimer<=0)
		{
			Check();
			// Adding one instead of resetting keeps the period near one second; for example, -0.02
			// becomes 0.98.
			mCheckTimer++;
		}
		
		
		if(mStartResult!=null && mStartResult.IsDone)
		{
			SpinningFootballManager.DecreaseSpinningFootball();
			if(!mStartResult.Success)
			{
				HandleError();
				return;
			}

			// Form, SessionId and ActiveItems are read from the response data; a missing
			// ActiveItems list is treated as empty.
			WebServiceParameters.Form   = double.Parse(mStartResult.Data["Form"].ToString());

			BoostPlayerManager.TmpSessionID=(string)mStartResult.Data["SessionId"];

			List<object> activeItems = mStartResult.Data["ActiveItems"] as List<object>;
			if(activeItems==null)
				activeItems = new List<object>(0);

			List<string> items = new List<string>(activeItems.Count);

			foreach(object it in activeItems)
			{
				items.Add(it.ToString());
			}

			PlayerManager.UpdatePlayers(items,Wallet.Points);
		

			MenuManager.GoToMenuScreen(mSwitchToScreenID);
			mStartResult=null;
		}
	}

	private void HandleError()
	{
		if(mStartResult!=null)
		{
			// A missing Result entry, or any code other than IncorrectVersionId, returns to the
			// splash screen; a version mismatch shows the wrong-version popup instead. Every
			// branch clears the request.
			if(mStartResult.Data==null || !mStartResult.Data.ContainsKey("Result"))
			{
				mStartResult = null;
				MenuManager.GoToMenuScreen("_01Splash");
			}
			else if(mStartResult.Data["Result"].ToString()=="IncorrectVersionId")
			{
				mStartResult = null;
				PopupManager.PolitePopup(mWrongVersionPopup);
			}
			else
			{
				mStartResult = null;
				MenuManager.GoToMenuScreen("_01Splash");
			}
		}
	}
	private void Check()
	{
		if(mManager!=null)
		{
			string challengeId = mManager.GetSelectedChallengeID();
			// NO_CH hides the button by disabling its collider and every assigned renderer; any
			// other ID shows them again.
			if(challengeId == "NO_CH")
			{
				if(mCollider!=null)
					mCollider.enabled=false;
				for(int i=0;i<mRenderers.Length;i++)
				{
					if(mRenderers[i]!=null)
						mRenderers[i].enabled=false;
				}
			}
			else
			{
				if(mCollider!=null)
					mCollider.enabled=true;
				for(int i=0;i<mRenderers.Length;i++)
				{
					if(mRenderers[i]!=null)
						mRenderers[i].enabled=true;
				}
			}
		}
	}
	
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton && mManager!=null)
		{
			if(string.IsNullOrEmpty(WebServiceParameters.TokenID))
			{
				MenuManager.GoToMenuScreen(mSignUpID);
				return;
			}
			ChallengeTemplate ch = mManager.GetSelectedChallenge();
			if(ch!=null)
			{
				WebServiceParameters.CurrentlySelectedChallengeID = ch.ChallengeID;
				
				CachedChallenge.recentlyPlayedChallenge = ch.ChallengeID;
				SelectChallengeManager.CurrentlySelectedChallengeName = ch.mChallengeTitle.Text;
				int currentLeague = ch.FindCurrentLeague();
				// Values 0 to 3 map to Qualifying through Final; any other value leaves
				// CurrentLeague as it was.
				switch (currentLeague) {
				case 0:
					SelectChallengeManager.CurrentLeague = League.Qualifying;
					break;
				case 1:
					SelectChallengeManager.CurrentLeague = League.QuarterFinal;
					break;
				case 2:
					SelectChallengeManager.CurrentLeague = League.SemiFinal;
					break;
				case 3:
					SelectChallengeManager.CurrentLeague = League.Final;
					break;
				}

				
				GameLogic.CurrentChallengeHighscore = ch.CurrentPersonalBest;
				
				// A request already in flight is not replaced, so repeated presses start only one
				// game.
				if(mStartResult==null)
				{
					mStartResult = WebServices.StartGame(WebServiceParameters.CurrentlySelectedChallengeID);
					SpinningFootballManager.IncreaseSpinningFootball();
				}
			}
		}
	}
}
