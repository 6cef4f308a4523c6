/*
 * Grants the welcome credits once per install. The first call reads a saved PlayerPrefs flag; a
 * granted reward sets that flag, queues a localized toast and sets the wallet's credits.
 */
using UnityEngine;

public class WelcomeReward : MonoBehaviour
{
	private static bool mInitiated = false;
	private static bool mShowReward = true;
	
	public static void GiveReward(int credits)
	{
		if(mInitiated==false)
		{
			mInitiated=true;
			// The flag is read only on the first call in a run; after that, the static field alone
			// decides.
			mShowReward = PlayerPrefs.GetInt("WelcomeRewardHasBeenShown",0) == 0;
		}
		if (!mShowReward)
			return;

		PlayerPrefs.SetInt("WelcomeRewardHasBeenShown",1);
		mShowReward=false;
		ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_WELCOME_GIFT_TITLE"),NeoLanguageManager.Get("TOAST_WELCOME_GIFT_DESC_PART_0")+" "+credits.ToString()+" "+NeoLanguageManager.Get("TOAST_WELCOME_GIFT_DESC_PART_1"));
		Wallet.SetCredits(credits);
	}
}
