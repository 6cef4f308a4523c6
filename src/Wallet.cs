using UnityEngine;

/// <summary>
/// Static credit and point balances, refreshed from the web service.
/// </summary>
public class Wallet : MonoBehaviour
{
	private static int mCredits = 0;
	public static int Credits { get { return mCredits; } }

	private static int mPoints;
	public static int Points { get { return mPoints; } }

	// Failed refreshes in a row that are retried, and how many of those are left.
	private const int RETRIES = 3;
	private static int mRetriesLeft = RETRIES;

    private static int mFake;
    public static int FakeMoney { get { return mFake; } set { mFake = value; } }

	public static WebResult UpdateRequest()
	{
		//Update only when logged in
		if (string.IsNullOrEmpty(WebServiceParameters.TokenID) || !WebServiceParameters.Online)
			return null;
		WebResult result = WebServices.GetCredits();
		result.OnCompleteEvent += UpdateDone;
		return result;
	}

	public static void UpdateDone(WebResult result)
	{
		result.OnCompleteEvent -= UpdateDone;
		if (!result.Success)
		{
			// Auth errors stop the retry; any other failure issues a new request, at most RETRIES in a row.
			if (result.Error == "InvalidTokenId" || result.Error == "IncorrectApiKey" || --mRetriesLeft < 0)
			{
				mRetriesLeft = RETRIES;
				return;
			}
			var replaceResult = UpdateRequest();

			// Copies the other listeners onto the retry, skipping this handler because the retry
			// already added it, so callers still receive a result.
			if (replaceResult != null && result.OnCompleteEvent != null)
			foreach (System.Delegate del in result.OnCompleteEvent.GetInvocationList())
			{
				if (del != System.Delegate.CreateDelegate(typeof(System.Action<WebResult>), typeof(Wallet).GetMethod("UpdateDone")))
					replaceResult.OnCompleteEvent += del as System.Action<WebResult>;
			}
			return;
		}

		mRetriesLeft = RETRIES;
		if (result.Data.ContainsKey("Credits"))
			mCredits = int.Parse(result.Data["Credits"].ToString());
		if (result.Data.ContainsKey("Points"))
			mPoints = int.Parse(result.Data["Points"].ToString());

	}

	public static void SetCredits(int credits)
	{
		mCredits = credits;
	}
	public static void SetPoints(int points)
	{
		mPoints = points;
	}
}
