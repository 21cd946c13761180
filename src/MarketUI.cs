/*
 * Runs the store screen: it lists purchasable goods, buys one at a time through the Soomla store
 * and restores earlier purchases. Awake creates one widget per good, each wired to StartBuy, which
 * moves `state` from Idle to PreBuyPause, blocks input and starts BuyCoroutine. After an ownership
 * check and a short pause, the coroutine sets Buying, shows a curtain popup, subscribes to
 * SoomlaMediator events and calls StoreInventory.BuyItem. Success, cancel and error all end in
 * ShutDownBuy, which undoes each of those steps. The restore flow uses the same curtain and input
 * block, and OnRestoreFinished reports the outcome and removes its own subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Soomla.Store;

public class MarketUI : SingletonBehaviour<MarketUI>
{
    public GameObject itemsContainer;
    public Button homeButton;
    public Button restorePurchasesButton;
    public Text restorePurchasesButtonText;

    /// <summary>
    /// Read only when the screen closes: if true, closing refreshes the game-continue screen
    /// instead of opening the main menu, and the flag is reset to false, so the next close defaults
    /// to the main menu.
    /// </summary>
    static public bool backToGame = false;

    static public void InstantiateScreen()
    {
        UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MarketUI");
    }

    /// <summary>
    /// Popup that covers the screen while a purchase or restore is pending; ShutDownBuy or
    /// OnRestoreFinished destroys it.
    /// </summary>
    DefaultPopup fullscreenCurtain;
    List<MarketItemUI> items;
    /// <summary>
    /// Makes IgnoreInput and StopIgnoringInput idempotent, so this screen adds at most one to the
    /// shared InputManager counter at a time.
    /// </summary>
    bool isIgnoringInput;

    /// <summary>
    /// Only Idle accepts a new purchase, and OnPurchase acts only in Buying.
    /// </summary>
    enum State
    {
        Idle,
        PreBuyPause,
        Buying,
    }
    State state;

    protected override void Awake()
    {
        base.Awake();

        AddItems();
        homeButton.onClick.AddListener(CloseButtonClicked);
        // Registered with this screen as owner; CloseButtonClicked removes it again.
        InputManager.Instance.PushCancelAction(CloseButtonClicked, this);

        restorePurchasesButtonText.text = Translator.Instance.Translate(Translator.TranslatorKeys.RestorePurchases);
        restorePurchasesButton.onClick.AddListener(RestorePurchases);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        RemoveItems();
    }

    void AddItems()
    {
        items = new List<MarketItemUI>();
        // Makes one widget per good, except for the filtered case below.
        foreach (VirtualGood virtualGood in Market.Instance.allVirtualGoods)
        {
            // Special case for ads_free_continues. Don't show it if we don't have 3 characters unlocked
            if (virtualGood.ID == "ads_free_continues" && MetaGame.Instance.numUnlockedCharacters < 3)
            {
                continue;
            }

            MarketItemUI marketItemUI = UIManager.Instance.InstantiateAsChildOf(
                "Prefabs/UI/MarketItemUI", itemsContainer.transform).GetComponent<MarketItemUI>();
            // The lambda captures marketItemUI, which is declared inside the loop, so each
            // widget's callback buys its own good.
            marketItemUI.Init(
                virtualGood,
                delegate() { StartBuy(marketItemUI); });
            items.Add(marketItemUI);
        }
    }

    void UpdatePurchasedItems()
    {
        if (items == null)
        {
            return;
        }

        foreach (MarketItemUI marketItemUI in items)
        {
            marketItemUI.UpdatePurchased();
        }
    }

    /// <summary>
    /// Destroys every child of the container, not only the tracked widgets; nulling `items` turns
    /// later UpdatePurchasedItems calls into no-ops.
    /// </summary>
    void RemoveItems()
    {
        foreach (Transform child in itemsContainer.transform)
        {
            Destroy(child.gameObject);
        }

        items = null;
    }

    void CloseButtonClicked()
    {
        // Removed first, so the cancel input no longer routes here while the fade runs.
        InputManager.Instance.RemoveCancelAction(CloseButtonClicked);

        // The screen is destroyed and the destination opened inside the fade callback, while the
        // screen is covered; 0.15f and 0.6f are passed to the two fades.
        ScreenTransitions.Instance.FadeIn(ScreenTransitions.ScreenTransitionType.fade, () =>
            {
                Destroy(gameObject);
                if (backToGame)
                {
                    backToGame = false;
                    GameContinueUI.Instance.UpdateUpsellAndContinueButtonText();
                }
                else
                {
                    MainMenuUI.InstantiateScreen();
                }
                ScreenTransitions.Instance.FadeOut(ScreenTransitions.ScreenTransitionType.fade, null, 0.6f);
            }, 0.15f);
    }

    void StartBuy(MarketItemUI marketItemUI)
    {
        // Taps while a purchase is already under way are dropped.
        if (state != State.Idle)
        {
            return;
        }

        state = State.PreBuyPause;
        // Input is blocked before the coroutine starts, so nothing can be tapped during the pause.
        IgnoreInput();
        StartCoroutine(BuyCoroutine(marketItemUI));
    }

    IEnumerator BuyCoroutine(MarketItemUI marketItemUI)
    {
        // Despite the attempt to prevent it, sometimes it's still possible to trigger a
        // purchase on an already owned item...
        if (!Market.Instance.CanPurchaseThisItem(marketItemUI.good))
        {
            string message = Translator.Instance.Translate(Translator.TranslatorKeys.MarketErrorAlreadyOwn);
            string ok = Translator.Instance.Translate(Translator.TranslatorKeys.OK);
            UIManager.Instance.InstantiateDefaultPopup(message, ok, null);
            StopIgnoringInput();
            state = State.Idle;
            yield break;
        }

        // Pause so that last sfx has some time to play
        float initialPauseEndTime = Time.unscaledTime + 0.5f;
        while (Time.unscaledTime < initialPauseEndTime)
        {
            yield return null;
        }

        state = State.Buying;
        // An empty popup acts as the curtain until ShutDownBuy destroys it.
        fullscreenCurtain = UIManager.Instance.InstantiateDefaultPopup(string.Empty, null, null);

        // Subscribed per purchase and removed in ShutDownBuy, so handlers don't pile up across
        // purchases.
        SoomlaMediator.Instance.PurchaseCancelled += OnPurchaseCancelled;
        SoomlaMediator.Instance.PurchaseError += OnPurchaseError;
        SoomlaMediator.Instance.PurchaseSuccessful += OnPurchase;

        bool doRealPurchase = true;
        if (doRealPurchase)
        {
            StoreInventory.BuyItem(marketItemUI.good.ID);
        }
    }

    void OnPurchase(string productID, string transactionID, bool isRestoring)
    {
        // Success events count only for a purchase this screen started and is waiting on.
        if (state != State.Buying)
        {
            return;
        }

        Debug.Log("purchase succesful! " + productID);

        ShutDownBuy();
        // Called after ShutDownBuy, so the widgets refresh with the new ownership once the curtain
        // is gone.
        UpdatePurchasedItems();
    }

    void OnPurchaseCancelled(string cancelledItem)
    {
        ShutDownBuy();
    }

    void OnPurchaseError(string errorMessage, string productID, string transactionID, bool isRestore)
    {
        // An empty or null error falls back to the translated unknown-error text and is then
        // wrapped in the purchasing-error template.
        string message = string.IsNullOrEmpty(errorMessage) ? Translator.Instance.Translate(Translator.TranslatorKeys.MarketErrorUnkown) : errorMessage;
        string error = Translator.Instance.Translate(Translator.TranslatorKeys.MarketErrorPurchasing, message);
        string ok = Translator.Instance.Translate(Translator.TranslatorKeys.OK);
        UIManager.Instance.InstantiateDefaultPopup(error, ok, null);
        ShutDownBuy();
    }

    /// <summary>
    /// Common teardown for success, cancel and error: it unblocks input, removes the curtain,
    /// unsubscribes the three handlers and returns to Idle.
    /// </summary>
    void ShutDownBuy()
    {
        StopIgnoringInput();
        Destroy(fullscreenCurtain.gameObject);
        // Unsubscribes only while the mediator instance still exists.
        if (SoomlaMediator.HasInstance)
        {
            SoomlaMediator.Instance.PurchaseCancelled -= OnPurchaseCancelled;
            SoomlaMediator.Instance.PurchaseError -= OnPurchaseError;
            SoomlaMediator.Instance.PurchaseSuccessful -= OnPurchase;
        }
        state = State.Idle;
    }

    void RestorePurchases()
    {
        Debug.Log("RestorePurchases() state: " + state);
        if (state != State.Idle)
        {
            return;
        }

        // Reset for each restore and set by OnVerifyStarted, so it reflects only this run.
        isAnythingRestored = false;

        IgnoreInput();
        // Each subscription here is paired with a removal at the end of OnRestoreFinished.
        StoreEvents.OnRestoreTransactionsFinished += OnRestoreFinished;
        string loading = Translator.Instance.Translate(Translator.TranslatorKeys.RestoringPurchases);
        fullscreenCurtain = UIManager.Instance.InstantiateDefaultPopup(loading, null, null);
        SoomlaMediator.Instance.VerificationStarted += OnVerifyStarted;
        SoomlaMediator.Instance.PurchaseError += OnRestorePurchaseError;
        SoomlaStore.RestoreTransactions();
    }

    bool isAnythingRestored;
    /// <summary>
    /// Any verification during a restore counts as something restored.
    /// </summary>
    void OnVerifyStarted(string productID, string transactionID)
    {
        isAnythingRestored = true;
        Debug.Log("OnVerifyStarted: " + productID + " transactionID " + transactionID);
    }

    /// <summary>
    /// Last restore error text, filled by OnRestorePurchaseError and inserted into the failure
    /// popup; it keeps its value across restores.
    /// </summary>
    string restoreErrorMessage = string.Empty;
    void OnRestoreFinished(bool isSuccess)
    {
        Debug.Log("OnRestoreFinished isSuccess: " + isSuccess);

        Destroy(fullscreenCurtain.gameObject);

        // Three outcomes: a failure popup, "no purchases found" when nothing was verified, or a
        // success popup.
        if (!isSuccess)
        {
            string message = Translator.Instance.Translate(Translator.TranslatorKeys.MarketErrorRestoring, restoreErrorMessage);
            string ok = Translator.Instance.Translate(Translator.TranslatorKeys.OK);
            UIManager.Instance.InstantiateDefaultPopup(message, ok, null);
        }
        else
        {
            UpdatePurchasedItems();
            Debug.Log("isAnythingRestored: " + isAnythingRestored);
            if (!isAnythingRestored)
            {
                string message = Translator.Instance.Translate(Translator.TranslatorKeys.NoPurchasesFound);
                string ok = Translator.Instance.Translate(Translator.TranslatorKeys.OK);
                UIManager.Instance.InstantiateDefaultPopup(message, ok, null);
            }
            else
            {
                string message = Translator.Instance.Translate(Translator.TranslatorKeys.RestoreSuccessful);
                string ok = Translator.Instance.Translate(Translator.TranslatorKeys.OK);
                UIManager.Instance.InstantiateDefaultPopup(message, ok, null);
            }
        }

        StoreEvents.OnRestoreTransactionsFinished -= OnRestoreFinished;
        if (SoomlaMediator.HasInstance)
        {
            SoomlaMediator.Instance.VerificationStarted -= OnVerifyStarted;
            SoomlaMediator.Instance.PurchaseError -= OnRestorePurchaseError;
        }
        StopIgnoringInput();
   }

    void OnRestorePurchaseError(string errorMessage, string productID, string transactionID, bool isRestore)
    {
        Debug.Log("OnRestorePurchaseError " + errorMessage + " " + productID + " " + transactionID + " " + isRestore);
        // Only errors flagged as restore errors are stored and shown here.
        if (isRestore)
        {
            restoreErrorMessage = errorMessage;
            string ok = Translator.Instance.Translate(Translator.TranslatorKeys.OK);
            UIManager.Instance.InstantiateDefaultPopup(errorMessage, ok, null);
        }
    }

    /// <summary>
    /// Increments InputManager.ignoreCallbacks at most once; calling it twice raises the counter by
    /// 1, so one StopIgnoringInput returns it to its earlier value.
    /// </summary>
    void IgnoreInput()
    {
        if (isIgnoringInput)
        {
            return;
        }

        // Make the UI Manager ignore input
        ++InputManager.Instance.ignoreCallbacks;
        isIgnoringInput = true;
    }

    void StopIgnoringInput()
    {
        if (!isIgnoringInput)
        {
            return;
        }

        // Make the UI Manager stop ignoring input
        --InputManager.Instance.ignoreCallbacks;
        isIgnoringInput = false;
    }
}
