using System;
using UnityEngine;

/// <summary>
/// A web page that ButtonGoToInternet opens for one platform and team.
/// </summary>
[Serializable]
public class GoToInternetHow
{
	public RuntimePlatform platform;
	public Team team;
	public string URL;
}
