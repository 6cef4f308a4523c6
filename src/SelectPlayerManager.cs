/*
 * Runs a character-select screen that fills a scroll list with one PlayerTemplate screen per
 * player and treats the screen nearest a marker as the current choice. Update polls that choice to
 * toggle the edge arrows, grow the matching page dot and, every 0.1 s, show the forward, buy or
 * locked panel. Purchases are paid with coins from BuyCurrentPlayer or with points for a forced
 * purchase in RefreshPlayerData. Both paths store the player in mPlayerBeingBought and share
 * PlayerBuyRequestDone, which updates the wallet, unlocks the player and rebuilds the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectPlayerManager : MonoBehaviour 
{
    public PlayerTemplate mPlayerTemplate;
    public UIScrollList mPlayerList;
    /// <summary>
    /// The player screen whose transform is closest to this point counts as selected.
    /// </summary>
    public Transform mPlayerNearestThisIsSelected;

    public GameObject mForwardObject;

    public GameObject mBuyObject;
    public SpriteText mBuyCost;

    public GameObject mNoBuyObject;
    public SpriteText mNoBuyCost;

    /// <summary>
    /// Dot prefab; each copy is placed along mDotPosDiff and, when it has a
    /// ButtonMakeScrollListScrollToItem child, scrolls the list to its player.
    /// </summary>
    public GameObject mDotTemplate;
    public Transform mDotCenter;
    public Vector3 mDotPosDiff;
    /// <summary>
    /// Target uniform scale of the selected dot; the other dots ease back to scale 1 at the same
    /// mSelectedDotScaleSpeed.
    /// </summary>
    public float mSelectedDotScale;
    public float mSelectedDotScaleSpeed;

    private GameObject[] mDots;

    public GameObject mLeftArrow;
    public GameObject mRightArrow;
    
    private Player[] mPlayers;
    /// <summary>
    /// Holds only list items that carry a PlayerTemplate, in player order; selection, dots and
    /// arrows all index this array, not the scroll list.
    /// </summary>
    private PlayerTemplate[] mPlayerScreens;

    /// <summary>
    /// Kept across the asynchronous request so PlayerBuyRequestDone knows which player to unlock.
    /// </summary>
    Player mPlayerBeingBought;
    /// <summary>
    /// True for the forced points purchase and false for a coin purchase; on failure, only coin
    /// purchases show a popup.
    /// </summary>
    bool mBoughtWithPoints;

    /// <summary>
    /// OnEnable runs before Start and RefreshPlayerData assigns both arrays, so these lines only
    /// replace a null.
    /// </summary>
    void Start()
    {
        if (mPlayerScreens == null)
        {
            mPlayerScreens = new PlayerTemplate[0];
        }

        if (mDots == null)
        {
            mDots = new GameObject[0];
        }
    }

    /// <summary>
    /// Destroys dots from the previous activation and zeroes the timer so the first Update picks a
    /// panel; until then all three panels stay hidden.
    /// </summary>
    void OnEnable()
    {
        if (mDots != null)
        {
            for (int i = 0; i < mDots.Length; ++i)
            {
                Destroy(mDots[i]);
            }
        }

        mDots = new GameObject[0];
        mUpdateBuyTimer = 0.0f;

        ActiveRecursively.Set(mForwardObject, false);
        ActiveRecursively.Set(mBuyObject, false);
        ActiveRecursively.Set(mNoBuyObject, false);

        RefreshPlayerData();
    }

    /// <summary>
    /// Adding 0.1 rather than resetting keeps the average period at 0.1 s when a frame overshoots,
    /// e.g. -0.02 becomes 0.08.
    /// </summary>
    float mUpdateBuyTimer = 0.1f;

    void Update()
    {

        mUpdateBuyTimer -= Time.deltaTime;

        if (mUpdateBuyTimer <= 0)
        {
            UpdateBuy();
            mUpdateBuyTimer += 0.1f;
        }

        if (mPlayerScreens != null && mDots != null)
        {
            // With no screens this is -1, so the left arrow shows and the right arrow hides, since
            // Length - 1 is also -1.
            int selectedIndex = GetSelectedPlayerIndex();

            if (selectedIndex == 0 && mLeftArrow.activeSelf)
            {
                mLeftArrow.SetActive(false);
            }
            else if (selectedIndex != 0 && mLeftArrow.activeSelf == false)
            {
                mLeftArrow.SetActive(true);
            }
            if (selectedIndex == mPlayerScreens.Length - 1 && mRightArrow.activeSelf)
            {
                mRightArrow.SetActive(false);
            }
            else if (selectedIndex != mPlayerScreens.Length - 1 && mRightArrow.activeSelf == false)
            {
                mRightArrow.SetActive(true);
            }

            for (int i = 0; i < mDots.Length; ++i)
            {
                if (mDots[i] != null)
                {
                    if (i == selectedIndex)
                    {
                        Vector3 scale = mDots[i].transform.localScale;

                        // MoveTowards shifts the scale vector at most Time.deltaTime *
                        // mSelectedDotScaleSpeed per frame and stops at the target; speed 2 over a
                        // 0.05 s frame gives 0.1.
                        scale = Vector3.MoveTowards(scale, mSelectedDotScale * Vector3.one, Time.deltaTime * mSelectedDotScaleSpeed);

                        mDots[i].transform.localScale = scale;
                    }
                    else
                    {
                        Vector3 scale = mDots[i].transform.localScale;

                        scale = Vector3.MoveTowards(scale, Vector3.one, Time.deltaTime * mSelectedDotScaleSpeed);

                        mDots[i].transform.localScale = scale;
                    }
                }
            }
        }

        UpdateDotSweepSelection();
    }

    void UpdateDotSweepSelection()
    {
    }

    /// <summary>
    /// Shows one of the forward, buy or locked panels for the selected screen and writes its cost;
    /// with nothing selected, the panels keep their last visibility.
    /// </summary>
    void UpdateBuy()
    {
        PlayerTemplate selected = GetSelectedPlayer();

        if (selected != null)
        {
            switch (selected.State)
            {
                case PlayerTemplate.PlayerState.UNLOCKED:
                    ActiveRecursively.Set(mForwardObject, true);
                    ActiveRecursively.Set(mBuyObject, false);
                    ActiveRecursively.Set(mNoBuyObject, false);
                    break;
                case PlayerTemplate.PlayerState.CANUNLOCK:
                    ActiveRecursively.Set(mForwardObject, false);
                    ActiveRecursively.Set(mBuyObject, true);
                    ActiveRecursively.Set(mNoBuyObject, false);

                    mBuyCost.Text = selected.Cost.ToString();
                    break;
                case PlayerTemplate.PlayerState.LOCKED:
                    ActiveRecursively.Set(mForwardObject, false);
                    ActiveRecursively.Set(mBuyObject, false);
                    ActiveRecursively.Set(mNoBuyObject, true);

                    mNoBuyCost.Text = selected.Cost.ToString();
                    break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the list, screens and dots from PlayerManager; it runs on enable and again after a
    /// successful purchase so new states show.
    /// </summary>
    public void RefreshPlayerData()
    {
        // A pending forced purchase is paid with points at its mProgressCost; the spinner raised
        // here is lowered in PlayerBuyRequestDone.
        if (PlayerManager.mForcePurchase != null)
        {
            mBoughtWithPoints = true;

            List<string> guidList = new List<string>();
            mPlayerBeingBought = PlayerManager.mForcePurchase;
            guidList.Add(mPlayerBeingBought.mGUID);
            WebServices.BuyItemsWithPoints(BoostPlayerManager.TmpSessionID, guidList, mPlayerBeingBought.mProgressCost).OnCompleteEvent = PlayerBuyRequestDone;

            SpinningFootballManager.IncreaseSpinningFootball();
        }

        // Emptied first because ArrayHelper.AddObjectToArray grows this array one screen at a
        // time.
        mPlayerScreens = new PlayerTemplate[0];

        mPlayerList.ClearList(true);

        mPlayers = PlayerManager.GetPlayers();
        int lastUsedPlayer = 0;

        // Only a saved index from 1 to Length - 1 is used; e.g. 5 with 3 players falls back to 0.
        if (PlayerManager.LastUsedPlayer > 0 && PlayerManager.LastUsedPlayer < mPlayers.Length)
        {
            lastUsedPlayer = PlayerManager.LastUsedPlayer;
        }

        for (int i = 0; i < mPlayers.Length; ++i)
        {
            mPlayers[i].UpdateCost();

            GameObject newPlayer = GameObject.Instantiate(mPlayerTemplate.gameObject) as GameObject;
            PlayerTemplate screen = newPlayer.GetComponent<PlayerTemplate>();
            mPlayerList.AddItem(newPlayer);

            // An item without a PlayerTemplate still joins the scroll list but gets no entry in
            // mPlayerScreens and no dot.
            if (screen != null)
            {
                screen.MakeMeBeautiful(mPlayers[i]);

                ArrayHelper.AddObjectToArray(screen, mPlayerScreens, out mPlayerScreens);
            }
        }

        mPlayerList.ScrollToItem(lastUsedPlayer, 0.001f);

        if (mDots != null)
        {
            for (int i = 0; i < mDots.Length; ++i)
            {
                Destroy(mDots[i]);
            }
        }

        mDots = new GameObject[mPlayerScreens.Length];

        // Centres the dot row on mDotCenter: with 4 dots and mDotPosDiff (1,0,0), the offsets are
        // -1.5, -0.5, 0.5 and 1.5.
        Vector3 currentDotPos = mDotCenter.position - mDotPosDiff * ((mDots.Length - 1) / 2.0f);

        for (int i = 0; i < mDots.Length; ++i)
        {
            Vector3 pos = currentDotPos + mDotPosDiff * i;

            mDots[i] = GameObject.Instantiate(mDotTemplate, pos, Quaternion.identity) as GameObject;
            mDots[i].transform.parent = mDotCenter;

            ButtonMakeScrollListScrollToItem list = mDots[i].GetComponentInChildren<ButtonMakeScrollListScrollToItem>();

            if (list != null)
            {
                list.mScrollList = mPlayerList;
                // Each dot scrolls the list in 0.2 s to the container of the screen with the same
                // index.
                list.mListItem = mPlayerScreens[i].GetComponent<UIListItemContainer>();
                list.mTime = 0.2f;
            }
        }
    }

    /// <summary>
    /// Linear search for the screen nearest the marker; the strict comparison keeps the lower index
    /// on ties, and null comes back when there are no screens or every distance reaches 100000.
    /// </summary>
    public PlayerTemplate GetSelectedPlayer()
    {
        if (mPlayerScreens != null)
        {
            float currentClosestDist = 100000.0f;
            int currentClosestIndex = -1;

            for (int i = 0; i < mPlayerScreens.Length; ++i)
            {
                if (mPlayerScreens[i] != null)
                {
                    float currentDist = (mPlayerNearestThisIsSelected.position - mPlayerScreens[i].transform.position).magnitude;

                    if (currentDist < currentClosestDist)
                    {
                        currentClosestDist = currentDist;
                        currentClosestIndex = i;
                    }
                }
            }

            if (currentClosestIndex >= 0 && currentClosestIndex < mPlayerScreens.Length && mPlayerScreens[currentClosestIndex] != null)
            {
                return mPlayerScreens[currentClosestIndex];
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same nearest-screen search as GetSelectedPlayer, but returns the index, or -1.
    /// </summary>
    public int GetSelectedPlayerIndex()
    {
        if (mPlayerScreens != null)
        {
            float currentClosestDist = 100000.0f;
            int currentClosestIndex = -1;

            for (int i = 0; i < mPlayerScreens.Length; ++i)
            {
                if (mPlayerScreens[i] != null)
                {
                    float currentDist = (mPlayerNearestThisIsSelected.position - mPlayerScreens[i].transform.position).magnitude;

                    if (currentDist < currentClosestDist)
                    {
                        currentClosestDist = currentDist;
                        currentClosestIndex = i;
                    }
                }
            }

            if (currentClosestIndex >= 0 && currentClosestIndex < mPlayerScreens.Length && mPlayerScreens[currentClosestIndex] != null)
            {
                return currentClosestIndex;
            }
        }

        return -1;
    }

    /// <summary>
    /// Moves the selection by dir screens with wrap-around, e.g. dir -1 from index 0 of 4 goes to
    /// 3; Length is added or subtracted once, so a step beyond Length stays out of range and
    /// nothing scrolls.
    /// </summary>
    public void ScrollLeftRight(int dir)
    {
        if (mPlayerScreens != null)
        {
            float currentClosestDist = 100000.0f;
            int currentClosestIndex = -1;

            for (int i = 0; i < mPlayerScreens.Length; ++i)
            {
                if (mPlayerScreens[i] != null)
                {
                    float currentDist = (mPlayerNearestThisIsSelected.position - mPlayerScreens[i].transform.position).magnitude;

                    if (currentDist < currentClosestDist)
                    {
                        currentClosestDist = currentDist;
                        currentClosestIndex = i;
                    }
                }
            }

            if (currentClosestIndex >= 0 && currentClosestIndex < mPlayerScreens.Length && mPlayerScreens[currentClosestIndex] != null)
            {
                int newIndex = currentClosestIndex + dir;

                if (newIndex < 0)
                {
                    newIndex += mPlayerScreens.Length;
                }
                else if (newIndex >= mPlayerScreens.Length)
                {
                    newIndex -= mPlayerScreens.Length;
                }

                if (newIndex >= 0 && newIndex < mPlayerScreens.Length && mPlayerScreens[newIndex] != null)
                {
                    UIListItemContainer container = mPlayerScreens[newIndex].GetComponent<UIListItemContainer>();

                    if (container != null)
                    {
                        mPlayerList.ScrollToItem(container, 0.2f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A coin purchase is sent only for a CANUNLOCK screen with enough credits; any other state or
    /// a short balance opens the get-tokens screen flagged as needing money.
    /// </summary>
    public void BuyCurrentPlayer()
    {
        PlayerTemplate player = GetSelectedPlayer();

        if (player.State == PlayerTemplate.PlayerState.CANUNLOCK && Wallet.Credits >= player.PlayerObject.mCoinCost)
        {
            List<string> guidList = new List<string>();
            guidList.Add(player.PlayerObject.mGUID);

            mPlayerBeingBought = player.PlayerObject;
            mBoughtWithPoints = false;
            WebServices.BuyItems(BoostPlayerManager.TmpSessionID, guidList, player.PlayerObject.mCoinCost).OnCompleteEvent = PlayerBuyRequestDone;

            SpinningFootballManager.IncreaseSpinningFootball();
        }
        else
        {
            GetTokensManager.NeedMoreMoney = true;
            GetTokensManager.ShowGetTokens();
        }
    }

    /// <summary>
    /// Serves both purchase paths; its first step balances the spinner raised when the request was
    /// sent.
    /// </summary>
    void PlayerBuyRequestDone(WebResult result)
    {
        SpinningFootballManager.DecreaseSpinningFootball();

        if (result.Success == false)
        {
            if (mBoughtWithPoints == true)
            {
            }
            else
            {

                // With no network the popup shows the no-connection text; otherwise result.Error
                // is looked up as a language key.
                TextScrollPopups.RequestPopup(new TextScrollPopups.ScrollTextPopupRequest()
                {
                    Text = Application.internetReachability == NetworkReachability.NotReachable ? NeoLanguageManager.Get("ERROR_NO_INTERNET_CONNECTION") : NeoLanguageManager.Get(result.Error),
                    ReturnButtonText = NeoLanguageManager.Get("BUTTON_OK"),
                    Title = NeoLanguageManager.Get("POPUP_PLAYER_PURCHASE_FAIL_TITLE"),
                    Small = true,
                    Error = true,
                }
                );
            }
        }
        else
        {
            // Balances come from the response when present, parsed from their string form; a
            // missing key leaves that balance unchanged.
            if (result.Data.ContainsKey("CreditsLeft"))
            {
                Wallet.SetCredits(int.Parse(result.Data["CreditsLeft"].ToString()));
            }

            if (result.Data.ContainsKey("PointsLeft"))
            {
                Wallet.SetPoints(int.Parse(result.Data["PointsLeft"].ToString()));
            }

            if (mPlayerBeingBought != null)
            {
                mPlayerBeingBought.SetProgress(mPlayerBeingBought.mProgressCost);
            }

            PlayerManager.AddActiveItemGuid(mPlayerBeingBought.mGUID);
            PlayerManager.ReUpdatePlayers();
            PlayerManager.SetActivePlayer(mPlayerBeingBought);

            // Rebuilding after the player is registered and made active lets its screen show the
            // new state.
            RefreshPlayerData();

            // The unlocked toast is queued only from the callback given to ActOnPlayer.
            OpenGraphCentral.ActOnPlayer(OGC.Unlock, mPlayerBeingBought.mGUID, string.Empty, () =>
                {
                    ToastManager.QueueToast(NeoLanguageManager.Get("TOAST_UNLOCKED_PLAYER_TITLE"), mPlayerBeingBought.mName + " " + NeoLanguageManager.Get("TOAST_UNLOCKED_PLAYER_DESC"));
                }
            );
        }
    }
}
