/*
 * Parses one market item from a deserialized JSON object without throwing on absent data. A null
 * object or any missing key is only logged, and the affected properties keep their defaults of
 * null, 0 or false.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketItem
{
    public string MarketID { get; private set; }
    public long CostIndication { get; private set; }
    public long IGCWorth { get; private set; }
    public bool Disabled { get; private set; }

    public MarketItem(object data)
    {
        // The item is still created for null input, just with every property at its default.
        if (data != null)
        {
            Dictionary<string, object> parsedData = (Dictionary<string, object>)data;
            if(parsedData != null)
            {
                if (parsedData.ContainsKey("MarketId"))
                {
                    this.MarketID = (string)parsedData["MarketId"];
                }
                else
                {
                    Debug.Log("MarketItemParser: MarketId did not exist");
                }

                if (parsedData.ContainsKey("CostIndication"))
                {
                    // The cast needs a boxed long; a fractional value would throw
                    // InvalidCastException.
                    this.CostIndication = (long)parsedData["CostIndication"];
                }
                else
                {
                    Debug.Log("MarketItemParser: CostIndication did not exist");
                }

                if (parsedData.ContainsKey("IGCWorth"))
                {
                    this.IGCWorth = (long)parsedData["IGCWorth"];
                }
                else
                {
                    Debug.Log("MarketItemParser: IGCWorth did not exist");
                }

                if (parsedData.ContainsKey("Disabled"))
                {
                    // A missing Disabled key leaves the item enabled, since the property defaults
                    // to false.
                    this.Disabled = (bool)parsedData["Disabled"];
                }
                else
                {
                    Debug.Log("MarketItemParser: Disabled did not exist");
                }
            }
            else
            {
                Debug.Log("MarketItemParser: parsedData is null");
            }
        }
        else
        {
            Debug.Log("MarketItemParser: object data is null");
        }
    }
}
