// Stand-in for the Android Facebook plugin (FacebookAndroid, FacebookManager events, Facebook.instance, Prime31 helpers).
// No session until a login; a login opens one with the asked permissions and an access token made from the test
// profile (FacebookAndroid.TestId/TestName/TestEmail, settable by tests); posts are recorded in Facebook.Posts.
// Events fire on a later frame, as the plugin's do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class P31Error
	{
		public string message, domain;
		public int code;

		public override string ToString() { return message; }
	}

	public static class ActionExtensions
	{
		public static void fire<T>(this Action<T> handler, T param)
		{
			if (handler != null) handler(param);
		}
	}
}

public enum FacebookSessionDefaultAudience { None, OnlyMe, Friends, Everyone }

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<Prime31.P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<Prime31.P31Error> reauthorizationFailedEvent;

	internal static void SessionOpened() { sessionOpenedEvent?.Invoke(); }
	internal static void ReauthorizationSucceeded() { reauthorizationSucceededEvent?.Invoke(); }
	internal static void ReauthorizationFailed(string m) { reauthorizationFailedEvent?.Invoke(new Prime31.P31Error { message = m }); }
}

public static class FacebookAndroid
{
	/// <summary>The signed-in user's profile; tests may change it before a login.</summary>
	public static string TestId = "100000000000777", TestName = "Test User", TestEmail = "test.user@example.com";

	static string sToken;
	static readonly List<object> sPermissions = new List<object>();

	public static void init(bool printDebug) { }

	public static bool isSessionValid() { return sToken != null; }

	/// <summary>Empty without a session; otherwise "fb:" + id + ":" + email + ":" + name, each part URL-escaped.</summary>
	public static string getAccessToken() { return sToken ?? string.Empty; }

	public static List<object> getSessionPermissions() { return new List<object>(sPermissions); }

	public static void login() { loginWithReadPermissions(new string[0]); }

	public static void loginWithReadPermissions(string[] permissions)
	{
		Host.NextFrame(() =>
		{
			sToken = "fb:" + Uri.EscapeDataString(TestId) + ":" + Uri.EscapeDataString(TestEmail) + ":" + Uri.EscapeDataString(TestName);
			sPermissions.Clear();
			Add(permissions);
			FacebookManager.SessionOpened();
		});
	}

	public static void reauthorizeWithReadPermissions(string[] permissions) { Reauthorize(permissions); }

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience) { Reauthorize(permissions); }

	static void Reauthorize(string[] permissions)
	{
		Host.NextFrame(() =>
		{
			if (sToken == null) { FacebookManager.ReauthorizationFailed("No open session"); return; }
			Add(permissions);
			FacebookManager.ReauthorizationSucceeded();
		});
	}

	static void Add(string[] permissions)
	{
		foreach (string p in permissions)
			if (!sPermissions.Contains(p)) sPermissions.Add(p);
	}

	public static void logout()
	{
		sToken = null;
		sPermissions.Clear();
	}
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	/// <summary>Every feed post made, as its fields ("message", "link", "name", "picture", "caption").</summary>
	public static readonly List<Dictionary<string, string>> Posts = new List<Dictionary<string, string>>();

	public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
	{
		Posts.Add(new Dictionary<string, string> { { "message", message }, { "link", link }, { "name", linkName }, { "picture", linkToImage }, { "caption", caption } });
		string id = FacebookAndroid.TestId + "_" + Posts.Count;
		Host.NextFrame(() => completionHandler?.Invoke(null, new Dictionary<string, object> { { "id", id } }));
	}
}
