/*
 * Serializable pair of per-store purchase keys, App Store and Google Play.
 */
using UnityEngine;

[System.Serializable]
public class TokenIAP {
	public string m_AppStore_key;
	public string m_GooglePlay_key;
}
