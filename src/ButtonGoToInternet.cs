/*
 * Opens a web page for the current platform and team when pressed. Presses are limited by a
 * cooldown and ignored while the network is unreachable.
 */
using UnityEngine;

public class ButtonGoToInternet : ButtonAction
{
	public string mDefaultWebPage = WebServiceParameters.FacebookDefaultLink;
	public bool mDisregardPlatform = false;
	public bool isFacebookButton = false;
	public GoToInternetHow[] mURLs;

	public float mWaitBetweenAccess = 2.0f;
	private float mWaitBetweenAccessTimer;
	public override void Start ()
	{
		base.Start ();
		// The timer starts full, so the first press is accepted. Each press resets it to zero and
		// Update refills it; with 2 seconds, the next press works about 2 seconds later.
		mWaitBetweenAccessTimer = mWaitBetweenAccess;
	}
	


	void Update()
	{
		if(mWaitBetweenAccessTimer<mWaitBetweenAccess)
		{
			mWaitBetweenAccessTimer+=Time.deltaTime;
		}
	}

	public override void InputAction(ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton && mWaitBetweenAccessTimer>=mWaitBetweenAccess && Application.internetReachability != NetworkReachability.NotReachable)
		{
			string ToGo = mDefaultWebPage;
			
			if(mURLs!=null)
			{
				// Facebook buttons pick a fixed link for each platform and ignore the entries in
				// mURLs, though mURLs must still be non-null to reach this branch.
				if(isFacebookButton)
				{
					switch(Application.platform)
					{
						case RuntimePlatform.Android:
						case RuntimePlatform.OSXEditor:
						case RuntimePlatform.OSXPlayer:
						case RuntimePlatform.OSXWebPlayer:
						case RuntimePlatform.WindowsEditor:
						case RuntimePlatform.WindowsPlayer:
						case RuntimePlatform.WindowsWebPlayer:
							ToGo = WebServiceParameters.FacebookAndroidLink;
							break;
						case RuntimePlatform.IPhonePlayer:
							ToGo = WebServiceParameters.FacebookIOSLink;
							break;
						default:
							ToGo = mDefaultWebPage;
							break;
					}

					
				}
				else
				{
					// The first entry that matches the team wins, and it must also match the
					// running platform unless mDisregardPlatform is set. With no match, the
					// default page is used.
					for(int i=0;i<mURLs.Length;i++)
					{
						if(mURLs[i]!=null)
						{
							if(mDisregardPlatform || mURLs[i].platform == Application.platform)
							{
								if(mURLs[i].team == TeamCentralControl.Team)
								{
									ToGo = mURLs[i].URL;
									break;
								}
							}
						}
					}
				}
			}
			
			mWaitBetweenAccessTimer = 0;
			
			Application.OpenURL(ToGo);
		}
	}
}
