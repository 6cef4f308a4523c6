/*
 * Turns the deserialized Challenges array into a ChallengeData array of the same length and order,
 * logging the count. An empty list returns an empty array.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeList
{
    public static ChallengeData[] Parse(object data)
    {
        List<object> parsedData = (List<object>)data;
        ChallengeData[] challenges = new ChallengeData[parsedData.Count];

        Debug.Log("Received " + challenges.Length + " challenges from Backend");
        for (int i = 0; i < challenges.Length; i++)
        {
            challenges[i] = new ChallengeData(parsedData[i]);
        }

        return challenges;
    }
}
