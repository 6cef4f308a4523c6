using UnityEngine;

/// <summary>
/// Checks when a challenge screen is shown (fetching the list unless the last one is newer than
/// mUpdateInterval and no forced update is pending) and every mUpdateInterval while one is shown;
/// each list goes to the shown screens through SelectChallengeManager.RefreshChallengeData.
/// </summary>
public class ChallengeUpdater : MonoBehaviour
{
	public SelectChallengeManager[] mManagers; //< the live and hall of fame screens
	public float mUpdateInterval = 300.0f;     //< seconds before a list counts as old
	
	private static bool mForceUpdate = false;
	
	private object    mChallengeList;          //< the last list received, unparsed
	private float     mAge;                    //< seconds since mChallengeList was fetched
	private WebResult mRequest;
	private bool[]    mShown;
	
	/// <summary>
	/// Makes the next check fetch the list whatever its age.
	/// </summary>
	public static void ForceUpdateAllOnNextCheck()
	{
		mForceUpdate = true;
	}
	
	void Update()
	{
		mAge += Time.deltaTime;
		if(mShown == null || mShown.Length != mManagers.Length)
		{
			mShown = new bool[mManagers.Length];
		}
		
		bool fetch = false;
		bool anyShown = false;
		for(int i=0; i<mManagers.Length; i++)
		{
			bool shown = mManagers[i] != null && mManagers[i].gameObject.activeInHierarchy;
			// A screen clears its list when enabled: a newly shown one gets the last list at once
			// while it is new, else a fetch.
			if(shown && !mShown[i])
			{
				if(mChallengeList != null && mAge < mUpdateInterval && !mForceUpdate)
				{
					mManagers[i].RefreshChallengeData(mChallengeList);
				}
				else
				{
					fetch = true;
				}
			}
			mShown[i] = shown;
			anyShown |= shown;
		}
		
		if(anyShown && mAge >= mUpdateInterval)
		{
			fetch = true;
		}
		
		if(fetch && mRequest == null)
		{
			mForceUpdate = false;
			mAge = 0.0f;
			mRequest = WebServices.ListChallenges();
		}
		
		if(mRequest != null && mRequest.IsDone)
		{
			if(mRequest.Success)
			{
				mChallengeList = mRequest.Data["Challenges"];
				for(int i=0; i<mManagers.Length; i++)
				{
					if(mShown[i])
					{
						mManagers[i].RefreshChallengeData(mChallengeList);
					}
				}
			}
			else
			{
				Debug.Log("Challenge list request failed: " + mRequest.Error);
			}
			mRequest = null;
		}
	}
}
