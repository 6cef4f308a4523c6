/*
 * Serializable per-team configuration record: names, identifiers, live and staging backend
 * endpoints and keys, store and social service ids, and the languages offered. It holds no logic.
 */
using System;
using UnityEngine;

[Serializable]
public class TeamData
{
	public string TeamName;
	public Team Team;
	public string PackageName;
	public string ProductName;
	public string TeamDomain;
	public string URLLive;
	public string APIKeyLive;
	public string URLStaging;
	public string APIKeyStaging;
	public int BackendVersion;
	public string AndroidLicenseKey;
	public string RemoveFromIAPTitle;
	public string ITunesAppID;
	public string PushwooshAppID;
	public string PushwooshProjectID;
	public string FacebookDisplayName;
	public string FacebookAppID;
	public string FacebookPageID;
	public string FacebookAppNamespace;
	public AvailableLanguage Languages;
}
