// Stands in for the Soomla store's services (in-app billing): keeps the catalogue and balances; every purchase is cancelled unpaid unless a test sets SoomlaStore.TestPaysPurchases.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store {
	public class StoreEvents {
		public delegate void Action();
		public static Action OnSoomlaStoreInitialized, OnRestoreTransactionsStarted;
		public static Action<bool> OnRestoreTransactionsFinished;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted, OnMarketPurchaseCancelled;
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static Action<string> OnUnexpectedErrorInStore;
		public static Action<List<MarketItem>> OnMarketItemsRefreshFinished;
	}

	public class SoomlaStore {
		/// <summary>Only tests set this: purchases are then paid (OnMarketPurchase with a fresh purchaseToken).</summary>
		public static bool TestPaysPurchases;
		public static bool Initialized { get; private set; }

		public static bool Initialize(IStoreAssets storeAssets) {
			StoreInfo.goods = storeAssets.GetGoods();
			Initialized = true;
			StoreEvents.OnSoomlaStoreInitialized?.Invoke();
			return true;
		}

		/// <summary>Finds nothing to restore.</summary>
		public static void RestoreTransactions() {
			StoreEvents.OnRestoreTransactionsStarted?.Invoke();
			StoreEvents.OnRestoreTransactionsFinished?.Invoke(true);
		}
	}

	public class StoreInfo {
		internal static VirtualGood[] goods = {};
		/// <summary>
		/// An id not in the catalogue gives null here, where Soomla throws
		/// VirtualItemNotFoundException.
		/// </summary>
		public static VirtualItem GetItemByItemId(string itemId) => Array.Find(goods, g => g.ID == itemId);
	}

	public class StoreInventory {
		static Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId) => balances.GetValueOrDefault(itemId);
		public static void TakeItem(string itemId, int amount) => balances[itemId] = Math.Max(0, GetItemBalance(itemId) - amount);

		public static void BuyItem(string itemId) {
			var item = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId);
			Debug.Log("Soomla: BuyItem " + itemId + (SoomlaStore.TestPaysPurchases ? " (paid by the test)" : " (cancelled: no billing here)"));
			StoreEvents.OnMarketPurchaseStarted?.Invoke(item);
			if (!SoomlaStore.TestPaysPurchases) {
				StoreEvents.OnMarketPurchaseCancelled?.Invoke(item);
				return;
			}
			// Each paid purchase adds one to the balance, whatever the item's kind; Soomla does
			// not raise a lifetime good's balance above one.
			balances[itemId] = GetItemBalance(itemId) + 1;
			StoreEvents.OnMarketPurchase?.Invoke(item, "", new Dictionary<string, string> { ["purchaseToken"] = Guid.NewGuid().ToString("N") });
		}
	}
}
