/*
 * Scrolls a UI list to a chosen item over mTime when pressed. A list object set from code takes
 * priority over the container assigned in the scene.
 */
using UnityEngine;

public class ButtonMakeScrollListScrollToItem : ButtonAction {
	public UIScrollList mScrollList;
	public UIListItemContainer mSceneListItem;
	public IUIListObject mListItem;
	
	
	//this is TIME, not velocity or speed
	public float mTime;
	public override void InputAction(ref POINTER_INFO ptr)
	{
		if(ptr.evt == mEvent && ptr.targetObj == mButton && mScrollList != null)
		{
			if(mListItem != null)
				mScrollList.ScrollToItem(mListItem, mTime);
			else if(mSceneListItem != null)
				mScrollList.ScrollToItem(mSceneListItem, mTime);
		}
	}

	/// <summary>
	/// Performs the same scroll as a press, but can be called from code without an input event.
	/// </summary>
	public void BLARGH()
	{
		if(mScrollList != null)
		{
			if(mListItem != null)
				mScrollList.ScrollToItem(mListItem, mTime);
			else if(mSceneListItem != null)
				mScrollList.ScrollToItem(mSceneListItem, mTime);
		}
	}
}
