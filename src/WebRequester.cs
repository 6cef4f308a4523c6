/*
 * Sends JSON POST requests to the web service through one persistent instance: Awake keeps the
 * first copy and destroys later ones. LSend returns a pending WebResult at once. PerformRequest
 * fills that result when the response arrives, while TimeOutRequest runs alongside and fails it if
 * the timer expires first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WebRequester : MonoBehaviour
{
    private static WebRequester Instance;

    void Awake()
    {
        if(Instance == null) { Instance = this; }
        if (Instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
        }   
    }

	public static WebResult Send(string request, Dictionary<string,object> data)
    {
        // Passing -1 selects the default timeout; if no instance has woken yet, Instance is null
        // and this throws.
        return Instance.LSend(request, data, -1);
    }
    public static WebResult Send(string request, Dictionary<string, object> data, float timeOut)
    {
        return Instance.LSend(request, data, timeOut);
    }

    public WebResult LSend(string request, Dictionary<string,object> data, float timeOut)
    {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        string serializedData = MiniJSON.Json.Serialize(data);
        
        byte[] postData = encoding.GetBytes(serializedData);

        WebResult result = new WebResult();
        // Any negative timeout is replaced by WebServiceParameters.TimeOut, so -1 uses the default
        // while 10 waits ten seconds.
        StartCoroutine(this.PerformRequest(WebServiceParameters.URL + request, postData, result, (timeOut < 0 ? WebServiceParameters.TimeOut : timeOut)));
        return result;
    }

    private IEnumerator PerformRequest (String path, byte[] data, WebResult result, float timeOut)
    {
        Hashtable headers = new Hashtable();
        headers.Add("Content-Type", "application/json");

        WWW www = new WWW(path, data, headers);
        StartCoroutine(this.TimeOutRequest(result, www, timeOut));

        yield return www;
        // Stops when the timeout has already failed the result, so a late response does not
        // overwrite that failure.
        if(result.IsDone)
        {
            yield break;
        }

        if (www.error != null) { result.Failed(www.error); }
        else
        {
            String answer = www.text;
            
            Dictionary<string, object> parsedData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(answer);
            
            result.Complete(parsedData);
        }
        www.Dispose();
    }

    private IEnumerator TimeOutRequest(WebResult result, WWW requestRoutine, float timeOut)
    {
        yield return new WaitForSeconds(timeOut);
        if (!result.IsDone)
        {
            requestRoutine.Dispose();
            result.TimeOut();
        }
    }
}
