/*
 * Bridges Soomla store events to game-facing events and awards a purchase only after its receipt
 * is verified. Each market purchase becomes an UnverifiedPurchase that is saved to a JSON list in
 * ObscuredPrefs before verification starts, so it survives restarts. Verifications run one at a
 * time: currentVerificationTransactionID marks the busy slot and verificationQueue holds the rest.
 * The verifier's status callback awards and removes verified purchases or counts failures, then
 * starts the next queued one. On store initialization, saved purchases are verified again and
 * inventory balances are taken away.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Soomla;
using Soomla.Store;

using LitJson;

using CodeStage.AntiCheat.ObscuredTypes;

using Debug = UnityEngine.Debug;

/// <summary>
/// Record of a purchase awaiting or past verification; equality compares TransactionID alone, so
/// list lookups and updates match on the transaction whatever the other fields hold.
/// </summary>
internal struct UnverifiedPurchase : IEquatable<UnverifiedPurchase>
{
	public bool IsAwarded;
	public string TransactionID;
	public string ProductID;
	public DateTime PurchaseTime;
	public string Receipt;
	public bool IsRestoring;

	/// <summary>
	/// Saved count of failed verifications; the record is dropped once the count exceeds 10.
	/// </summary>
	public int FailedAttemptCount;

	public bool Equals(UnverifiedPurchase other)
	{
		return other.TransactionID == TransactionID;
	}

	public override string ToString()
	{
		return ProductID + ":" + TransactionID;
	}
}

public class SoomlaMediator : SingletonBehaviour<SoomlaMediator>
{
	// Events
	// NB: For a full list of events see StoreEvents.cs in Assets/Plugins/Soomla/store/events
	public event Action<string> PurchaseCancelled;
	public event Action<string, string, string, bool> PurchaseError;
	public event Action<string, string, bool> PurchaseSuccessful;
	public event Action<string, string> VerificationStarted;
	public event Action<string, string, bool> PurchaseVerified;
	public event Action<string> StoreError;
	public event Action<string, string, VerificationStatus> VerificationError;
	public event Action<string, string> PurchaseReverifyAborted;

	public bool IsRestoringTransactions { get; private set; }

	private static readonly string s_unverifiedListPref = "store-unverified-transactions";
	private IReceiptVerifier receiptVerifier;
	/// <summary>
	/// Non-empty while a verification coroutine is running; the status callback clears it first.
	/// </summary>
	private string currentVerificationTransactionID;
	private Queue<UnverifiedPurchase> verificationQueue = new Queue<UnverifiedPurchase>();

	protected override void Awake()
	{
		base.Awake();

		StoreEvents.OnSoomlaStoreInitialized += ConsumeExcessItems;
		StoreEvents.OnRestoreTransactionsFinished += OnRestoreFinished;
		StoreEvents.OnRestoreTransactionsStarted += OnRestoreStarted;
		StoreEvents.OnMarketPurchase += OnPurchase;
		StoreEvents.OnMarketPurchaseCancelled += OnPurchaseCancelled;
		StoreEvents.OnUnexpectedErrorInStore += OnUnexpectedErrorInStore;

		receiptVerifier = ReceiptVerifierFactory.Create();
		if (receiptVerifier != null)
		{
			receiptVerifier.VerificationStatusChanged += OnPurchaseVerificationStatusChanged;
		}
	}

	/// <summary>
	/// StoreEvents are static, so these handlers must be removed here or they would keep firing on
	/// a destroyed object.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		StoreEvents.OnSoomlaStoreInitialized -= ConsumeExcessItems;
		StoreEvents.OnRestoreTransactionsFinished -= OnRestoreFinished;
		StoreEvents.OnRestoreTransactionsStarted -= OnRestoreStarted;
		StoreEvents.OnMarketPurchase -= OnPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= OnPurchaseCancelled;
		StoreEvents.OnUnexpectedErrorInStore -= OnUnexpectedErrorInStore;

		if (receiptVerifier != null)
		{
			receiptVerifier.VerificationStatusChanged -= OnPurchaseVerificationStatusChanged;
		}
	}

	private void OnRestoreStarted()
	{
		IsRestoringTransactions = true;
	}

	private void OnRestoreFinished(bool isSuccess)
	{
		IsRestoringTransactions = false;
	}

	private void OnPurchase(PurchasableVirtualItem purchasedItem, string payload, Dictionary<string, string> extra)
	{
		Debug.Log("received purchase " + purchasedItem.ID);

		// Free-continue purchases are dropped before any record is made, so they are never
		// verified or awarded.
		bool isFreeContinues = ("ads_free_continues" == purchasedItem.ID && MetaGame.Instance.GetAdsFreeContinues());
		if (isFreeContinues)
		{
			return; //just return and lose this one
		}

		UnverifiedPurchase purchase = receiptVerifier.CreatePurchase(purchasedItem.ID, extra);
		purchase.IsRestoring = IsRestoringTransactions;
		// Saving before verifying lets VerifyDanglingTransactions retry the purchase on the next
		// store initialization if the app stops mid-check.
		StoreUnverifiedTransaction(purchase);
		StartPurchaseVerification(purchase);

		StoreInventory.TakeItem(purchase.ProductID, 1); //make Soomla ValidatePurchase method happy.
		Debug.Log("inventory " + purchase.ProductID + " has " + StoreInventory.GetItemBalance(purchase.ProductID));
	}

	/// <summary>
	/// Runs at most one verification at a time; while one is running, later purchases wait in the
	/// queue until OnPurchaseVerificationStatusChanged starts them.
	/// </summary>
	private void StartPurchaseVerification(UnverifiedPurchase purchaseToVerify)
	{
		if (string.IsNullOrEmpty(currentVerificationTransactionID))
		{
			currentVerificationTransactionID = purchaseToVerify.TransactionID;

			if (VerificationStarted != null)
				VerificationStarted(purchaseToVerify.ProductID, currentVerificationTransactionID);

			Debug.Log("starting verification on " + purchaseToVerify);
			StartCoroutine(receiptVerifier.Verify(purchaseToVerify));
		}
		else
		{
			verificationQueue.Enqueue(purchaseToVerify);
		}
	}

	private void StoreUnverifiedTransaction(UnverifiedPurchase purchase)
	{
		var unverifiedPurchases = FetchUnverifiedTransactionList();
		if (!IsPurchaseInList(purchase, unverifiedPurchases))
		{
			unverifiedPurchases.Add(purchase);
			StoreUnverifiedTransactionsList(unverifiedPurchases);
		}
		else
		{
			Debug.Log("Skipped tracking repeated purchase " + purchase);
		}
	}

	private bool IsPurchaseInList(UnverifiedPurchase purchaseToFind, IList<UnverifiedPurchase> purchaseList)
	{
		for (var i = 0; i < purchaseList.Count; i++)
		{
			if (purchaseList[i].Equals(purchaseToFind))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Shifts every entry after the first match one place left and drops the last slot, which
	/// removes one record. For example, removing B from A,B,C gives A,C,C and then A,C. Nothing is
	/// written when no entry matches.
	/// </summary>
	private void RemoveUnverifiedTransaction(UnverifiedPurchase purchaseToRemove)
	{
		var unverifiedPurchases = FetchUnverifiedTransactionList();

		var willRemove = false;
		for (var i = 0; i < unverifiedPurchases.Count; i++)
		{
			willRemove = willRemove || unverifiedPurchases[i].Equals(purchaseToRemove);
			if (willRemove && i != unverifiedPurchases.Count - 1)
			{
				unverifiedPurchases[i] = unverifiedPurchases[i + 1];
			}
		}

		if (willRemove)
		{
			unverifiedPurchases.RemoveAt(unverifiedPurchases.Count - 1);
			StoreUnverifiedTransactionsList(unverifiedPurchases);
		}
	}

	/// <summary>
	/// Replaces the saved record that has the same transaction ID and saves the list; a purchase
	/// already removed from the list is not added back.
	/// </summary>
	private void SetUnverifiedPurchase(UnverifiedPurchase purchaseToAward)
	{
		var unverifiedPurchases = FetchUnverifiedTransactionList();
		for (var i = 0; i < unverifiedPurchases.Count; i++)
		{
			if (unverifiedPurchases[i].Equals(purchaseToAward))
			{
				unverifiedPurchases[i] = purchaseToAward;
				StoreUnverifiedTransactionsList(unverifiedPurchases);
				return;
			}
		}
	}

	private void StoreUnverifiedTransactionsList(IList<UnverifiedPurchase> unverifiedPurchases)
	{
		string unverifiedListJson = JsonMapper.ToJson(unverifiedPurchases);
		ObscuredPrefs.SetString(s_unverifiedListPref, unverifiedListJson);
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// A missing key yields an empty JSON array, and unreadable saved JSON is logged and treated as
	/// an empty list.
	/// </summary>
	private IList<UnverifiedPurchase> FetchUnverifiedTransactionList()
	{
		try
		{
			string purchaseListJson = ObscuredPrefs.GetString(s_unverifiedListPref, "[]");
			return JsonMapper.ToObject<List<UnverifiedPurchase>>(purchaseListJson);
		}
		catch (Exception err)
		{
			Debug.LogError("Error fetching unver transaction list. " + err);
			return new List<UnverifiedPurchase>();
		}
	}

	private void OnPurchaseVerificationStatusChanged(UnverifiedPurchase purchase, VerificationStatus status)
	{
		Debug.Log("verified " + purchase + " with " + status);
		currentVerificationTransactionID = null;

		if (status == VerificationStatus.Verified)
		{
			if (PurchaseVerified != null)
				PurchaseVerified(purchase.ProductID, purchase.TransactionID, purchase.IsRestoring);

			// Awarding runs before removal, and TryConsumePurchase saves IsAwarded to the stored
			// record in between.
			TryConsumePurchase(purchase, status);
			RemoveUnverifiedTransaction(purchase);
		}
		else
		{
			if (VerificationError != null)
				VerificationError(purchase.ProductID, purchase.TransactionID, status);
			
			if (PurchaseError != null)
			{
				var errorString = String.Format(
					"Error during purchase. Please try again later. (Error {0})",
					(int)status);
				PurchaseError(errorString, purchase.ProductID, purchase.TransactionID, purchase.IsRestoring);
			}

			// purchase is a copy, so the increment only lasts once SetUnverifiedPurchase saves it;
			// for example, a count of 10 becomes 11 here, passes the limit, and the record is
			// purged.
			purchase.FailedAttemptCount++;
			if (purchase.FailedAttemptCount > 10)
			{
				if (PurchaseReverifyAborted != null)
					PurchaseReverifyAborted(purchase.ProductID, purchase.TransactionID);

				// if it fails x amount of times purge the transaction.
				RemoveUnverifiedTransaction(purchase);
			}
			else
			{
				SetUnverifiedPurchase(purchase); //increment the attempt count
			}
		}

		// Failed purchases are not queued again; only purchases already waiting in the queue are
		// started here.
		if (verificationQueue.Count > 0)
		{
			UnverifiedPurchase nextUp = verificationQueue.Dequeue();
			StartPurchaseVerification(nextUp);
		}
	}

	/// <summary>
	/// Awards a verified purchase once: a record already marked IsAwarded returns early; otherwise
	/// the market awards the product and the flag is saved. Free continues are still awarded, but
	/// PurchaseSuccessful is not raised for them.
	/// </summary>
	private void TryConsumePurchase(UnverifiedPurchase purchase, VerificationStatus status)
	{
		if (purchase.IsAwarded)
		{
			return;
		}

		string productID = purchase.ProductID;
		string transactionID = purchase.TransactionID;
		bool isFreeContinues = ("ads_free_continues" == productID && MetaGame.Instance.GetAdsFreeContinues());

		if (!Market.HasInstance)
		{
			Debug.LogError("TryConsumePurchase: market has no instance!");
		}
		else
		{
			Market.Instance.AwardPurchase(productID);
		}

		if (!isFreeContinues)
		{
			if (PurchaseSuccessful != null)
				PurchaseSuccessful(productID, transactionID, purchase.IsRestoring);
		}

		purchase.IsAwarded = true;
		SetUnverifiedPurchase(purchase);
	}
	
    private void OnPurchaseCancelled(PurchasableVirtualItem cancelledItem)
	{
		if (PurchaseCancelled != null)
			PurchaseCancelled((cancelledItem == null) ? null : cancelledItem.ItemId);
	}

	private void OnUnexpectedErrorInStore(string errorMessage)
	{
		if (PurchaseError != null)
			PurchaseError(errorMessage, null, null, IsRestoringTransactions);
		
		if (StoreError != null)
			StoreError(errorMessage);
	}

	/// <summary>
	/// Runs on store initialization. It first restarts verification of saved records, even when the
	/// market is not ready. It then takes each virtual good's full balance out of the inventory.
	/// </summary>
	private void ConsumeExcessItems()
	{
		VerifyDanglingTransactions();

        if(!Market.HasInstance||Market.Instance.allVirtualGoods==null)
        {
            Debug.LogError("ConsumeExcessItems(): Market not initialized");
            return;
        }

		foreach (var good in Market.Instance.allVirtualGoods)
		{
			int count = StoreInventory.GetItemBalance(good.ID);
            StoreInventory.TakeItem(good.ID, count);
		}
	}

	private void VerifyDanglingTransactions()
	{
		var unverifiedTransactions = FetchUnverifiedTransactionList();
		for (var i = 0; i < unverifiedTransactions.Count; i++)
		{
			StartPurchaseVerification(unverifiedTransactions[i]);
		}
	}

	/// <summary>
	/// Takes one unit of the pack; currencyQuantity does not change the amount.
	/// </summary>
	private void ConsumeCurrencyPack(string packID, int currencyQuantity)
	{
		StoreInventory.TakeItem(packID, 1);
	}
}
