/*
 * Single persistent manager that tracks visible popups in two groups and controls a shared
 * background. View popups are placed at a given position in no particular order. Polite popups are
 * keyed by an integer priority and stacked 30 units apart along z in ascending key order. The
 * background comes in when the first popup of either group appears. It is dismissed when
 * PopupDisappeared or a scene load leaves both groups empty.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections.ObjectModel;
public class PopupManager : MonoBehaviour
{
	private static PopupManager Local;

	public Transform PopupViewPosition;
	public UIPanel PopupBackground;

	Collection<Popup> mViewPopups;

	SortedDictionary<int, Popup> mSortedPopups;

	/// <summary>
	/// Used when PolitePopup gets no priority; this key sorts after the 20 and 25 used by the text
	/// and choice popups.
	/// </summary>
	int mDefaultPriority = 10000;

	void Awake()
	{
		if( Local == null)
		{
			Local = this;
			DontDestroyOnLoad(gameObject);

			mViewPopups = new Collection<Popup>();
			mSortedPopups = new SortedDictionary<int, Popup>();
		}
		else
		{
			Destroy(gameObject);
		}

	}

	public static void ViewPopup( Popup popup)
	{
		if( Local == null)
		{
			return;
		}
		if( Local.mViewPopups == null || Local.mSortedPopups == null)
		{
			return;
		}
		ViewPopup( popup, Local.PopupViewPosition.position);
	}

	public static void ViewPopup(Popup popup, Vector3 position)
	{
		if( Local == null)
		{
			return;
		}
		if( Local.mViewPopups == null || Local.mSortedPopups == null)
		{
			return;
		}

		if( Local.mViewPopups.Count < 1 &&
		   Local.mSortedPopups.Count < 1)
		{
			Local.BringInBackground();
		}

		
		// A popup already in the view group keeps its place and is not activated again.
		if( !Local.mViewPopups.Contains(popup))
		{
			Local.mViewPopups.Add(popup);
			popup.transform.position = position;
			ActiveRecursively.Set(popup.gameObject,true);
			popup.Activate ();
		}
	}

	public static void PolitePopup(Popup popup, int importance)
	{
		if( Local == null)
		{
			return;
		}
		if( Local.mViewPopups == null || Local.mSortedPopups == null)
		{
			return;
		}

		if( Local.mViewPopups.Count < 1 &&
		   Local.mSortedPopups.Count < 1)
		{
			Local.BringInBackground();
		}

		if( !Local.mSortedPopups.ContainsValue(popup))
		{
			int prio =importance;
			// Taken keys are skipped upward: two requests at 25 get keys 25 and 26.
			while( Local.mSortedPopups.ContainsKey (prio))
			{
				prio++;
			}
			Local.mSortedPopups[prio] = popup;
			Local.SortPolitePopupsPhysically();
			ActiveRecursively.Set(popup.gameObject,true);
			popup.Activate ();
		}
	}

	public static void PolitePopup(Popup popup)
	{
		if( Local == null)
		{
			return;
		}
		if( Local.mViewPopups == null || Local.mSortedPopups == null)
		{
			return;
		}
		PolitePopup( popup, Local.mDefaultPriority);
	}

	private void SortPolitePopupsPhysically()
	{
		int i = 0;
		foreach( Popup popup in mSortedPopups.Values)
		{
			if( popup != null)
			{
				// Null entries are skipped without using a slot. With keys 20 and 25 the two
				// popups get z offsets 0 and 30 from the view position.
				popup.transform.position = Local.PopupViewPosition.position + Vector3.forward * 30f *  i;
				i++;
			}
		}
	}

	public static void PopupDisappeared( Popup popup )
	{
		if( Local == null)
		{
			return;
		}
		if( Local.mViewPopups == null || Local.mSortedPopups == null)
		{
			return;
		}
		if( Local.mViewPopups.Contains(popup))
		{
			Local.mViewPopups.Remove(popup);
		}

		if( Local.mSortedPopups.ContainsValue(popup))	
		{
			SortedDictionary<int, Popup>.KeyCollection allPopups = Local.mSortedPopups.Keys;
			foreach( int key in allPopups)
			{
				if( Local.mSortedPopups[key] == popup)
				{
					Local.mSortedPopups.Remove(key);
					// The loop must stop after one removal because the key collection cannot be
					// enumerated after the dictionary changes.
					break;
				}
			}
		}
		Local.SortPolitePopupsPhysically();

		// closing BackGround if no other Popups are active
		if( Local.mViewPopups.Count < 1 &&
		   Local.mSortedPopups.Count < 1)
		{
			Local.DismissBackground();
		}
		
		// The hierarchy is turned off only here, after the closing animation, so until this call
		// the popup still counts as active.
		ActiveRecursively.Set(popup.gameObject, false);
	}

	void OnLevelWasLoaded(int level)
	{
		if( mViewPopups == null || mSortedPopups == null)
		{
			return;
		}
		Local.RemoveNullPopups ();
		Local.SortPolitePopupsPhysically ();

		if( Local.mViewPopups.Count < 1 &&
		   Local.mSortedPopups.Count < 1)
		{
			Local.DismissBackground();
		}
	}

	void RemoveNullPopups()
	{
		if( mViewPopups == null || mSortedPopups == null)
		{
			return;
		}

		while(mViewPopups.Contains(null))
		{
			mViewPopups.Remove(null);
		}

		// Removes one null entry per pass and starts the enumeration again each time, for the same
		// reason as in PopupDisappeared.
		while( mSortedPopups.ContainsValue(null))
		{
			SortedDictionary<int, Popup>.KeyCollection allPopups = Local.mSortedPopups.Keys;
			foreach( int key in allPopups)
			{
				if( Local.mSortedPopups[key] == null)
				{
					Local.mSortedPopups.Remove(key);
					break;
				}
			}
		}
	}

	void BringInBackground ()
	{
		PopupBackground.BringIn ();
	}

	void DismissBackground()
	{
		PopupBackground.Dismiss ();
	}

}
