/*
 * Looks up cash and points prices by GUID in two static dictionaries. They are built on first
 * lookup from PlayerPrefs, with built-in defaults as the fallback. UpdatePrices replaces both
 * tables from the web service and writes each value back to PlayerPrefs for later runs. An unknown
 * GUID is logged and returns 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class PriceManager {
    private static Dictionary<string, int> mCash = null;
    /// <summary>
    /// Initiate builds both tables together. A missing GUID returns 0 after logging, so 0 can mean
    /// either free or unknown.
    /// </summary>
    public static int Get(string guid)
    {
        if (mCash == null)
        {
            Initiate();
        }

        if (!mCash.ContainsKey(guid))
        {
            DebugManager.Log("Could not find GUID: " + guid);
            return 0;
        }

        return mCash[guid];
    }

    
    private static Dictionary<string, int> mPoints;
    public static int GetPoints(string guid)
    {
        if (mPoints == null)
        {
            Initiate();
        }

        if (!mPoints.ContainsKey(guid))
        {
            DebugManager.Log("Could not find GUID: " + guid);
            return 0;
        }

        return mPoints[guid];
    }
    

    /// <summary>
    /// Rebuilds both tables. Each entry reads PlayerPrefs under prefix plus GUID and uses the
    /// literal only when nothing is stored, so saved server prices take priority. Only five GUIDs
    /// get points prices; GetPoints returns 0 for the rest.
    /// </summary>
    private static void Initiate()
    {
        mCash = new Dictionary<string, int>();
        mPoints = new Dictionary<string, int>();
        

        Add(mCash, "7a393b14fabb4b0987f6e7e8f08377a8", "Cost_", 59);
        Add(mCash, "f8b8c525018745ccbccc1db9598913a6", "Cost_", 19);
        Add(mCash, "83ea8d08a3ff421aa047213235c2d573", "Cost_", 19);
        Add(mCash, "b32908f00f0c41a489fde2e96c669171", "Cost_", 19);
        Add(mCash, "8b8fb1b665af41f9842515220853f65d", "Cost_", 19);
        Add(mCash, "9f4024e925124cb3b0e0132a1e8dd0bd", "Cost_", 40);
        Add(mCash, "3b33aacfb85242a1a1bc5ac8eb1c6f34", "Cost_", 0);
        Add(mCash, "4d7f9cdeeeac4d2d8314efb4bc7cc71d", "Cost_", 2000);
        Add(mCash, "2b081e1bcb144d80b35f7687b7055170", "Cost_", 2500);
        Add(mCash, "2b17287f098c4dffbf11353d75781fb3", "Cost_", 2900);
        Add(mCash, "e3496d6ffcc7461ba528de13b3ac7730", "Cost_", 3500);
        Add(mCash, "e8f69666fdc34df2b9a9145e0b7242f1", "Cost_", 4000);


        Add(mPoints, "4d7f9cdeeeac4d2d8314efb4bc7cc71d", "PCost_", 2000);
        Add(mPoints, "2b081e1bcb144d80b35f7687b7055170", "PCost_", 10000);
        Add(mPoints, "2b17287f098c4dffbf11353d75781fb3", "PCost_", 30000);
        Add(mPoints, "e3496d6ffcc7461ba528de13b3ac7730", "PCost_", 60000);
        Add(mPoints, "e8f69666fdc34df2b9a9145e0b7242f1", "PCost_", 100000);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each GUID may appear only once per table.
    /// </summary>
    private static void Add(Dictionary<string, int> dict, string guid, string prefix, int defaultValue)
    {
        dict.Add(guid, PlayerPrefs.GetInt(prefix + guid, defaultValue));
    }


    /// <summary>
    /// Does nothing without a token. Otherwise the tables are replaced only when the request
    /// completes, through GotPrices.
    /// </summary>
    public static void UpdatePrices()
    {
        if (!string.IsNullOrEmpty(WebServiceParameters.TokenID))
        {
            WebServices.GetPrices().OnCompleteEvent += new System.Action<WebResult>(GotPrices);
        }
    }


    /// <summary>
    /// A failed result leaves the current tables untouched. On success both tables are replaced
    /// completely, so a GUID missing from the response afterwards returns 0.
    /// </summary>
    private static void GotPrices(WebResult result)
    {
        if (!result.Success)
        {
            return;
        }

        mCash = new Dictionary<string, int>();
        mPoints = new Dictionary<string, int>();

        Dictionary<string, object> dict = (Dictionary<string, object>)result.Data["Prices"];
        foreach (KeyValuePair<string, object> o in dict)
        {
            // Unboxed as long before narrowing, because unboxing a boxed long straight to int
            // throws. The value is stored first so Add reads it back instead of using -1.
            PlayerPrefs.SetInt("Cost_" + o.Key, (int)((long)o.Value));
            Add(mCash, o.Key, "Cost_", -1);
        }

        dict = (Dictionary<string, object>)result.Data["PointsPrices"];
        foreach (KeyValuePair<string, object> o in dict)
        {
            PlayerPrefs.SetInt("PCost_" + o.Key, (int)((long)o.Value));
            Add(mPoints, o.Key, "PCost_", -1);
        }
    }
}
