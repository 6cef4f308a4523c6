// Stand-in for the Android push notification plugin component: keeps its tags, a push token and the
// local notifications scheduled through it.
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour
{
	/// <summary>Tags set on this device, by name.</summary>
	public Dictionary<string, object> Tags = new Dictionary<string, object>();
	/// <summary>Local notifications scheduled: message and delay in seconds.</summary>
	public List<KeyValuePair<string, int>> Scheduled = new List<KeyValuePair<string, int>>();
	string mPushToken;

	/// <summary>This device's push token, made on first use.</summary>
	public string getPushToken()
	{
		if (mPushToken == null)
		{
			mPushToken = System.Guid.NewGuid().ToString("N");
		}
		return mPushToken;
	}

	public void setIntTag(string tagName, int tagValue) { Tags[tagName] = tagValue; }

	public void setStringTag(string tagName, string tagValue) { Tags[tagName] = tagValue; }

	public void scheduleLocalNotification(string message, int seconds) { Scheduled.Add(new KeyValuePair<string, int>(message, seconds)); }
}
