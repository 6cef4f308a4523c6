/*
 * Tracks one web request from pending to finished. The parameterless constructor makes a pending
 * result and the string constructor an already failed one. Complete, Failed or TimeOut mark it
 * done and notify OnCompleteEvent. Complete decides success from the response's Result field; for
 * InvalidTokenId it also clears the login state and routes to the sign-in screen.
 */
using System;
using System.Collections.Generic;
using Prime31;

public class WebResult
{
    public bool IsDone { get; private set; }
    public bool Success { get; private set; }
    public string Error { get; private set; }
    public Dictionary<string, object> Data { get; private set; }
    public Action<WebResult> OnCompleteEvent;

    public WebResult()
    {
        this.IsDone = false;
        this.Success = false;
        this.Error = null;
        this.Data = new Dictionary<string, object>();
    }

    public WebResult(string error)
    {
        this.IsDone = true;
        this.Success = false;
        this.Error = error;
        this.Data = null;
    }

    public void Complete(Dictionary<string,object> data)
    {
        IsDone = true;
        Data = data;

        if(Data == null || !Data.ContainsKey("Result"))
        {
            Success = false;
            Error = "No result in response.";
        }
        else
        {
            String result = (string)Data["Result"];
            
            // Only the exact string Success counts; any other value, such as InvalidTokenId,
            // becomes the Error.
            Success = (result == "Success");

            if (!Success)
            {
                Error = result;

                if (result == "InvalidTokenId")
                {
                    WebServiceParameters.TokenID = string.Empty;
                    WebServiceParameters.LoggedInWithFacebook = false;
                    SpinningFootballManager.DisableSpinningFootball();

                    // Outside the menu, GoToMenuScreenOnLoad is used instead and the Menu scene is
                    // loaded.
                    if (MenuManager.IsInMenu)
                    {
                        MenuManager.GoToMenuScreen("_12SignIn");
                    }
                    else
                    {
                        MenuManager.GoToMenuScreenOnLoad("_12SignIn");
                        LoadingController.Load("Menu");
                    }
                }
            }
        }

        OnCompleteEvent.fire(this);
    }

    public void TimeOut()
    {
        Failed("TimeOut");
    }

    public void Failed(string error)
    {
        IsDone = true;
        Success = false;
        Error = error;
        OnCompleteEvent.fire(this);
    }
}
