/*
 * On each enable, after 0.1s, scrolls the assigned or same-object UIScrollList to its first item.
 */
using UnityEngine;

public class ScrollToInitialItemOnEnable : MonoBehaviour {

	public UIScrollList mScrollList;
	
	void OnEnable () {
		Invoke("Scroll", 0.1f);
	}

	void Scroll () {
		if ( mScrollList == null ) {
			mScrollList = GetComponent<UIScrollList>();
		}
		if ( mScrollList != null ) {
			mScrollList.ScrollToItem(0, 0.1f);
		}
	}
}
