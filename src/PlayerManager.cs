using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The roster in order (set on the Menu scene's instance) and which player is active. The active
/// index is kept in PlayerPrefs "LastUsedPlayer"; the account's items and points are kept
/// statically so the roster can be worked out again after a purchase.
/// </summary>
public class PlayerManager : MonoBehaviour
{
	public Player[] mPlayers;
	
	/// <summary>
	/// The player whose points price the account's points pay for, bought by the player screen.
	/// </summary>
	public static Player mForcePurchase = null;
	
	private static List<string> mActiveItems = new List<string>();
	
	private static PlayerManager Local;
	
	void Awake()
	{
		Local = this;
	}
	
	public static Player[] GetPlayers()
	{
		return Local.mPlayers;
	}
	
	public static int LastUsedPlayer
	{
		get { return PlayerPrefs.GetInt("LastUsedPlayer", 0); }
	}
	
	public static Player CurrentPlayer
	{
		get
		{
			Player[] players = GetPlayers();
			int index = LastUsedPlayer;
			return (index >= 0 && index < players.Length) ? players[index] : null;
		}
	}
	
	public static void SetActivePlayer(int index)
	{
		PlayerPrefs.SetInt("LastUsedPlayer", index);
	}
	
	public static void SetActivePlayer(Player player)
	{
		SetActivePlayer(System.Array.IndexOf(GetPlayers(), player));
	}
	
	/// <summary>
	/// Players whose GUID is among activeItems (and free ones) are unlocked; the points go to the
	/// first locked player after an unlocked one, and buy it when they cover its points price.
	/// </summary>
	public static void UpdatePlayers(List<string> activeItems, int points)
	{
		mActiveItems = activeItems;
		mForcePurchase = null;
		
		bool previousUnlocked = true;
		foreach(Player player in GetPlayers())
		{
			player.UpdateCost();
			player.IsUnlocked = activeItems.Contains(player.mGUID) || player.mProgressCost <= 0;
			if(player.IsUnlocked)
			{
				player.SetProgress(player.mProgressCost);
			}
			else if(previousUnlocked)
			{
				player.SetProgress(Mathf.Min(points, player.mProgressCost));
				if(points >= player.mProgressCost && mForcePurchase == null)
				{
					mForcePurchase = player;
				}
			}
			else
			{
				player.SetProgress(-1);
			}
			previousUnlocked = player.IsUnlocked;
		}
	}
	
	public static void ReUpdatePlayers()
	{
		UpdatePlayers(mActiveItems, Wallet.Points);
	}
	
	public static void AddActiveItemGuid(string guid)
	{
		mActiveItems.Add(guid);
	}
}
