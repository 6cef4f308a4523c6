/*
 * Keeps the player's supporter score and the title index it earns, caching both in static fields
 * backed by PlayerPrefs. UpdateRequest asks the web service for the score and, when that succeeds,
 * UpdateDone passes it to UpdateScore. UpdateScore stores the score and recomputes the index
 * against a fixed table of ascending thresholds. When the index rises, it reports the gain and
 * then queues a toast and a Facebook share.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupporterTitleHandler
{
	/// <summary>
	/// -1 means not yet read; the first get loads PlayerPrefs, using 0 when the key is absent.
	/// </summary>
	private static double mSupporterTitleScore = -1;
	public static double SupporterTitleScore
	{
		get
		{
			if (mSupporterTitleScore == -1)
				mSupporterTitleScore = PlayerPrefs.GetFloat("SupporterTitle", 0);
			return mSupporterTitleScore;
		}
		set
		{
			mSupporterTitleScore = value;
			// PlayerPrefs only holds floats, so the stored score keeps float precision even though
			// the field is a double.
			PlayerPrefs.SetFloat("SupporterTitle", (float)mSupporterTitleScore);
		}
	}

	/// <summary>
	/// Same lazy load as the score: -1 means the index has not been read from PlayerPrefs yet.
	/// </summary>
	private static int mCurrentTitle = -1;
	public static int CurrentTitle
	{
		get
		{
			if (mCurrentTitle == -1)
				mCurrentTitle = PlayerPrefs.GetInt("TitleIndex", 0);
			return mCurrentTitle;

		}

		set
		{
			mCurrentTitle = value;
			PlayerPrefs.SetInt("TitleIndex", mCurrentTitle);
		}
	}

	public static string GetTitle()
	{
		// Returns the entry's mName, which is a localization key such as PROFILE_SUPPORTER_TITLE_3
		// and not display text.
		return Titles[CurrentTitle].mName;
	}

	private static SupporterTitle[] mSupporterTitles;

	private static SupporterTitle[] Titles
	{
		get
		{
			if (mSupporterTitles == null)
				BuildTitleArray();
			return mSupporterTitles;
		}
	}

	private static void BuildTitleArray()
	{
		// Fifteen titles in ascending score order; CalculateTitle relies on this order when it
		// scans from the top down.
		mSupporterTitles = new SupporterTitle[15];
		int index = 0;
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_0", 0);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_1", 100);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_2", 500);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_3", 2000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_4", 5000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_5", 10000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_6", 25000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_7", 50000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_8", 100000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_9", 150000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_10", 200000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_11", 250000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_12", 500000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_13", 750000);
		mSupporterTitles[index++] = new SupporterTitle("PROFILE_SUPPORTER_TITLE_14", 1000000);
	}

	/// <summary>
	/// Scans from the highest threshold down and takes the first one the score reaches. For
	/// example, a score of 600 fails 1000000 down to 2000 and stops at 500, giving index 2. Index 0
	/// needs 0, so a negative score matches nothing and leaves CurrentTitle unchanged.
	/// </summary>
	private static void CalculateTitle()
	{
		double score = SupporterTitleScore;
		for (int i = Titles.Length - 1; i >= 0; i--)
		{
			if (score >= Titles[i].mScore)
			{
				CurrentTitle = i;
				break;
			}

		}
	}
	public static void UpdateScore(double score)
	{
		// The old index is captured before the recalculation, so the comparison below can detect a
		// gain. A drop is stored without any notice.
		int old = CurrentTitle;
		SupporterTitleScore = score;
		CalculateTitle();

		//Allow sending to facebook showing new title!
		if (CurrentTitle > old)
		{
			// The toast and the share run only in the completion callback that ActOnTitle is
			// given, and both read the index that is current at that moment.
			OpenGraphCentral.ActOnTitle(OGC.Gain, CurrentTitle, string.Empty, () =>
				{
				ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_NEW_TITLE_TITLE"),
					NeoLanguageManager.Get("TOAST_NEW_TITLE_DESC") +
						" " + Titles[CurrentTitle].mName + "!");

					string shareid = "STH_N";
					var additionalValues = new Dictionary<string, string>();
					additionalValues.Add("<supporter title>", Titles[CurrentTitle].mName);
					additionalValues.Add("<supporter title index>", CurrentTitle.ToString());
					SocialManager.ShareOnFacebook(shareid, additionalValues);
				});
		} //if we gained a level                                                        
	}

	/// <summary>
	/// Requests nothing when there is no token or the client is offline.
	/// </summary>
	public static void UpdateRequest()
	{
		//Update only when logged in
		if (string.IsNullOrEmpty(WebServiceParameters.TokenID) || !WebServiceParameters.Online)
			return;
		WebResult result = WebServices.GetTitleScore();
		result.OnCompleteEvent += UpdateDone;
	}

	private static void UpdateDone(WebResult result)
	{
		// The handler removes itself first, so a result that completes again does not apply its
		// score twice.
		result.OnCompleteEvent -= UpdateDone;
		//if fail, not much to do.
		if (!result.Success)
			return;

		if (result.Data.ContainsKey("TitleScore"))
			UpdateScore(double.Parse(result.Data["TitleScore"].ToString()));
	}
}
