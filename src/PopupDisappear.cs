/*
 * Tells PopupManager a popup has finished disappearing when Unity calls PopupDisappears by name.
 */
using UnityEngine;

public class PopupDisappear : MonoBehaviour {

	public Popup mPopup;

	private void PopupDisappears()
	{
		PopupManager.PopupDisappeared(mPopup);
	}

}
