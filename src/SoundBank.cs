/*
 * Finds the SoundBank holding the project's Sound list, first looking for a scene object named
 * SoundBank and then loading a SoundBank prefab from Resources, and caches it in Local. Get
 * returns either one Sound by index, or the indices, in ascending order, of every Sound that
 * matches a family and category; no match gives an empty array.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundBank : MonoBehaviour
{
	public Sound[] mSounds;
	
	private static SoundBank Local;
	
	public static void LoadBank()
	{
		if( Local == null )
		{
			GameObject sound_bank = GameObject.Find("SoundBank");
			if( sound_bank != null )
			{
				Local = sound_bank.GetComponent<SoundBank>();
			}
		}
		
		if( Local == null )
		{
			Local = (Resources.Load("SoundBank") as GameObject).GetComponent<SoundBank>();
		}
		
		if( Local == null )
		{
			Debug.LogError("There is no SoundBank in a Resources folder.");
		} 
	}
	
	public static int[] Get( SoundFamily family, SoundCategory category )
	{
		LoadBank();
		return Local.LGet(family, category);
	}
	
	private int[] LGet( SoundFamily family, SoundCategory category )
	{
		List<int> indices = new List<int>();
		
		for( int i = 0; i < mSounds.Length; ++i )
		{
			if( mSounds[i].mFamily == family && mSounds[i].mCategory == category )
			{
				indices.Add( i);
			}
		}
		
		return indices.ToArray();
	}

	public static Sound Get( int  index )
	{
		LoadBank();
		return Local.mSounds[index];
	}
}
