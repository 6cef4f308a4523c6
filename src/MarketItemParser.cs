/*
 * Converts a deserialized JSON array into a list of MarketItem objects in the same order. Null
 * elements still produce empty items rather than being skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketItemParser
{
    public static List<MarketItem> Parse(object data)
    {
        List<object> parsedData = (List<object>)data;
        List<MarketItem> items = new List<MarketItem>();
        
        for (int i = 0; i < parsedData.Count; i++)
        {
            items.Add(new MarketItem(parsedData[i]));
        }
        
        return items;
    }
}
