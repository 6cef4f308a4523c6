using System;
using UnityEngine;

/// <summary>
/// One player of the roster: what the cards show, strengths, prices (from PriceManager by mGUID)
/// and the unlock state PlayerManager works out from the account's items and points.
/// </summary>
[Serializable]
public class Player
{
	public string  mGUID;
	public string  mName;
	public string  mDescription;
	public Texture mPortrait;
	public Avatar  mAvatar;
	public float   mPower;        //< strength 0 to 1
	public float   mPrecision;    //< strength 0 to 1
	
	[HideInInspector] public int mCoinCost;     //< credits price
	[HideInInspector] public int mProgressCost; //< points price
	
	private int mProgress;
	
	public bool IsUnlocked { get; set; }
	
	/// <summary>
	/// Points gathered toward unlocking; negative while the player before it is still locked.
	/// </summary>
	public int Progress
	{
		get { return mProgress; }
	}
	
	public float ProgressBar
	{
		get { return mProgressCost > 0 ? Mathf.Clamp01((float)mProgress / mProgressCost) : 1.0f; }
	}
	
	public int UnlockCost
	{
		get { return mProgressCost; }
	}
	
	public float PowerBar
	{
		get { return Mathf.Clamp01(mPower); }
	}
	
	public float PrecisionBar
	{
		get { return Mathf.Clamp01(mPrecision); }
	}
	
	public void SetProgress(int progress)
	{
		mProgress = progress;
	}
	
	public void UpdateCost()
	{
		mCoinCost     = PriceManager.Get(mGUID);
		mProgressCost = PriceManager.GetPoints(mGUID);
	}
}
