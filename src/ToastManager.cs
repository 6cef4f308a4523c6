/*
 * Queues title and message pairs and shows them one at a time. Update takes the next pair only
 * while the toast popup is inactive, so each toast waits for the previous one to close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ToastManager : MonoBehaviour
{
	class GameToast
	{
		public string Title;
		public string Message;
	};
	
	static ToastManager Local = null;
	
	Queue mToastQueue = new Queue(0);
	
	public Popup mToast;
	public SpriteText mTitle;
	public SpriteText mMessage;
	
	void Awake()
	{
		if (Local == null)
		{
			Local = this;
		}
	}
	
	public static void QueueToast(string title, string message)
	{
		// Toasts queued before any instance has awoken are dropped.
		if (Local == null)
			return;
		
		GameToast gt = new GameToast();
		
		gt.Title = title;
		gt.Message = message;
		
		Local.mToastQueue.Enqueue(gt);
	}
	
	void Update()
	{
		if (mToast.gameObject.activeSelf == false && mToastQueue.Count > 0)
		{
			GameToast toast = (GameToast)mToastQueue.Dequeue();
			
			if (toast != null)
			{
				PopupManager.PolitePopup(mToast, -10);
				mTitle.Text = toast.Title;
				mMessage.Text = toast.Message;
			}
		}
	}
}
