/*
 * Shows text popups from a queue, one at a time and only while neither popup is active. The large
 * popup splits long text into chunks that become scroll list items and can place a downloaded
 * image at the top. The small popup only sets its title and text. Image downloads finish later and
 * are kept only if they match the request still showing. When no requests wait and the large popup
 * has closed, its list items are cleared.
 */
using UnityEngine;
using System.Collections;
using System;

public class TextScrollPopups : MonoBehaviour {
	
	private static TextScrollPopups Local;
	
	[System.Serializable]
	public class ScrollTextPopupRequest
	{
		public string Title ;
		public string Text ;
		public string ReturnButtonText;
		public bool Small = false;
		public bool UseTag = false;
		public string ImageURL;
		public bool Error;
	}

	GameObject[] mTexts = new GameObject[0];

	public Popup mPopup;
	public SpriteText mTitle;
	public SpriteText mText;
	public GameObject mError;

	public Popup mSmallPopup;
	public SpriteText mSmallTitle;
	public SpriteText mSmallText;
	public GameObject mSmallError;
	
	public GameObject mScrollTextTemplate;
	public GameObject mScrollImageContainer;
	public Renderer mScrollImage;

	public UIScrollList mScroll;
	
	public Queue mRequests;

	/// <summary>
	/// InsertImage accepts only a texture with this name. Each new request overwrites it, so
	/// downloads started for earlier requests are ignored.
	/// </summary>
	static string mExpectedTextureName = string.Empty;
	
	void Awake()
	{
		if( Local == null)
		{
			Local = this;
		}

		// The image container serves as an inactive template that InsertImage clones.
		mScrollImageContainer.SetActive (false);
	}
	
	public static void RequestPopup( ScrollTextPopupRequest request)
	{
		if( Local == null)
		{
			return;
		}
		
		if( Local.mRequests == null)
		{
			Local.mRequests = new Queue();
		}
		
		Local.mRequests.Enqueue (request);
	}

	void Update()
	{
		if( mRequests != null && mRequests.Count > 0)
		{
			if(!mPopup.gameObject.activeSelf && !mSmallPopup.gameObject.activeSelf)
			{
				// load request
				ScrollTextPopupRequest request = mRequests.Dequeue() as ScrollTextPopupRequest;
				
				if( request != null)
				{
					if( !request.Small)
					{
						// Priority 20 sorts ahead of the choice popups' 25 in PopupManager.
						PopupManager.PolitePopup(mPopup, 20);
						mError.SetActive( request.Error);
						mTitle.Text = request.UseTag ? NeoLanguageManager.Get (request.Title) : request.Title;

						// clear scroll list
						mScroll.ClearList(true);
						mTexts = new GameObject[0];
						
						// prepare text to multiple parts
						string wholeText = request.UseTag ? NeoLanguageManager.Get (request.Text) : request.Text;
						string[] parts = wholeText.Split(new char[] {'\n'});
						string currentPart = string.Empty;
						for( int i = 0; i < parts.Length; i ++)
						{
							currentPart += parts[i] + "\n";
							// Lines are gathered until a chunk exceeds 1000 characters or the last
							// line is reached, and each line gets its newline back. Example with
							// 400-character lines: the chunk grows to 401, 802, then 1203 and is
							// emitted, so chunks run slightly over 1000.
							if( currentPart.Length > 1000 || i >= (parts.Length - 1))
							{
								GameObject go = Instantiate(mScrollTextTemplate) as GameObject;
								go.GetComponentInChildren<SpriteText>().Text = currentPart;
								mScroll.AddItem( go );
								
								ArrayHelper.AddObjectToArray(go, mTexts, out mTexts);
								
								currentPart = string.Empty;
							}
						}

						mExpectedTextureName = request.ImageURL;
						mScrollImageContainer.SetActive(false);
						if( !string.IsNullOrEmpty (mExpectedTextureName))
						{
							TextureDownloader.GetTexture (request.ImageURL, InsertImage);
						}
						mScroll.ScrollListTo (0);
						// Repeats the reset to the top after 0.1 seconds through ScrollToZero,
						// which is called by name.
						Invoke ("ScrollToZero", 0.1f);
					}
					else
					{
						PopupManager.PolitePopup(mSmallPopup, 20);
						mSmallError.SetActive( request.Error);
						mSmallTitle.Text = request.UseTag ? NeoLanguageManager.Get (request.Title) : request.Title;
						mSmallText.Text = request.UseTag ? NeoLanguageManager.Get (request.Text) : request.Text;
					}
				}
			}
		}
		else if( !mPopup.gameObject.activeSelf && mTexts.Length > 0)
		{
			mScroll.ClearList( true);
			mTexts = new GameObject[0];
		}
	}

	public void InsertImage( Texture texture)
	{
	
		// Textures whose name is not the expected one, or that arrive after the large popup has
		// closed, are discarded.
		if( string.IsNullOrEmpty (mExpectedTextureName) || texture.name != mExpectedTextureName ||! mPopup.gameObject.activeSelf)
		{
			return;
		}

		mScrollImage.material.mainTexture = texture;

		GameObject ImageContainer = Instantiate(mScrollImageContainer) as GameObject;
		ImageContainer.SetActive (true);
		// Index 0 places the image above the text chunks.
		mScroll.InsertItem((IUIListObject)ImageContainer.GetComponent(typeof(IUIListObject)), 0, false);
		mScroll.ScrollListTo (0);
	}

	public void ScrollToZero()
	{
		mScroll.ScrollListTo (0);
	}
}
