/*
 * Shows two-button choice dialogs one at a time from a queue. Callers add requests through the
 * static RequestPopup, which reaches the first instance to wake. Update takes one request per
 * frame whenever neither the large nor the small popup is active, fills that popup's texts and
 * stores the request's two callbacks. ChooseA or ChooseB runs the matching callback, starts
 * closing the popup and clears both callbacks. Deactivate only plays the closing animation, so the
 * next request waits until the popup has gone inactive.
 */
using UnityEngine;
using System;
using System.Collections;

public class ChoicePopups : MonoBehaviour {

	public Popup mPopup;
	public SpriteText mTitle;
	public SpriteText mText;
	public GameObject mError;
	public SpriteText mA_ButtonText;
	public SpriteText mB_ButtonText;
	public SpriteText mSmallTitle;
	public SpriteText mSmallText;
	public GameObject mSmallError;
	public SpriteText mA_SmallButtonText;
	public SpriteText mB_SmallButtonText;

	public Popup mSmallPopup;

	public GameObject[] mSymbols;
	public GameObject[] mTexts;

	public delegate void ChoiceDelegate();

	private ChoiceDelegate mA_Choice;
	private ChoiceDelegate mB_Choice;

	public Queue mRequests;

	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it unchanged and never receive
	/// requests.
	/// </summary>
	static ChoicePopups Local;

	void Awake()
	{
		if( Local == null)
		{
			Local = this;
		}
	}

    [System.Serializable]
	public class ChoicePopupRequest
	{
		public string Title ;
		public string Text ;
		public string A_ButtonText ;
		public string B_ButtonText ;
		public ChoiceDelegate A_Choice ;
		public ChoiceDelegate B_Choice;
		[HideInInspector]
		public bool usePos = false;
		[HideInInspector]
		public Vector3 pos;
		public bool Small = false;
		public bool UseSymbols = false;
		public bool UseTags = false;
		public bool Error = false;

		public ChoicePopupRequest()
		{
			A_ButtonText = string.Empty;
			B_ButtonText = string.Empty;
			Title = string.Empty;
			Text = string.Empty;
		}
	}

	/// <summary>
	/// Requests made before any instance has woken are dropped, not kept for later.
	/// </summary>
	public static void RequestPopup( ChoicePopupRequest request)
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
		if( mRequests != null && mRequests.Count > 0 && !mPopup.gameObject.activeSelf && !mSmallPopup.gameObject.activeSelf)
		{
			// Queue items that are not a ChoicePopupRequest become null here and are discarded.
			ChoicePopupRequest request = mRequests.Dequeue() as ChoicePopupRequest;

			if( request != null)
			{

				if( !request.Small)
				{
					// Priority 25 becomes a key in PopupManager's sorted list; if that key is
					// taken, the next free higher key is used.
					PopupManager.PolitePopup(mPopup, 25);
					mError.SetActive( request.Error);

					// With UseTags each string is a language key looked up through
					// NeoLanguageManager, and a missing key is shown as the key itself.
					if( request.UseTags)
					{
						mTitle.Text = NeoLanguageManager.Get (request.Title);
						mText.Text = NeoLanguageManager.Get (request.Text);
						mA_ButtonText.Text = NeoLanguageManager.Get (request.A_ButtonText);
						mB_ButtonText.Text = NeoLanguageManager.Get (request.B_ButtonText);
					}
					else
					{
						mTitle.Text = request.Title;
						mText.Text = request.Text;
						mA_ButtonText.Text = request.A_ButtonText;
						mB_ButtonText.Text = request.B_ButtonText;
					}
				}
				else
				{
					PopupManager.PolitePopup(mSmallPopup, 25);
					
					mSmallError.SetActive( request.Error);

					if( request.UseTags)
					{
						mSmallTitle.Text = NeoLanguageManager.Get (request.Title);
						mSmallText.Text = NeoLanguageManager.Get (request.Text);
						mA_SmallButtonText.Text = NeoLanguageManager.Get (request.A_ButtonText);
						mB_SmallButtonText.Text = NeoLanguageManager.Get (request.B_ButtonText);
					}
					else
					{
						mSmallTitle.Text = request.Title;
						mSmallText.Text = request.Text;
						mA_SmallButtonText.Text = request.A_ButtonText;
						mB_SmallButtonText.Text = request.B_ButtonText;
					}
				}
				mA_Choice = request.A_Choice;
				mB_Choice = request.B_Choice;

				// Symbols and plain texts are shown exclusively: UseSymbols true shows every
				// symbol object and hides every text object, and false does the reverse.
				for( int i = 0; i < mSymbols.Length; i++)
				{
					mSymbols[i].SetActive(request.UseSymbols);
				}
				for( int j = 0 ; j < mTexts.Length; j++)
				{
					mTexts[j].SetActive(!request.UseSymbols);
				}
			}
		}
	}

	public static void ChooseA()
	{
		// With no stored A callback nothing happens here, so the popup stays open after the press.
		if( Local.mA_Choice != null)
		{
			Local.mA_Choice();
			
			if( Local.mPopup.gameObject.activeSelf)
			{
				Local.mPopup.Deactivate();
			}
			if( Local.mSmallPopup.gameObject.activeSelf)
			{
				Local.mSmallPopup.Deactivate();
			}
			
			
			// Clearing both callbacks turns any further press of either button into a no-op until
			// the next request is shown.
			Local.mA_Choice = null;
			Local.mB_Choice = null;
		}
	}

	public static void ChooseB()
	{
		if( Local.mB_Choice != null)
		{
			Local.mB_Choice();
			if( Local.mPopup.gameObject.activeSelf)
			{
				Local.mPopup.Deactivate();
			}
			if( Local.mSmallPopup.gameObject.activeSelf)
			{
				Local.mSmallPopup.Deactivate();
			}
			
			Local.mA_Choice = null;
			Local.mB_Choice = null;
		}
	}
}
