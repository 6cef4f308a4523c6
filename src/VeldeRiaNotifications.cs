/*
 * Keeps one persistent instance that stores the player's push notification choice in PlayerPrefs
 * and passes it to the Android push component and, when a token ID exists, to the web service
 * subscribe or unsubscribe calls. With no saved choice it only raises mAndroidPopUpReady;
 * SendAndroidPopUp then asks the player, and YesPopup or NoPopup set the choice. The static
 * members use mInstance, so they need a woken instance.
 */
using UnityEngine;

public class VeldeRiaNotifications : MonoBehaviour
{
	public static bool mAndroidPopUpReady { get; private set; }

	public PushNotificationsAndroid mAndroid;
	public PushNotificationsIOS mIOS;

	static VeldeRiaNotifications mInstance = null;

	static bool mWantNotifications = true;

	public static bool WantNotifications
	{
		get
		{
			return mWantNotifications;
		}

		// Every set saves the choice, clears the popup-ready flag, updates the WantsNotification
		// tag and resends the subscription state, even when the value is unchanged.
		set
		{
			mWantNotifications = value;
			PlayerPrefs.SetInt("WantsNotification", mWantNotifications==true ? 1 : 0);
			mAndroidPopUpReady = false;

			SetTag("WantsNotification", mWantNotifications == true ? 1 : 0);

			// Subscription calls need a token ID and send the Android component's push token.
			if (string.IsNullOrEmpty(WebServiceParameters.TokenID) == false && mWantNotifications == true)
			{
				WebServices.SubscribeToNotifications(mInstance.mAndroid.getPushToken());
			}

			if (string.IsNullOrEmpty(WebServiceParameters.TokenID) == false && mWantNotifications == false)
			{
				WebServices.UnsubscribeToNotifications(mInstance.mAndroid.getPushToken());
			}
		}
	}

	void Awake ()
	{
		// Copies created by later scene loads destroy their own object, so the first instance is
		// kept.
		if (mInstance != null)
		{
			if (mInstance != this)
			{
				Destroy(gameObject);
			}
			
			return;
		}
		
		mInstance = this;

		if (mAndroid == null)
		{
			Debug.LogError("No Android push notification object.");
		}

		DontDestroyOnLoad(gameObject);

		CheckNotificationPermission();
	}

	public static void CheckNotificationPermission()
	{
		// With no saved preference, mWantNotifications keeps its default of true and the popup is
		// flagged as ready.
		if (!PlayerPrefs.HasKey("WantsNotification"))
		{
			mAndroidPopUpReady = true;
		}
		else
		{
			mWantNotifications = PlayerPrefs.GetInt("WantsNotification") == 1;
		}
	}

	public static void SendAndroidPopUp()
	{
		ChoicePopups.ChoicePopupRequest r = new ChoicePopups.ChoicePopupRequest();
		
		r.Title = NeoLanguageManager.Get("POPUP_ANDROID_NOTIFICATIONS_TITLE");
		r.Text = NeoLanguageManager.Get("POPUP_ANDROID_NOTIFICATIONS_DESC");
		
		r.B_ButtonText = NeoLanguageManager.Get("BUTTON_YES");
		r.B_Choice = mInstance.YesPopup;
		
		r.A_ButtonText = NeoLanguageManager.Get("BUTTON_NO");
		r.A_Choice = mInstance.NoPopup;
		
		r.usePos = false;
		
		ChoicePopups.RequestPopup(r);
	}

	public void YesPopup()
	{
		WantNotifications = true;
	}

	public void NoPopup()
	{
		WantNotifications = false;

		TextScrollPopups.RequestPopup(new TextScrollPopups.ScrollTextPopupRequest()
		{
			ReturnButtonText = NeoLanguageManager.Get("BUTTON_OK"),	
			Title = NeoLanguageManager.Get("POPUP_ANDROID_NOTIFICATIONS_DISABLED_TITLE"),
			Text = NeoLanguageManager.Get("POPUP_ANDROID_NOTIFICATIONS_DISABLED_DESC"),
		});
	}

	public static void Refresh()
	{
		// Self-assignment runs the setter, which resends the stored choice.
		WantNotifications = WantNotifications;
	}

	public static void Schedule(string message, int seconds)
	{
		mInstance.mAndroid.scheduleLocalNotification(message, seconds);
	}
	
	public static void SetTag(string tagName, int tagValue)
	{
		mInstance.mAndroid.setIntTag(tagName, tagValue);
	}

	public static void SetTag(string tagName, string tagValue)
	{
		mInstance.mAndroid.setStringTag(tagName, tagValue);
	}
}
