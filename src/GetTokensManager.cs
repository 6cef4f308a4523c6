/*
 * Drives the token-purchase popup: ShowGetTokens opens it with a loading spinner and asks
 * IAPManager for products, and ViewGoogleProducts fills a scroll list with one row per product,
 * sorted by token amount. Select moves a marker onto a row and stores its IAP component, which
 * Update uses to show the confirm button, and Confirm starts the Google Play purchase for that
 * product. The static methods all route to the instance held in Local and do nothing before one
 * has awoken. The spinner, selection and error panels exclude each other and only change while the
 * popup is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GetTokensManager : MonoBehaviour
{
	public GameObject mSelectionObject;
	public GameObject mLoadingObject;
	public GameObject mErrorMessageObject;
	public Popup mPopup;
	public UIScrollList mSelectionScroll;
	public GameObject mNeedMoneyTemplate;
	public GameObject mDescriptionTemplate;
	public GameObject mSelectionTemplate;
	public GameObject mSelectionMarker;
	public SpriteText mCurrentTokensText;
	public GameObject mConfirmButton;
	public SpriteText mErrorMessage;
	public SpriteText mTeamText;
	/// <summary>
	/// The first instance to wake; later instances don't replace it.
	/// </summary>
	static GetTokensManager Local = null;
	/// <summary>
	/// Pairs a Google SKU with its token amount, which is the sort key for the list.
	/// </summary>
	public class GSKUplus
	{
		public GoogleSkuInfo gsku;
		public long amount;

	};

	// Current List
	GameObject[] mCurrentList = new GameObject[0];

	// Currently Selected
	ButtonSelectTokenPurchase mCurrentlySelected;

	// Currently Selected the IAP component
	TokenIAP mCurrentIAP = null;
	
	// Has to be set prior to opening the GetTokens menu
	public static bool NeedMoreMoney = false;

	void Awake()
	{
		if (Local == null)
		{
			Local = this;
		}

		UpdateTeamText(TeamCentralControl.Team);
	}

	// Use this for initialization
	void Start ()
	{
		mSelectionMarker.transform.parent = gameObject.transform;
		ActiveRecursively.Set(mSelectionMarker, false);
		mCurrentIAP = null;
	}
	
	/// <summary>
	/// Starts at -1 so the first Update with the popup open writes the label for any non-negative
	/// balance.
	/// </summary>
	int mAmountOfTokens = -1;

	// Update is called once per frame
	void Update ()
	{
		// Rewrites the label only when the wallet balance changes, and only while the popup is
		// open.
		if (mPopup.gameObject.activeSelf && (mAmountOfTokens != Wallet.Credits))
		{
			mAmountOfTokens = Wallet.Credits;

			mCurrentTokensText.Text = mAmountOfTokens.ToString();
		}

		// The confirm button shows exactly when a product is selected and the popup is open; the
		// comparison avoids toggling it every frame.
		if (mConfirmButton.activeSelf != (mCurrentIAP != null && mPopup.gameObject.activeSelf))
		{
			ActiveRecursively.Set(mConfirmButton, (mCurrentIAP != null && mPopup.gameObject.activeSelf));
		}
	}

	public static void ShowGetTokens()
	{
		if (Local == null)
			return;
		
		// The popup opens before ShowSpinner because the panel helpers act only while it is
		// active.
		PopupManager.PolitePopup(Local.mPopup, 50);

		Local.mCurrentTokensText.Text = Wallet.Credits.ToString();

		Local.ShowSpinner();
		IAPManager.GetProducts();

		// Hidden now so it stays off until Update sees a selection.
		ActiveRecursively.Set(Local.mConfirmButton, false);
	}

	void ShowSpinner()
	{
		if (mPopup.gameObject.activeSelf)
		{
			ActiveRecursively.Set(mLoadingObject, true);
			ActiveRecursively.Set(mSelectionObject, false);
			ActiveRecursively.Set(mErrorMessageObject, false);
		}
	}

	void ShowSelection()
	{
		if (mPopup.gameObject.activeSelf)
		{
			ActiveRecursively.Set(mLoadingObject, false);
			ActiveRecursively.Set(mSelectionObject, true);
			ActiveRecursively.Set(mErrorMessageObject, false);
		}
	}

	void ShowErrorMessage(string Message)
	{
		if (mPopup.gameObject.activeSelf)
		{
			ActiveRecursively.Set(mLoadingObject, false);
			ActiveRecursively.Set(mSelectionObject, false);
			ActiveRecursively.Set(mErrorMessageObject, true);
			mErrorMessage.Text = Message;
		}
	}

	public static void DeliverErrorMessage(string Message)
	{
		if (Local == null)
			return;
		
		Local.ShowErrorMessage(Message);
	}

	/// <summary>
	/// Returns a bonus breakdown label for five known totals and the plain number otherwise, e.g.
	/// 720 gives "650 + 10% " plus the localized free text, while 500 gives "500".
	/// </summary>
	string ProductEquation(long total)
	{
		if (total == 720)
		{
			return "650 + 10% " + NeoLanguageManager.Get("IAP_MENU_FREE");
		}
		else if (total == 1560)
		{
			return "1300 + 20% " + NeoLanguageManager.Get("IAP_MENU_FREE");
		}
		else if (total == 5070)
		{
			return "3900 + 30% " + NeoLanguageManager.Get("IAP_MENU_FREE");
		}
		else if (total == 10920)
		{
			return "7800 + 40% " + NeoLanguageManager.Get("IAP_MENU_FREE");
		}
		else if (total == 19500)
		{
			return "13000 + 50% " + NeoLanguageManager.Get("IAP_MENU_FREE");
		}

		return total.ToString();
	}

	/// <summary>
	/// Maps the team enum to its display name; NONE writes a single space, and unlisted values
	/// leave the text unchanged.
	/// </summary>
	void UpdateTeamText(Team SelectedTeam)
	{
		switch (SelectedTeam)
		{
			case Team.NONE:
			{
				mTeamText.Text = " ";

				Debug.Log("Did not update the team text since Team is set to 'NONE'!");
				break;
			}
			case Team.CELTICFC:
			{
				mTeamText.Text = "Welvidex FC";
				break;
			}
			case Team.SLALRITO:
			{
				mTeamText.Text = "SL Alrito";
				break;
			}
			case Team.FCMITAFEN:
			{
				mTeamText.Text = "FC Mitafen";
				break;
			}
			case Team.NORDAZAFC:
			{
				mTeamText.Text = "Nordaza FC";
				break;
			}
			case Team.ACMILAN:
			{
				mTeamText.Text = "A.C. Calvetro";
				break;
			}
			case Team.ASROMA:
			{
				mTeamText.Text = "AS Alnotro";
				break;
			}
		}
	}

	public static void ViewGoogleProducts(GSKUplus[] products)
	{
		if (Local == null)
			return;
		
		Local.ViewGoogleProductsL(products);
	}

	void ViewGoogleProductsL(GSKUplus[] products)
	{
		ShowSelection();
		
		// The old row array is dropped and the scroll list cleared, so each call rebuilds the list
		// from scratch.
		mCurrentList = new GameObject[0];
		mSelectionScroll.ClearList(true);

		if (NeedMoreMoney)
		{
			GameObject NeedMoneyDuplicate = Instantiate(mNeedMoneyTemplate) as GameObject;
			mSelectionScroll.AddItem(NeedMoneyDuplicate);
			// The need-money banner appears once per request; clearing the flag means the next
			// opening omits it unless it is set again.
			NeedMoreMoney = false;
		}

		
		// Add a description line
		GameObject Description = Instantiate(mDescriptionTemplate) as GameObject;
		mSelectionScroll.AddItem(Description);



		// Sort the GSKU products into the right order
		SortedDictionary<long, GSKUplus> GSKUsortedByAmount = new SortedDictionary<long, GSKUplus>();

		
		for (int q = 0; q < products.Length; q++)
		{
			// Keyed by amount, so products with equal amounts collapse to the last one given, and
			// iteration runs from smallest to largest amount.
			GSKUsortedByAmount[products[q].amount] = products[q];
		}




		// Loop through alle the sorted gsku products
		SortedDictionary<long, GSKUplus>.ValueCollection gskus = GSKUsortedByAmount.Values;
		bool iapWithLittleHelper = false;

		foreach (GSKUplus gsku in gskus)
		{
			// When the welcome pack is offered, the little helper pack row is skipped in the next
			// loop.
			if (gsku.gsku.productId == "welcomepack")
			{
				iapWithLittleHelper = true;
			}
		}

		foreach (GSKUplus product in gskus)
		{
			if (product == null)
				continue;

			if (iapWithLittleHelper == true && product.gsku.productId == "littlehelperpack")
				continue;

			GameObject SelectionForThisProduct = Instantiate(mSelectionTemplate) as GameObject;
			SelectTokenHelper helper = SelectionForThisProduct.GetComponent<SelectTokenHelper>();

			if (helper != null)
			{
				helper.DESCRIPTION.Text = product.gsku.description;
				helper.HOWMUCH.Text = ProductEquation(product.amount);
				helper.TOTALSUM.Text = product.amount.ToString();
				helper.THISMUCH.Text = product.gsku.price;

				helper.TITLE.Text = product.gsku.title.Replace(WebServiceParameters.RemoveFromIAPTitle, string.Empty);

				// Stores the product id on the row's purchase button, so selecting the row later
				// gives Confirm the id to buy.
				helper.BSTP.mIAP.m_GooglePlay_key = product.gsku.productId;
			}

			mSelectionScroll.AddItem(SelectionForThisProduct);
			// Only product rows go into mCurrentList; the banner and description rows are not
			// rescanned by Reposition.
			ArrayHelper.AddObjectToArray<GameObject>(SelectionForThisProduct, mCurrentList, out mCurrentList);
		}

		// The marker returns to this object before the old rows go away, and the selection is
		// reset, so Confirm has nothing to buy until a new pick.
		mSelectionMarker.transform.parent = gameObject.transform;
		ActiveRecursively.Set(mSelectionMarker, false);
		mCurrentIAP = null;

		Reposition();
		// Runs 0.1 seconds later through Invoke, which finds ScrollToZero by name, so renaming
		// that method breaks this call.
		Invoke("ScrollToZero", 0.1f);
	}


	public void ScrollToZero()
	{
		mSelectionScroll.ScrollListTo(0);
	}

	/// <summary>
	/// The marker is parented to the chosen button at its local origin, so it follows the row as
	/// the list scrolls and repositions.
	/// </summary>
	public static void Select(ButtonSelectTokenPurchase bstp)
	{
		if (Local == null)
			return;
		
		Local.mCurrentlySelected = bstp;
		Local.mCurrentIAP = bstp.mIAP;
		ActiveRecursively.Set(Local.mSelectionMarker, true);
		Local.mSelectionMarker.transform.parent = bstp.transform;
		Local.mSelectionMarker.transform.localPosition = Vector3.zero;
		Local.Reposition();
	}

	/// <summary>
	/// Each product row rescans its children and unclips its sprites, then the list lays itself out
	/// again; this runs after a rebuild and after the marker moves into a row.
	/// </summary>
	void Reposition()
	{
		// Rescan all UIListItemContainers

		for (int q = 0; q < Local.mCurrentList.Length; q++)
		{
			if (Local.mCurrentList[q] != null)
			{
				UIListItemContainer container = Local.mCurrentList[q].GetComponent<UIListItemContainer>();

				if (container != null)
				{
					container.ScanChildren();
				}

				AutoSpriteControlBase[] Auto = container.GetComponentsInChildren<AutoSpriteControlBase>();

				foreach (AutoSpriteControlBase asb in Auto)
				{
					asb.Unclip();
				}
			}
		}



		Local.mSelectionScroll.RepositionItems();
	}

	public static void Confirm()
	{
		if (Local == null)
			return;

		if (Local.mCurrentIAP != null)
		{
			// After the purchase starts, the processing message replaces the list and the
			// selection is cleared, so Update hides the confirm button.
			GoogleIAB.purchaseProduct(Local.mCurrentIAP.m_GooglePlay_key);

			if (Local.mCurrentlySelected != null)
			{
			}

			DeliverErrorMessage(NeoLanguageManager.Get("MESSAGE_PURCHASE_PROCESSING"));
			Local.mCurrentIAP = null;
		}
	}
}
