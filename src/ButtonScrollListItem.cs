/*
 * Steps the settings scroll list by mDir items from the currently snapped item, then stores that
 * index as the selected setting.
 */
using UnityEngine;

public class ButtonScrollListItem : ButtonAction
{
	public UIScrollList mUIScrollList;
	
	
	public int mDir;

	private int mBasePos = 0;
	
	public override void InputAction (ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			if(mUIScrollList!=null)
			{
				// Example: a snapped index of 3 with mDir -1 targets item 2, scrolled over 0.2
				// seconds, and 2 is then stored as the selection.
				mBasePos=mUIScrollList.SnappedItem.Index;
				mBasePos+=mDir;
				mUIScrollList.ScrollToItem(mBasePos,0.2f);
				SettingsManager.SetSelectedItem(mBasePos);
				mBasePos=0;
				SettingsManager.UpdateList();
				
			}
		}
	}
}
