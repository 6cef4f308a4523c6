/*
 * Runs Google Play in-app purchases for credit packages through one persistent instance.
 * GetProducts asks the game's web service for market items. Update turns that listing into a
 * Google inventory query, and the inventory callback resubmits owned purchases that were never
 * verified and hands the enabled SKUs to GetTokensManager for display. Purchases are consumed, and
 * each consumed purchase goes to the server through VerifyGP, which queues a pending verification.
 * Update later applies a finished verification to the wallet and records its order ID in
 * PlayerPrefs, and errors along the way go to GetTokensManager.DeliverErrorMessage.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class IAPManager : MonoBehaviour {
    public SoundEffect mPurchaseSucceed;
    /// <summary>
    /// One pending server check: the product ID used as the package name, the Google order ID, and
    /// the web request whose completion Update waits for.
    /// </summary>
    public struct VerifyPackagePurchase
    {
        public string packageName;
        public string orderID;
        public WebResult verification;
    }

    /// <summary>
    /// In-flight market listing request. Update handles it once done and sets it back to null, so a
    /// second GetProducts call replaces any earlier unfinished request.
    /// </summary>
    private WebResult mProductResult;
    
    /// <summary>
    /// Last parsed market items, used to filter SKUs and to look up credit worth; it stays empty
    /// until a listing succeeds.
    /// </summary>
    private List<MarketItem> plist = new List<MarketItem>(0);


    /// <summary>
    /// Pending verifications: VerifyGP appends to this array, and Update removes at most one
    /// finished entry per frame.
    /// </summary>
    private static VerifyPackagePurchase[] mVerifications = new VerifyPackagePurchase[0];
    /// <summary>
    /// The surviving instance. The static GetProducts dereferences it, so GetProducts needs an
    /// Awake to have run first.
    /// </summary>
    static IAPManager Local;

    /// <summary>
    /// The first instance is kept across scene loads. A later copy destroys its GameObject, but
    /// Destroy is deferred, so the copy still runs OnEnable and OnDestroy on its own handlers.
    /// </summary>
    private void Awake()
    {
        if (Local == null)
        {
            Local = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            GameObject.Destroy(gameObject);
        }
    }

    void Start()
    {
        // Invoke looks Init up by its name string, so renaming Init stops billing setup. The
        // half-second delay puts GoogleIAB.init after Start.
        Invoke("Init", 0.5f);
    }
    private void Init()
    {
        InitGoogleIAB();

        // Automatic signature checks are turned off here; VerifyGP sends the signed data and
        // signature to the server instead.
        GoogleIAB.setAutoVerifySignatures(false);
    }

    #region Listeners

    /// <summary>
    /// Handlers are added on enable and removed in both OnDisable and OnDestroy. Removing a
    /// delegate that is not subscribed does nothing for a C# event, so the second removal is
    /// harmless.
    /// </summary>
    void OnEnable()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }


    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }


    void OnDestroy()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    /// <summary>
    /// False until billingSupportedEvent fires, so GetProducts reports IAP as unsupported before
    /// that callback arrives.
    /// </summary>
    private bool mBillingSupported;

    private bool CanUseIAP
    {
        get
        {
            return mBillingSupported;
        }
    }

    /// <summary>
    /// Checks connectivity first and billing support second. Otherwise it only starts the listing
    /// request and returns; Update picks up the result.
    /// </summary>
    public static void GetProducts()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_NO_INTERNET_CONNECTION"));
            return;
        }

        if (Local.CanUseIAP)
        {
            Local.mProductResult = WebServices.ListMarketItems();
        }
        else
        {
            GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_IAP_NOT_SUPPORTED"));
        }
    }

    #endregion

    /// <summary>
    /// Handles at most one finished listing and one finished verification per frame.
    /// </summary>
    void Update()
    {
        if (mProductResult != null)
        {
            if (mProductResult.IsDone)
            {
                if (mProductResult.Success)
                {
                    if (mProductResult.Data.ContainsKey("MarketItems"))
                    {
                        plist = MarketItemParser.Parse(mProductResult.Data["MarketItems"]);

                        // Only enabled items' market IDs are queried, so disabled items never come
                        // back as SKUs. For example, three items with one disabled give two IDs.
                        string[] ids = new string[0];
                        foreach (MarketItem p in plist)
                        {

                            if (!p.Disabled)
                            {

                                ArrayHelper.AddObjectToArray<string>(p.MarketID, ids, out ids);
                            }
                        }
                        // The GoogleIAB.queryInventory method requests info about all the available products.
                        // The result comes via queryInventorySucceededEvent/queryInventoryFailedEvent
                        GoogleIAB.queryInventory(ids);
                        
                        
                    }
                    else
                    {
                        GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_STORE_LISTING") + " No available market items.");
                    }

                }
                else if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_NO_INTERNET_CONNECTION"));
                }
                else
                {
                    GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_STORE_LISTING") + " " + NeoLanguageManager.Get(mProductResult.Error));
                }

                // Cleared after every completed outcome, success or error, so a listing is handled
                // only once.
                mProductResult = null;

            }
        }

        // Stops at the first finished entry. The break is needed because removing index i shifts
        // later entries and replaces the array being looped over.
        for (int i = 0; i < mVerifications.Length; ++i)
        {
            if (mVerifications[i].verification != null && mVerifications[i].verification.IsDone)
            {
                if (mVerifications[i].verification.Success)
                {
                    if (mPurchaseSucceed != null)
                    {
                        mPurchaseSucceed.Play();
                    }
                    
                    GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("MESSAGE_PURCHASE_SUCCEEDED"));
                    // Credits and SupporterTitleScore are read from the server response as strings
                    // and parsed to int and double.
                    Wallet.SetCredits(int.Parse(mVerifications[i].verification.Data["Credits"].ToString()));
                    SupporterTitleHandler.UpdateScore(double.Parse(mVerifications[i].verification.Data["SupporterTitleScore"].ToString()));

                    // VerifiedOrders builds a new list on every read, so the ID has to be added
                    // and the list assigned back for it to reach PlayerPrefs.
                    List<string> list = VerifiedOrders;
                    list.Add(mVerifications[i].orderID);
                    VerifiedOrders = list;
                    

                    OpenGraphCentral.ActOnPackage(OGC.Receive, mVerifications[i].packageName, string.Empty, () => {});
                    
                }
                else
                {
                    GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_VERIFYING_RECEIPT") + " " + NeoLanguageManager.Get(mVerifications[i].verification.Error));
                }

                mVerifications[i].verification = null;
                // Removing the entry makes each verification result apply only once.
                ArrayHelper.RemoveIndexFromArray<VerifyPackagePurchase>(i, mVerifications, out mVerifications);
                break;
            }
        }
    }

    /// <summary>
    /// Order IDs stored as a JSON array under one PlayerPrefs key. A missing key, or content that
    /// does not deserialize to a list, gives an empty list.
    /// </summary>
    private List<string> VerifiedOrders
    {
        get
        {
            if (PlayerPrefs.HasKey("VerifiedOrders"))
            {
                List<object> deserialized = Json.Deserialize(PlayerPrefs.GetString("VerifiedOrders", string.Empty)) as List<object>;
                if (deserialized != null)
                {
                    List<string> toReturn = new List<string>(deserialized.Count);
                    foreach (object o in deserialized)
                    {
                        toReturn.Add(o.ToString());
                    }

                    return toReturn;
                }
            }

            return new List<string>(0);
        }

        set
        {
            PlayerPrefs.SetString("VerifiedOrders", Json.Serialize(value));
        }
    }


    /// <summary>
    /// Read from WebServiceParameters on every access and passed to GoogleIAB.init.
    /// </summary>
    private string mPublicKey
    {
        get { return WebServiceParameters.PublicAndroidIABKey; }
    }


    private void InitGoogleIAB()
    {
        GoogleIAB.init(mPublicKey);
    }
 
    #region Event Listeners

    void billingSupportedEvent()
    {
        mBillingSupported = true;
    }


    void billingNotSupportedEvent(string error)
    {
        mBillingSupported = false;
    }


    /// <summary>
    /// An owned purchase is sent for verification here only if its order ID is unrecorded and its
    /// state is Purchased. Every owned purchase is consumed regardless of state.
    /// </summary>
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {

        List<string> orders = VerifiedOrders;

        foreach (GooglePurchase p in purchases)
        {
            if (!orders.Contains(p.orderId) && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                VerifyGP(p);        
            }

            GoogleIAB.consumeProduct(p.productId);

            
        }
        
        // A SKU matching a disabled item is skipped. An enabled match sets amount to that item's
        // credit worth, and the loop keeps going, so a later disabled duplicate still skips it. A
        // SKU with no match is shown with GSKUplus's initial amount.
        GetTokensManager.GSKUplus[] slist = new GetTokensManager.GSKUplus[0];
        
        for (int i = 0; i < skus.Count; i++)
        {

            GetTokensManager.GSKUplus toAdd = new GetTokensManager.GSKUplus();
            toAdd.gsku = skus[i];


            bool disabled = false;
            
            foreach (MarketItem p in plist)
            {
                if (p.MarketID == skus[i].productId)
                {
                    if (p.Disabled)
                    {
                        disabled = true;
                        break;
                    }
                    else
                    {
                        toAdd.amount = p.IGCWorth;
                    }
                }
            }

            if (disabled)
            {
                continue;
            }

            ArrayHelper.AddObjectToArray(toAdd, slist, out slist);
        }
        
        GetTokensManager.ViewGoogleProducts(slist);
    }
    
    void queryInventoryFailedEvent(string error)
    {
        GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_GOOGLE_SERVER") + " " + error);
    }


    /// <summary>
    /// No action; verification starts from the consume callback instead.
    /// </summary>
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
    }


    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        // Consumed at once; consumePurchaseSucceededEvent then calls VerifyGP.
        GoogleIAB.consumeProduct(purchase.productId);
    }


    void purchaseFailedEvent(string error)
    {
        GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_GOOGLE_SERVER") + " " + error);
    }


    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        VerifyGP(purchase);
    }


    void consumePurchaseFailedEvent(string error)
    {
        GetTokensManager.DeliverErrorMessage(NeoLanguageManager.Get("ERROR_GOOGLE_SERVER") + " " + error);
    }

    #endregion

    /// <summary>
    /// Sends the signed JSON and signature to WebServices.AddCredits with the credit worth of the
    /// matching plist item. The amount stays 0 when no item matches or the JSON is not a
    /// dictionary, and in that case the product ID becomes the fixed placeholder.
    /// </summary>
    private void VerifyGP(GooglePurchase purchase)
    {


        Dictionary<string, object> request = new Dictionary<string, object>();
        request["SignedData"] = purchase.originalJson;
        request["Signature"] = purchase.signature;

        // Casting a null deserialize result gives null, which selects the placeholder branches. A
        // dictionary without productId throws on lookup.
        Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(purchase.originalJson);
        long amount = 0;
        foreach (MarketItem p in plist)
        {
            string pid = dictionary != null ? (string)dictionary["productId"] : "nope";
            if (pid == p.MarketID)
            {
                amount = p.IGCWorth;
                break;
            }
        }
        
        WebResult result = WebServices.AddCredits(amount, request);

        VerifyPackagePurchase verifyPackage = new VerifyPackagePurchase();
        verifyPackage.packageName = dictionary != null ? (string)dictionary["productId"] : "nope";
        verifyPackage.verification = result;
        verifyPackage.orderID = purchase.orderId;

        // Queued without waiting; Update applies the result once the request is done.
        ArrayHelper.AddObjectToArray(verifyPackage, mVerifications, out mVerifications);
    }
}
