/*
 * Requests the challenge list half a second after Start, then polls the pending result each frame.
 * Once it finishes, it logs success or the error and, on success, parses the Challenges entry.
 */
using UnityEngine;

public class ChallengeDataTest : MonoBehaviour
{
    private WebResult mResult = new WebResult();

	void Start ()
    {
        Invoke("RunTest", 0.5f);
	}

    private void RunTest()
    {
        mResult = WebServices.ListChallenges();
    }
	
	void Update ()
    {
        if (mResult.IsDone)
        {
            string result = (mResult.Success ? "Successful" : "Failed");
            if (!mResult.Success) { result += ": " + NeoLanguageManager.Get(mResult.Error); }
            Debug.Log("ChallengeDataTest: " + result);

            if (mResult.Success)
            {
                ChallengeList.Parse(mResult.Data["Challenges"]);
            }

            // Swapping in a fresh pending result stops the log and parse from repeating every
            // frame.
            mResult = new WebResult();
        }
	}
}
